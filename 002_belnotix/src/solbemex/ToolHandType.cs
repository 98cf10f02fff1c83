/*
 * Encodes hand choices as bit flags; Both is 3 and All is 5.
 */
using UnityEngine;

namespace solbemex
{
	public enum ToolHandType
	{ 
		None=0,
		Left=(1 << 0),
		Right=(1 << 1),
		Both=Left|Right,
		All=4|Left
	}
}
