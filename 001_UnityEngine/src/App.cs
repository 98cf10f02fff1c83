/*
 * Holds process-wide game state and relays each Unity lifecycle callback from one MonoBehaviour to
 * static events. InitEngine must run first: it sets main and skin, enables file logging, loads
 * prefs, reads the Config and DefaultSdk components from main's GameObject, shows the full-screen
 * panel and applies the config's log switches. Each frame, FireUpdate advances counters, time,
 * tasks and prefs saving before raising UpdateEvent, and FireOnGUI draws the loading text and
 * version between its two GUI events. Every Fire method passes exceptions to
 * MyExpception.HandleException and rethrows only when that returns false. AppLoader keeps version
 * ini data and shows one reused error panel.
 */
using UnityEngine;
using System.IO;

using UInput = UnityEngine.Input;
using System;
using DORDADEX.Framework;

public static class App
{
    /// <summary>
    /// 所有的主消息对象.
    /// </summary>
    public static MonoBehaviour main;
    public static GUISkin skin;
    /// <summary>
    /// Read from main's GameObject in InitEngine; UpdateConfig copies its log flags every frame and
    /// does nothing while it is null.
    /// </summary>
    public static Config config;
    public static DefaultSdk sdk;

    /// <summary>
    /// 全屏立刻显示界面.
    /// </summary>
    public static FullScreenPanel full_screen_panel = null;
    
    /// <summary>
    /// Incremented once per MyUpdate, so only on frames that reach FireUpdate; nothing here resets
    /// it.
    /// </summary>
    public static int UpdateCount = 0;
    public static int FixedUpdateCount = 0;
    
    /// <summary>
    /// These hold the last flag passed to the matching Fire method and are set before the event is
    /// raised, so handlers can already read the new value.
    /// </summary>
    public static bool IsPause;
    public static bool IsFocus;
    public static bool IsQuit;
    
    /// <summary>
    /// test 1.69
    /// </summary>
    public static bool is_test_169 = false;
    /// <summary>
    /// 当前是否是基础模式.
    /// </summary>
    public static bool is_dbg_base = false;

    /// <summary>
    /// 默认的错误消息(断网,error protocal等).
    /// </summary>
    static string _error_msg = null;

    /// <summary>
    /// 绘阿里默认的加载界面文本显示
    /// </summary>
    public static string DefaultLoadingMessage = null;

    /// <summary>
    /// 是否绘制默认的加载界面.
    /// </summary>
    public static bool DefaultLoadingEnabled = true;

    /// <summary>
    /// 是否绘制版本提示.
    /// </summary>
    public static bool NeedDrawVersion = true;
    
    /// <summary>
    /// 是否是debug模式。
    /// </summary>
    public static bool is_debug = false;
    
    /// <summary>
    /// 是否编辑器模式(注意不是debug模式,debug模式不一定是编辑器, 编辑器模式也不一定是debug模式)
    /// </summary>
    public static bool is_editor = false;

    /// <summary>
    /// 是否进行调试信息输出.
    /// </summary>
    public static bool is_profile = false;
    
    /// <summary>
    /// 所有的主循环处理事件.
    /// </summary>
    public static event Action UpdateEvent;
    public static event Action LateUpdateEvent;
    /// <summary>
    /// LateUpdateEvent2 runs before and LateUpdateEvent3 after the manual canvas update in
    /// FireLateUpdate2, because InitEngine turns off the automatic one.
    /// </summary>
    public static event Action LateUpdateEvent2;
    public static event Action LateUpdateEvent3;
    public static event Action FixedUpdateEvent;
    /// <summary>
    /// OnGUIEvent draws beneath the loading text and version and OnGUIEvent2 above them, since
    /// FireOnGUI draws in that order.
    /// </summary>
    public static event Action OnGUIEvent;
    public static event Action OnGUIEvent2;
    public static event Action OnAppQuitEvent;
    public static event Action<bool> OnApplicationFocusEvent;
    public static event Action<bool> OnApplicationPauseEvent;
    public static event Action OnAppLowMemory;

