/*
 * Extends WeatherBaseConfig with a single Material field and no behavior.
 */
namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 远山配置
    /// </summary>
    public class FarHillConfig : WeatherBaseConfig
    {
        public Material material;
    }
}
