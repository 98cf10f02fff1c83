using System.Collections.Generic;
using System.IO;

/// <summary>
/// 喜好设置, 保存在 key=value 文件中.
/// </summary>
public static class MyPlayerPrefs
{
    static string _pathname;
    static Dictionary<string, string> _dict = new Dictionary<string, string>();
    static bool _changed;

    public static void Load(string pathname)
    {
        _pathname = pathname;
        _dict = File.Exists(pathname) ? TextParser.ParseIni(File.ReadAllText(pathname)) : new Dictionary<string, string>();
        _changed = false;
    }

    public static string GetString(string key, string def)
    {
        return StringDictUtils.GetString(_dict, key, def);
    }

    public static void SetString(string key, string value)
    {
        string old;
        if (_dict.TryGetValue(key, out old) && old == value)
            return;
        _dict[key] = value;
        _changed = true;
    }

    /// <summary>
    /// Called every frame: the file is written only after a change.
    /// </summary>
    public static void Save()
    {
        if (!_changed || _pathname == null)
            return;
        File.WriteAllText(_pathname, TextParser.SaveIni(_dict));
        _changed = false;
    }
}
