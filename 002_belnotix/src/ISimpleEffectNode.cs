using UnityEngine;

public interface ISimpleEffectNode
{
	// 开始显示 (开始播放“出现特效”)
	void BeginShow(float duration);

	// 开始隐藏 (开始播放“消失特效”)
	void BeginHide(float duration);
}
