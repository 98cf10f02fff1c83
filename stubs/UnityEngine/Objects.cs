// Stand-in for the Unity engine (UnityEngine.dll): the object model. Unity is not rebuilt here; this
// plain replacement holds the GameObject hierarchy and its components and delivers their messages by
// reflection, as Unity does, so that the project's code runs. Only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int _next_id;
        readonly int _id = ++_next_id;
        internal bool _destroyed;
        string _name;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return _id; }
        public override string ToString() { return string.Format("{0} ({1})", name, GetType().FullName); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return _id; }

        /// <summary>
        /// This stub destroys at once, whereas Unity defers Destroy until the end of the current
        /// frame, leaving the object usable until then.
        /// </summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj._destroyed = true;
        }
        /// <summary>
        /// This does nothing here; in Unity it keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Clones a GameObject tree, a prefab say, into the scene.</summary>
        public static Object Instantiate(Object original) { return GameObject.Clone((GameObject)original, null); }

        internal static void CopyFields(object src, object dst, Type stop)
        {
            for (var t = src.GetType(); t != null && t != stop; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(src);
                    // Events are never shared between a prefab and its copies.
                    if (v is Events.UnityEvent) v = Activator.CreateInstance(v.GetType());
                    // References are copied as they stand, so a field that points into the source
                    // tree still points there; Unity's Instantiate remaps such references to the
                    // copies. For a MonoBehaviour the walk stops before Behaviour, so enabled is
                    // not copied and the copy starts enabled, while Unity keeps the source's
                    // enabled state.
                    f.SetValue(dst, v);
                }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.components)
                    if (c is T t && !(c is Behaviour b && !b.enabled)) list.Add(t);
            }
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// No Awake or OnEnable is sent here, unlike Unity, which sends both when it creates a
        /// ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject of the scene (prefab assets loaded by Resources are not in it).</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool is_asset;
        bool _active_self = true;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            is_asset = asset;
            var t = new Transform();
            t._game_object = this;
            components.Add(t);
            if (!asset) scene.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeInHierarchy
        {
            get { return !is_asset && !_destroyed && _active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Sends OnEnable or OnDisable to the behaviours whose active state changes.</summary>
        public void SetActive(bool value)
        {
            if (value == _active_self) return;
            bool was = activeInHierarchy;
            _active_self = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        void Propagate(bool on)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && b.enabled) b.Activate(on);
            foreach (var child in transform.children.ToArray())
                if (child.gameObject._active_self) child.gameObject.Propagate(on);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponent(type, null); }

        /// <summary>Adds required components first; Awake and OnEnable run when the object is active.</summary>
        internal Component AddComponent(Type type, Component copy_of)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            if (copy_of != null) CopyFields(copy_of, c, typeof(MonoBehaviour).IsAssignableFrom(type) ? typeof(MonoBehaviour) : typeof(Component));
            c._game_object = this;
            components.Add(c);
            // Only enabled behaviours are activated, so a disabled MonoBehaviour gets no Awake
            // while its object is active; Unity runs Awake on disabled scripts too.
            if (c is Behaviour b && b.enabled && activeInHierarchy) b.Activate(true);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && b.enabled && activeInHierarchy) b.Activate(false);
            if (c is MonoBehaviour mb && mb._awoken) PlayerLoop.Invoke(mb, "OnDestroy");
            components.Remove(c);
            c._destroyed = true;
        }

        internal void DestroyTree()
        {
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in components.ToArray()) if (!(c is Transform)) RemoveComponent(c);
            transform.parent = null;
            scene.Remove(this);
            _destroyed = true;
            transform._destroyed = true;
        }

        internal static GameObject Clone(GameObject src, Transform parent)
        {
            // The copy keeps the source's name, whereas Unity's Instantiate appends "(Clone)".
            var go = new GameObject(src.name);
            go._active_self = src._active_self;
            go.transform.parent = parent;
            go.transform.position = src.transform.position;
            go.transform.rotation = src.transform.rotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components) if (!(c is Transform)) go.AddComponent(c.GetType(), c);
            foreach (var child in src.transform.children) Clone(child.gameObject, go.transform);
            return go;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive)
        {
            if (!inactive && !go._active_self) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, list, inactive);
        }

        /// <summary>Calls the named method (private ones too) on every component of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            for (var t = transform; t != null; t = t.parent) found |= t.gameObject.Deliver(methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
        }

        bool Deliver(string methodName, object value)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                found |= PlayerLoop.Invoke(c, methodName, value);
            return found;
        }

        /// <summary>A path with '/' is looked up from a root object; a plain name matches any active object.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (parts.Length == 1 && go.name == name) return go;
                if (parts.Length == 2 && go.transform.parent == null && go.name == parts[0])
                {
                    var t = go.transform.Find(parts[1]);
                    if (t != null) return t.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _game_object;
        public GameObject gameObject { get { return _game_object; } }
        public Transform transform { get { return _game_object.transform; } }
        public override string name { get { return _game_object.name; } set { _game_object.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessageUpwards(methodName, value, options);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Poses are kept in world space; a parent's motion does not move its children.</summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public void SetParent(Transform p)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) Activate(value);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
        internal virtual void Activate(bool on) { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;
        public bool useGUILayout { get; set; } = true;

        internal override void Activate(bool on)
        {
            if (on && !_awoken)
            {
                _awoken = true;
                PlayerLoop.Invoke(this, "Awake");
            }
            PlayerLoop.Invoke(this, on ? "OnEnable" : "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal bool done;
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
