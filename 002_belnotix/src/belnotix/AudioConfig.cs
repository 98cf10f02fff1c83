namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 用于做环境音效，在地图中包含此组件，地图会控制，并判断是否要显示。
    /// </summary>
    public class AudioConfig : ConfigBehaviour
    {
        /// <summary>
        /// 播放条件
        /// </summary>
        public WeatherCond cond;

        /// <summary>
        /// 声音片段
        /// </summary>
        public AudioClip clip;

        /// <summary>
        /// 是否使用目标点的小位置作为音效基点
        /// </summary>
        public bool use_child_pos = false;

        /// <summary>
        /// Distances the map uses for this sound. The defaults are 20 and 50 units.
        /// </summary>
        public float range_min = 20.0f;
        public float range_max = 50.0f;
    }
}
