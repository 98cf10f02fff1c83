/*
 * Drives the game loader's startup. StartGetPlatformInfo settles the language id and, when
 * enabled, checks device activation with the server. It then fetches the platform list, lets the
 * user pick a platform if there are several, loads that platform's config and checks the app
 * version. Next it obtains the BaseMain type, either from code already loaded or from a GameBase
 * DLL read locally or downloaded, and starts it as an IGamePlugin. Each stage is a coroutine
 * started on the shared _task or chained through Task.Call, and most failures go through
 * SetErrorMsg, which shows an error with StartGetPlatformInfo as the retry action and queues a
 * network error report. GameLoaderModel holds the chosen platform, and the panel classes provide
 * the activation prompt, an error dialog and a splash screen that displays exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameLoaderControl
{
    /// <summary>
    /// Created only when the server reports no activation code. It is hidden and dropped after a
    /// successful activation, so the next check builds a fresh panel.
    /// </summary>
    private ActivationPanel _activation_panel;
    /// <summary>
    /// Pending error reports, created on the first ReportNetError call and drained in order by
    /// _SendReports.
    /// </summary>
    private Queue<ReportInfo> _rep_list;
    /// <summary>
    /// Runs _SendReports. ReportNetError starts it only when it is not already running, so at most
    /// one sender drains the queue.
    /// </summary>
    private Task _rep_task;

    /// <summary>
    /// One queued report: the target URL, the form fields to post, and a callback that runs only
    /// after the post succeeds.
    /// </summary>
    private class ReportInfo
    {
        public string url;
        public Hashtable data;
        public Action callback;
    }

    /// <summary>
    /// 游戏登陆器的数据模型
    /// </summary>
    public GameLoaderModel model = new GameLoaderModel();
    /// <summary>
    /// Shared by DoActivation and StartGetPlatformInfo to start the activation-check and activation
    /// coroutines.
    /// </summary>
    Task _task = new Task(true);

    /// <summary>
    /// 执行激活
    /// </summary>
    /// <param name="code">code.</param>
    public void DoActivation(string code)
    {
        // Called from ActivationPanel's OK button with the text the user entered.
        _task.Start(_DoActivation(code));
    }
    /// <summary>
    /// 检查激活状态,如已激活则直接开始游戏
    /// </summary>
    IEnumerator _CheckActivation()
    {
        // Activation is checked only when BuilderConfig.start is positive; otherwise control goes
        // straight to _StartPlatform.
        if (BuilderConfig.start > 0)
        {
            string check_url = string.Format("{0}/active_code.php?act=check", BuilderConfig.server_url);
            WWWForm form = new WWWForm();
            // The server identifies the device by Unity's device unique identifier, and
            // _DoActivation sends the same value, so check and activation refer to the same
            // device.
            form.AddField("guid", SystemInfo.deviceUniqueIdentifier);
            var loader = new WWWLoader(check_url, form: form);
            loader.max_retry = 2;
            loader.time_out = 5;

            while (!loader.IsDone)
            {
                yield return null;
            }

            // On a network failure the error dialog's retry action is StartGetPlatformInfo, which
            // rebuilds the config and runs this check again from the start.
            if (loader.HasError)
            {
                // 刷新失败,先开始游戏
                SetErrorMsg(loader, StartGetPlatformInfo);
                yield break;
            }

            var ht = MiniJSON.JsonDecode(loader.Text) as Hashtable;
            // A response without a non-empty "code" value means the device is not activated. The
            // flow stops at the modal panel, and only the panel's OK button, through DoActivation,
            // can resume it.
            if (!ht.ContainsKey("code") || string.IsNullOrEmpty(ht["code"].ToString()))
            {
                if (_activation_panel == null)
                {
                    _activation_panel = new ActivationPanel();
                }

                _activation_panel.Show();
                yield break;
            }
        }

        yield return Task.Call(_StartPlatform());
    }

    /// <summary>
    /// 执行激活
    /// </summary>
    /// <returns>The activation.</returns>
    /// <param name="code">Code.</param>
    IEnumerator _DoActivation(string code)
    {
        string active_url = string.Format("{0}/active_code.php?act=active", BuilderConfig.server_url);
        WWWForm form = new WWWForm();
        form.AddField("guid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("code", code);
        var loader = new WWWLoader(active_url, form: form);
        loader.max_retry = 2;
        loader.time_out = 5;

        while (!loader.IsDone)
        {
            yield return null;
        }

        if (loader.HasError)
        {
            // 激活失败,先开始游戏
            SetErrorMsg(loader, StartGetPlatformInfo);
            yield break;
        }

        var ht = MiniJSON.JsonDecode(loader.Text) as Hashtable;
        // The server signals a rejected code with "ret_msg". The message is logged and shown as a
        // toast, and the panel stays open so the user can try again.
        if (ht.ContainsKey("ret_msg"))
        {
            Debug.LogError(ht["ret_msg"].ToString());
            App.sdk.Call("ShowToast", ht["ret_msg"].ToString());
            yield break;
        }

        // The panel is hidden only after the server accepts the code; then loading continues
        // exactly as it does after a successful check.
        if (_activation_panel != null && _activation_panel.IsShow)
        {
            _activation_panel.Hide();
            _activation_panel = null;
        }

        yield return Task.Call(_StartPlatform());
    }

    /// <summary>
    /// Set by CheckVersion1 when the app must be upgraded. _EnterPlatform reads it right after the
    /// check and stops loading when it is non-null.
    /// </summary>
    public string CheckVersion1Error { get; private set; }

    /// <summary>
    /// 检查版本1,如果远程版本和本地版本主号不一致则提示升级
    /// </summary>
    /// <returns>The version1.</returns>
    public IEnumerator CheckVersion1()
    {
        // Cleared first so that a value left over from an earlier platform attempt cannot stop a
        // retry.
        CheckVersion1Error = null;

        var local_ver = new VersionNum(BuilderConfig.local_version);
        var config_dict = MM.game_loader.model.platform.config;

        var app_id_and_os_name = BuilderConfig.GetAppId() + "-" + BuilderConfig.os_name;
        string ly_config_str;
        // The first key found wins: BuilderConfig.ly_name_id, then GetVersionAndLianYun(), then
        // "<app id>-<os name>". Only when none of the three keys exists does the oldest_version
        // rule below apply.
        if (config_dict.TryGetValue(BuilderConfig.ly_name_id, out ly_config_str) ||
            config_dict.TryGetValue(BuilderConfig.GetVersionAndLianYun(), out ly_config_str) ||
            config_dict.TryGetValue(app_id_and_os_name, out ly_config_str))
        {
            // The config value is parsed as URL-style key/value pairs; version, title, desc and
            // url are read from it, and any missing one stays null.
            var ly_config = TextParser.ParseUrl(ly_config_str);
            string version_str;
            ly_config.TryGetValue("version", out version_str);
            string title_str;
            ly_config.TryGetValue("title", out title_str);
            string desc_str;
            ly_config.TryGetValue("desc", out desc_str);
            string url_str;
            ly_config.TryGetValue("url", out url_str);

            if (!string.IsNullOrEmpty(version_str))
            {
                var remote_ver = new VersionNum(version_str);
                // When a version entry is present, any difference in the major or minor number
                // forces a download, whether the remote version is older or newer.
                if (!local_ver.IsMajorMinorEqual(remote_ver))
                {
                    CheckVersion1Error = string.Format(LocalLang.GetLang("err_version_imcompare"), local_ver, remote_ver);
                    ShowDownload(version_str, url_str, title_str, desc_str);
                    yield break;
                }
            }
        }
        else
        {
            // Without a specific entry, only a local version whose major/minor is below the
            // config's oldest_version forces the upgrade. The download offered is built from
            // default_version, not from oldest_version.
            var version_str = ConfigFileUtils.GetOldestVersion(config_dict, "oldest_version");
            if (!string.IsNullOrEmpty(version_str))
            {
                var remote_ver = new VersionNum(version_str);
                if (local_ver.IsMajorMinorLess(remote_ver))
                {
                    version_str = ConfigFileUtils.GetOldestVersion(config_dict, "default_version");
                    CheckVersion1Error = string.Format(LocalLang.GetLang("err_version_imcompare"), local_ver, remote_ver);
                    ShowDownload(version_str);
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing in the editor. Otherwise it resolves the download URL and dialog texts, stores
    /// the URL in DefaultSdk.DownloadAppUrl, and asks the SDK for a dialog tagged "download_app"
    /// with download and exit buttons.
    /// </summary>
    public void ShowDownload(string ver, string url = null, string title = null, string desc = null)
    {
        if (Application.isEditor)
        {
            return;
        }

        if (url == null)
        {
            // With no URL, the binary name for the given version is placed under the "app/" folder
            // of Config.res_url.
            url = Config.res_url + @"app/" + BuilderConfig.GetAppBinName(ver);
        }
        else if (url.StartsWith(@"./"))
        {
            // A relative URL such as "./game.apk" drops only the leading dot, giving
            // Config.res_url + "app/game.apk".
            url = Config.res_url + @"app" + url.Substring(1);
        }

        if (title == null)
        {
            title = LocalLang.GetLang("txt_new_app_title");
        }

        if (desc == null)
        {
            desc = LocalLang.GetLang("txt_new_app_desc");
        }

        string ok_btn_name = LocalLang.GetLang("btn_download");
        string cancel_btn_name = LocalLang.GetLang("btn_exit");
        DefaultSdk.DownloadAppUrl = url;
        App.sdk.Call("ShowDialog", "false", title, desc, ok_btn_name, cancel_btn_name, string.Empty,
            "download_app");
    }

    /// <summary>
    /// 开始获取平台信息
    /// </summary>
    /// <returns>The get platform info.</returns>
    public void StartGetPlatformInfo()
    {
        // InitConfig must run first so the language id is settled before any status text is looked
        // up; every retry path re-enters here.
        InitConfig();
        _task.Start(_CheckActivation());
    }

    /// <summary>
    /// Sets BuilderConfig.lang_id in three passes, and each later pass overrides the earlier ones.
    /// First comes the saved "lang_id" preference (not in the editor), then the device-based choice
    /// when auto language is on and WorldConfig loads, and last a non-empty
    /// "role_change_languageSave" preference (not in the editor).
    /// </summary>
    private void InitConfig()
    {
        if (!Application.isEditor)
        {
            var lang_id = MyPlayerPrefs.GetString("lang_id", BuilderConfig.lang_id);
            if (!string.IsNullOrEmpty(lang_id))
            {
                BuilderConfig.lang_id = lang_id;
            }
        }

        if (BuilderConfig.is_auto_lang > 0 && WorldConfig.Load())
        {
            var lang = App.sdk.GetSystemLanguage();
            var country_code = App.sdk.GetSystemLocation();
            var new_lang_id = WorldConfig.GetLandIdByDevice(lang, country_code);
            BuilderConfig.lang_id = new_lang_id;
        }

        if (!Application.isEditor)
        {
            var lang = MyPlayerPrefs.GetString("role_change_languageSave", string.Empty);
            if (!string.IsNullOrEmpty(lang))
            {
                BuilderConfig.lang_id = lang;
            }
        }
    }

    // 设置载入中的状态
    private void SetLoadingStatus(string msg)
    {
        App.DefaultLoadingMessage = msg;
    }

    /// <summary>
    /// 填充url中的参数
    /// os_name, ly_name, area_id, version
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private static string FillUrlParams(string url)
    {
        // Adds the client's os_name, ly_name, version, area_id and an editor flag (1 in the
        // editor, 0 otherwise) as query parameters.
        var url_add =
            string.Format(
                "os_name={0}&ly_name={1}&version={2}&area_id={3}&is_editor={4}", BuilderConfig.os_name,
                BuilderConfig.ly_name, BuilderConfig.local_version, BuilderConfig.area_id,
                Application.isEditor ? 1 : 0
            );
        // A URL such as "a/info.php" gets "?os_name=…", while "a/info.php?x=1" gets "&os_name=…",
        // so an existing query string is kept.
        var c = url.IndexOf("?") < 0 ? "?" : "&";
        var url2 = url + c + url_add;
        return url2;
    }

    /// <summary>
    /// Shows a load error and reports it. When msg is null or empty, the text is built from www's
    /// error and URL plus the resolved IPs, so www may be null only when msg is given.
    /// </summary>
    public void SetErrorMsg(WWWLoader www, Action action, string msg = null)
    {
        // The local time is captured before the possibly slow DNS lookup and sent with the report
        // as client_time.
        var time_str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string str = string.Empty;
        if (string.IsNullOrEmpty(msg))
        {
            str = "Error:" + www.Error + " Url:" + www.Url + " IP:" + GetIPsByUrl(www.Url);
        }
        else
        {
            str = msg;
        }

        // Capped at 300 characters, which bounds both the dialog text and the reported content; a
        // 450-character message keeps only its first 300.
        if (str.Length > 300)
        {
            str = str.Substring(0, 300);
        }

        App.DefaultErrorMessage = LocalLang.GetLang("stat_check_net_failed", str);
        // The action passed in becomes the retry callback of the load error screen.
        AppLoader.ShowLoadError(action);
        ReportNetError(str, time_str);
    }

    /// <summary>
    /// Ordinal, case-sensitive prefix test that returns false for a null string. An "https" URL
    /// also passes a prefix of "http".
    /// </summary>
    static bool StartsWithEx(string str, string prefix)
    {
        int prefixLength = prefix.Length;
        if (str == null || str.Length < prefixLength)
            return false;

        for (int i = 0; i < prefixLength; ++i)
        {
            if (str[i] != prefix[i])
                return false;
        }

        return true;
    }

    static string GetDomainFromUrl(string url)
    {
        // Matches dot-separated labels of 1 to 63 letters, digits or hyphens with at least one
        // dot. Scheme text such as "http:" has no dot, so the first match is the host name, and
        // any port or path after it is excluded.
        Regex regex = new Regex(@"[a-zA-Z0-9][-a-zA-Z0-9]{0,62}(\.[a-zA-Z0-9][-a-zA-Z0-9]{0,62})+");
        Match match = regex.Match(url);
        return match != null ? match.Value.ToString() : null;
    }

    /// <summary>
    /// Returns an empty string for URLs not starting with "http", null when no addresses are found,
    /// otherwise a comma-separated address list. Dns.GetHostAddresses is a blocking lookup, so this
    /// runs on the calling thread.
    /// </summary>
    public static string GetIPsByUrl(string url)
    {
        if (!StartsWithEx(url, "http"))
        {
            return string.Empty;
        }

        string ips = null;
        var domain = GetDomainFromUrl(url);
        if (domain != null)
        {
            try
            {
                IPAddress[] IpS = Dns.GetHostAddresses(domain);
                if (IpS.Length > 0)
                {
                    ips = string.Join(",", Array.ConvertAll(IpS, ip => ip.ToString()));
                }
            }
            catch (Exception e)
            {
                // Exceptions that MyExpception.HandleException does not accept are rethrown.
                // Accepted ones put the exception text in place of the IP list, so the error
                // message still says why no IP was found.
                if (!MyExpception.HandleException(e))
                {
                    throw;
                }

                ips = e.ToString();
            }
        }

        return ips;
    }

    /// <summary>
    /// 开始获取平台信息
    /// </summary>
    /// <returns>The get platform info.</returns>
    IEnumerator _StartPlatform()
    {
        SetLoadingStatus(LocalLang.stat_get_platform_info);
        var url_param = FillUrlParams(BuilderConfig.servinfo_url);
        // An empty cache_pathname is passed for the platform list request, unlike the other
        // requests in this class.
        var loader = new WWWLoader(url_param, cache_pathname: string.Empty);
        loader.max_retry = 2;
        loader.time_out = 5;
        // A configured servinfo_url lowers the retry count from 2 to 1.
        if (!string.IsNullOrEmpty(BuilderConfig.servinfo_url))
        {
            loader.max_retry = 1;
        }

        while (!loader.IsDone)
        {
            yield return null;
        }

        if (loader.HasError)
        {
            SetErrorMsg(loader, StartGetPlatformInfo);
            yield break;
        }

        List<PlatformInfo> list = new List<PlatformInfo>();

        var arr = MiniJSON.JsonDecode(loader.Text) as ArrayList;
        // The loader is disposed only after its text has been decoded.
        loader.Dispose();

        foreach (Hashtable ht in arr)
        {
            var info = new PlatformInfo();
            // Each JSON object fills a PlatformInfo by reflection, and its oldest_version and
            // default_version are normalised by VersionConfigUtils.ConvertVersion before use.
            ReflectionUtils.FromHashtable(ht, info);
            info.oldest_version = VersionConfigUtils.ConvertVersion(info.oldest_version);
            info.default_version = VersionConfigUtils.ConvertVersion(info.default_version);
            list.Add(info);
        }

        // With no platforms the flow only shows a status message and goes no further. A single
        // platform is entered without asking, and two or more open the selection screen.
        if (list.Count == 0)
        {
            SetLoadingStatus("no platform valid!");
        }
        else if (list.Count == 1)
        {
            yield return Task.Call(_EnterPlatform(list[0]));
            yield break;
        }
        else
        {
            yield return Task.Call(_SelectPlatform(list));
        }
    }

    /// <summary>
    /// Shows immediate-mode GUI buttons, one per platform, plus language toggles, then polls each
    /// frame until a platform is chosen or the language changes.
    /// </summary>
    IEnumerator _SelectPlatform(List<PlatformInfo> list)
    {
        SetLoadingStatus(LocalLang.stat_select_platform);

        PlatformInfo sel = null;
        var get_platform_again = false;
        var length = list.Count;

        int btn_width = GUIScale.Scale(200);
        int btn_height = GUIScale.Scale(50);
        int btn_gap = GUIScale.Scale(10);
        var btn_add = btn_height + btn_gap;
        // The button block is centred for at most 10 rows. With 4 platforms it is 4 × (button
        // height + gap) tall; with 25 it is still 10 rows tall.
        var btn_list_rc = new Rect(0, 0, btn_width, btn_add * Math.Min(length, 10));
        btn_list_rc.x = (Screen.width - btn_list_rc.width) / 2;
        btn_list_rc.y = (Screen.height - btn_list_rc.height) / 2;

        var tgl_count = 10;
        int tgl_width = GUIScale.Scale(80);
        int tgl_height = GUIScale.Scale(30);
        int tgl_gap = GUIScale.Scale(10);
        var tgl_add = tgl_width + tgl_gap;
        // Ten toggle slots less one slot's width. At a GUI scale of 1 a slot is 80 + 10 = 90, so
        // the centred strip is 810 wide, though six toggles are drawn.
        var tgl_total_width = tgl_count * tgl_add - tgl_add;
        var tgl_list_rc = new Rect(0, 0, tgl_total_width, tgl_height);
        tgl_list_rc.x = (Screen.width - tgl_list_rc.width) / 2;
        tgl_list_rc.y = Screen.height - GUIScale.Scale(30);

        // Runs on every GUI event while subscribed. Writing sel or get_platform_again from inside
        // the lambda is what ends the polling loop below.
        Action draw_fn = () =>
        {
            var rc1 = new Rect(btn_list_rc.x, btn_list_rc.y, btn_width, btn_height);
            for (int i = 0; i < length; i++)
            {
                var info = list[i];
                if (GUI.Button(rc1, info.name))
                {
                    sel = info;
                    break;
                }
                rc1.y += btn_add;

                // Columns wrap after the 9th button (index 8) and again after the 19th (index 18).
                // Each new column moves right by the button width plus 20 and starts again at the
                // top.
                if (i >= 8)
                {
                    if (i == 8)
                    {
                        rc1.x += btn_width + 20;
                        rc1.y = btn_list_rc.y;
                    }

                    if (i == 18)
                    {
                        rc1.x += btn_width + 20;
                        rc1.y = btn_list_rc.y;
                    }
                }
            }

            // The old id is kept so that a toggle click can be detected after all toggles have
            // been drawn.
            var old_lang = BuilderConfig.lang_id;
            var tgl_rc = new Rect(tgl_list_rc.x, tgl_list_rc.y, tgl_width, tgl_height);
            if (GUI.Toggle(tgl_rc, BuilderConfig.lang_id == "cn", "简体"))
            {
                BuilderConfig.lang_id = "cn";
            }

            tgl_rc.x += tgl_add;
            if (GUI.Toggle(tgl_rc, BuilderConfig.lang_id == "tw", "繁体"))
            {
                BuilderConfig.lang_id = "tw";
            }

            tgl_rc.x += tgl_add;
            if (GUI.Toggle(tgl_rc, BuilderConfig.lang_id == "en", "英语"))
            {
                BuilderConfig.lang_id = "en";
            }

            tgl_rc.x += tgl_add;
            if (GUI.Toggle(tgl_rc, BuilderConfig.lang_id == "vi", "越南语"))
            {
                BuilderConfig.lang_id = "vi";
            }

            tgl_rc.x += tgl_add;
            if (GUI.Toggle(tgl_rc, BuilderConfig.lang_id == "th", "泰语"))
            {
                BuilderConfig.lang_id = "th";
            }

            tgl_rc.x += tgl_add;
            if (GUI.Toggle(tgl_rc, BuilderConfig.lang_id == "id", "印尼语"))
            {
                BuilderConfig.lang_id = "id";
            }

            tgl_rc.x += tgl_add;

            // A language change is saved to the "lang_id" preference, which InitConfig reads
            // outside the editor. The whole platform fetch is then repeated so the names and texts
            // come back in the new language.
            if (old_lang != BuilderConfig.lang_id)
            {
                MyPlayerPrefs.SetString("lang_id", BuilderConfig.lang_id);
                get_platform_again = true;
            }
        };

        App.OnGUIEvent2 += draw_fn;
        while (sel == null && !get_platform_again)
        {
            yield return null;
        }

        // Unsubscribed before moving on, so the buttons stop drawing whichever way the loop ended.
        App.OnGUIEvent2 -= draw_fn;

        if (sel != null)
        {
            yield return Task.Call(_EnterPlatform(sel));
        }
        else
        {
            StartGetPlatformInfo();
            yield break;
        }
    }

    /// <summary>
    /// Picks the language from the platform config key "&lt;area_id&gt;-langs". If the current id
    /// is not listed, the first listed one is used: area "1", list "en,th" and current "cn" give
    /// "en". When the key is missing, support_langs stays null and the current id is kept.
    /// </summary>
    void _InitLangConfig(PlatformInfo pi)
    {
        string str = null;
        var area_id = BuilderConfig.area_id;
        var cur_lang = BuilderConfig.lang_id;
        var langs_key = area_id + "-langs";
        model.support_langs = null;

        if (pi.config.TryGetValue(langs_key, out str))
        {
            var langs = str.Split(',');
            if (langs.Length > 0 && Array.IndexOf(langs, cur_lang) < 0)
            {
                cur_lang = langs[0];
            }

            model.support_langs = langs;
        }

        BuilderConfig.lang_id = cur_lang;
        // LocalLang.Load runs only after lang_id is final, so later status texts use the chosen
        // language.
        LocalLang.Load();

        App.sdk.SetKunlunLang(cur_lang);
    }

    IEnumerator _EnterPlatform(PlatformInfo pi)
    {
        Log.Logcat("_EnterPlatform");

        SetLoadingStatus(LocalLang.stat_load_gamebase);

        // The platform is stored before the config loads, because _LoadPlatformConfig and the DLL
        // download read model.platform.res_ip.
        model.platform = pi;
        model.last_platform = pi;
        Config.res_url = pi.res_url;

        // A resource URL containing either of the listed prefixes sets App.is_test_169, which also
        // silences the missing config_str log in _LoadPlatformConfig.
        if (!string.IsNullOrEmpty(pi.res_url))
        {
            if (pi.res_url.Contains("192.168.0.") || pi.res_url.Contains("192.168.1."))
            {
                App.is_test_169 = true;
            }
        }

        if (App.config.use_local_res)
        {
            AppLoader.LoadLocalConfig();
        }

        yield return Task.Call(_LoadPlatformConfig(pi));
        // _LoadPlatformConfig clears pi.config before loading, so null here means the load failed.
        // This caller shows the retry screen, because the loader itself reports the error with no
        // retry action.
        if (pi.config == null)
        {
            SetLoadingStatus(LoadPlatformConfigError);
            AppLoader.ShowLoadError(StartGetPlatformInfo);
            yield break;
        }

        _InitLangConfig(pi);

        // The version check is skipped in the editor.
        if (!Application.isEditor)
        {
            yield return Task.Call(CheckVersion1());
            if (CheckVersion1Error != null)
            {
                SetLoadingStatus(CheckVersion1Error);
                yield break;
            }
        }

        VersionNum local_ver = new VersionNum(BuilderConfig.local_version);
        VersionNum remote_ver = new VersionNum(pi.oldest_version);
        var local_path = App.GetLocalSavePath();
        var local_version_info = AppLoader.local_version_info = new LocalIniFile();
        var local_fname = Path.Combine(local_path, "version.txt");
        local_version_info.Load(local_fname);
        // The remote version info is loaded from the shared asset path and the freshly loaded
        // platform config. Its DLL version decides whether the cached archive can be reused.
        var remote_version_info = AppLoader.remote_version_info = new RemoteIniFile();
        remote_version_info.Load(Config.ShareAssetPath, pi.config);

        var dat_name = "GameBase.dll.gz";
        var base_type_name = "BaseMain";
        var dll_name = "GameBase.dll";
        // Type.GetType with a plain name finds BaseMain only in the calling assembly or the core
        // library. If it is found there, loading any DLL is skipped entirely.
        System.Type base_type = System.Type.GetType(base_type_name);
        if (base_type == null)
        {
            var symbol_name = dll_name + ".mdb";
            DataFile df = new DataFile();
            Action on_init_ok = null;
            string save_dll_version = null;
            var loaded = false;

            //本地调试模式使用本地DLL文件
            if (!loaded && Application.isEditor && App.config.use_local_dll_base && File.Exists(dll_name))
            {
                byte[] bytes = File.ReadAllBytes(dll_name);
                df.AddData(dll_name, bytes);

                if (File.Exists(symbol_name))
                {
                    bytes = File.ReadAllBytes(symbol_name);
                    df.AddData(symbol_name, bytes);
                }

                loaded = true;
            }

            // 读取最新版本的DLL
            // 可读写目录下的
            if (!loaded)
            {
                var fname = Path.Combine(App.GetLocalSavePath(), dll_name);
                if (File.Exists(fname))
                {
                    byte[] bytes = File.ReadAllBytes(fname);
                    df.AddData(dll_name, bytes);
                    loaded = true;
                    App.is_dbg_base = true;
                }
            }

            if (!loaded)
            {
                byte[] bytes = null;
                var remote_version_num = remote_version_info.GetDllVer();
                var local_version_num = local_version_info.GetDllVer();
                var local_dat_fname = Path.Combine(local_path, dat_name);
                // The recorded DLL version is reset to "0" before loading. If any later step
                // fails, the stored version no longer matches the remote one, and the next run
                // downloads the archive again. A write failure aborts with an IO error and a
                // retry.
                try
                {
                    local_version_info.SetDllVer("0");
                }
                catch (Exception e)
                {
                    HandleIOError(local_version_info.Pathname, false, e);
                    yield break;
                }

                // The cached archive is reused only when it exists, a local DLL version is
                // recorded, and that version equals the remote one; otherwise a versioned download
                // is made.
                if (File.Exists(local_dat_fname) && local_version_num != null && local_version_num == remote_version_num)
                {
                    bytes = File.ReadAllBytes(local_dat_fname);
                }
                else
                {
                    SetLoadingStatus(LocalLang.GetLang("stat_update_gamebase"));
                    var remote_path = Config.ShareAssetbundlesUrl;
                    var rel_pathname = "share_data/plugins/" + dat_name;
                    var url = WWWLoader.GetVersionedUrl(remote_path, rel_pathname, remote_version_num);
                    var www = new WWWLoader(url, cache_version: 0, res_ip: model.platform.res_ip);
                    www.max_retry = 2;
                    www.time_out = 5;
                    while (!www.IsDone)
                    {
                        yield return null;
                    }

                    if (www.HasError)
                    {
                        SetErrorMsg(www, StartGetPlatformInfo);
                        yield break;
                    }

                    bytes = www.Bytes;
                    var dat_bytes = bytes;
                    www.Dispose();
                    // Writing the downloaded archive to the cache and recording its version are
                    // deferred until the assembly has loaded and BaseMain was found, so a bad
                    // download is never cached.
                    on_init_ok = delegate()
                    {
                        ZipUtils.DecompressFast(dat_bytes);
                        File.WriteAllBytes(local_dat_fname, dat_bytes);
                        local_version_info.SetDllVer(remote_version_num);
                    };
                }

                try
                {
                    // The archive goes through two stages, DecompressFast and then Decompress,
                    // before it is added as the DLL. Any exception aborts with a retry.
                    bytes = ZipUtils.DecompressFast(bytes);
                    var data2 = ZipUtils.Decompress(bytes);
                    df.AddData(dll_name, data2);
                }
                catch (Exception e)
                {
                    Log.Logcat("Decompress GameBase Failed, err:{0}", e);
                    SetLoadingStatus("Decompress GameBase Failed!");
                    SetErrorMsg(null, StartGetPlatformInfo, "Decompress GameBase Failed!");
                    yield break;
                }

                // Both the cached and the downloaded paths record the remote version, restoring
                // the value reset to "0" above once loading succeeds.
                save_dll_version = remote_version_num;
                loaded = true;
            }

            SetLoadingStatus(LocalLang.GetLang("stat_init_gamebase"));
            Assembly asm = null;
            try
            {
                var bytes_asm = df.GetData2(dll_name);
                var bytes_symbol = df.GetData2(symbol_name);
                // The DLL is loaded from the data file together with its symbol bytes, and
                // BaseMain is looked up in the loaded assembly.
                asm = Assembly.Load(bytes_asm, bytes_symbol);
                base_type = asm.GetType(base_type_name);
            }
            catch (Exception e)
            {
                SetErrorMsg(null, StartGetPlatformInfo, e.Message);
                yield break;
            }

            if (base_type == null)
            {
                var error_type = "Cant load type:" + base_type_name;
                SetErrorMsg(null, StartGetPlatformInfo, error_type);
                yield break;
            }

            // Runs only after BaseMain was found, completing the version bookkeeping that began
            // with the reset to "0".
            if (save_dll_version != null)
            {
                local_version_info.SetDllVer(save_dll_version);
            }

            if (on_init_ok != null)
            {
                on_init_ok();
                on_init_ok = null;
            }
        }

        yield return Task.Call(_StartGameBase(base_type));
    }
    /// <summary>
    /// Creates BaseMain through its parameterless constructor and calls Start on it as an
    /// IGamePlugin. Any exception, including a type that is not an IGamePlugin, is logged and shown
    /// with StartGetPlatformInfo as the retry action.
    /// </summary>
    IEnumerator _StartGameBase(Type base_type)
    {
        SetLoadingStatus(LocalLang.GetLang("stat_run_gamebase"));

        try
        {
            var gamebase = Activator.CreateInstance(base_type) as IGamePlugin;
            gamebase.Start();
        }
        catch (Exception e)
        {
            Log.LogError(e.ToString());
            var run_str = "运行 GameBase 失败:" + e.Message;
            SetErrorMsg(null, StartGetPlatformInfo, run_str);
            yield break;
        }
    }

    /// <summary>
    /// The file name and the exception message are shown with StartGetPlatformInfo as the retry
    /// action; is_read does not affect the text.
    /// </summary>
    void HandleIOError(string fname, bool is_read, Exception e)
    {
        var status = LocalLang.GetLang("err_io", fname, e.Message);
        SetErrorMsg(null, StartGetPlatformInfo, status);
    }

    /// <summary>
    /// 根据服务器信息文件的字符串加载游戏条件变量信息
    /// </summary>
    /// <returns>The provider config.</returns>
    public IEnumerator _LoadPlatformConfig(PlatformInfo pi)
    {
        // Cleared before any work so that callers can treat a null pi.config as failure, even if
        // this coroutine stops early.
        pi.config = null;
        pi.config_time = 0;
        LoadPlatformConfigError = null;

        string config_str = pi.config_str;
        // With Config.use_local_res_url set, the embedded config string is ignored and the config
        // is always downloaded.
        if (Config.use_local_res_url)
        {
            config_str = null;
        }

        if (string.IsNullOrEmpty(config_str))
        {
            if (!App.is_test_169)
            {
                Log.LogError("平台信息中缺少 config_str 字段");
            }

            SetLoadingStatus(LocalLang.GetLang("stat_get_platform_conf"));

            var cfg_url = Config.ServerVersionConfigUrl;

            // 取带版本号的url
            cfg_url = WWWLoader.GetVersionedUrl(cfg_url);

            var loader = new WWWLoader(cfg_url, cache_version: 0, res_ip: model.platform.res_ip);
            loader.max_retry = 3;

            while (!loader.IsDone)
            {
                yield return null;
            }

            if (loader.HasError)
            {
                LoadPlatformConfigError = loader.Error;
                // The error is shown without a retry action; the caller's pi.config check supplies
                // the retry path.
                SetErrorMsg(loader, null);
                yield break;
            }

            config_str = loader.Text;
            loader.Dispose();
        }

        var config = TextParser.ParseIni(config_str);
        pi.config = config;
        // Records when the config was parsed, in seconds since startup.
        pi.config_time = Time.realtimeSinceStartup;
    }

    public string LoadPlatformConfigError { get; private set; }


    /// <summary>
    /// 上报网络错误
    /// </summary>
    public void ReportNetError(string msg, string time, Action callback = null)
    {
        if (Application.isEditor)
        {
            return;
        }

        if (_rep_list == null)
        {
            _rep_list = new Queue<ReportInfo>();
        }

        if (_rep_task == null)
        {
            _rep_task = new Task(true);
        }

        Hashtable ht = new Hashtable();
        ht.Add("phase_idx", (int) FlowReportPhase.ErrorInfo);
        ht.Add("phase", FlowReportPhase.ErrorInfo.ToString());
        ht.Add("type", "Error");
        ht.Add("guid", SystemInfo.deviceUniqueIdentifier);
        ht.Add("content", msg);
        ht.Add("client_time", time);
        ht.Add("version", BuilderConfig.local_version);
        var url = string.Format("{0}/region_report.php", BuilderConfig.server_url);
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        var info = new ReportInfo()
        {
            url = url,
            data = ht,
            callback = callback
        };
        _rep_list.Enqueue(info);

        if (!_rep_task.IsRunning)
        {
            _rep_task.Start(_SendReports());
        }
    }

    /// <summary>
    /// Posts the queued reports one at a time, skipping fields whose value is null. A failed post
    /// logs an error and ends the loop, and reports still queued are sent when the next
    /// ReportNetError restarts the task.
    /// </summary>
    IEnumerator _SendReports()
    {
        while (_rep_list.Count > 0)
        {
            var info = _rep_list.Dequeue();
            WWWForm form = new WWWForm();
            foreach (DictionaryEntry e in info.data)
            {
                if (e.Value != null)
                {
                    form.AddField(e.Key.ToString(), e.Value.ToString());
                }
            }

            var loader = new WWWLoader(info.url, form: form);
            while (!loader.IsDone)
            {
                yield return null;
            }

            if (loader.HasError)
            {
                Log.LogError("send report failed!");
                yield break;
            }

            // The callback runs only after a successful post and before the report is logged.
            if (info.callback != null)
            {
                info.callback();
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("SendReport:");
            foreach (DictionaryEntry e in info.data)
            {
                sb.AppendFormat("{0}={1}, ", e.Key, e.Value);
            }
            Log.Logcat(sb.ToString());
        }
    }
}

/// <summary>
/// Holds the platform being entered and the language list it supports. Clear resets only platform,
/// so last_platform keeps the most recent choice.
/// </summary>
public class GameLoaderModel
{
    public PlatformInfo platform;
    public PlatformInfo last_platform;
    public string[] support_langs;

    public void Clear()
    {
        platform = null;
    }
}

/// <summary>
/// Modal activation prompt at depth 8000. Paste fills the input from the clipboard, and OK passes
/// the input text to DoActivation; the panel stays open until the server accepts the code.
/// </summary>
class ActivationPanel : mygui2.SimplePanel
{
    UnityEngine.UI.InputField _input;
    public ActivationPanel()
        : base("panels/game_launch_tips")
    {
        _depth = 8000;
        _show_mode = mygui2.ShowMode.Modal;
    }

    protected override void OnInit()
    {
        _input = this.FindChild<UnityEngine.UI.InputField>("text_input");
        SetText("title/Text", LocalLang.GetLang("act_title"));
        SetText("btn_ok/Text", LocalLang.GetLang("act_btn"));
    }

    protected override void OnTerm()
    {
        base.OnTerm();
        _input = null;
    }

    protected override void OnClick(string id)
    {
        if (id == "btn_paste")
        {
            _input.text = App.sdk.GetTextFromClipboard();
        }

        if (id == "btn_ok")
        {
            MM.game_loader.DoActivation(_input.text);
        }
    }
}
/// <summary>
/// Modal error dialog with only its first button shown. The callback runs at most once when that
/// button is clicked, and the dialog then hides.
/// </summary>
class ErrorMsgPanel : mygui2.SimplePanel
{
    string _error_msg;
    Action _callback;

    public ErrorMsgPanel()
        : base("panels/error_msg")
    {
        _depth = 8000;
        _show_mode = mygui2.ShowMode.Modal;
    }

    protected override void OnInit()
    {
        var m_btn2 = FindChild("btns_list/btn2");
        var m_btn3 = FindChild("btns_list/btn3");
        var m_btn1 = FindChild("btns_list/btn1");

        m_btn2.SetActive(false);
        m_btn3.SetActive(false);
        m_btn1.SetActive(true);

        var m_text = FindChild("btns_list/btn1/Text");
        var text_content = m_text.GetComponent<UnityEngine.UI.Text>();
        text_content.text = LocalLang.GetLang("btn_ok");
    }

    /// <summary>
    /// The text is applied at once when the dialog is visible; otherwise OnShow applies it when the
    /// dialog is shown.
    /// </summary>
    public void SetErrorMsg(string error, Action callback = null)
    {
        _error_msg = error;
        _callback = callback;

        if (Visible)
        {
            SetText("desc", _error_msg);
        }
    }

    protected override void OnShow()
    {
        SetText("desc", _error_msg);
    }

    protected override void OnClick(string id)
    {
        if (id == "btn1")
        {
            if (_callback != null)
            {
                _callback();
                _callback = null;
            }

            Hide();
        }
    }
}

/// <summary>
/// Splash panel at depth 5000 that subscribes to general and task exception events in its
/// constructor. While visible, it shows each exception in its error area.
/// </summary>
public class FullScreenPanel : mygui2.SimplePanel
{
    public FullScreenPanel() :
        base("panels/splash_screen_panel")
    {
        _depth = 5000;
        MyExpception.OnExceptionEvent += OnException;
        Task.ExceptionHandler += OnTaskException;
    }

    override protected void OnInit()
    {
        FindChild("error").SetActive(false);
        var go = FindChild("bg");
        if (go != null)
        {
            var bg = go.GetComponent<UnityEngine.UI.RawImage>();
            // The background texture is loaded from Resources only when a "bg" child exists.
            bg.texture = Resources.Load("loading/loading_09", typeof(Texture2D)) as Texture2D;
        }
    }

    void OnError(LogType type, string content)
    {
        if (!Visible)
        {
            return;
        }
    }

    void OnException(Exception e)
    {
        if (!Visible)
        {
            return;
        }

        FindChild("error").SetActive(true);
        SetText("error/Text", e.Message);
    }

    /// <summary>
    /// Returns true only when the panel is visible and has shown the error, with the temporary log
    /// appended; while hidden it returns false and shows nothing.
    /// </summary>
    bool OnTaskException(Exception e)
    {
        if (!Visible)
        {
            return false;
        }

        FindChild("error").SetActive(true);
        var str = e.ToString();
        str += string.Format(", tmplog:{0}", Log.GetTempLog());
        SetText("error/Text", str);
        return true;
    }
}

/// <summary>
/// Modal panel at depth 8000 with no behaviour beyond the base panel.
/// </summary>
class SelectVersionPanel : mygui2.SimplePanel
{
    public SelectVersionPanel()
        : base("panels/login_version_select_panle")
    {
        _depth = 8000;
        _show_mode = mygui2.ShowMode.Modal;
    }
}
