/*
 * Reads the device's Android API level, or any named version code, through JNI on every access,
 * and keeps three fixed levels for comparison with SDK_INT.
 */
using UnityEngine;

namespace Valvador.Android {
public static class AndroidOsBuild {
	public static int SDK_INT {
		get {
			using (AndroidJavaClass clsVersion = new AndroidJavaClass("android.os.Build$VERSION")) {
				return clsVersion.GetStatic<int>("SDK_INT");
			}
		}
	}

	public static int GetVersionCode(string version) {
		using (AndroidJavaClass clsCodes = new AndroidJavaClass("android.os.Build$VERSION_CODES")) {
			return clsCodes.GetStatic<int>(version);
		}
	}

	public const int JELLY_BEAN_MR2 = 18;
	public const int LOLLIPOP = 21;
	public const int FROYO = 8;
}
}
