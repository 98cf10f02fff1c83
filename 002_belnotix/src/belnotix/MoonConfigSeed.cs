/*
 * Holds one MoonConfigItem used as a seed; MoonConfig requires this component beside it.
 */
namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 种子信息，用于新建项
    /// </summary>
    public class MoonConfigSeed : MonoBehaviour
    {
        public MoonConfigItem item_seed;
    }
}
