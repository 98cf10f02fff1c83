using System.Collections.Generic;

public static class StringDictUtils
{
	/// <summary>
	/// The value of key, or def when the key is missing.
	/// </summary>
	public static string GetString(Dictionary<string, string> dict, string key, string def)
	{
		string value;
		return dict.TryGetValue(key, out value) ? value : def;
	}
}
