using UnityEngine;

public class BillboardBehaviour : MonoBehaviour
{
    /// <summary>
    /// Runs before culling and turns this transform toward Camera.current's position.
    /// </summary>
    void OnPreCull()
    {
        var trans = this.transform;
        var cam = Camera.current;
        trans.LookAt(cam.transform.position);
    }
}
