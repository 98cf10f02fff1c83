/*
 * Tests scene behaviours by building GameObjects and stepping PlayerLoop.RunFrame to drive their
 * updates. The constructor resets the loop because xUnit creates a fresh instance for every test.
 * Covered are ScaleLayoutModifier damping and serialization, AxisEventData routing through an
 * EventSystem, and ObjRefBehaviour lookup. Also covered are DrawPath gizmo output and error
 * handling, TestRotate alignment to a terrain, and the test component's shadow projector camera
 * setup.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LauncherSceneTests
{
	/// <summary>
	/// Gives the EventSystem an input module so that AxisEventData.currentInputModule has something
	/// to return.
	/// </summary>
	class Mod : BaseInputModule { }

	public LauncherSceneTests() { PlayerLoop.Reset(); }

	/// <summary>
	/// Creates n children of go and returns their transforms in order.
	/// </summary>
	static Transform[] Kids(GameObject go, int n)
	{
		var a = new Transform[n];
		for (int i = 0; i < n; i++) (a[i] = new GameObject("c" + i).transform).parent = go.transform;
		return a;
	}

	[Fact]
	public void ScaleLayoutDamps()
	{
		var go = new GameObject("h");
		go.AddComponent<HorizontalLayoutGroup>();
		go.AddComponent<ScaleLayoutModifier>().Curve = new AnimationCurve(new Keyframe { time = 0, value = 1 }, new Keyframe { time = 1, value = 3 });
		var kids = Kids(go, 3);
		var bare = new GameObject("b");
		bare.AddComponent<ScaleLayoutModifier>().Curve = new AnimationCurve(new Keyframe { value = 5 });
		var lone = Kids(bare, 1)[0];
		PlayerLoop.RunFrame();
		// Each frame moves a child's scale toward its target by Lerp with t = 10 * deltaTime
		// rather than jumping there.
		Assert.Equal(Vector3.Lerp(Vector3.one, new Vector3(3, 3, 1), 10 * Time.deltaTime), kids[2].localScale);
		// Eighty frames are enough for the damped scales to reach their targets.
		for (int i = 0; i < 80; i++) PlayerLoop.RunFrame();
		for (int i = 0; i < 3; i++) Assert.Equal(new Vector3(i + 1, i + 1, 1), kids[i].localScale);
		Assert.Equal(Vector3.one, lone.localScale);
	}

	[Fact]
	public void ScaleLayoutSaveLoad()
	{
		var m = new ScaleLayoutModifier { Damping = 3 };
		m.Curve = new AnimationCurve(new Keyframe { value = 1, inTangent = .5f, outTangent = 2, tangentMode = 1 },
			new Keyframe { time = 2, value = 4, inTangent = 3, outTangent = -1, tangentMode = 2 }) { preWrapMode = WrapMode.PingPong, postWrapMode = WrapMode.Loop };
		var ms = new MemoryStream();
		m.Save(null, new BinaryWriter(ms));
		ms.Position = 0;
		var n = new ScaleLayoutModifier();
		n.Load(null, new BinaryReader(ms));
		// Damping, key count and both wrap modes survive the round trip. A stream position equal
		// to its length shows Load reads exactly what Save wrote.
		Assert.Equal((3f, 2, WrapMode.PingPong, WrapMode.Loop, ms.Length), (n.Damping, n.Curve.length, n.Curve.preWrapMode, n.Curve.postWrapMode, ms.Position));
		// Each key, including tangents and tangentMode, must come back equal.
		for (int i = 0; i < 2; i++) Assert.Equal(m.Curve[i], n.Curve[i]);
	}

	[Fact]
	public void EventDataThroughSystem()
	{
		var go = new GameObject("es");
		var es = go.AddComponent<EventSystem>();
		var mod = go.AddComponent<Mod>();
		var e = new AxisEventData(es);
		Assert.Equal((Vector2.zero, MoveDirection.None, false), (e.moveVector, e.moveDir, e.used));
		e.Use();
		Assert.True(e.used);
		e.Reset();
		Assert.False(e.used);
		// currentInputModule resolves to the module on the event data's EventSystem.
		Assert.Same(mod, e.currentInputModule);
		var sel = new GameObject("sel");
		// Setting selectedObject on the event data forwards to the EventSystem's current
		// selection.
		e.selectedObject = sel;
		Assert.Same(sel, es.currentSelectedGameObject);
		Assert.Same(sel, e.selectedObject);
	}

	[Fact]
	public void ObjRefGetRef()
	{
		var go = new GameObject("r");
		Assert.Null(ObjRefBehaviour.GetRef<string>(go));
		var r = go.AddComponent<ObjRefBehaviour>();
		r.AddRef(1);
		r.AddRef("s");
		r.AddRef("t");
		// GetRef returns the first added reference of the requested type, so "s" wins over "t". It
		// returns null when nothing matches or no ObjRefBehaviour is attached.
		Assert.Equal("s", ObjRefBehaviour.GetRef<string>(go));
		Assert.Null(ObjRefBehaviour.GetRef<Transform>(go));
		Object.Destroy(r);
		Assert.Null(ObjRefBehaviour.GetRef<string>(go));
	}

	[Fact]
	public void DrawPathGizmos()
	{
		var d = new GameObject("p").AddComponent<DrawPath>();
		// Numbers are read in x, z pairs, giving points (1, 2) and (3, 4); the unpaired trailing 5
		// draws nothing. Every point sits at y = -49.5.
		d.pos_arr = "1,2,3,4,5";
		Gizmos.calls.Clear();
		d.SendMessage("OnDrawGizmos");
		Vector3 a = new Vector3(1, -49.5f, 2), b = new Vector3(3, -49.5f, 4);
		string S(Vector3 v) => string.Format("DrawSphere {0} {1} {2}", v, 0.5f, Color.red);
		// Expected order: a red sphere of radius 0.5 at each point, with a red line from each
		// point to the next drawn between them.
		Assert.Equal(new[] { S(a), string.Format("DrawLine {0} {1} {2}", a, b, Color.red), S(b) }, Gizmos.calls);
		var errors = new List<string>();
		Application.LogCallback cb = (c, s, t) => { if (t == LogType.Error) errors.Add(c); };
		Application.logMessageReceived += cb;
		try
		{
			var bad = new GameObject("q").AddComponent<DrawPath>();
			bad.pos_arr = "1,x";
			bad.SendMessage("OnDrawGizmos");
			// Two draws of the unparsable "1,x" log a single error in total, draw nothing and
			// leave pos_arr unchanged.
			bad.SendMessage("OnDrawGizmos");
			Assert.Equal("1,x", bad.pos_arr);
		}
		finally { Application.logMessageReceived -= cb; }
		Assert.Single(errors);
		Assert.Equal(3, Gizmos.calls.Count);
	}

	[Fact]
	public void RotateStandsOnTerrain()
	{
		Transform terrain = new GameObject("terrain").transform, role = new GameObject("role").transform;
		// The terrain is tilted so that its up vector is (0, 1, 1) normalized.
		terrain.rotation = Quaternion.LookRotation(new Vector3(0, -1, 1), new Vector3(0, 1, 1));
		role.rotation = Quaternion.LookRotation(new Vector3(1, 0, 1));
		var t = new GameObject("rot").AddComponent<TestRotate>();
		t.terrain = terrain;
		t.role = role;
		Vector3 f = role.forward, up = terrain.up;
		PlayerLoop.RunFrame();
		Assert.Equal(up, role.up);
		// After one frame the role stands on the terrain normal. Its forward is the old forward
		// with the up component removed and then normalized.
		Assert.Equal((f - up * Vector3.Dot(f, up)).normalized, role.forward);
	}

	[Fact]
	public void ShadowProjector()
	{
		new GameObject("Main Camera").AddComponent<Camera>().fieldOfView = 45;
		var cam = new GameObject("Camera").AddComponent<Camera>();
		var proj = new GameObject("GameObject").AddComponent<Projector>();
		proj.material = new Material(Shader.Find("x"));
		new GameObject("t").AddComponent<test>().CharactorList = new List<Transform> { proj.transform };
		PlayerLoop.RunFrame();
		cam.transform.position = new Vector3(1, 10, 2);
		cam.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		PlayerLoop.RunFrame();
		var rt = (RenderTexture)proj.material.GetTexture("_ShadowTex");
		// After the second frame there is a 1024x1024 render texture, the shadow camera is
		// disabled and the projector's field of view matches Main Camera's 45.
		Assert.Equal((1024, 1024, false, 45f), (rt.width, rt.height, cam.enabled, proj.fieldOfView));
		Assert.Same(cam.targetTexture, rt);
		Assert.Equal(GL.GetGPUProjectionMatrix(cam.projectionMatrix, true) * cam.worldToCameraMatrix, proj.material.GetMatrix("ShadowMatrix"));
	}
}
