/*
 * Lists hit reaction kinds, numbered from zero in declaration order.
 */
using UnityEngine;

namespace BuildDefine
{
	public enum WoundType
	{
		back,
		left,
		right,
		down,
		jidao,
		up,
		insky,
		jifei,
		insky_left,
		insky_right
	}
}
