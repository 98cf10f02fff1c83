/*
 * Exercises launcher helpers outside a running game: the Task coroutine scheduler and its
 * exception hook, MyPlayerPrefs file persistence, and LocalLang language fallback. It also covers
 * the WWWLoader timeout, ReflectionUtils field mapping, ZipUtils decompression and the
 * version-string helpers. Several of these use static state, such as Application.dataPath,
 * BuilderConfig.lang_id and Task.ExceptionHandler, so tests restore it in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class LauncherRulesTests
{
	/// <summary>
	/// Collects log messages of one type while body runs, and unsubscribes in finally so later
	/// tests never see this callback.
	/// </summary>
	static List<string> Capture(LogType type, System.Action body)
	{
		var logs = new List<string>();
		Application.LogCallback cb = (c, s, t) => { if (t == type) logs.Add(c); };
		Application.logMessageReceived += cb;
		try { body(); }
		finally { Application.logMessageReceived -= cb; }
		return logs;
	}

	[Fact]
	public void TaskCallRunsInner()
	{
		var log = new List<string>();
		IEnumerator Inner() { log.Add("b"); yield return null; log.Add("c"); }
		// Trace: the first update logs "a", and Task.Call starts Inner within the same update,
		// giving "ab". The second update logs "c", Inner ends and Outer resumes to "d", so the
		// task is still running. The third update logs "e" and the task finishes.
		IEnumerator Outer() { log.Add("a"); yield return Task.Call(Inner()); log.Add("d"); yield return null; log.Add("e"); }
		var t = new Task(true);
		t.Start(Outer());
		Task.UpdateAll(0);
		Assert.Equal("ab", string.Concat(log));
		Task.UpdateAll(0);
		Assert.Equal(("abcd", true), (string.Concat(log), t.IsRunning));
		Task.UpdateAll(0);
		Assert.Equal(("abcde", false), (string.Concat(log), t.IsRunning));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TaskException(bool handled)
	{
		Exception seen = null;
		bool H(Exception e) { seen = e; return handled; }
		IEnumerator Bad() { yield return null; throw new InvalidOperationException("boom"); }
		var t = new Task(true);
		Task.ExceptionHandler += H;
		try
		{
			// The first update stops at yield null; the second throws.
			var errors = Capture(LogType.Error, () => { t.Start(Bad()); Task.UpdateAll(0); Task.UpdateAll(0); });
			Assert.Equal(("boom", false), (seen.Message, t.IsRunning));
			Assert.Equal(handled ? 0 : 1, errors.Count(l => l.Contains("boom")));
		}
		finally { Task.ExceptionHandler -= H; }
	}

	[Fact]
	public void PlayerPrefsSaveOnChange()
	{
		// A GUID in the file name keeps parallel or repeated runs from sharing a prefs file.
		var path = Path.Combine(Path.GetTempPath(), "lt_prefs_" + Guid.NewGuid() + ".txt");
		try
		{
			MyPlayerPrefs.Load(path);
			Assert.Equal("d", MyPlayerPrefs.GetString("a", "d"));
			MyPlayerPrefs.SetString("a", "1");
			MyPlayerPrefs.Save();
			Assert.True(File.Exists(path));
			File.Delete(path);
			MyPlayerPrefs.Save();
			MyPlayerPrefs.SetString("a", "1");
			MyPlayerPrefs.Save();
			Assert.False(File.Exists(path));
			MyPlayerPrefs.SetString("a", "2");
			MyPlayerPrefs.Save();
			MyPlayerPrefs.Load(path);
			Assert.Equal("2", MyPlayerPrefs.GetString("a", null));
		}
		finally { File.Delete(path); }
	}

	[Fact]
	public void LocalLangFallback()
	{
		var data = Application.dataPath;
		try
		{
			// LocalLang reads its text files relative to dataPath, so it is pointed at the test
			// output directory.
			Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
			// An unknown language id falls back to the Chinese strings.
			BuilderConfig.lang_id = "xx";
			LocalLang.Load();
			Assert.Equal("请选择服务器", LocalLang.stat_select_platform);
			Assert.Contains("\n", LocalLang.txt_health_game);
			// A missing key is returned unchanged, even when format arguments are given.
			Assert.Equal("nokey", LocalLang.GetLang("nokey", 1));
			var raw = LocalLang.GetLang("stat_check_net_failed");
			Assert.Contains("{0}", raw);
			Assert.Equal(raw.Replace("{0}", "x"), LocalLang.GetLang("stat_check_net_failed", "x"));
			BuilderConfig.lang_id = "en";
			LocalLang.Load();
			Assert.Equal("Choose a server", LocalLang.stat_select_platform);
		}
		finally
		{
			// lang_id and dataPath are static, so they are restored for other tests.
			BuilderConfig.lang_id = "cn";
			LocalLang.Load();
			Application.dataPath = data;
		}
	}

	/// <summary>
	/// Polls for up to five seconds and then fails if the loader never finished.
	/// </summary>
	static void Wait(WWWLoader w)
	{
		var sw = Stopwatch.StartNew();
		while (!w.IsDone && sw.ElapsedMilliseconds < 5000) Thread.Sleep(10);
		Assert.True(w.IsDone);
	}

	static TcpListener Listen()
	{
		// Port 0 lets the OS pick a free port. Accept is never called, so a request connects but
		// gets no reply until the loader's time_out expires.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		return l;
	}

	[Fact]
	public void WWWLoaderTimesOut()
	{
		var l = Listen();
		try
		{
			var w = new WWWLoader("http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/x") { time_out = 0.2f };
			Wait(w);
			Assert.Contains("time out", w.Error);
		}
		finally { l.Stop(); }
	}

	[Fact]
	public void FromHashtableConverts()
	{
		var p = new PlatformInfo { res_url = "keep" };
		// Values are converted to each field's type: 5 becomes "5", 1.5 becomes "1.5", and 2
		// becomes 2f. An unknown key is ignored, and a null value leaves the existing res_url
		// untouched.
		ReflectionUtils.FromHashtable(new Hashtable { { "name", 5 }, { "oldest_version", 1.5 }, { "config_time", 2 }, { "nokey", 1 }, { "res_url", null } }, p);
		Assert.Equal(("5", "1.5", 2f, "keep"), (p.name, p.oldest_version, p.config_time, p.res_url));
	}

	[Fact]
	public void ZipLayers()
	{
		var data = Encoding.UTF8.GetBytes("layered data");
		MemoryStream z = new MemoryStream(), g = new MemoryStream();
		using (var s = new ZLibStream(z, CompressionLevel.Optimal, true)) s.Write(data);
		using (var s = new GZipStream(g, CompressionLevel.Optimal, true)) s.Write(z.ToArray());
		// The data is gzip wrapped around zlib. DecompressFast removes the gzip layer and
		// Decompress removes the zlib layer.
		Assert.Equal(data, ZipUtils.Decompress(ZipUtils.DecompressFast(g.ToArray())));
	}

	[Fact]
	public void VersionUtils()
	{
		var d = new Dictionary<string, string> { { "v", "1.5.0, 1.10.1,1.4.2" } };
		// Versions are compared numerically per part, so 1.4.2 < 1.5.0 < 1.10.1 despite string
		// order. Spaces after commas are tolerated, and a missing key yields null.
		Assert.Equal(("1.4.2", null), (ConfigFileUtils.GetOldestVersion(d, "v"), ConfigFileUtils.GetOldestVersion(d, "w")));
		// The leading zero in "02" is dropped and a fourth ".0" part is appended; an empty string
		// stays empty.
		Assert.Equal(("1.103.2.0", ""), (VersionConfigUtils.ConvertVersion("1.103.02"), VersionConfigUtils.ConvertVersion("")));
	}
}
