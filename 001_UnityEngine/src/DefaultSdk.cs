using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// 非原生平台的 SDK 桥: 提示和对话框由 IMGUI 绘制. 原生 SDK 是登录服务, 不在这里.
/// </summary>
public class DefaultSdk : MonoBehaviour
{
    const float TOAST_SECONDS = 3;

    public static string DownloadAppUrl;

    string _toast;
    float _toast_end;
    string[] _dialog;

    /// <summary>
    /// The builder config from streamingAssetsPath/builder_config.json, or null without one.
    /// </summary>
    public string GetBuilderConfig()
    {
        var pathname = Path.Combine(Application.streamingAssetsPath, "builder_config.json");
        return File.Exists(pathname) ? File.ReadAllText(pathname) : null;
    }

    /// <summary>
    /// "ShowToast" (text) shows the text for a few seconds. "ShowDialog" (cancelable, title, desc, ok,
    /// cancel, third button, context) shows a dialog; for the "download_app" context OK opens
    /// DownloadAppUrl and cancel quits.
    /// </summary>
    public void Call(string method, params string[] args)
    {
        Log.Logcat("DefaultSdk.Call, method:{0}, args:{1}", method, string.Join(",", args));
        if (method == "ShowToast")
        {
            _toast = args[0];
            _toast_end = Time.realtimeSinceStartup + TOAST_SECONDS;
        }
        else if (method == "ShowDialog")
        {
            _dialog = args;
        }
    }

    void OnGUI()
    {
        var rc = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, GUIScale.Scale(40));
        if (_toast != null)
        {
            if (Time.realtimeSinceStartup < _toast_end)
                GUI.Label(rc, _toast);
            else
                _toast = null;
        }
        if (_dialog == null)
            return;
        var dialog = _dialog;
        GUI.Label(rc, dialog[1]);
        rc.y += rc.height;
        GUI.Label(rc, dialog[2]);
        rc.y += rc.height;
        rc.width /= 3;
        for (int i = 3; i < 6; i++)
        {
            if (!string.IsNullOrEmpty(dialog[i]) && GUI.Button(rc, dialog[i]))
            {
                _dialog = null;
                OnDialogButton(dialog[6], i - 3);
            }
            rc.x += rc.width;
        }
    }

    void OnDialogButton(string context, int btn_index)
    {
        if (context != "download_app")
            return;
        if (btn_index == 0)
            Application.OpenURL(DownloadAppUrl);
        else
            Application.Quit();
    }

    /// <summary>
    /// Two-letter language code of the device, e.g. "zh".
    /// </summary>
    public string GetSystemLanguage()
    {
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    /// <summary>
    /// Two-letter country code of the device, e.g. "TW".
    /// </summary>
    public string GetSystemLocation()
    {
        return CultureInfo.CurrentCulture.Name.Length > 0 ? new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName : string.Empty;
    }

    public void SetKunlunLang(string lang)
    {
        Log.Logcat("DefaultSdk.SetKunlunLang, lang:{0}", lang);
    }

    public string GetTextFromClipboard()
    {
        return GUIUtility.systemCopyBuffer;
    }
}
