/*
 * Forwards each action on a scene object to a static event, passing this component: loading and
 * removing its model, playing and stopping animations, moving and turning. Each call silently does
 * nothing when no handler is attached. The model object is stored only through SetAppear and read
 * back with GetAppear.
 */
using System;
using UnityEngine;
[System.Serializable]
public class CutSceneResConfig : MonoBehaviour
{
    public string obj_id;
    public static Action<CutSceneResConfig> EventLoadAppear;
    public static Action<CutSceneResConfig> EventRemoveAppear;
    public static Action<CutSceneResConfig, string> EventPlayAnim;
    public static Action<CutSceneResConfig, string> EventStopAnim;
    public static Action<CutSceneResConfig, Vector2> EventMoveTo;
    public static Action<CutSceneResConfig, Vector2> EventLookAt;
    public int cfg_id = 10000;
    private GameObject _appear;
    public float move_speed = 3;
    public bool visable = true;
	public float model_size = 1f;

    public GameObject GetAppear()
    {
        return _appear;
    }

    public void SetAppear(GameObject go)
    {
        _appear = go;
    }

    public float GetSpeed()
    {
        return move_speed;
    }

    /// <summary>
    /// Loads only when visable is already true at start; an object that starts hidden is loaded
    /// later through SetVisable(true).
    /// </summary>
    void Start()
    {
        if (visable)
            LoadAppear();
    }
    void LoadAppear()
    {
        if (EventLoadAppear != null)
            EventLoadAppear(this);
    }

    void ClearAppear()
    {
        if (EventRemoveAppear != null)
            EventRemoveAppear(this);
    }

    public void PlayAnim(string anim)
    {
        if (EventPlayAnim != null)
            EventPlayAnim(this,anim);
    }

    public void StopAnim(string anim)
    {
        if (EventStopAnim != null)
            EventStopAnim(this,anim);
    }

    /// <summary>
    /// The two floats are packed as Vector2(x, y) for the handler.
    /// </summary>
    public void LookAt(float x, float y)
    {
        if (EventLookAt != null)
            EventLookAt(this, new Vector2(x, y));
    }

    public void PlayMoveTo(float x,float y)
    {
        if(EventMoveTo!=null)
            EventMoveTo(this, new Vector2(x, y));
    }


    /// <summary>
    /// Repeating the current value returns early, so the load or remove event fires only on a real
    /// change. visable is assigned after the event, so handlers still see the old value.
    /// </summary>
    public void SetVisable(bool b)
    {
        if(b==visable)
            return;
        if (b)
            LoadAppear();
        else
            ClearAppear();
        visable = b;
    }
}
