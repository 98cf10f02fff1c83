/*
 * Keeps role facing its current heading while standing it on terrain's up axis, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestRotate : MonoBehaviour 
{
    public Transform terrain;
    public Transform role;

    void LateUpdate()
    {
        if (terrain == null)
        {
            return;
        }
        if (role == null)
        {
            return;
        }
        Vector3 v0 = role.forward;      // 想要朝向的方向
        Vector3 v1 = terrain.up;
        // The two cross products project the wanted facing onto the plane perpendicular to
        // terrain.up.
        Vector3 v2 = Vector3.Cross(v1, v0);
        Vector3 v3 = Vector3.Cross(v2, v1);
        role.rotation = Quaternion.LookRotation(v3, v1);
    }
}
