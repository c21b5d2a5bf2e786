// Stand-in for the Unity engine (host): plain enums.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

	/// <summary>
	/// Only a few of Unity's keys appear here, with the same numbers as Unity's.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Escape = 27, Minus = 45, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Equals = 61, RightBracket = 93,
		C = 99, F = 102, N = 110, P = 112, LeftShift = 304, LeftControl = 306,
	}
}
