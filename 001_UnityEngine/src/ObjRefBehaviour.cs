/*
 * A Unity component that keeps a list of arbitrary objects on a GameObject, so other code can
 * attach references and later fetch the first one of a given type.
 */
using System.Collections.Generic;
using UnityEngine;
public class ObjRefBehaviour : MonoBehaviour
{
	private List<object> _list = new List<object>();

	public List<object> GetList()
	{
		return _list;
	}

	public void AddRef(object obj)
	{
		if (obj != null && !_list.Contains(obj))
		{
			_list.Add(obj);
		}
	}

	public void AddRefList(List<object> list)
	{
		// Unlike AddRef, this adds nulls and duplicates as given.
		_list.AddRange(list);
	}

	public void ClearRef()
	{
		_list.Clear();
	}

	public static T GetRef<T>(GameObject go) where T : class
	{
		ObjRefBehaviour objRefBehaviour = go.GetComponent<ObjRefBehaviour>();
		if ((Object)objRefBehaviour != (Object)null)
		{
			List<object> list = objRefBehaviour.GetList();
			foreach (object item in list)
			{
				// The first match in insertion order wins; null comes back when there is no
				// component or no match.
				if (item is T)
				{
					return item as T;
				}
			}
		}
		return (T)null;
	}
}
