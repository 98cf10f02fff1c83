/*
 * Declares a plugin contract whose only member is a parameterless Start.
 */
using UnityEngine;

public interface IGamePlugin
{
	void Start();
}
