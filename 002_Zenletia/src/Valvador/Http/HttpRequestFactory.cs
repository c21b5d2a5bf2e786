using UnityEngine;

namespace Valvador.Http {
	public static class HttpRequestFactory {
		/// <summary>
		/// Prepares a request (State Opened) for this platform; DownloadTo sends it. data is the
		/// request body, or null for none.
		/// </summary>
		public static HttpRequest Open(string method, string url, byte[] data) {
			HttpRequest request;
			if (Application.platform == RuntimePlatform.Android) {
				request = new AndroidHttpRequest(method, url);
			}
			else {
				request = new ManagedHttpRequest(method, url);
			}

			request.Open(data);
			return request;
		}
	}
}
