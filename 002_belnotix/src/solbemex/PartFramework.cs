using UnityEngine;

namespace solbemex
{
	/// <summary>
	/// Component holding bone names, bone transforms, bind poses and root transforms, with no
	/// behavior.
	/// </summary>
	public class PartFramework : MonoBehaviour
    {
        public string[] bone_name_list;
        public Transform[] bone_list;
        public Matrix4x4[] bind_poses;

        public Transform[] root_list;

    }
}
