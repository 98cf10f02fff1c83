/*
 * Wraps a sender, an event type and its arguments in one object, then sends it up the sender's
 * hierarchy to any OnSceneEvent handler.
 */
using UnityEngine;

public class SceneEvent
{
	public Component sender;

	public string type;

	public object[] args;

	public override string ToString()
	{
		return string.Format("sender:{0}, type:{1}, args:{2}", this.sender, this.type, this.args);
	}

	public static void DispatchEvent(Component sender, string type, params object[] args)
	{
		SceneEvent sceneEvent = new SceneEvent
		{
			sender = sender,
			type = type,
			args = args
		};
		// DontRequireReceiver lets the message reach no handler without Unity logging an error.
		sender.SendMessageUpwards("OnSceneEvent", sceneEvent, SendMessageOptions.DontRequireReceiver);
	}
}
