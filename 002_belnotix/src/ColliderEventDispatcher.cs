/*
 * Forwards Unity trigger enter and exit callbacks as scene events, with the other collider as the
 * only argument.
 */
using UnityEngine;

public class ColliderEventDispatcher : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		SceneEvent.DispatchEvent(this, "OnTriggerEnter", new object[]
		{
			other
		});
	}

	private void OnTriggerExit(Collider other)
	{
		SceneEvent.DispatchEvent(this, "OnTriggerExit", new object[]
		{
			other
		});
	}
}
