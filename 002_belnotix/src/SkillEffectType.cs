/// <summary>
/// 技能效果.
/// </summary>
public enum SkillEffectType
{
	/// <summary>
	/// The default value 0 is the uv animation type.
	/// </summary>
	normal, // uv动画
	chongci, // 冲刺（简单平移滑动）
}
