/*
 * Keeps settings from a key=value text file in a dictionary held in memory. Load records the path
 * and parses the file with TextParser.ParseIni using '=', or starts empty if the file is missing.
 * Save rewrites the whole file from the dictionary via TextParser.SaveIni. Load must run first,
 * since only it creates the dictionary and sets the path.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本地 ini 配置文件, 以 key/value 形式读写.
/// </summary>
public class LocalIniFile
{
	string _pathname;
	Dictionary<string, string> _dict;
	public LocalIniFile() { }
	public string Pathname { get { return _pathname; } }
	public void Load(string pathname)
	{
		_pathname = pathname;
		if (System.IO.File.Exists(pathname))
		{
			string text = System.IO.File.ReadAllText(pathname);
			_dict = TextParser.ParseIni(text, null, '=', false);	
		}
		else
		{
			_dict = new Dictionary<string, string>();
		}
	}

	#region DLL SETTING

    /// <summary>
    /// 获取指定名称的 flist 版本号. 若没设置过则返回 null
    /// </summary>
	public string GetFlistVer(string name)
	{
		return StringDictUtils.GetString(_dict, name, null);
	}

    public void SetFlistVer(string name, string value)
	{
		// Each flist version change is written to disk at once.
		SetValue(name, value, true);
	}
	#endregion

	#region COMMON SETTING
    /// <summary>
    /// 获取 key 对应的 value. 若没设置过则返回 null
    /// </summary>
    public string GetValue(string key)
    {
        string result;
        _dict.TryGetValue(key, out result);
        return result;
    }
    public void SetValue(string key, string value, bool bSave)
    {
        _dict[key] = value;
        if (bSave)
        {
            Save();
        }
    }
    
    /// <summary>
    /// 将 LocalIniFile 内的 key/value 保存回配置文件.
    /// </summary>
	public void Save()
	{
		string text = TextParser.SaveIni(_dict);
		System.IO.File.WriteAllText(_pathname, text);
	}
    
    /// <summary>
    /// Stored under the key "dll" in the same dictionary, so a flist named "dll" would share this
    /// value.
    /// </summary>
    public string GetDllVer()
    {
        return StringDictUtils.GetString(_dict, "dll", null);
    }
    
    public void SetDllVer(string value)
    {
        SetValue("dll", value, true);
    }
	#endregion
}
