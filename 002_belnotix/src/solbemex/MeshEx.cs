/*
 * Serializable copy of a mesh's vertex data, with bone weights stored as BoneWeightEx: byte bone
 * indices plus either float or byte weights. CreateFromMesh copies a Unity Mesh in, and CreateMesh
 * builds a new Mesh from such a copy. The boneWeights property converts the stored weights to
 * Unity BoneWeight on first read, then drops the stored form.
 */
using UnityEngine;

namespace solbemex
{
    [System.Serializable]
	public class MeshEx
    {
        public int vertexCount;

        public Vector3[] vertices;

        public Vector3[] normals;

        public Vector2[] uv;

        public Color[] colors;

        public BoneWeightEx[] boneWeights2;

        public int[] triangles;

        public bool use_float_weight;

        [System.NonSerialized]
        BoneWeight[] _bone_weights;
        public BoneWeight[] boneWeights
        {
            get
            {
                // boneWeights2 must be non-null on the first read. Afterwards only the converted
                // cache remains and boneWeights2 is null.
                if (_bone_weights == null)
                {
                    _bone_weights = ConvertBones(boneWeights2, use_float_weight);
                    boneWeights2 = null;
                }
                return _bone_weights;
            }
        }

        public static MeshEx CreateFromMesh(Mesh mesh)
        {
            var ex = new MeshEx();

            ex.vertexCount = mesh.vertexCount;
            ex.vertices = mesh.vertices;
            ex.normals = mesh.normals;
            ex.uv = mesh.uv;
            ex.colors = mesh.colors;
            // Weights go straight into the converted cache, and as float weights into boneWeights2,
            // which is what is saved.
            ex._bone_weights = mesh.boneWeights;
            ex.use_float_weight = true;
            // Bone indices are cast to byte, so each must be at most 255 to survive the round
            // trip.
            ex.boneWeights2 = System.Array.ConvertAll(ex._bone_weights, w => new BoneWeightEx
            {
                boneIndex0 = (byte)w.boneIndex0,
                boneIndex1 = (byte)w.boneIndex1,
                boneIndex2 = (byte)w.boneIndex2,
                boneIndex3 = (byte)w.boneIndex3,
                fweight0 = w.weight0,
                fweight1 = w.weight1,
                fweight2 = w.weight2,
                fweight3 = w.weight3,
            });
            ex.triangles = mesh.triangles;

            return ex;
        }

        public static Mesh CreateMesh(string name, MeshEx ex)
        {
            var m = new Mesh();
            m.name = name;
            m.hideFlags = HideFlags.None;
            m.vertices = ex.vertices;
            m.normals = ex.normals;
            m.uv = ex.uv;
            m.colors = ex.colors;
            m.boneWeights = ex.boneWeights;
            m.triangles = ex.triangles;
            // UploadMeshData(true) sends the data to the GPU and marks the mesh as no longer
            // readable, so its arrays cannot be read back on the CPU afterwards.
            m.UploadMeshData(true);
            return m;
        }

        static BoneWeight[] ConvertBones(BoneWeightEx[] arr, bool use_float_weight)
        {
            var arr2 = new BoneWeight[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                var s = arr[i];
                var d = new BoneWeight
                {
                    boneIndex0 = (int)s.boneIndex0,
                    boneIndex1 = (int)s.boneIndex1,
                    boneIndex2 = (int)s.boneIndex2,
                    boneIndex3 = (int)s.boneIndex3,
                };
                // Float weights are copied as they are. Byte weights are scaled by 1/255, so 255
                // gives 1.0 and 128 gives about 0.502.
                if (use_float_weight)
                {
                    d.weight0 = s.fweight0;
                    d.weight1 = s.fweight1;
                    d.weight2 = s.fweight2;
                    d.weight3 = s.fweight3;
                }
                else
                {
                    d.weight0 = s.weight0 / 255.0f;
                    d.weight1 = s.weight1 / 255.0f;
                    d.weight2 = s.weight2 / 255.0f;
                    d.weight3 = s.weight3 / 255.0f;
                }
                arr2[i] = d;
            }
            return arr2;
        }
    }
}
