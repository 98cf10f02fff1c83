/*
 * Re-exposes part of UnityEngine.HideFlags as constants with the same names and values, so call
 * sites can use the smaller MyHideFlags set.
 */
using UnityEngine;

/// <summary>
/// 替换 Unity 提供的 HideFlags, 只是做了一点简化.
/// 取消了 HideAndDontDestroy 之类很少使用的标记.
/// </summary>
public static class MyHideFlags
{
	public const UnityEngine.HideFlags None = UnityEngine.HideFlags.None;
	public const UnityEngine.HideFlags HideInHierarchy = UnityEngine.HideFlags.HideInHierarchy;
	public const UnityEngine.HideFlags HideInInspector = UnityEngine.HideFlags.HideInInspector;
	public const UnityEngine.HideFlags DontSaveInEditor = UnityEngine.HideFlags.DontSaveInEditor;
	public const UnityEngine.HideFlags NotEditable = UnityEngine.HideFlags.NotEditable;
	public const UnityEngine.HideFlags DontSaveInBuild = UnityEngine.HideFlags.DontSaveInBuild;
	/// <summary>
	/// NewObject is an alias of None, so it adds no flag bits.
	/// </summary>
	public const UnityEngine.HideFlags NewObject = UnityEngine.HideFlags.None;
}
