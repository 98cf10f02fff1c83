namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 月下篝火
    /// </summary>
    public class PointLightConfig : StuffWeatherConfig
    {
        /// <summary>
        /// The inspector keeps this multiplier between 0 and 5; the default is 2.5.
        /// </summary>
        [Range(0, 5f)]
        public float lighting_color_multi = 2.5f; //增亮的颜色系数

        /// <summary>
        /// 指定目标柱子
        /// </summary>
        public GameObject target_pillar;
    }
}
