/*
 * Runs each launcher test in its own temp root, with a reports file that the server writes. Setup
 * writes the server's data file and builder_config.json, points Application at them and can start
 * the server. Launch creates Main, and RunUntil steps frames while collecting every screen line
 * seen. The statics of App, Task, MM and others are cleared both in the constructor and in
 * Dispose, since every test shares them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// One launcher run: the server stand-in on a free port, fresh data and streaming folders, Main as the scene makes it.
/// </summary>
public abstract class Flow : System.IDisposable
{
	/// <summary>
	/// Log line marking that a launch reached the game base; tests wait for it or count it.
	/// </summary>
	protected const string BaseRuns = "GameBase: BaseMain.Start, the game base runs";
	/// <summary>
	/// A GUID makes the root unique to each instance, so runs do not share files.
	/// </summary>
	protected readonly string root = Path.Combine(Path.GetTempPath(), "flows_" + System.Guid.NewGuid().ToString("N"));
	protected readonly string data, reports;
	protected readonly List<string> log = new List<string>();
	/// <summary>
	/// Every screen line described during RunUntil, cleared on each Launch, so screens that have
	/// gone can still be checked.
	/// </summary>
	protected readonly HashSet<string> seen = new HashSet<string>();
	protected GameServer.Server server;
	protected GameObject main;
	/// <summary>
	/// Set once the server starts, so Dispose stops only a server that runs.
	/// </summary>
	bool _up;

	protected Flow()
	{
		data = Path.Combine(root, "data");
		reports = Path.Combine(root, "reports.log");
		Directory.CreateDirectory(data);
		ResetStatics();
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string text, string stack, LogType type) { log.Add(text); }

	/// <summary>
	/// extra is raw JSON text that starts with a comma and is placed before the closing brace.
	/// </summary>
	protected static string Platform(string name, string extra = "")
	{
		return "{\"name\":\"" + name + "\",\"res_ip\":\"127.0.0.1\",\"oldest_version\":\"1.103.02.111900\"" + extra + "}";
	}

	protected void Setup(string platforms, string config, bool editor = false, int start = 0, bool up = true)
	{
		// Binding to port 0 lets the OS pick a free port. The listener is stopped at once so the
		// server can take that port.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		var file = Path.Combine(root, "data.json");
		// config is serialized as a JSON string, so its newlines and quotes are escaped.
		File.WriteAllText(file, "{\"platforms\":" + platforms + ",\"config\":" + JsonSerializer.Serialize(config) + "}");
		server = new GameServer.Server(port, file, reports);
		var sa = Path.Combine(root, "sa");
		Directory.CreateDirectory(sa);
		File.WriteAllText(Path.Combine(sa, "builder_config.json"), "{\"lang_id\":\"cn\",\"app_id_prefix\":\"com.seltenor.smsy\",\"ly_name\":\"kl\","
			+ "\"local_version\":\"1.103.02.111900\",\"full_app_quality\":1,\"start\":" + start + ",\"server_url\":\"" + server.url + "\"}");
		Application.persistentDataPath = data;
		Application.streamingAssetsPath = sa;
		Application.isEditor = editor;
		// With up false the server stays down until a test calls Up, so connection errors can be
		// seen first.
		if (up) Up();
	}

	protected void Up()
	{
		server.Start();
		_up = true;
	}

	/// <summary>A new start of the scene, on the same data folder.</summary>
	protected void Launch()
	{
		// Reset drops the previous Main and its behaviours while the data folder stays, so a
		// second Launch is a restart on the same files.
		PlayerLoop.Reset();
		App.is_dbg_base = false;
		seen.Clear();
		main = Player.Program.CreateMain();
	}

	/// <summary>Frames until cond (at least one), at most ~10 s.</summary>
	protected void RunUntil(Func<bool> cond)
	{
		var sw = Stopwatch.StartNew();
		do
		{
			// On timeout the message lists everything seen, the current screen and the full log.
			Assert.True(sw.ElapsedMilliseconds < 10000, "timed out, seen:\n" + string.Join("\n", seen) + "\nscreen:\n" + Shown + "\nlog:\n" + string.Join("\n", log));
			PlayerLoop.RunFrame();
			seen.UnionWith(Player.Program.DescribeScreen());
			// The short sleep between frames lets other threads, such as the server's, make
			// progress.
			Thread.Sleep(2);
		} while (!cond());
	}

	protected void Frames(int n)
	{
		int i = 0;
		// Each check follows one frame, so n frames run; for n of 1 or less, one frame.
		RunUntil(() => ++i >= n);
	}

	protected static string Shown { get { return string.Join("\n", Player.Program.DescribeScreen()); } }
	protected static bool Shows(string s) { return Shown.Contains(s); }
	protected bool Logged(string s) { return log.Any(l => l.Contains(s)); }
	protected bool Saw(string s) { return seen.Any(l => l.Contains(s)); }
	protected string In(string name) { return Path.Combine(data, name); }

	static void ResetStatics()
	{
		var flags = BindingFlags.NonPublic | BindingFlags.Static;
		((IList)typeof(global::Task).GetField("_running", flags).GetValue(null)).Clear();
		typeof(App).GetField("OnGUIEvent2", flags).SetValue(null, null);
		// A fresh loader per test, so MM.game_loader.model holds this run's choices only.
		MM.game_loader = new GameLoaderControl();
		App.DefaultLoadingMessage = null;
		App.is_dbg_base = App.IsQuit = App.IsPause = false;
		App.IsFocus = true;
		DefaultSdk.DownloadAppUrl = null;
		Config.use_local_res_url = false;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		if (_up) server.Stop();
		PlayerLoop.Reset();
		ResetStatics();
		// ResetStatics does not touch these two, so they are cleared here.
		Application.quit_requested = Application.isEditor = false;
		// An IOException while deleting is ignored so cleanup does not fail the test.
		try { Directory.Delete(root, true); } catch (IOException) { }
	}
}
