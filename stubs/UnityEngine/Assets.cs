// Stand-in for the Unity engine (UnityEngine.dll): renderer, physics, audio, assets, Resources and WWW.
// Unity is not rebuilt here. Nothing is drawn: cameras, materials, textures and meshes hold what is set
// on them, Gizmos records its calls, and physics hits nothing. Resources reads views in a
// plain text form (below), PNG images and text files; WWW makes real requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The camera that is rendering; the host sets it around the render messages it sends.</summary>
        public static Camera current { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                float aspect = targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        /// <summary>World to camera space: the inverse of the camera's pose, with z flipped (OpenGL style).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var q = transform.rotation;
                Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward, p = transform.position;
                return new Matrix4x4
                {
                    m00 = r.x, m01 = r.y, m02 = r.z, m03 = -Vector3.Dot(r, p),
                    m10 = u.x, m11 = u.y, m12 = u.z, m13 = -Vector3.Dot(u, p),
                    m20 = -f.x, m21 = -f.y, m22 = -f.z, m23 = Vector3.Dot(f, p),
                    m33 = 1,
                };
            }
        }

        /// <summary>Sends the camera's render messages to the scripts on its object, with current set to it.</summary>
        public void Render()
        {
            var previous = current;
            current = this;
            foreach (var message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
            current = previous;
        }
    }

    public class Projector : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public Material material { get; set; }
    }

    public static class GL
    {
        /// <summary>The stand-in follows OpenGL conventions, where the GPU matrix is the camera's own.</summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) { return proj; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        public Material(Shader shader) { }
        public void SetMatrix(string name, Matrix4x4 value) { _matrices[name] = value; }
        public Matrix4x4 GetMatrix(string name) { return _matrices.TryGetValue(name, out var m) ? m : Matrix4x4.identity; }
        public void SetTexture(string name, Texture value) { _textures[name] = value; }
        public Texture GetTexture(string name) { return _textures.TryGetValue(name, out var t) ? t : null; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
        public bool isPowerOfTwo { get; set; }
    }

    /// <summary>Nothing is rendered here, so a texture's pixels are always blank.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A real PNG of the blank 8-bit RGBA image: each row a filter byte, then its pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(new byte[height * (1 + width * 4)]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads the size of a PNG image; its pixels start blank.</summary>
        internal static Texture2D FromPng(byte[] png)
        {
            int w = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            int h = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            return new Texture2D(w, h);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, ~crc);
            s.Write(tail);
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount { get { return vertices.Length; } }
        public bool isReadable { get; private set; } = true;
        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable) isReadable = false;
        }
    }

    public static class Gizmos
    {
        /// <summary>What was drawn, one line a call, in order.</summary>
        public static readonly List<string> calls = new List<string>();
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { calls.Add(string.Format("DrawSphere {0} {1} {2}", center, radius, color)); }
        public static void DrawLine(Vector3 from, Vector3 to) { calls.Add(string.Format("DrawLine {0} {1} {2}", from, to, color)); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    /// <summary>The stand-in has no physics scene: rays hit nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public class Collider : Component { }
    public class Collision { }
    public class AudioClip : Object { }
    public class Font : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>No Unity asset bundle can be read here (WWW.assetBundle is null), so a bundle holds no assets.</summary>
    public class AssetBundle : Object
    {
        public Object mainAsset { get { return null; } }
        public Object LoadAsset(string name) { return null; }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>
    /// Loads from Application.dataPath + "/Resources": "path.prefab" is a view, "path.png" a Texture2D,
    /// "path.txt" a TextAsset. A view is plain text, one line a child: "child/path: Component, Component"
    /// ("." is the view's root; blank lines and lines starting with '#' are skipped). Components are
    /// found by their class name. A loaded view is an asset: Object.Instantiate puts a copy in the scene.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            var file = Path.Combine(Application.dataPath, "Resources", path);
            Object asset;
            if (!_cache.TryGetValue(file, out asset))
            {
                if (File.Exists(file + ".prefab")) asset = LoadView(Path.GetFileName(path), File.ReadAllLines(file + ".prefab"));
                else if (File.Exists(file + ".png")) asset = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
                else if (File.Exists(file + ".txt")) asset = new TextAsset(File.ReadAllText(file + ".txt"));
                if (asset == null) return null;
                asset.name = Path.GetFileName(path);
                _cache[file] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static GameObject LoadView(string name, string[] lines)
        {
            var root = new GameObject(name, true);
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split(new[] { ':' }, 2);
                var go = root;
                if (parts[0].Trim() != ".")
                    foreach (var step in parts[0].Trim().Split('/'))
                    {
                        var t = go.transform.Find(step);
                        if (t == null)
                        {
                            var child = new GameObject(step, true);
                            child.transform.parent = go.transform;
                            t = child.transform;
                        }
                        go = t.gameObject;
                    }
                if (parts.Length < 2) continue;
                foreach (var comp in parts[1].Split(',').Select(c => c.Trim()).Where(c => c.Length > 0))
                    go.AddComponent(FindComponentType(comp));
            }
            return root;
        }

        static Type FindComponentType(string name)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            if (type == null) throw new ArgumentException("view component not found: " + name);
            return type;
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>A real request: http(s) GET, or POST of a form; file:// reads the file. Done when the answer is in.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient();
        readonly Task<(byte[] bytes, string error)> _task;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            _task = Fetch(url, form);
        }

        public bool isDone { get { return _task.IsCompleted; } }
        public string error { get { return isDone ? _task.Result.error : null; } }
        public byte[] bytes { get { return isDone && _task.Result.bytes != null ? _task.Result.bytes : new byte[0]; } }
        public AssetBundle assetBundle { get { return null; } }
        public void Dispose() { }

        static async Task<(byte[], string)> Fetch(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://"))
                    return (await File.ReadAllBytesAsync(new Uri(url).LocalPath), null);
                var request = form == null ? new HttpRequestMessage(HttpMethod.Get, url)
                    : new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) };
                using (var response = await _client.SendAsync(request))
                {
                    var body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) return (body, string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase));
                    return (body, null);
                }
            }
            catch (Exception e)
            {
                return (null, e.InnerException != null ? e.InnerException.Message : e.Message);
            }
        }
    }
}
