/*
 * Exercises small MonoBehaviour components. Each test builds GameObjects, then drives them through
 * PlayerLoop frames or SendMessage, and asserts on transforms, lists, events and logs. The
 * constructor resets PlayerLoop so every test starts with no behaviours left from an earlier one.
 * Tests that hook static events or log callbacks unhook them before asserting, so later tests see
 * no stray handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BehaviourTests
{
	/// <summary>
	/// Empty IWeatherConf2 implementation; it lets MoonConfigItem.ext hold distinct instances whose
	/// identity the copy test checks.
	/// </summary>
	class Conf : belnotix.IWeatherConf2 { }

	public BehaviourTests() { PlayerLoop.Reset(); }

	[Fact]
	public void BindBoneFollows()
	{
		GameObject src = new GameObject("src"), dst = new GameObject("dst");
		// mine shares the name "bone" with the source bone and other does not. Only mine follows
		// the bone, while other keeps Vector3.one.
		Transform bone = new GameObject("bone").transform, mine = new GameObject("bone").transform, other = new GameObject("other").transform;
		bone.parent = src.transform;
		mine.parent = other.parent = dst.transform;
		other.position = Vector3.one;
		var bind = dst.AddComponent<BindBoneBehavior>();
		bind.FollowObj = src;
		bone.position = new Vector3(1, 2, 3);
		bone.rotation = Quaternion.LookRotation(Vector3.right);
		PlayerLoop.RunFrame();
		Assert.Equal(bone.position, mine.position);
		Assert.Equal(bone.rotation, mine.rotation);
		Assert.Equal(Vector3.one, other.position);
		// The binding stays in effect after FollowObj is set to null: one more frame still copies
		// the bone's new position to mine.
		bind.FollowObj = null;
		bone.position = Vector3.up;
		PlayerLoop.RunFrame();
		Assert.Equal(Vector3.up, mine.position);
	}

	[Fact]
	public void BillboardFacesCamera()
	{
		var cam = new GameObject("cam").AddComponent<Camera>();
		cam.transform.position = new Vector3(3, 4, 0);
		var bb = new GameObject("bb").AddComponent<BillboardBehaviour>();
		// Camera.current is set only around the message, so the static does not leak into other
		// tests. The camera is at (3,4,0) and the billboard at the origin, so the direction has
		// length 5 and forward normalises to (0.6, 0.8, 0).
		Camera.current = cam;
		bb.SendMessage("OnWillRenderObject");
		Camera.current = null;
		Assert.Equal(new Vector3(0.6f, 0.8f, 0), bb.transform.forward);
	}

	[Fact]
	public void AnimCurveViewShow()
	{
		var view = new GameObject("v").AddComponent<BuildDefine.AnimCurveView>();
		view.curve = new AnimationCurve(new Keyframe { time = 0, value = 0 }, new Keyframe { time = 1, value = 2 });
		view.transform.position = new Vector3(5, 9, 7);
		// ShowCurve drives only y along the curve. After one frame y is the curve value at
		// deltaTime. After 20 more frames it rests at 1, the value at 0.5, with x and z kept at 5
		// and 7.
		view.ShowCurve(0.5f);
		PlayerLoop.RunFrame();
		Assert.Equal(view.curve.Evaluate(Time.deltaTime), view.transform.position.y, 5);
		for (int i = 0; i < 20; i++) PlayerLoop.RunFrame();
		Assert.Equal(new Vector3(5, 1, 7), view.transform.position);
	}

	[Fact]
	public void BoxBehaviourContacts()
	{
		var box = new GameObject("box").AddComponent<scenario.BoxBehaviour>();
		Collider a = new GameObject("a").AddComponent<Collider>(), b = new GameObject("b").AddComponent<Collider>();
		PlayerLoop.RunFrame();
		// Contacts from OnTriggerStay are listed in arrival order, and the next frame empties the
		// list.
		box.SendMessage("OnTriggerStay", a);
		box.SendMessage("OnTriggerStay", b);
		Assert.Equal(new[] { a, b }, box.GetCurrentList());
		PlayerLoop.RunFrame();
		Assert.Empty(box.GetCurrentList());
	}

	[Fact]
	public void CameraAlphaPostRender()
	{
		var fx = new GameObject("cam").AddComponent<scenario.CameraAlphaEffect>();
		var got = new List<scenario.CameraAlphaEffect>();
		Action<scenario.CameraAlphaEffect> h = got.Add;
		scenario.CameraAlphaEffect.OnPostRenderEvent += h;
		fx.SendMessage("OnPostRender");
		scenario.CameraAlphaEffect.OnPostRenderEvent -= h;
		Assert.Same(fx, Assert.Single(got));
	}

	[Fact]
	public void MyHashDuplicates()
	{
		var h = new scenario.MyHash();
		// Add refuses a repeated (5, 2) but accepts (2, 5), so the order within a pair counts.
		h.Clear();
		Assert.True(h.Add(5, 2));
		Assert.False(h.Add(5, 2));
		Assert.True(h.Add(2, 5));
	}

	[Fact]
	public void MoonConfigItemCopy()
	{
		var ext = new Conf();
		var item = new belnotix.MoonConfigItem { ext = ext };
		// CopyFrom takes day and tex_order_by from the source but keeps the target's own ext
		// reference.
		item.CopyFrom(new belnotix.MoonConfigItem { day = 12, tex_order_by = 3, ext = new Conf() });
		Assert.Equal((12, 3), (item.day, item.tex_order_by));
		Assert.Same(ext, item.ext);
	}

	[Fact]
	public void DataObjectCreate()
	{
		// Create<T> records T's full type name in data.type.
		Assert.Equal("UnityEngine.Mesh", delay_load.DataObject.Create<Mesh>().data.type);
	}

	[Fact]
	public void TestBehaviourCallsDump()
	{
		var logs = new List<string>();
		Application.LogCallback cb = (m, s, t) => logs.Add(m);
		Application.logMessageReceived += cb;
		// Six frames with EnableDump give exactly one log message, which covers frame 4 and
		// nothing of frame 5. Reset runs before the asserts so the behaviour does not run on into
		// later tests.
		new GameObject("t").AddComponent<TestBehaviourCalls>().EnableDump = true;
		for (int i = 0; i < 6; i++) PlayerLoop.RunFrame();
		Application.logMessageReceived -= cb;
		PlayerLoop.Reset();
		var dump = Assert.Single(logs);
		Assert.Contains("---- frame:4 ----\n", dump);
		Assert.DoesNotContain("frame:5", dump);
	}
}
