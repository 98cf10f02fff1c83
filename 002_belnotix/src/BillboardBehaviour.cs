using UnityEngine;

public class BillboardBehaviour : MonoBehaviour
{
    /// <summary>
    /// Runs for each camera that is about to render this object, and turns this transform toward
    /// Camera.current's position.
    /// </summary>
    void OnWillRenderObject()
    {
        var trans = this.transform;
        var cam = Camera.current;
        trans.LookAt(cam.transform.position);
    }
}
