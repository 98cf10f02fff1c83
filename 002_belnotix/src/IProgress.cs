/*
 * Reports progress as a loaded amount against a total, both floats.
 */
using System;

public interface IProgress
{
	float GetLoaded();
	float GetTotal();
}
