/*
 * Checks how scene components report to their parents and to static delegate hooks.
 * ColliderEventDispatcher and AnimCommand reach a component on the parent object. CutSceneCommond,
 * CutScenePreview and CutSceneResConfig raise static delegates, which each test points at _log.
 * Dispose nulls every one of those delegates and resets PlayerLoop, so no handler or behaviour
 * carries into the next test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using R = CutSceneResConfig;

public class SceneTests : System.IDisposable
{
	readonly List<string> _log = new List<string>();

	/// <summary>
	/// Parent-side receiver that records every AnimCommand handed to it.
	/// </summary>
	class Receiver : MonoBehaviour, IAnimCommandReceiver
	{
		public readonly List<AnimCommand> got = new List<AnimCommand>();
		public void OnAnimCommand(AnimCommand ac) { got.Add(ac); }
	}

	public SceneTests() { PlayerLoop.Reset(); }

	public void Dispose()
	{
		CutSceneCommond.EventPlayCommond = null;
		CutScenePreview.EventRunCutScene = null;
		R.EventLoadAppear = R.EventRemoveAppear = null;
		R.EventPlayAnim = R.EventStopAnim = null;
		R.EventMoveTo = R.EventLookAt = null;
		PlayerLoop.Reset();
	}

	[Fact]
	public void TriggerEventsReachParent()
	{
		var parent = new GameObject("p");
		var listener = parent.AddComponent<SceneEventListener>();
		var child = new GameObject("c");
		child.transform.parent = parent.transform;
		var disp = child.AddComponent<ColliderEventDispatcher>();
		var col = new GameObject("o").AddComponent<Collider>();
		var got = new List<SceneEvent>();
		// The listener passes itself first. Each event carries the message name as type, the
		// dispatcher as sender and the collider as its only argument.
		listener.OnSceneEventEvent += (l, e) => { Assert.Same(listener, l); got.Add(e); };
		child.SendMessage("OnTriggerEnter", col);
		child.SendMessage("OnTriggerExit", col);
		Assert.Equal(new[] { "OnTriggerEnter", "OnTriggerExit" }, got.Select(e => e.type));
		Assert.All(got, e => { Assert.Same(disp, e.sender); Assert.Same(col, Assert.Single(e.args)); });
	}

	[Fact]
	public void AnimCommandReachesParent()
	{
		var parent = new GameObject("p");
		var rec = parent.AddComponent<Receiver>();
		var child = new GameObject("c");
		child.transform.parent = parent.transform;
		var ac = child.AddComponent<AnimCommand>();
		// Adding the component and toggling the child inactive and active again give exactly two
		// reports of the same command on the parent.
		child.SetActive(false);
		child.SetActive(true);
		Assert.Equal(new[] { ac, ac }, rec.got);
	}

	[Fact]
	public void CutScenePreviewEvents()
	{
		CutSceneCommond.EventPlayCommond = c => _log.Add("play " + c.name);
		CutScenePreview.EventRunCutScene = p => _log.Add("run " + (p.PreivewCommond != null) + " " + p.PreviewBeginTime);
		var go = new GameObject("cs");
		var cmd = go.AddComponent<CutSceneCommond>();
		var pv = go.AddComponent<CutScenePreview>();
		Application.LogCallback onLog = (m, s, t) => _log.Add(t.ToString());
		Application.logMessageReceived += onLog;
		// The four log entries trace three calls. This PreviewOne, with no command assigned, plays
		// cs and logs one Error. The next raises EventRunCutScene with the command set and begin
		// time 0, although 5 was assigned. RunCutScene then raises it with no command and begin
		// time 5.
		pv.PreviewOne();
		Application.logMessageReceived -= onLog;
		pv.PreivewCommond = cmd;
		pv.PreviewBeginTime = 5;
		pv.PreviewOne();
		pv.PreviewBeginTime = 5;
		pv.RunCutScene();
		Assert.Equal(new[] { "play cs", "Error", "run True 0", "run False 5" }, _log);
	}

	[Fact]
	public void CutSceneResConfigEvents()
	{
		R.EventLoadAppear = r => _log.Add("load " + r.name);
		R.EventRemoveAppear = r => _log.Add("remove " + r.name);
		R.EventPlayAnim = (r, a) => _log.Add("play " + a);
		R.EventStopAnim = (r, a) => _log.Add("stop " + a);
		R.EventLookAt = (r, v) => _log.Add("look " + v);
		R.EventMoveTo = (r, v) => _log.Add("move " + v);
		var shown = new GameObject("a").AddComponent<R>();
		var hidden = new GameObject("b").AddComponent<R>();
		// hidden starts invisible, so the two frames load only a. The first SetVisable(true) loads
		// b, the repeat adds nothing, and SetVisable(false) removes it.
		hidden.visable = false;
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
		hidden.SetVisable(true);
		hidden.SetVisable(true);
		hidden.SetVisable(false);
		shown.PlayAnim("run");
		shown.StopAnim("run");
		shown.LookAt(1, 2);
		shown.PlayMoveTo(3, 4);
		// LookAt and PlayMoveTo hand on their two numbers as a two-component vector, which prints
		// with two decimals.
		Assert.Equal(new[] { "load a", "load b", "remove b", "play run", "stop run", "look (1.00, 2.00)", "move (3.00, 4.00)" }, _log);
	}
}
