/*
 * Checks BuilderConfig's static JSON settings, VersionNum parsing and comparison, LocalIniFile
 * persistence and TextParser.ParseUrl. BuilderConfig keeps derived strings in private static
 * fields, so Clear empties them by reflection. The finally block writes Defaults back, so later
 * tests read the same statics.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;
using B = BuilderConfig;

public class ConfigTests
{
	/// <summary>
	/// Default builder settings, restored after BuilderConfigSet.
	/// </summary>
	const string Defaults = "{\"lang_id\":\"cn\",\"app_id_prefix\":\"com.seltenor.smsy\",\"ly_name\":\"kl\",\"local_version\":\"1.103.02.111900\",\"full_app_quality\":1,\"server_url\":\"http://game-gartelix.example\"}";

	static void Clear()
	{
		// Nulling these private statics makes the next read of ly_name_id and the version strings
		// rebuild them from the current settings.
		foreach (var n in new[] { "_ly_name_id", "s_tmp_001", "s_tmp_002" })
			typeof(B).GetField(n, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	[Fact]
	public void BuilderConfigSet()
	{
		Clear();
		try
		{
			B.Set("{\"lang_id\":\"en\",\"app_id_prefix\":\"com.a\",\"ly_name\":\"xy\",\"local_version\":\"2.0.1\",\"full_app_quality\":3,\"start\":2,\"server_url\":\"http://h:1\"}");
			// An empty string leaves the previous settings in place, as the next asserts show.
			B.Set("");
			Assert.Equal(("en", 3, 2, "http://h:1/servinfo.php"), (B.lang_id, B.full_app_quality, B.start, B.servinfo_url));
			// GetAppId joins app_id_prefix and ly_name with a dot: com.a and xy give com.a.xy.
			Assert.Equal(("gartelix-xy-v1.6.apk", "com.a.xy"), (B.GetAppBinName("1.6"), B.GetAppId()));
			Assert.Equal(("xy", "xy-v2.0.1", "v2.0.1"), (B.ly_name_id, B.GetVersionAndLianYun(), B.GetVersionAndLianYunShort()));
			B.Set(Defaults);
			// Defaults has no start field, and start reads 0 after it.
			Assert.Equal((0, "com.seltenor.smsy.kl"), (B.start, B.GetAppId()));
			// first results stay cached
			Assert.Equal(("xy", "xy-v2.0.1", "v2.0.1"), (B.ly_name_id, B.GetVersionAndLianYun(), B.GetVersionAndLianYunShort()));
			Clear();
			// With the caches cleared, ly_name_id is rebuilt as ly_name, an underscore and ly_id:
			// kl_5.
			B.ly_id = "5";
			Assert.Equal("kl_5", B.ly_name_id);
		}
		finally
		{
			B.ly_id = "";
			B.Set(Defaults);
			Clear();
		}
	}

	[Fact]
	public void VersionNumRules()
	{
		var v = new VersionNum("1.2.3.4");
		// Parse overwrites only the parts it gets: 2, then 0 for the non-numeric x, then 5. The
		// fourth part 4 from the constructor stays, and null changes nothing.
		v.Parse("2.x.5");
		v.Parse(null);
		Assert.Equal("2.0.5.4", v.ToString());
		VersionNum a = new VersionNum("1.9.9"), b = new VersionNum("2.0.1"), c = new VersionNum("2.1.0"), d = new VersionNum("2.0.7");
		// IsMajorMinorLess looks at the first two parts: 1.9 < 2.0 and 2.0 < 2.1, but 2.0 is not
		// less than 1.9 or than itself.
		Assert.Equal(new[] { true, false, true, false }, new[] { a.IsMajorMinorLess(b), b.IsMajorMinorLess(a), b.IsMajorMinorLess(c), c.IsMajorMinorLess(c) });
		Assert.True(b.IsMajorMinorEqual(d));
		Assert.False(b.IsMajorMinorEqual(c));
		// 2.0.1 and 2.0.7 share major and minor, and the third part 1 is below 7.
		Assert.True(b.IsRevisionLess(d));
		Assert.False(a.IsRevisionLess(b));
	}

	[Fact]
	public void LocalIniFileRoundTrip()
	{
		var dir = Directory.CreateTempSubdirectory().FullName;
		try
		{
			var path = Path.Combine(dir, "local.ini");
			LocalIniFile ini = new LocalIniFile(), again = new LocalIniFile();
			// Loading a path that does not exist yet yields no values rather than an exception.
			ini.Load(path);
			Assert.Null(ini.GetFlistVer("res") ?? ini.GetDllVer());
			// A second instance loading the file sees these two values at once. The value set with
			// false reaches the file only after Save.
			ini.SetFlistVer("res", "3");
			ini.SetDllVer("7");
			ini.SetValue("res", "4", false);
			again.Load(path);
			Assert.Equal(("3", "7"), (again.GetFlistVer("res"), again.GetDllVer()));
			ini.Save();
			again.Load(path);
			Assert.Equal(("4", null), (again.GetValue("res"), again.GetValue("x")));
			// Pairs split on & and =, values are unescaped (%2F to /, %20 to space), and pairs
			// with no = or an empty key are dropped.
			Assert.Equal(new Dictionary<string, string> { { "v", "1.2" }, { "u", "./a b" } }, TextParser.ParseUrl("v=1.2&u=.%2Fa%20b&bad&=x"));
		}
		finally { Directory.Delete(dir, true); }
	}
}
