/*
 * MoonConfigItem holds one entry per day of the month (1 to 31) with a texture order. MoonConfig
 * holds a height offset, a delay, grid counts, three position objects and the item list. It
 * requires a MoonConfigSeed, whose item_seed is the source that CopyFrom copies into new items.
 */
namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 月亮变换信息
    /// </summary>
    [System.Serializable]
    public class MoonConfigItem
    {
        /// <summary>
        /// 日期
        /// </summary>
        [Range(1, 31)]
        public int day;

        public int tex_order_by;

        /// <summary>
        /// 非配置热
        /// </summary>
        public IWeatherConf2 ext;

        /// <summary>
        /// 从种子处复制内容
        /// </summary>
        /// <param name="seed"></param>
        public void CopyFrom(MoonConfigItem seed)
        {
            // Only day and tex_order_by are copied; ext keeps whatever it held.
            day = seed.day;
            tex_order_by = seed.tex_order_by;
        }
    }

    /// <summary>
    /// 月亮配置
    /// </summary>
    [RequireComponent(typeof(MoonConfigSeed))]
    public class MoonConfig : StuffWeatherConfig
    {
        [Range(0f, 0.3f)]
        public float add_heigh = 0.15f;

        public int delay_sec;

        public int x_count;

        public int y_count;

        public GameObject go_center_pos;
        public GameObject go_start_pos;
        public GameObject go_end_pos;

        public MoonConfigItem[] items;
    }
}
