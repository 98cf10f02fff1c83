using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 启动配置, 与 Main 挂在同一个 GameObject 上.
/// </summary>
public class Config : MonoBehaviour
{
    public bool log_enable_info;
    public bool log_enable_state = true;
    public bool log_enable_net;
    public bool log_enable_mem;
    public bool log_enable_www;
    public bool use_local_res;
    public bool use_local_dll_base;

    /// <summary>
    /// 资源服务器地址, 以 '/' 结尾.
    /// </summary>
    public static string res_url = string.Empty;
    public static bool use_local_res_url;

    /// <summary>
    /// Example: res_url "http://host/res/" on android gives "http://host/res/share_assetbundles/android/".
    /// </summary>
    public static string ShareAssetbundlesUrl
    {
        get { return res_url + ShareAssetPath; }
    }

    public static string ShareAssetPath
    {
        get { return "share_assetbundles/" + BuilderConfig.os_name + "/"; }
    }

    /// <summary>
    /// 服务器版本配置文件的地址.
    /// </summary>
    public static string ServerVersionConfigUrl
    {
        get { return ShareAssetbundlesUrl + "version.ini"; }
    }

    /// <summary>
    /// Reads these fields from config.ini in the save folder, when there is one.
    /// </summary>
    public void LoadConfig()
    {
        var pathname = Path.Combine(App.GetLocalSavePath(), "config.ini");
        if (File.Exists(pathname))
            SetFields(this, BindingFlags.Instance, TextParser.ParseIni(File.ReadAllText(pathname)));
    }

    /// <summary>
    /// key=value lines of the editor's config.txt onto the static settings.
    /// </summary>
    public static void ParseStartupParams(string text)
    {
        SetFields(null, BindingFlags.Static, TextParser.ParseIni(text));
    }

    // A bool takes "1" or "true"; unknown keys are skipped.
    static void SetFields(object target, BindingFlags flags, Dictionary<string, string> dict)
    {
        foreach (var kv in dict)
        {
            var field = typeof(Config).GetField(kv.Key, flags | BindingFlags.Public);
            if (field == null)
                continue;
            if (field.FieldType == typeof(bool))
                field.SetValue(target, kv.Value == "1" || kv.Value.ToLowerInvariant() == "true");
            else
                field.SetValue(target, kv.Value);
        }
    }
}
