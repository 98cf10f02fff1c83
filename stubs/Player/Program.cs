// Stand-in for the host's part of the Unity player: what the game's scene does at start (the "Main"
// object with Main, Config and DefaultSdk), then the frame loop. Unity is not rebuilt; actions come
// from standard input, one a line, and the log and the screen go to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Options: --data DIR (persistent data), --streaming DIR, --editor. Actions: click TEXT,
        /// type NAME TEXT, copy TEXT, wait N, quit.
        /// </summary>
        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data") Application.persistentDataPath = Path.GetFullPath(args[++i]);
                else if (args[i] == "--streaming") Application.streamingAssetsPath = Path.GetFullPath(args[++i]);
                else if (args[i] == "--editor") Application.isEditor = true;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            Application.logMessageReceived += (text, stack, type) =>
                Console.WriteLine(type == LogType.Log ? text : string.Format("[{0}] {1}{2}", type, text, type == LogType.Exception ? "\n" + stack : ""));

            var actions = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) actions.Add(line);
                actions.Add("quit");
            }) { IsBackground = true }.Start();

            var main = CreateMain();
            string last_screen = null;
            int wait = 0;
            while (!Application.quit_requested)
            {
                var started = DateTime.Now;
                PlayerLoop.RunFrame();
                var screen = string.Join("\n", DescribeScreen());
                if (screen != last_screen) Console.WriteLine("--- screen ---\n" + screen + "\n---");
                last_screen = screen;

                string action;
                if (wait > 0) wait--;
                else if (actions.TryTake(out action))
                {
                    var words = action.Trim().Split(new[] { ' ' }, 2);
                    var rest = words.Length > 1 ? words[1] : string.Empty;
                    if (words[0] == "quit") break;
                    if (words[0] == "wait") wait = int.Parse(rest);
                    else if (words[0] == "copy") GUIUtility.systemCopyBuffer = rest;
                    else if (words[0] == "click") Click(rest);
                    else if (words[0] == "type") TypeText(rest);
                    else if (words[0].Length > 0) Console.WriteLine("unknown action: " + action);
                }
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                var rest_ms = 1000 / rate - (int)(DateTime.Now - started).TotalMilliseconds;
                if (rest_ms > 0) Thread.Sleep(rest_ms);
            }
            main.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
            return 0;
        }

        /// <summary>
        /// The scene's "Main" object, as the game's scene holds it.
        /// </summary>
        public static GameObject CreateMain()
        {
            var go = new GameObject("Main");
            var main = go.AddComponent(System.Type.GetType("Main, Assembly-CSharp"));
            main.GetType().GetField("skin").SetValue(main, ScriptableObject.CreateInstance<GUISkin>());
            go.AddComponent<Config>();
            go.AddComponent<DefaultSdk>();
            return go;
        }

        /// <summary>
        /// What the last OnGUI drew (a repeated line once), then the texts of the active UI objects.
        /// </summary>
        public static List<string> DescribeScreen()
        {
            var lines = new List<string>();
            foreach (var item in GUI.shown)
                if (lines.Count == 0 || lines[lines.Count - 1] != item) lines.Add(item);
            foreach (var text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
                if (text.text.Length > 0) lines.Add(string.Format("ui {0}: {1}", text.transform.parent == null ? text.name : text.transform.parent.name + "/" + text.name, text.text));
            foreach (var input in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>())
                lines.Add(string.Format("ui {0}: [{1}]", input.name, input.text));
            foreach (var button in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>())
                lines.Add(string.Format("ui button: {0}", button.name));
            return lines;
        }

        /// <summary>
        /// A uGUI Button by its object's name, else an IMGUI button or toggle by its text.
        /// </summary>
        public static void Click(string text)
        {
            var button = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().FirstOrDefault(b => b.name == text);
            if (button != null) button.onClick.Invoke();
            else GUI.Click(text);
        }

        static void TypeText(string rest)
        {
            var words = rest.Split(new[] { ' ' }, 2);
            var input = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>().FirstOrDefault(i => i.name == words[0]);
            if (input != null) input.text = words.Length > 1 ? words[1] : string.Empty;
        }
    }
}
