/// <summary>
/// 喜好设置, 保存在 key=value 文件中.
/// </summary>
public static class MyPlayerPrefs
{
    static LocalIniFile _file;
    static bool _changed;

    public static void Load(string pathname)
    {
        _file = new LocalIniFile();
        _file.Load(pathname);
        _changed = false;
    }

    public static string GetString(string key, string def)
    {
        return _file.GetValue(key) ?? def;
    }

    public static void SetString(string key, string value)
    {
        if (_file.GetValue(key) == value)
            return;
        _file.SetValue(key, value, false);
        _changed = true;
    }

    /// <summary>
    /// Called every frame: the file is written only after a change.
    /// </summary>
    public static void Save()
    {
        if (!_changed || _file == null)
            return;
        _file.Save();
        _changed = false;
    }
}
