/*
 * Main.Start calls Add, whose body is empty, so it has no effect.
 */
using UnityEngine;

class TestTouch : MonoBehaviour 
{
    public static void Add(GameObject go)
    {
        
    }
}
