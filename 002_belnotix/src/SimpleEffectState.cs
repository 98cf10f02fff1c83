using System;

// Progress Status
// Start -> Showing -> Playing ->
// [Showing -> Hiding ->] Dead
public enum SimpleEffectState
{
	/// <summary>
	/// Dead is the default value 0, so an uninitialised state reads as Dead.
	/// </summary>
	Dead, // 特效节点状态. 该 node 已经死亡, 可以安全的销毁了.

	Start, // 特效节点状态. 代表 node 刚创建, 尚未执行.
	Showing, // 特效节点状态. 正在播放该 node 上的显示动画.
	Playing, // 特效节点核心状态. 代表 node 执行正常, 是可以长时间稳定运行的状态.
	Hiding, // 特效节点状态. 该 node 的消失尚未完成.
}
