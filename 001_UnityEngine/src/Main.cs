/*
 * Unity entry component that starts the engine in Start and forwards each lifecycle callback to
 * the matching App.Fire method, so App's static events run in Unity's own order. DisableUpdate
 * stops the Update, FixedUpdate and LateUpdate relays and DrawGui stops OnGUI, while quit, focus,
 * pause and low-memory callbacks always pass through.
 */
using UnityEngine;
using System.Xml;
using System;

class Main : MonoBehaviour 
{
	public GUISkin skin;

	public bool DisableUpdate = false;

    public bool DrawGui = true;

	void Start () 
	{
		Log.Logcat("Main.Start");
        // 初始化引擎
        App.InitEngine(this, skin);

		MM.game_loader.StartGetPlatformInfo();

        TestTouch.Add(gameObject);
	}

    public void InitJit()
    {
        int[] aa = new int[0];
        string[] s;
        s = Array.ConvertAll<int, string>(null, null);
        s = Array.ConvertAll<long, string>(null, null);
        XmlReader.Create(string.Empty);
    }

	void Update()
	{
        if (DisableUpdate) return;

        App.FireUpdate();
	}

    void FixedUpdate()
    {
        if (DisableUpdate) return;

        App.FireFixedUpdate();
    }

    void LateUpdate()
    {
        if (DisableUpdate) return;

        // Both late phases run within one LateUpdate; the second one includes the manual canvas
        // rebuild.
        App.FireLateUpdate();
        App.FireLateUpdate2();
    }

    void OnGUI()
    {
        if (!DrawGui) return;

        App.FireOnGUI();
    }

    void OnApplicationQuit()
    {
        Log.Logcat("OnApplicationQuit");
        App.FireOnApplicationQuit();
    }

    void OnApplicationFocus(bool flag)
    {
        Log.Logcat("OnApplicationFocus, flag:{0}", flag);
        App.FireOnApplicationFocus(flag);
    }

    void OnApplicationPause(bool flag)
    {
        Log.Logcat("OnApplicationPause, flag:{0}", flag);
        App.FireOnApplicationPause(flag);
    }

    void OnLowMemory()
    {
		Log.Logcat("OnLowMemory");
        App.OnLowMemory();
    }
}
