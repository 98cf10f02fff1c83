/*
 * Holds two transform arrays, bone_list and dummy_list, with no behavior.
 */
using UnityEngine;

namespace solbemex
{
    public class AnimScaler : MonoBehaviour
    {
        public Transform[] bone_list;
        public Transform[] dummy_list;
    }
}
