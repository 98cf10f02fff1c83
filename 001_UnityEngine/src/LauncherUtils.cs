using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;

public static class ConfigFileUtils
{
    /// <summary>
    /// The lowest of the comma-separated versions under key, or null without the key.
    /// Example: "1.5.0,1.4.2" gives "1.4.2".
    /// </summary>
    public static string GetOldestVersion(Dictionary<string, string> dict, string key)
    {
        string str;
        if (!dict.TryGetValue(key, out str))
            return null;
        string oldest = null;
        var oldest_key = (0, 0, 0, 0);
        foreach (var ver in str.Split(','))
        {
            var num = new VersionNum(ver.Trim());
            var ver_key = (num.major, num.minor, num.revision, num.build);
            if (oldest == null || ver_key.CompareTo(oldest_key) < 0)
            {
                oldest = ver.Trim();
                oldest_key = ver_key;
            }
        }
        return oldest;
    }
}

public static class VersionConfigUtils
{
    /// <summary>
    /// A server version in a.b.c.d form: "1.103.02" gives "1.103.2.0". Null or empty stays as it is.
    /// </summary>
    public static string ConvertVersion(string str)
    {
        return string.IsNullOrEmpty(str) ? str : new VersionNum(str).ToString();
    }
}

public static class ReflectionUtils
{
    /// <summary>
    /// Sets the public fields of obj named by the keys of ht; a number goes into a string field as text.
    /// </summary>
    public static void FromHashtable(Hashtable ht, object obj)
    {
        foreach (DictionaryEntry e in ht)
        {
            var field = obj.GetType().GetField(e.Key.ToString());
            if (field == null || e.Value == null)
                continue;
            if (field.FieldType == typeof(string))
                field.SetValue(obj, Convert.ToString(e.Value, CultureInfo.InvariantCulture));
            else
                field.SetValue(obj, Convert.ChangeType(e.Value, field.FieldType, CultureInfo.InvariantCulture));
        }
    }
}

/// <summary>
/// 远端版本配置 (平台配置中的 key/value).
/// </summary>
public class RemoteIniFile
{
    Dictionary<string, string> _dict;

    public void Load(string pathname, Dictionary<string, string> dict)
    {
        _dict = dict;
    }

    public string GetDllVer()
    {
        return StringDictUtils.GetString(_dict, "dll", null);
    }
}

/// <summary>
/// 按名字存放的数据块.
/// </summary>
public class DataFile
{
    readonly Dictionary<string, byte[]> _data = new Dictionary<string, byte[]>();

    public void AddData(string name, byte[] bytes)
    {
        _data[name] = bytes;
    }

    /// <summary>
    /// Null when nothing was added under name.
    /// </summary>
    public byte[] GetData2(string name)
    {
        byte[] bytes;
        return _data.TryGetValue(name, out bytes) ? bytes : null;
    }
}

/// <summary>
/// GameBase.dll.gz 的两层压缩: 外层 gzip, 内层 zlib.
/// </summary>
public static class ZipUtils
{
    /// <summary>
    /// Undoes the gzip layer.
    /// </summary>
    public static byte[] DecompressFast(byte[] bytes)
    {
        return Unpack(new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress));
    }

    /// <summary>
    /// Undoes the zlib layer.
    /// </summary>
    public static byte[] Decompress(byte[] bytes)
    {
        return Unpack(new ZLibStream(new MemoryStream(bytes), CompressionMode.Decompress));
    }

    static byte[] Unpack(Stream stream)
    {
        using (stream)
        {
            var output = new MemoryStream();
            stream.CopyTo(output);
            return output.ToArray();
        }
    }
}

/// <summary>
/// 登陆流程上报的阶段.
/// </summary>
public enum FlowReportPhase
{
    ErrorInfo,
}
