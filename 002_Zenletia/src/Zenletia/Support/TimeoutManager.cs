/*
 * Holds three tunable timeout values on a lazily created singleton component, whose GameObject is
 * spawned on first access and kept alive across scene loads.
 */
using UnityEngine;

namespace Zenletia.Support {
	public class TimeoutManager : MonoBehaviour {
		public float connectTimeout = 4;
		public float requestTimeout = 4;
		public float requestTimeoutForDev = 4;

		private static TimeoutManager _instance;

		public static TimeoutManager instance
		{
			get
			{
				if(null == _instance)
				{
					_instance = new GameObject("TimeoutManager").AddComponent<TimeoutManager>();
					DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}
	}
}
