/*
 * Forwards a localization key lookup to Localization.Get unchanged.
 */
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string key)
		{
			return Localization.Get (key);
		}
	}
}
