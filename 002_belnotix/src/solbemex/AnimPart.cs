/*
 * Describes one model part: its mesh items, bind points and a material type for each of three
 * color slots. On deserialize, data saved at version 0 is upgraded by moving the generic value1
 * and value2 into typed fields, and then AnimUtils0.helper is called. OnRelease lets every item
 * free its runtime-built mesh.
 */
using UnityEngine;

namespace solbemex
{
    public class AnimPart: MonoBehaviour, ISerializationCallbackReceiver
    {
        public string fname;
        public string part_name;
        public string fw_name; // name of framework
        public int version;
        public int num_colors;
        public string value1;
        public string value2;

        public string tool_type;
        public string act_adjust;
        public int hand_type;
        public float shoes_height;
        public int footstep_type;

        public int mat_type1;
        public int mat_type2;
        public int mat_type3;

        public ItemInfo[] item_list;
        public BindInfo[] bind_list;

        [System.NonSerialized]
        public object ext;

        public override string ToString()
        {
            return string.Format("AnimPart, fname:{0}, part_name:{1}, fw_name:{2}", fname, part_name, fw_name);
        }

        /// <summary>
        /// Color slots are 1 to 3; any other index, including 0, gives 0.
        /// </summary>
        public int GetMaterialType(int color_idx)
        {
            if (color_idx == 1)
                return mat_type1;
            else if (color_idx == 2)
                return mat_type2;
            else if (color_idx == 3)
                return mat_type3;
            return 0;
        }

        void Awake()
        {
        }

        public void OnRelease()
        {
            // item_list must not be null here.
            foreach (var i in item_list)
            {
                i.OnRelease();
            }
        }

        public void OnAfterDeserialize()
        {
            // The upgrade runs once. version is set to 1 before mapping, so a part that is saved
            // again is not converted twice.
            if (version == 0)
            {
                // old data, version == 0
                version = 1;

                // For "tool" and "glove", value1 becomes the tool type and value2 the hand type;
                // for example, "2" gives 2, and text that fails to parse sets hand_type to 0.
                var is_tool = part_name == "tool" || part_name == "glove";
                if (is_tool)
                {
                    tool_type = value1;
                    int.TryParse(value2, out hand_type);
                }
                else
                {
                    // An empty value1 or "0" leaves act_adjust unchanged.
                    if (!string.IsNullOrEmpty(value1) && value1 != "0")
                    {
                        act_adjust = value1;
                    }
                    var is_cloth = part_name == "wear" || part_name == "mantle" || part_name == "shoes" || part_name == "monster";
                    if (is_cloth)
                    {
                        // For wear, mantle, shoes and monster, value2 is parsed into shoes_height
                        // (for example "0.05"); a failed parse sets it to 0.
                        float.TryParse(value2, out shoes_height);
                    }
                }
            }
            AnimUtils0.helper.OnAfterDeserialize(this);
        }

        public void OnBeforeSerialize()
        {
            AnimUtils0.helper.OnBeforeSerialize(this);
        }
    }
}
