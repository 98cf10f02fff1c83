/*
 * Test coroutine that loads a texture from a bundle, releases the bundle while keeping the
 * texture, loads the bundle again, destroys the kept texture and then loads it afresh from the new
 * bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestMem : MonoBehaviour 
{
	void Start () 
	{
        StartCoroutine(TestDestroy());

	}

    IEnumerator TestDestroy()
    {
        string path = "file:///F:/svnproj/mobile_mmo/res_url/share_assetbundles/android/";
        string url = path + "images/boxs.ab";
        WWW www = new WWW(url);
        yield return www;
        AssetBundle ab = www.assetBundle;
        Texture2D tex = ab.LoadAsset("bg_box01_x") as Texture2D;
        tex.hideFlags = HideFlags.None;
        // Unload(false) releases the bundle but leaves tex alive.
        ab.Unload(false);
        www.Dispose();

        www = new WWW(url);
        yield return www;
        ab = www.assetBundle;

        UnityEngine.Object.DestroyImmediate(tex, true);
        tex = ab.LoadAsset("bg_box01_x") as Texture2D;
    }
}