    /// <summary>
    /// ShowLoadError falls back to this when the caller passes no message; it stays null until
    /// something sets it.
    /// </summary>
    public static string DefaultErrorMessage
    {
        get { return _error_msg; }
        set { _error_msg = value; }
    }

    /// <summary>
    /// 初始化引擎.
    /// </summary>
    internal static void InitEngine(MonoBehaviour main, GUISkin skin)
    {
        // Logs go to persistentDataPath/logs, created if absent, returned without a trailing
        // slash.
        string logs_dir = GetLocalSavePath("logs", false);
        Log.EnableLog2File(logs_dir);
        Log.EnableState = true;
        Log.EnableMem = true;

        ScreenUtils0.OptimizeResolution();

        App.main = main;
        App.skin = skin;
        UnityEngine.UI.Text.RegisterFont(skin.font);
        UnityEngine.UI.Text.HandleFontTextureRebuild();

        // Turns off GUILayout for main's OnGUI; the system UI here only uses fixed-rect GUI.Label
        // calls.
        main.useGUILayout = false;
        UnityEngine.Object.DontDestroyOnLoad(main.gameObject);
        // FrameTime.StartFrame reads this rate again on every MyUpdate.
        Application.targetFrameRate = 30;
        Application.logMessageReceived += MyExpception.OnLogCallback;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // 更新绘制尺寸.
        GUIScale.UpdateScale(Screen.width, Screen.height);

        // 优先加载喜好设置.
        string prefs_file = Path.Combine(App.GetLocalSavePath(), "prefs.ini");
        // Prefs load before Config and the SDK are read; after this, MyUpdate calls
        // MyPlayerPrefs.Save each frame.
        MyPlayerPrefs.Load(prefs_file);

        config = main.GetComponent<Config>();
        sdk = main.GetComponent<DefaultSdk>();

        // Needs the DefaultSdk component on main; DrawVersion later reads its version string
        // through BuilderConfig.
        BuilderConfig.Set(sdk.GetBuilderConfig());

        mygui2.UIChain.Init();
        // From here canvases are only rebuilt when FireLateUpdate2 calls PerformUpdate.
        UnityEngine.UI.CanvasUpdateRegistry.instance.DisableAutoUpdate();
        // 初始化系统的当前时间.
        AppTime.Update();
        // A repeated InitEngine reuses the existing panel; DrawSystemUI hides it once
        // DefaultLoadingEnabled turns false.
        if (full_screen_panel == null)
        {
            full_screen_panel = new FullScreenPanel();
        }
        full_screen_panel.Show();
        
        LocalLang.Load();
        config.LoadConfig();
        // Applies the loaded log switches at once instead of waiting for the first frame.
        UpdateConfig();
    }

    // 该方法在lua中被调用.
    public static void HideFullPanel()
    {
        if (full_screen_panel != null) full_screen_panel.Hide();
    }

    public static void OnLowMemory()
    {
        if (null != OnAppLowMemory)
        {
            OnAppLowMemory();
        }
    }
	
