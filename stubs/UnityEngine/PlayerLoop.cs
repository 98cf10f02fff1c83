// Stand-in for the Unity engine (UnityEngine.dll): the frame loop, time, logging and what the host
// sets (paths, screen). Unity is not rebuilt here; the player or a test plays the host and calls
// PlayerLoop.RunFrame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// One RunFrame is one frame: Start for new behaviours, FixedUpdate, Update, coroutine steps,
    /// LateUpdate, the canvases, then OnGUI. An exception from a message is logged and the frame goes on.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.time += Time.deltaTime;

            foreach (var b in Behaviours())
                if (!b._started && b.isActiveAndEnabled)
                {
                    b._started = true;
                    Invoke(b, "Start");
                }
            Send("FixedUpdate");
            Send("Update");
            foreach (var co in coroutines.ToArray())
                if (co.owner.isActiveAndEnabled) Step(co);
            coroutines.RemoveAll(c => c.done || c.owner == null);
            Send("LateUpdate");
            Canvas.SendWillRenderCanvases();
            GUI.BeginFrame();
            Send("OnGUI");
            GUI.EndFrame();
        }

        /// <summary>Destroys every object and resets time, so that a new scene starts clean.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.scene.ToArray()) if (go.transform.parent == null) Object.DestroyImmediate(go);
            coroutines.Clear();
            Time.frameCount = 0;
            Time.time = 0;
        }

        static MonoBehaviour[] Behaviours()
        {
            return GameObject.scene.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
        }

        static void Send(string message)
        {
            foreach (var b in Behaviours())
                if (b._started && b.isActiveAndEnabled) Invoke(b, message);
        }

        /// <summary>Calls the named method, public or not, with the value when it takes one.</summary>
        internal static bool Invoke(object target, string name, object value = null)
        {
            var type = target.GetType();
            MethodInfo m;
            if (!_methods.TryGetValue((type, name), out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                _methods[(type, name)] = m;
            }
            if (m == null) return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        /// <summary>Runs to the next yield: null waits a frame, a WWW until it is done, a Coroutine until it ends.</summary>
        static void Step(Coroutine co)
        {
            if (co.waiting is WWW www && !www.isDone) return;
            if (co.waiting is Coroutine other && !other.done) return;
            co.waiting = null;
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WWW || y is Coroutine) co.waiting = y;
                return;
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Application.Report(Convert.ToString(message), string.Empty, LogType.Log); }
        public static void LogError(object message) { Application.Report(Convert.ToString(message), string.Empty, LogType.Error); }
        public static void LogException(Exception exception)
        {
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }
    }

    /// <summary>The host sets the paths, isEditor and the screen; Unity's own values are read-only.</summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/');
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity_persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isEditor { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by Quit; the host ends the program when it sees it.</summary>
        public static bool quit_requested { get; set; }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        /// <summary>No browser here: the request is logged, as the device would show it.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { quit_requested = true; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var key = Environment.MachineName + "/" + Environment.UserName;
                var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(key));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public enum KeyCode { None = 0, A = 97 }

    /// <summary>No keyboard is attached to the stand-in: no key is ever held.</summary>
    public static class Input
    {
        public static bool GetKey(KeyCode key) { return false; }
    }

    /// <summary>No Android runtime exists here: creating a Java object fails, as off a device.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("AndroidJavaObject: no Android runtime for " + className);
        }
        public void Call(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
