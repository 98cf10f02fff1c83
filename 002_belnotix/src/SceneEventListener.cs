/*
 * Catches scene events sent up from this object or its children and re-raises them as a C# event
 * naming this listener.
 */
using System;
using UnityEngine;

public class SceneEventListener : MonoBehaviour
{
	public event Action<SceneEventListener, SceneEvent> OnSceneEventEvent;

	private void OnSceneEvent(SceneEvent e)
	{
		if (this.OnSceneEventEvent != null)
		{
			this.OnSceneEventEvent(this, e);
		}
	}
}
