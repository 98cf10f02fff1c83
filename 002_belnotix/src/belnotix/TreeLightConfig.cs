/*
 * Extends StuffWeatherConfig with two LOD target objects, a range defaulting to zero and a colour
 * defaulting to black.
 */
using UnityEngine;

namespace belnotix
{
    public class TreeLightConfig : StuffWeatherConfig
    {
        public GameObject target_lod2;
        public GameObject target_lod3;
        public float range = 0.0f;
        public Color color = Color.black;
    }
}
