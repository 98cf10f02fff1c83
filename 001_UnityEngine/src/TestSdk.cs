/*
 * On start, fetches the current Android activity through UnityPlayer; an OnGUI button then calls
 * the activity's Java method Login.
 */
using UnityEngine;

public class TestSdk : MonoBehaviour 
{
    AndroidJavaObject _activity;

	void Start () 
	{
        Debug.LogError("Start");

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (jc != null) _activity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 

	}

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 50), "Login"))
        {
            Debug.LogError("Do Login");
            _activity.Call("Login");
        }
    }
}
