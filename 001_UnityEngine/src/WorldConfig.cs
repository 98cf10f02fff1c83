using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 设备语言/国家到 lang_id 的对照表: Resources/world_config.txt, 每行 "语言-国家=lang_id" 或 "语言=lang_id".
/// </summary>
public static class WorldConfig
{
    static Dictionary<string, string> _dict;

    public static bool Load()
    {
        var asset = Resources.Load("world_config") as TextAsset;
        _dict = asset == null ? null : TextParser.ParseIni(asset.text);
        return _dict != null;
    }

    /// <summary>
    /// Example: "zh" and "TW" give "tw", "zh" and "CN" give "cn"; an unknown language keeps the build's lang_id.
    /// </summary>
    public static string GetLandIdByDevice(string lang, string country)
    {
        string lang_id;
        if (_dict.TryGetValue(lang + "-" + country, out lang_id) || _dict.TryGetValue(lang, out lang_id))
            return lang_id;
        return BuilderConfig.lang_id;
    }
}
