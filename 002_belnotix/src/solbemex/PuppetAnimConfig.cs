/*
 * Component with only an empty constructor and no fields or behavior.
 */
using UnityEngine;

namespace solbemex
{
    public class PuppetAnimConfig : MonoBehaviour
    {
        public PuppetAnimConfig()
        {
        }
    }
}
