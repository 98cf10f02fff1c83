namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 篝火配置类
    /// </summary>
    public class BonfireConfig : ConfigBehaviour
    {
    }
}
