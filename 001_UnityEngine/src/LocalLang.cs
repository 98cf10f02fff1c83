using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本地化文本: Resources/lang/&lt;lang_id&gt;.txt, 每行 key=value, 值中的 \n 为换行.
/// </summary>
public static class LocalLang
{
    const string DEFAULT_LANG = "cn";

    public static string txt_health_game;
    public static string stat_get_platform_info;
    public static string stat_select_platform;
    public static string stat_load_gamebase;

    static Dictionary<string, string> _dict = new Dictionary<string, string>();

    /// <summary>
    /// Loads the table of BuilderConfig.lang_id; a language without a table uses the cn table.
    /// </summary>
    public static void Load()
    {
        var asset = Resources.Load("lang/" + BuilderConfig.lang_id) as TextAsset;
        if (asset == null)
            asset = Resources.Load("lang/" + DEFAULT_LANG) as TextAsset;
        _dict = asset == null ? new Dictionary<string, string>() : TextParser.ParseIni(asset.text);
        txt_health_game = GetLang("txt_health_game");
        stat_get_platform_info = GetLang("stat_get_platform_info");
        stat_select_platform = GetLang("stat_select_platform");
        stat_load_gamebase = GetLang("stat_load_gamebase");
    }

    /// <summary>
    /// A missing key gives the key itself. The text is formatted only when args are given.
    /// </summary>
    public static string GetLang(string key, params object[] args)
    {
        string text;
        if (!_dict.TryGetValue(key, out text))
            return key;
        text = text.Replace("\\n", "\n");
        return args.Length == 0 ? text : string.Format(text, args);
    }
}
