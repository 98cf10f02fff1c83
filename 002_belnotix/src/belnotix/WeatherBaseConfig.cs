namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 天气相关配置组件的基类
    /// </summary>
    public class WeatherBaseConfig : MonoBehaviour
    {
    }

    /// <summary>
    /// 随天气变化的物件配置
    /// </summary>
    public class StuffWeatherConfig : WeatherBaseConfig
    {
    }

    /// <summary>
    /// 播放条件
    /// </summary>
    [System.Serializable]
    public class WeatherCond
    {
    }

    /// <summary>
    /// 运行时附加在配置项上的数据
    /// </summary>
    public interface IWeatherConf2
    {
    }
}
