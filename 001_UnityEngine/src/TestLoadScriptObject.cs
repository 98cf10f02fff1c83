/*
 * Test component that, when started, loads an asset bundle from a fixed local file, logs the type
 * of its "main" asset and of its mainAsset and how many assets it holds, then unloads the bundle
 * together with the loaded objects and disposes the request.
 */
using UnityEngine;
using System.Collections;

public class TestLoadScriptObject : MonoBehaviour 
{
    // Use this for initialization
    void Start() 
    {
        StartCoroutine(LoadAb());
    }

    IEnumerator LoadAb()
    {
        //这里加载文件为Windows文件	
        string url = "file:///" + "F:\\vs\\sample_art2\\partical\\Assets\\skillconfig.ab";
        WWW _www = new WWW(url);

        // Suspends until the download finishes; assetBundle is read only after this.
        yield return _www;

        if (_www.assetBundle.LoadAsset("main") != null)
        {
            Log.LogError(_www.assetBundle.LoadAsset("main").GetType().ToString());
        }


        if (_www.assetBundle.mainAsset != null)
        {
            Log.LogError(_www.assetBundle.mainAsset.GetType().ToString());
        }
        if (_www.assetBundle.LoadAllAssets() != null)
        {
            Log.LogError(_www.assetBundle.LoadAllAssets().Length+"~~");
        }
        _www.assetBundle.Unload(true);
        _www.Dispose();
        

   
    }

    // Update is called once per frame
    void Update () 
    {
	
	}
}
