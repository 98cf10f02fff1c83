using System;
using UnityEngine;
#if UNITY_EDITOR
    using UnityEditor;
    using UnityEditor.SceneManagement;
#endif

namespace delay_load
{
	// ==========================================================================

	[ExecuteInEditMode]
	public class DataBehaviour : MonoBehaviour
	{
		public DataContainer data;
	}

	// --------------------------------------------------------------------------

	[Serializable]
	public class DataContainer
	{
		public string		type;
		public int			version;
		public string		json_str;
		public string[]		name_arr;
		public int[]		idx_arr;
		public UnityEngine.Object[]		obj_arr;

		[NonSerialized]
		public object		runtime_obj;
	}

	// --------------------------------------------------------------------------

	public class DataObject : ScriptableObject
	{
		public DataContainer data;

		static public DataObject Create<T>()
		{
			DataObject		data = CreateInstance<DataObject>();
			data.data = new DataContainer() { type = typeof(T).FullName };
			return data;
		}
	}

	// ==========================================================================
}