	/// <summary>
    /// 获得文件保存目录，目录名不支持带有路径（如"/"）。
    /// </summary>
    public static string GetLocalSavePath(string dir_name = null, bool end_with_separator_char = false)
    {
        // Example: dir_name "logs" with end false gives persistentDataPath combined with "logs",
        // creating that directory if it is missing.
        string path = Application.persistentDataPath;
        if (!string.IsNullOrEmpty(dir_name))
        {
            path = Path.Combine(path, dir_name);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        // Only a trailing '/' is checked; TrimEnd removes every trailing '/', and other separators
        // are left alone.
        bool endswith = path.EndsWith("/");
        if (end_with_separator_char && !endswith) path = path + "/";
        else if (!end_with_separator_char && endswith) path = path.TrimEnd('/');
        return path;
    }

    static string _asset_path;
    /// <summary>
    /// 获得资源路径.
    /// </summary>
    public static string GetAssetPath()
    {
        // Computed once: "assets/" combines to a path ending in '/', which GetLocalSavePath trims,
        // so the cached path has no trailing slash.
        if (_asset_path == null)
        {
            string p = "assets/";
            _asset_path = GetLocalSavePath(p);
        }
        return _asset_path;
    }

    /// <summary>
    /// 根据config.cs更新具体的内容.
    /// </summary>
    public static void UpdateConfig()
    {
        // Runs from InitEngine and from every MyUpdate, so edits to the Config component's log
        // fields take effect on the next frame.
        if (config == null)
        {
            return;
        }
        Log.EnableInfo = config.log_enable_info;
        Log.EnableState = config.log_enable_state;
        Log.EnableNet = config.log_enable_net;
        Log.EnableMem = config.log_enable_mem;
        WWWLoader.EnableInfo = config.log_enable_www;
    }

    /// <summary>
    /// The framework's own per-frame work runs before subscribers, so they see the updated time and
    /// tasks.
    /// </summary>
    internal static void FireUpdate()
    {
        try
        {
            MyUpdate();
            if (UpdateEvent != null) UpdateEvent();
        }
        catch (Exception e)
        {
            // A true result swallows the exception and skips any handlers not yet run this frame;
            // a false result rethrows with the original stack.
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireFixedUpdate()
    {
        try
        {
            MyFixedUpdate();
            if (FixedUpdateEvent != null) FixedUpdateEvent();
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireLateUpdate()
    {
        try
        {
            if (LateUpdateEvent != null) LateUpdateEvent();
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireLateUpdate2()
    {
        try
        {
            if (LateUpdateEvent2 != null) LateUpdateEvent2();
            UnityEngine.UI.CanvasUpdateRegistry.instance.PerformUpdate();
            if (LateUpdateEvent3 != null) LateUpdateEvent3();
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireOnGUI()
    {
        try
        {
            // Set on every pass so the App skin is active before any subscriber draws.
            GUI.skin = skin;
            if (OnGUIEvent != null) OnGUIEvent();
            DrawSystemUI();
            if (OnGUIEvent2 != null) OnGUIEvent2();
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireOnApplicationQuit()
    {
        try
        {
            IsQuit = true;
            if (OnAppQuitEvent != null) OnAppQuitEvent();
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireOnApplicationFocus(bool flag)
    {
        try
        {
            IsFocus = flag;
            if (OnApplicationFocusEvent != null) OnApplicationFocusEvent(flag);
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    internal static void FireOnApplicationPause(bool flag)
    {
        try
        {
            IsPause = flag;
            if (OnApplicationPauseEvent != null) OnApplicationPauseEvent(flag);
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    static void MyUpdate()
    {
        UpdateCount++;
        AppTime.Update();
        FrameTime.StartFrame(Application.targetFrameRate);
        // Called every frame; whether anything is written is left to MyPlayerPrefs.
        MyPlayerPrefs.Save();
        // Tasks get elapsed game time in whole milliseconds, e.g. Time.time 2.5 s gives 2500.
        Task.UpdateAll((int)(Time.time * 1000));

        UpdateConfig();
    }

    /// <summary>
    /// FixedUpdate处理.
    /// </summary>
    static void MyFixedUpdate()
    {
        FixedUpdateCount++;
    }

    static GUIStyle _loading_style;
    static GUIStyle _loading_style2;
    static Texture2D _loading_tex;
    static Texture2D _loading_role;
    /// <summary>
    /// While DefaultLoadingEnabled is true, draws the health text (with DefaultLoadingMessage on a
    /// line above it when set); once it is false, hides a still-visible full-screen panel.
    /// </summary>
    static void DrawSystemUI()
    {
        if (DefaultLoadingEnabled)
        {
            string msg = LocalLang.txt_health_game;
            if (!string.IsNullOrEmpty(DefaultLoadingMessage)) msg = DefaultLoadingMessage + "\n" + msg;
            // Styles are built once, so the font size uses the GUIScale value from the first draw.
            if (_loading_style == null)
            {
                _loading_style = new GUIStyle();
                _loading_style.normal.textColor = Color.white;
                _loading_style.alignment = TextAnchor.LowerCenter;
                _loading_style.fontSize = GUIScale.Scale(24);
                _loading_style.wordWrap = true;
                _loading_style2 = new GUIStyle(_loading_style);
                _loading_style2.normal.textColor = Color.black;
                // The black copy is offset one pixel and drawn first, giving the white text a drop
                // shadow.
                _loading_style2.contentOffset = new Vector2(1, 1);
            }
            // Leaves a scaled bottom margin; if Scale(20) returns 20 on a 720-pixel-high screen,
            // the rect is 700 high and the text sits on its lower edge.
            Rect ph_rect = new Rect(0, 0, Screen.width, Screen.height - GUIScale.Scale(20));
            GUI.Label(ph_rect, msg, _loading_style2);
            GUI.Label(ph_rect, msg, _loading_style);
        }
        else if (full_screen_panel != null && full_screen_panel.Visible)
        {
            full_screen_panel.Hide();
        }

        if (NeedDrawVersion) DrawVersion();
    }

	/// <summary>
	/// -1 never matches a real font size, so the first DrawVersion always measures the text.
	/// </summary>
	static int _ver_fs = -1;
	static Rect _ver_rc;

    static void DrawVersion()
    {
        // 绘制版本信息.
        string version = BuilderConfig.GetVersionAndLianYunShort();
        GUIStyle style = App.skin.label;
        // The rect is measured again only when the label font size changes; a new version string
        // or screen height alone keeps the cached rect.
        if (_ver_fs != style.fontSize)
        {
            // 绘制文字.
            Vector2 msg_size = style.CalcSize(new GUIContent(version));
            _ver_fs = style.fontSize;
            // Puts the label flush with the screen's bottom-left corner.
            _ver_rc = new Rect(0, Screen.height - msg_size.y, msg_size.x, msg_size.y);
        }
        GUI.Label(_ver_rc, version);
    }
}


/// <summary>
/// Holds the version file contents for loading and a single shared error panel.
/// </summary>
public static class AppLoader
{
    /// <summary>
    /// 本地version.ini文件内容.
    /// </summary>
    public static LocalIniFile local_version_info;
    /// <summary>
    /// 下载的远端version1.ini文件的内容. 没有資源更新的版本.
    /// </summary>
    public static RemoteIniFile remote_version_info;
    /// <summary>
    /// 下载的远端version2.ini文件的内容, 存放对应的资源下载信息.
    /// </summary>
    public static RemoteIniFile remote_version_info2;

    /// <summary>
    /// 简单的错误消息显示.
    /// </summary>
    static ErrorMsgPanel _simple_alert;

    /// <summary>
    /// 加载本地的配置文件.
    /// </summary>
    public static void LoadLocalConfig()
    {
        // 读取本地版本配置.
        if (Application.isEditor && File.Exists("config.txt"))
        {
            // Only in the editor, and only a config.txt in the working directory, is parsed as
            // startup parameters.
            string text = File.ReadAllText("config.txt");
            if (text != null)
                Config.ParseStartupParams(text);
        }
    }

    /// <summary>
    /// 显示加载错误.
    /// </summary>
    public static void ShowLoadError(Action callback, string error = "")
    {
        // The panel is created once and reused; later calls replace its message and callback, and
        // Show runs only if it is hidden.
        if (_simple_alert == null)
        {
            _simple_alert = new ErrorMsgPanel();
        }
        // A null or empty error falls back to App.DefaultErrorMessage.
        _simple_alert.SetErrorMsg(string.IsNullOrEmpty(error) ? App.DefaultErrorMessage : error, callback);
        if (!_simple_alert.IsShow) _simple_alert.Show();
    }
}
