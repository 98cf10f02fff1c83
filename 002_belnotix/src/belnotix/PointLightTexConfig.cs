/*
 * Weather config holding a mesh source, a terrain flag, a building radius and the mask mesh's
 * triangles split into TriangleBlock pieces.
 */
namespace belnotix
{
    using UnityEngine;

    /// <summary>
    /// 面状光源配置
    /// </summary>
    public class PointLightTexConfig : WeatherBaseConfig
    {
        public bool is_terrain = false;
        public float building_radius;

        public GameObject go_mesh;
        public Mesh mesh;

        /// <summary>
        /// 掩码模型三角形列表
        /// </summary>
        public TriangleBlock[] triangles_blocks;

        public byte triangles_block_column;
    }

    /// <summary>
    /// 三角形片段
    /// </summary>
    [System.Serializable]
    public class TriangleBlock
    {
        /// <summary>
        /// Indices are ushort, so each must be below 65536.
        /// </summary>
        public ushort[] triangles;
    }
}
