/*
 * Decides once, at type initialization, whether Android HTTP keep-alive stays on: it stays on from
 * API level 8, and below that the http.keepAlive system property is set to false.
 */
using System;
using UnityEngine;

using Valvador.Android;

namespace Valvador.Http {
	public static class AndroidHttpKeepAlive {
		static bool enabled;

		static AndroidHttpKeepAlive() {
			enabled = true;

			try {
				Enabled = AndroidOsBuild.SDK_INT >= AndroidOsBuild.FROYO;
			}
			catch (Exception ex) {
				Debug.LogException(ex);
			}
		}

		public static bool Enabled {
			get { return enabled; }
			private set {
				// Only a change writes the property, so the initial true is never written.
				if (value != enabled) {
					enabled = value;

					try {
						using (AndroidJavaClass clsSystem = new AndroidJavaClass("java.lang.System")) {
							clsSystem.CallStatic("setProperty", "http.keepAlive", value.ToString().ToLower());
						}
					}
					catch (Exception ex) {
						Debug.LogException(ex);
					}
				}
			}
		}
	}
}
