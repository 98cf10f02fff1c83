using System.Collections.Generic;
using System.IO;

namespace UnityEngine.UI
{
    public class LayoutItemData
    {
        public Vector3 target_scale = Vector3.one;
    }

    /// <summary>
    /// 水平或垂直布局的修饰: 每帧为每个子节点求目标缩放, 再阻尼地靠近它.
    /// </summary>
    public abstract class DampHorizontalOrVerticalLayoutModifier : MonoBehaviour
    {
        const float DEFAULT_DAMPING = 10f;

        /// <summary>
        /// How much of the way to the target a child moves in a second; 0 jumps at once.
        /// </summary>
        public float Damping = DEFAULT_DAMPING;

        readonly List<LayoutItemData> _items = new List<LayoutItemData>();

        /// <summary>
        /// rate is the child's place in the layout, from 0 (first) to 1 (last).
        /// </summary>
        protected abstract void LayoutItem(LayoutItemData item, float rate);

        void Update()
        {
            if (GetComponent<HorizontalOrVerticalLayoutGroup>() == null)
                return;
            int count = transform.childCount;
            while (_items.Count < count)
                _items.Add(new LayoutItemData());
            for (int i = 0; i < count; i++)
            {
                var item = _items[i];
                LayoutItem(item, count > 1 ? (float)i / (count - 1) : 0);
                var child = transform.GetChild(i);
                child.localScale = Damping > 0 ? Vector3.Lerp(child.localScale, item.target_scale, Damping * Time.deltaTime) : item.target_scale;
            }
        }

        public virtual void Save(IResourceSaverEx saver, BinaryWriter bw)
        {
            bw.Write(Damping);
        }

        public virtual void Load(IResourceLoaderEx loader, BinaryReader br)
        {
            Damping = br.ReadSingle();
        }

        public virtual void Clear()
        {
            Damping = DEFAULT_DAMPING;
            _items.Clear();
        }
    }
}
