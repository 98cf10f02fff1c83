/*
 * Component holding a skeleton's bone and node names, transforms, bind poses, size, head position
 * and run speed. Unity's serialization callbacks are passed on to AnimUtils0.helper together with
 * this object.
 */
using UnityEngine;

namespace solbemex
{
    public class AnimFramework: MonoBehaviour, ISerializationCallbackReceiver
    {
        public string[] bone_name_list;
        public string[] node_name_list;
        public string race_type_str;

        public Transform[] bone_list;
        public Transform[] skin_list;
        public Transform[] node_list;

        public Matrix4x4[] bind_poses;

        public Vector3 size;
        public Vector3 head_pos;
        public float run_speed;

        /// <summary>
        /// NonSerialized, so ext is not saved and is empty again after a reload.
        /// </summary>
        [System.NonSerialized]
        public object ext;

        public void OnAfterDeserialize()
        {
            AnimUtils0.helper.OnAfterDeserialize(this);
        }

        public void OnBeforeSerialize()
        {
            AnimUtils0.helper.OnBeforeSerialize(this);
        }
    }
}
