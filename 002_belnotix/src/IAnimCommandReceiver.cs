using UnityEngine;

/// <summary>
/// 响应 AnimCommand 动画关键帧事件的接口.
/// </summary>
public interface IAnimCommandReceiver
{
	/// <summary>
	/// Each animation keyframe command is delivered to this method.
	/// </summary>
	void OnAnimCommand(AnimCommand ac);
}
