using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 解析 key=value 形式的文本.
/// </summary>
public static class TextParser
{
	public static Dictionary<string, string> ParseIni(string text)
	{
		return ParseIni(text, null, '=', false);
	}

	/// <summary>
	/// One key a line, split at the first separator, both sides trimmed. Blank lines, lines without the
	/// separator, comments ('#' or ';') and [section] lines are skipped. Entries are added to dict, or
	/// to a new dictionary when it is null; lower_key turns keys to lower case.
	/// </summary>
	public static Dictionary<string, string> ParseIni(string text, Dictionary<string, string> dict, char separator, bool lower_key)
	{
		if (dict == null)
			dict = new Dictionary<string, string>();
		foreach (var raw in text.Split('\n'))
		{
			var line = raw.Trim();
			if (line.Length == 0 || line[0] == '#' || line[0] == ';' || line[0] == '[')
				continue;
			int pos = line.IndexOf(separator);
			if (pos < 0)
				continue;
			var key = line.Substring(0, pos).Trim();
			dict[lower_key ? key.ToLowerInvariant() : key] = line.Substring(pos + 1).Trim();
		}
		return dict;
	}

	/// <summary>
	/// The text that ParseIni reads back into the same dictionary.
	/// </summary>
	public static string SaveIni(Dictionary<string, string> dict)
	{
		var sb = new StringBuilder();
		foreach (var kv in dict)
			sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
		return sb.ToString();
	}

	/// <summary>
	/// Example: "version=1.2&amp;url=./a.apk" gives version "1.2" and url "./a.apk"; values are unescaped.
	/// </summary>
	public static Dictionary<string, string> ParseUrl(string text)
	{
		var dict = new Dictionary<string, string>();
		foreach (var pair in text.Split('&'))
		{
			int pos = pair.IndexOf('=');
			if (pos > 0)
				dict[pair.Substring(0, pos)] = Uri.UnescapeDataString(pair.Substring(pos + 1));
		}
		return dict;
	}
}
