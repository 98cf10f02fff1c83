/*
 * Holds a four-part dotted version number, parses it from a string and compares versions field by
 * field. Parse fills fields left to right. A field with no segment keeps its current value. A
 * segment that is present but not numeric sets its field to 0, because TryParse writes 0 on
 * failure.
 */
using System;

/// <summary>
/// 版本号类. 格式: a.b.c.d, 其中 a,b,c,d 分别是 major,minor,revision,build.
/// 解析失败的字段置为 0.
/// </summary>
public class VersionNum
{
	public int major, minor, revision, build;
	public VersionNum() {}
	public VersionNum(string str) { Parse(str); }
	public override string ToString()
	{
		return String.Format("{0}.{1}.{2}.{3}", major, minor, revision, build);
	}
	
	public void Parse(string str)
	{
		if (str != null)
		{
			string[] segs = str.Split('.');
			if (segs.Length > 0)
			{
				Int32.TryParse(segs[0], out major);
				if (segs.Length > 1)
				{
					Int32.TryParse(segs[1], out minor);
					if (segs.Length > 2)
					{
						Int32.TryParse(segs[2], out revision);
						if (segs.Length > 3)
						{
							Int32.TryParse(segs[3], out build);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 是否主版本/次版本号相等.
	/// </summary>
	public bool IsMajorMinorEqual(VersionNum other)
	{
		return major == other.major && minor == other.minor;
	}
	
	/// <summary>
	/// (major, minor) 是否小于 other 的 (major, minor).
	/// </summary>
	public bool IsMajorMinorLess(VersionNum other)
	{
		return major < other.major || (major == other.major && minor < other.minor);
	}
	
	public bool IsRevisionLess(VersionNum other)
	{
		return revision < other.revision;
	}
}
