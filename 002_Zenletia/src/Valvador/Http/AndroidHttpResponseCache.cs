using System.IO;
using UnityEngine;

using Valvador.Android;

namespace Valvador.Http {
	public static class AndroidHttpResponseCache {
		static bool enabled = false;
		/// <summary>
		/// 64 MiB, used only when no cache is already installed.
		/// </summary>
		public static long HttpCacheSize = 1024 * 1024 * 64; // 64 Mbytes
		static long lastCacheSize = HttpCacheSize;
		public static string HttpCacheDirectory = Path.Combine(Application.temporaryCachePath, "http");

		static AndroidHttpResponseCache() {
			// If another component already installed a response cache, adopt it and its size
			// rather than installing a new one.
			var maxSize = AndroidHttpResponseCache.GetMaxSize();
			if (maxSize > 0) {
				enabled = true;
				lastCacheSize = maxSize;
			}
			else {
				try {
					// Install is attempted only on API 18 and above; any failure just leaves the
					// cache disabled.
					if (AndroidOsBuild.SDK_INT >= AndroidOsBuild.JELLY_BEAN_MR2) {
						// 잠깐 테스트해봤더니 유니티에서는 API 레벨 18에서만 동작을 하는 거 같다.
						// 아니면 서버에서 HttpResponseCache에 관한 설정이 있어야 하거나.
						Install();
					}
				}
				catch (System.Exception ex) {
					Debug.LogWarning(ex.Message);
				}
			}
		}

		public static bool Enabled {
			get { return enabled; }
			set {
				if (value != enabled) {
					if (value) {
						Install();
					}
					else {
						Close();
					}
				}
			}
		}

		/// <summary>
		/// HTTP 캐싱에 할당할 바이트 수 (Byte)
		/// </summary>
		public static long MaxSize {
			get { return lastCacheSize; }
			set {
				// Resizing a live cache means closing it and installing it again with the new
				// size.
				if (value != lastCacheSize) {
					lastCacheSize = value;
					if (Enabled) {
						Close();
						Install();
					}
				}
			}
		}

		/// <summary>
		/// HTTP 캐시 크기를 구한다.
		/// </summary>
		public static long GetMaxSize() {
			using (var clsCache = new AndroidJavaClass("android.net.http.HttpResponseCache")) {
				try {
					using (var obj = clsCache.CallStatic<AndroidJavaObject>("getInstalled")) {
						// Returns 0 when no cache is installed (the call on a null result throws)
						// or when the class is unavailable.
						return obj.Call<long>("maxSize");
					}
				}
				catch (System.Exception) {
					return 0;
				}
			}
		}

		/// <summary>
		/// HTTP 캐시를 지정한 디렉터리로 최대 바이트 지정해서 설치한다.
		/// </summary>
		/// <param name="directory">캐시 파일이 생성될 디렉터리</param>
		/// <param name="maxSize">캐시에 할당할 바이트 수 (Byte)</param>
		public static void Install(string directory, long maxSize) {
			using (var dirHttp = new AndroidJavaObject("java.io.File", directory)) {
				using (var clsCache = new AndroidJavaClass("android.net.http.HttpResponseCache")) {
					// install returns the installed cache, which is only released here; the
					// platform keeps it active as the default cache.
					using (var cache = clsCache.CallStatic<AndroidJavaObject>("install", dirHttp, maxSize)) {
						enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// HTTP 캐시를 설치한다.
		/// </summary>
		public static void Install() {
			Install(HttpCacheDirectory, lastCacheSize);
		}

		/// <summary>
		/// HTTP 캐시를 닫는다.
		/// </summary>
		public static void Close() {
			using (var clsCache = new AndroidJavaClass("android.net.http.HttpResponseCache")) {
				using (var cache = clsCache.CallStatic<AndroidJavaObject>("getInstalled")) {
					if (cache != null) cache.Call("close");
				}
				enabled = false;
			}
		}

		/// <summary>
		/// HTTP 캐시 내용을 삭제한다.
		/// </summary>
		public static void Delete() {
			using (var clsCache = new AndroidJavaClass("android.net.http.HttpResponseCache")) {
				// Removes the cached files as well as closing the cache, so Enabled reads false
				// afterwards.
				using (var cache = clsCache.CallStatic<AndroidJavaObject>("getInstalled")) {
					if (cache != null) cache.Call("delete");
				}
				enabled = false;
			}
		}
	}
}
