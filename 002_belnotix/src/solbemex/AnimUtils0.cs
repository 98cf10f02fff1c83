/*
 * Holds one global IFileHelper slot, null until other code assigns it.
 */
using UnityEngine;

namespace solbemex
{
	public static class AnimUtils0
	{
		public static IFileHelper helper = null;
	}
}
