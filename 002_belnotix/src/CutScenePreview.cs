/*
 * Both methods hand this component to the static EventRunCutScene handler. PreviewOne needs a
 * PreivewCommond and resets PreviewBeginTime to 0, while RunCutScene clears PreivewCommond first,
 * so a handler can tell the two apart by null.
 */
using System;
using UnityEngine;

public class CutScenePreview : MonoBehaviour
{
    public CutSceneCommond PreivewCommond;
    public float PreviewBeginTime;
    public static Action<CutScenePreview> EventRunCutScene;
    
    private bool _is_copy;
    public bool IsCopy
    {
        get { return _is_copy; }
        set { _is_copy = value; }
    }
    
    public void PreviewOne()
    {
        if (PreivewCommond == null)
        {
            Debug.LogError("预览指令为空");
            return;
        }
        PreviewBeginTime = 0;
        if (EventRunCutScene != null)
            EventRunCutScene(this);
    }

    public void RunCutScene()
    {
        PreivewCommond = null;
        if (EventRunCutScene != null)
            EventRunCutScene(this);
    }
}
