namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 地图配置组件的基类
    /// </summary>
    public class ConfigBehaviour : MonoBehaviour
    {
    }
}
