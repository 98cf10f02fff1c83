/*
 * Component storing one integer footstep_type on its object, with no behavior.
 */
namespace belnotix
{
    using UnityEngine;

    public class FootstepConfig : MonoBehaviour
    {
        public int footstep_type;
    }
}
