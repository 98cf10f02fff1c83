/*
 * Runs the launcher end to end on Flow. Each test writes a platform list and config for the local
 * server, launches Main, and steps frames until a screen, a log line or a file shows the expected
 * stage. Some tests then click a control and wait for the next stage, or launch again on the same
 * data folder. The cases cover the splash, the platform and language picker, downloading and
 * reusing GameBase, version mismatch, local editor files, network and decompression errors with
 * retries, activation codes and lifecycle messages reaching App.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using P = Player.Program;

public class LauncherFlowTests : Flow
{
	/// <summary>
	/// A single platform, which the launcher enters without showing the picker.
	/// </summary>
	static readonly string One = "[" + Platform("S1") + "]";
	/// <summary>
	/// Logged when the platform entry lacks config_str; tests check that it is present or absent.
	/// </summary>
	const string NoConfigStr = "平台信息中缺少 config_str 字段";

	[Fact]
	public void StartUpShowsSplashAndEntersTheOnlyPlatform()
	{
		Setup(One, "dll=1");
		Launch();
		// The splash label is DefaultLoadingMessage followed by the health notice, and the version
		// label shows local_version as written.
		RunUntil(() => App.DefaultLoadingMessage != null);
		Assert.Contains("label: " + App.DefaultLoadingMessage + "\n" + LocalLang.txt_health_game, GUI.shown);
		Assert.Contains("label: v1.103.02.111900", GUI.shown);
		Assert.NotNull(GameObject.Find("bg"));
		Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.RawImage>(), r => r.texture != null);
		RunUntil(() => Logged(BaseRuns));
		Assert.Contains("label: 正在启动游戏...\n" + LocalLang.txt_health_game, GUI.shown);
		// canvases rebuild once a frame, between LateUpdateEvent2 and LateUpdateEvent3
		int late = 0;
		Action count = () => late++;
		App.LateUpdateEvent3 += count;
		Frames(2);
		App.LateUpdateEvent3 -= count;
		// LateUpdateEvent3 fires once per frame, so two frames count 2.
		Assert.Equal(2, late);
		Assert.Contains("_EnterPlatform", log);
		Assert.False(Saw("button:"));
		// Exactly one log file is written under logs and it has the _EnterPlatform line. No
		// language was chosen, so prefs.ini is never written.
		var logs = Directory.GetFiles(In("logs"), "log_*.txt");
		Assert.Contains("_EnterPlatform", File.ReadAllText(Assert.Single(logs)));
		Assert.False(File.Exists(In("prefs.ini")));
	}

	[Fact]
	public void PlatformListSelectsLanguageAndPlatform()
	{
		// 14 servers take two columns, every button on screen
		Setup("[" + string.Join(",", "ABCDEFGHIJKLMN".Select(c => Platform("Server " + c))) + "]", "dll=1");
		Launch();
		RunUntil(() => Shows("button: Server B"));
		Assert.Contains("button: Server N", GUI.shown);
		// Each of the 14 buttons has its own rect, and every rect fits within the screen height.
		Assert.Equal(14, GUI.button_rects.Distinct().Count());
		Assert.All(GUI.button_rects, r => Assert.True(r.y >= 0 && r.y + r.height <= Screen.height, r.ToString()));
		Assert.Contains("toggle [x]: 简体", GUI.shown);
		foreach (var t in new[] { "繁体", "英语", "越南语", "泰语", "印尼语" })
			Assert.Contains("toggle [ ]: " + t, GUI.shown);
		// Choosing a language hides the list and rebuilds it, so the test waits for Server B to go
		// and then return. The choice is saved to prefs.ini as lang_id=en.
		P.Click("英语");
		RunUntil(() => !Shows("button: Server B"));
		RunUntil(() => Shows("button: Server B"));
		Assert.Contains("toggle [ ]: 简体", GUI.shown);
		Assert.Contains("toggle [x]: 英语", GUI.shown);
		Assert.Equal("lang_id=en\n", File.ReadAllText(In("prefs.ini")));
		P.Click("Server B");
		RunUntil(() => Logged(BaseRuns));
		// The clicked server becomes the loader's platform.
		Assert.Equal("Server B", MM.game_loader.model.platform.name);
	}

	[Fact]
	public void EmptyPlatformList()
	{
		Setup("[]", "");
		Launch();
		// An empty list ends on this label; the launcher does not go on to start the game.
		RunUntil(() => Shows("label: no platform valid!"));
	}

	[Fact]
	public void DownloadsGameBaseInAreaLanguageAndKeepsIt()
	{
		// With tw-langs=en in the config the splash text is English. dll=7 is written to
		// version.txt next to the downloaded gz.
		Setup(One, "dll=7\ntw-langs=en");
		Launch();
		RunUntil(() => Logged(BaseRuns));
		Assert.Contains(NoConfigStr, log);
		Assert.Contains("label: Running the game...\nPlay in moderation and take care of your health.", GUI.shown);
		Assert.Equal("dll=7\n", File.ReadAllText(In("version.txt")));
		// The downloaded file starts with the gzip magic bytes 1f 8b.
		Assert.Equal(new byte[] { 0x1f, 0x8b }, File.ReadAllBytes(In("GameBase.dll.gz")).Take(2));
		var kept = File.GetLastWriteTimeUtc(In("GameBase.dll.gz"));
		// version.txt matches on the second launch, so the file is reused: no update screen
		// appears and its write time is unchanged.
		Launch();
		RunUntil(() => log.Count(l => l == BaseRuns) == 2);
		Assert.False(Saw("Updating the game..."));
		Assert.Equal(kept, File.GetLastWriteTimeUtc(In("GameBase.dll.gz")));
	}

	[Fact]
	public void ConfigStrWithNewerVersionOffersDownload()
	{
		// The kl line, keyed by the builder's ly_name, gives version 2.0, which is newer than the
		// local 1.103, so the launcher offers download and exit instead of starting.
		Setup("[" + Platform("S1", ",\"config_str\":\"kl=version=2.0&url=./new.apk\\ndll=1\"") + "]", "");
		Launch();
		RunUntil(() => Shows("button: 下载") && Shows("button: 退出"));
		// Both versions show as four numeric parts: 1.103.02.111900 as 1.103.2.111900 and 2.0 as
		// 2.0.0.0.
		Assert.Contains("label: 版本不匹配: 本地版本 1.103.2.111900, 服务器版本 2.0.0.0\n" + LocalLang.txt_health_game, GUI.shown);
		Assert.DoesNotContain(NoConfigStr, log);
		P.Click("下载");
		RunUntil(() => Logged("Application.OpenURL: "));
		// The relative ./new.apk resolves under res_url plus app/, and res_url is the server url
		// plus /res/.
		Assert.Contains("Application.OpenURL: " + Config.res_url + "app/new.apk", log);
		Assert.Equal(server.url + "/res/", Config.res_url);
		Assert.False(Logged(BaseRuns));
	}

	[Fact]
	public void EditorUsesLocalGameBaseAndConfigTxt()
	{
		// In the editor a GameBase.dll in the data folder is loaded directly and sets is_dbg_base.
		Setup("[" + Platform("S1", ",\"config_str\":\"dll=1\"") + "]", "dll=1", editor: true);
		var dll = Path.Combine(System.AppContext.BaseDirectory, "GameBase.dll");
		File.Copy(dll, In("GameBase.dll"));
		Launch();
		RunUntil(() => Logged(BaseRuns));
		Assert.True(App.is_dbg_base);
		Assert.DoesNotContain(NoConfigStr, log);
		File.Delete(In("GameBase.dll"));
		// For the second launch, config.ini asks for the local dll and local res, and config.txt
		// in the working directory sets use_local_res_url. The dll copied there runs without any
		// download, the config_str message is logged and is_dbg_base stays false.
		File.WriteAllText(In("config.ini"), "use_local_dll_base=1\nuse_local_res=1\n");
		var cwd = Directory.GetCurrentDirectory();
		var dir = Directory.CreateDirectory(Path.Combine(root, "cwd")).FullName;
		File.Copy(dll, Path.Combine(dir, "GameBase.dll"));
		File.WriteAllText(Path.Combine(dir, "config.txt"), "use_local_res_url=1\n");
		Directory.SetCurrentDirectory(dir);
		try
		{
			Launch();
			RunUntil(() => log.Count(l => l == BaseRuns) == 2);
		}
		finally { Directory.SetCurrentDirectory(cwd); }
		Assert.True(Config.use_local_res_url);
		Assert.Contains(NoConfigStr, log);
		Assert.False(App.is_dbg_base);
		Assert.False(Saw("正在更新游戏...") || File.Exists(In("GameBase.dll.gz")));
	}

	[Fact]
	public void ServerDownShowsErrorAndOkRetries()
	{
		// With the server down, the servinfo.php request fails, and the dialog shows the failure
		// together with the URL tried.
		Setup(One, "dll=1", up: false);
		Launch();
		RunUntil(() => Shows("IP:"));
		var desc = P.DescribeScreen().Single(l => l.Contains("IP:"));
		Assert.StartsWith("ui error_msg/desc: 网络连接失败", desc);
		Assert.Contains(server.url + "/servinfo.php?", desc);
		// btn1 closes the dialog at once and tries again. After two failures the log holds two
		// WWWLoader retry lines for this server.
		P.Click("btn1");
		Assert.False(Shows("IP:"));
		RunUntil(() => Shows("IP:"));
		Assert.Equal(2, log.Count(l => l.StartsWith("WWWLoader retry, url:" + server.url)));
		// Once the server is up, the same button retries successfully and the dialog stays closed.
		Up();
		P.Click("btn1");
		RunUntil(() => Logged(BaseRuns));
		Assert.False(Shows("IP:"));
	}

	[Fact]
	public void BrokenGameBaseIsReportedAndRetried()
	{
		Setup(One, "dll=1");
		// A corrupt gz paired with a matching version.txt fails to decompress. The failure goes to
		// the server's reports file and shows on both splash and dialog.
		File.WriteAllBytes(In("GameBase.dll.gz"), new byte[] { 1, 2, 3, 4, 5, 6 });
		File.WriteAllText(In("version.txt"), "dll=1");
		Launch();
		RunUntil(() => File.Exists(reports) && File.ReadAllText(reports).Contains("content=Decompress GameBase Failed!"));
		Assert.Contains("label: Decompress GameBase Failed!\n" + LocalLang.txt_health_game, GUI.shown);
		Assert.Contains("ui error_msg/desc: 网络连接失败, 请检查网络后重试. Decompress GameBase Failed!", P.DescribeScreen());
		// With an invalid GameBase.dll present, the retry fails on it and reports Bad IL format.
		File.WriteAllBytes(In("GameBase.dll"), new byte[] { 1, 2, 3 });
		P.Click("btn1");
		RunUntil(() => File.ReadAllLines(reports).Length >= 2);
		Assert.Contains("content=Bad IL format", File.ReadAllText(reports));
		Assert.True(Shows("ui error_msg/desc: 网络连接失败, 请检查网络后重试. Bad IL format"));
		// Without the bad dll the next retry runs the game base, and version.txt is rewritten with
		// a trailing newline.
		File.Delete(In("GameBase.dll"));
		P.Click("btn1");
		RunUntil(() => Logged(BaseRuns));
		Assert.Equal("dll=1\n", File.ReadAllText(In("version.txt")));
	}

	[Fact]
	public void ExceptionInTheFlowShowsOnSplash()
	{
		// A config_time that cannot be parsed throws FormatException, which shows in the splash
		// error text, and the game base never starts.
		Setup("[" + Platform("S1", ",\"config_time\":\"bad\"") + "]", "dll=1");
		Launch();
		RunUntil(() => Shows("ui error/Text: System.FormatException"));
		Assert.False(Logged(BaseRuns));
	}

	[Fact]
	public void ActivationCodeIsRefused()
	{
		Setup(One, "dll=1", start: 1);
		Launch();
		// start=1 in builder_config.json leads to the activation-code prompt.
		RunUntil(() => Shows("ui title/Text: 请输入激活码"));
		GUIUtility.systemCopyBuffer = "ABC";
		// btn_paste puts the clipboard text into text_input.
		P.Click("btn_paste");
		Assert.Contains("ui text_input: [ABC]", P.DescribeScreen());
		P.Click("btn_ok");
		RunUntil(() => Shows("label: activation code refused: ABC"));
		// Setting the field directly works too. Every code is refused, and 20 frames later the
		// prompt is still shown and the game base has not run.
		Object.FindObjectsOfType<UnityEngine.UI.InputField>().Single(i => i.name == "text_input").text = "XYZ";
		P.Click("btn_ok");
		RunUntil(() => Shows("label: activation code refused: XYZ"));
		Frames(20);
		Assert.False(Logged(BaseRuns));
		Assert.True(Shows("ui title/Text: 请输入激活码"));
	}

	[Fact]
	public void LifecycleReachesApp()
	{
		Setup(One, "dll=1");
		Launch();
		// Waiting for Main.Start ensures Main is running before the lifecycle messages are sent.
		RunUntil(() => Logged("Main.Start"));
		int quit = 0, low = 0;
		bool? focus = null, pause = null;
		Action q = () => quit++, m = () => low++;
		Action<bool> f = b => focus = b, p = b => pause = b;
		App.OnAppQuitEvent += q;
		App.OnApplicationFocusEvent += f;
		App.OnApplicationPauseEvent += p;
		App.OnAppLowMemory += m;
		try
		{
			// Each lifecycle message on main raises the matching App event once and sets IsQuit,
			// IsFocus or IsPause. The focus change is also logged.
			main.SendMessage("OnApplicationQuit");
			main.SendMessage("OnApplicationFocus", false);
			main.SendMessage("OnApplicationPause", true);
			main.SendMessage("OnLowMemory");
		}
		finally
		{
			App.OnAppQuitEvent -= q;
			App.OnApplicationFocusEvent -= f;
			App.OnApplicationPauseEvent -= p;
			App.OnAppLowMemory -= m;
		}
		Assert.Equal("1 1 False True", $"{quit} {low} {focus} {pause}");
		Assert.True(App.IsQuit && !App.IsFocus && App.IsPause);
		Assert.Contains("OnApplicationFocus, flag:False", log);
	}
}
