/*
 * Serializable mesh data for parts. NodeInfo names a node with its material, bone and its vertex
 * and triangle ranges. ItemInfo holds a Unity Mesh and can keep a MeshEx copy. BindInfo gives a
 * named point on a bone with a position and rotation.
 */
using UnityEngine;

namespace solbemex
{
    [System.Serializable]
    public class NodeInfo
    {
        public string name;
        public string mat_name;
        public int bone_idx;
        public int vert_start;
        public int vert_num;
        public int tri_start;
        public int tri_num;

        [System.NonSerialized]
        public object ext;
    }

    [System.Serializable]
    public class ItemInfo
    {
        public string name;
        public Mesh mesh;
        public NodeInfo[] node_list;
        public bool is_dynbone;
        public string[] db_roots;

        [System.NonSerialized]
        public object ext;

        [System.NonSerialized]
        Mesh _dyn_mesh;

        public bool has_mesh2;
        public MeshEx mesh2;

        public override string ToString()
        {
            return string.Format("ItemInfo, name:{0}, mesh:{1}", name, mesh);
        }

        /// <summary>
        /// The copy is built from mesh only once. has_mesh2 then marks it as built, so later calls
        /// return the stored copy even if mesh changes.
        /// </summary>
        public MeshEx GetOrCreateMesh2()
        {
            if (has_mesh2)
                return mesh2;

            var ex = MeshEx.CreateFromMesh(mesh);

            has_mesh2 = true;
            mesh2 = ex;

            return ex;
        }



        /// <summary>
        /// Prefers the serialized mesh. If that is null and a MeshEx exists, a Mesh is built from
        /// the copy once and cached; with neither, this returns null.
        /// </summary>
        public Mesh GetOrCreateMesh()
        {
            var m = mesh;
            if (m != null)
                return m;

            if (has_mesh2 && _dyn_mesh == null)
            {
                var name = "ItemInfo.GetOrCreateMesh " + this.name;
                _dyn_mesh = MeshEx.CreateMesh(name, this.mesh2);
            }

            return _dyn_mesh;
        }

        /// <summary>
        /// Destroys only the runtime-built mesh; the serialized mesh is left alone.
        /// </summary>
        public void OnRelease()
        {
            if (_dyn_mesh != null)
                Object.DestroyImmediate(_dyn_mesh);
        }
    }

    [System.Serializable]
    public class BindInfo
    {
        public string name;
        public string bone_name;
        public Vector3 pos;
        public Quaternion rot;
    }
}
