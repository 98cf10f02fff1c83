/*
 * Builds UI panels from views loaded through Resources and parented under one Canvas root. It also
 * tracks which panels are shown, so that modal ones can block clicks. UIChain.Init must run before
 * the first Show, because Show parents each new view under UIChain.root. The first Show
 * instantiates the view, wires every Button in it (inactive ones too) to Click with that button's
 * name, and calls OnInit; later Shows only reactivate the view and call OnShow. Hide destroys the
 * view, so the next Show builds it again and OnInit runs again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace mygui2
{
    public enum ShowMode
    {
        Normal,
        /// <summary>
        /// While it shows, panels under it get no clicks.
        /// </summary>
        Modal,
    }

    /// <summary>
    /// 界面的根节点, 以及正在显示的面板.
    /// </summary>
    public static class UIChain
    {
        public static GameObject root;
        internal static readonly List<SimplePanel> shown = new List<SimplePanel>();

        public static void Init()
        {
            // This is Unity's object comparison, so a root that was destroyed counts as missing
            // and a new one is built.
            if (root != null)
                return;
            root = new GameObject("UIChain");
            root.AddComponent<Canvas>();
            Object.DontDestroyOnLoad(root);
        }
    }

    /// <summary>
    /// 由 Resources 中的视图构成的面板. The view is made by the first Show and destroyed by Hide; each
    /// Button in it reports its name to OnClick.
    /// </summary>
    public class SimplePanel
    {
        protected int _depth;
        protected ShowMode _show_mode = ShowMode.Normal;
        readonly string _view_path;
        GameObject _go;

        public SimplePanel(string view_path)
        {
            _view_path = view_path;
        }

        bool _is_show;

        /// <summary>
        /// Shown and its view still there.
        /// </summary>
        public bool IsShow
        {
            get { return _is_show && _go != null; }
        }

        public bool Visible
        {
            get { return _go != null && _go.activeInHierarchy; }
        }

        public void Show()
        {
            if (_go == null)
            {
                _go = Object.Instantiate(Resources.Load(_view_path)) as GameObject;
                _go.transform.SetParent(UIChain.root.transform);
                foreach (var btn in _go.GetComponentsInChildren<UnityEngine.UI.Button>(true))
                {
                    // The name is read once, while wiring, so renaming a button later does not
                    // change the id it reports.
                    var id = btn.name;
                    btn.onClick.AddListener(() => Click(id));
                }
                OnInit();
            }
            _go.SetActive(true);
            _is_show = true;
            // This check keeps shown free of duplicates when Show is called on a panel that is
            // already shown.
            if (!UIChain.shown.Contains(this))
                UIChain.shown.Add(this);
            OnShow();
        }

        public void Hide()
        {
            _is_show = false;
            // The panel leaves shown before the null test, so hiding a panel that was never shown
            // only clears its flag, and OnTerm runs only when a view was really destroyed.
            UIChain.shown.Remove(this);
            if (_go == null)
                return;
            Object.Destroy(_go);
            _go = null;
            // OnTerm runs after _go is cleared, so an override cannot reach the view through
            // FindChild here.
            OnTerm();
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnTerm()
        {
        }

        protected virtual void OnClick(string id)
        {
        }

        void Click(string id)
        {
            foreach (var panel in UIChain.shown)
            {
                // Depths compare strictly: a Modal panel at the same depth does not block, and a
                // panel never blocks its own clicks.
                if (panel.IsShow && panel._show_mode == ShowMode.Modal && panel._depth > _depth)
                    return;
            }
            OnClick(id);
        }

        public GameObject FindChild(string path)
        {
            var t = _go.transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        public T FindChild<T>(string path) where T : Component
        {
            var go = FindChild(path);
            return go == null ? null : go.GetComponent<T>();
        }

        public void SetText(string path, string text)
        {
            var label = FindChild<UnityEngine.UI.Text>(path);
            if (label != null)
                label.text = text;
        }
    }
}
