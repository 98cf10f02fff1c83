/*
 * Holds a timed command with up to eight string arguments and, each time it is enabled, passes
 * itself to the first IAnimCommandReceiver found on this object or an ancestor.
 */
using UnityEngine;

public class AnimCommand : MonoBehaviour
{
    public float time;
    public string cmd;
    public string arg1;
    public string arg2;
    public string arg3;
    public string arg4;
    public string arg5;
    public string arg6;
    public string arg7;
    public string arg8;

    void OnEnable()
    {
        var handler = GetComponentInParent(typeof(IAnimCommandReceiver)) as IAnimCommandReceiver;
        if (handler != null)
            handler.OnAnimCommand(this);
    }
}
