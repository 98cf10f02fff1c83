// Stand-in for the Unity engine (UnityEngine.dll): IMGUI, uGUI and the event system, without drawing.
// Unity is not rebuilt here. GUI records what the last OnGUI drew, and a click the host makes by the
// text shown reaches the matching Button or Toggle on the next OnGUI. uGUI components hold their text,
// texture and click listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public bool wordWrap;
        public Vector2 contentOffset;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor };
            alignment = other.alignment;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            contentOffset = other.contentOffset;
        }

        /// <summary>A fixed-pitch estimate: 0.6 of the font size a character, 1.3 a line (size 14 by default).</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 14;
            var lines = (content.text ?? string.Empty).Split('\n');
            return new Vector2(lines.Max(l => l.Length) * size * 0.6f, lines.Length * size * 1.3f);
        }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle label = new GUIStyle();
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public static class GUI
    {
        static List<string> _drawing = new List<string>();
        static List<Rect> _drawing_buttons = new List<Rect>();
        static string _pending_click;

        public static GUISkin skin { get; set; }
        /// <summary>What the last OnGUI drew, in order: "label: T", "button: T", "toggle [x]: T".</summary>
        public static IList<string> shown { get; private set; } = new List<string>();
        /// <summary>Where the last OnGUI drew its buttons, in order.</summary>
        public static IList<Rect> button_rects { get; private set; } = new List<Rect>();

        /// <summary>The Button or Toggle showing this text answers it on the next OnGUI.</summary>
        public static void Click(string text) { _pending_click = text; }

        internal static void BeginFrame()
        {
            _drawing = new List<string>();
            _drawing_buttons = new List<Rect>();
        }
        internal static void EndFrame()
        {
            shown = _drawing;
            button_rects = _drawing_buttons;
            _pending_click = null;
        }

        static bool Clicked(string text)
        {
            if (_pending_click == null || _pending_click != text) return false;
            _pending_click = null;
            return true;
        }

        public static void Label(Rect position, string text) { _drawing.Add("label: " + text); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }
        public static bool Button(Rect position, string text)
        {
            _drawing.Add("button: " + text);
            _drawing_buttons.Add(position);
            return Clicked(text);
        }
        public static bool Toggle(Rect position, bool value, string text)
        {
            if (Clicked(text)) value = !value;
            _drawing.Add((value ? "toggle [x]: " : "toggle [ ]: ") + text);
            return value;
        }
    }

    public class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        internal static void SendWillRenderCanvases()
        {
            var handler = willRenderCanvases;
            if (handler != null) handler();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void Invoke()
        {
            foreach (var call in _listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
        /// <summary>Nothing is drawn here, so no glyph textures are built.</summary>
        public static void RegisterFont(Font font) { }
        public static void HandleFontTextureRebuild() { }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>Nothing is drawn here, so canvases have nothing to rebuild.</summary>
    public class CanvasUpdateRegistry
    {
        public static CanvasUpdateRegistry instance { get; } = new CanvasUpdateRegistry();
        public void DisableAutoUpdate() { }
        public void PerformUpdate() { }
    }
}

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class BaseInputModule : MonoBehaviour { }

    /// <summary>BaseEventData is the project's own, so the event is taken as an object.</summary>
    public class EventSystem : MonoBehaviour
    {
        public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected, object pointer) { currentSelectedGameObject = selected; }
    }
}
