namespace belnotix
{
    using UnityEngine;
    /// <summary>
    /// 关联Aoi的物件
    /// </summary>
    public class ArtSceneAoiConfig : MonoBehaviour
    {
        // Aoi表配置类型 0：有花，1：无花
        public int aoi_type = 0, item_type = 0, base_id = 0;
    }
}
