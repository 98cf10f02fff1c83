/*
 * Scales each layout item uniformly by a curve evaluated at the item's rate, and stores that curve
 * after the base modifier's binary state. Save and Load call the base first and then write or read
 * the curve, so both sides must keep the same field order.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	/// <summary>
	/// 可以缩放坐标的布局修饰
	/// </summary>
	[ExecuteInEditMode]
	[AddComponentMenu("Layout/Effects/Scale Layout Modifier")]
	public class ScaleLayoutModifier : DampHorizontalOrVerticalLayoutModifier
	{
        public AnimationCurve Curve;
        public ScaleLayoutModifier() : base() { }

        protected override void LayoutItem(LayoutItemData item, float rate)
        {
            // The curve value at rate sets both x and y scale while z stays 1, so a value of 0.5
            // halves the item in the plane.
            float s             = Misc.EvaluateEx(Curve, rate, false);
            item.target_scale   = new Vector3(s, s, 1);
        }
        
        public override void Save(IResourceSaverEx saver, System.IO.BinaryWriter bw)
        {
            base.Save(saver, bw);
            SaveCurve(Curve, bw);
        }

        public override void Load(IResourceLoaderEx loader, System.IO.BinaryReader br)
        {
            base.Load(loader, br);
            Curve   = LoadCurve(br);
        }

        public override void Clear()
        {
            base.Clear();
            Curve   = null;
        }

        private static void SaveCurve(AnimationCurve curve, System.IO.BinaryWriter bw)
        {
            // The key count and wrap modes come first because LoadCurve needs the count before
            // reading keys. Each key then writes five fields: inTangent, outTangent, tangentMode,
            // time, value.
            bw.Write(curve.length);
            bw.Write((int)curve.preWrapMode);
            bw.Write((int)curve.postWrapMode);
            for (int i = 0; i < curve.length; i++)
            {
                var key = curve[i];
                bw.Write(key.inTangent);
                bw.Write(key.outTangent);
                bw.Write(key.tangentMode);
                bw.Write(key.time);
                bw.Write(key.value);
            }
        }

        private static AnimationCurve LoadCurve(System.IO.BinaryReader br)
        {
            int n       = br.ReadInt32();
            WrapMode bw = (WrapMode)br.ReadInt32();
            WrapMode ew = (WrapMode)br.ReadInt32();
            var keys = new Keyframe[n];
            for (int i = 0; i < n; i++)
            {
                // Fields are read in exactly the order SaveCurve wrote them, and reordering either
                // side shifts every later value in the stream.
                var key = new Keyframe
                {
                    inTangent   = br.ReadSingle(),
                    outTangent  = br.ReadSingle(),
                    tangentMode = br.ReadInt32(),
                    time        = br.ReadSingle(),
                    value       = br.ReadSingle()
                };
                keys[i] = key;
            }
            var curve = new AnimationCurve(keys)
            {
                preWrapMode     = bw,
                postWrapMode    = ew
            };
            return curve;
        }
    }
}
