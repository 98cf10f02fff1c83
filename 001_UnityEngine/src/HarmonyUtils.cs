/*
 * Declares an empty HookDestroy method; calling it has no effect.
 */
using UnityEngine;

public static class HarmonyUtils
{
	public static void HookDestroy()
	{
	}
}
