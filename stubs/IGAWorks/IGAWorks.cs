// Stand-in for the IGAWorks SDK: IgaworksUnityAOS.IgaworksUnityPluginAOS, IgaworksCorePluginIOS, AdBrixPluginIOS (analytics calls do nothing, report nothing).
namespace IgaworksUnityAOS {
	public static class IgaworksUnityPluginAOS {
		public static void InitPlugin () { }

		public static class Common {
			public static void startApplication () { }
			public static void startSession () { }
			public static void endSession () { }
			public static void setUserId (string userId) { }
		}

		public static class Adbrix {
			public static void firstTimeExperience (string activityName) { }
			public static void buy (string activityName) { }
		}
	}
}

public static class IgaworksCorePluginIOS {
	/// <summary>
	/// appKey, hashKey and logLevel are ignored here, while the IGAWorks SDK uses the keys to
	/// register the app.
	/// </summary>
	public static void IgaworksCoreWithAppKey (string appKey, string hashKey) { }
	public static void SetLogLevel (int logLevel) { }
	public static void SetUserId (string userId) { }
}

public static class AdBrixPluginIOS {
	public static void FirstTimeExperience (string activityName) { }
	public static void Buy (string activityName) { }
}
