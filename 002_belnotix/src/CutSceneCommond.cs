/*
 * Holds up to five command strings. Each time it is enabled, it passes itself to the static
 * EventPlayCommond handler, if one is set.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CutSceneCommond : MonoBehaviour
{
    public static Action<CutSceneCommond> EventPlayCommond;
    public string command;
    public string command2;
    public string command3;
    public string command4;
    public string command5;
    void OnEnable()
    {
        if (EventPlayCommond != null)
            EventPlayCommond(this);
    }
}
