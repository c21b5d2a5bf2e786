/*
 * Carries out an HttpRequest on its own Java thread, through HttpURLConnection calls made over
 * JNI. InternalOpen settles the headers and body and starts the thread. Worker runs JniWorker up
 * to five times, and repeats only when fetching the response hits an EOFException. JniWorker sends
 * the request, gathers the headers, unwraps gzip and streams the body into the base class
 * callbacks. InternalAbort flags and interrupts the thread so the failure is reported as Aborted.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Valvador.Http {
	public class AndroidHttpRequest : HttpRequest {
		const int DefaultReceiveBufferSize = 2048;
		const int GZipReceiveBufferSize = 4096;

		#pragma warning disable 0618
		byte[] requestBody = null;

		/// <summary>
		/// Written by InternalAbort on the caller's thread and read by the worker thread, so it is
		/// volatile.
		/// </summary>
		volatile bool interrupted = false;

		const int MaxKeepAliveFailRetry = 5;

		AndroidJavaObject thread;

		public AndroidHttpRequest() {
			
		}

		public AndroidHttpRequest(string method, string url) : base(method, url) {

		}

		public AndroidHttpRequest(string method, Uri uri) : base(method, uri) {

		}

		protected override bool CanCache {
			get { return AndroidHttpResponseCache.Enabled; }
		}

		protected override bool CanKeepAlive {
			get { return AndroidHttpKeepAlive.Enabled; }
		}

		protected override void InternalOpen(byte[] data, string temporaryFile) {
			// The worker copies these headers under the same lock, so edits here cannot interleave
			// with its enumeration.
			lock (requestHeaders) {
				if (!AndroidHttpKeepAlive.Enabled) {
					requestHeaders["Connection"] = "Close";
				}

				if (!UseCaches) {
					requestHeaders["Cache-Control"] = "no-cache";
				}
			}

			requestBody = data;

			interrupted = false;
			thread = new AndroidJavaObject("java.lang.Thread", new AndroidJavaRunnable(Worker));
			thread.Call("start");
		}

		protected override void InternalAbort() {
			if (thread != null) {
				if (thread.Call<bool>("isAlive")) {
					// Set before interrupting, so the worker's failure path sees it and reports
					// Aborted.
					interrupted = true;
					thread.Call("interrupt");
				}

				DisposeJavaObject(thread);
				thread = null;
			}
		}

		void DisposeJavaObject(AndroidJavaObject obj) {
			if (obj != null) {
				obj.Dispose();
			}
		}

		void Worker() {
			var keepaliveFailRetry = MaxKeepAliveFailRetry;
			// JniWorker returns false only in the EOFException case. Success and the failures it
			// reports itself both return true and end the loop. After five false returns the
			// request fails here.
			while (keepaliveFailRetry-- > 0) {
				if (JniWorker()) {
					return;
				}
			}

			OnInternalFailWithError(new Exception("Connection closed before a response was received."), interrupted ? HttpRequestStates.Aborted : HttpRequestStates.Error, true);
		}

#pragma warning disable 0168
		bool JniWorker() {
			AndroidJavaObject url = null;
			AndroidJavaObject conn = null;
			AndroidJavaObject input = null;
			AndroidJavaObject inf = null;
			IntPtr barr = IntPtr.Zero;

			try {
				url = new AndroidJavaObject("java.net.URL", Url);
				conn = url.Call<AndroidJavaObject>("openConnection");
				conn.Call("setRequestMethod", Method);

				if (Timeout > 0) {
					// HttpURLConnection takes milliseconds, so Timeout gets one extra second: a
					// Timeout of 5000 gives 6000 for both connect and read.
					conn.Call("setConnectTimeout", Timeout + 1000);
					conn.Call("setReadTimeout", Timeout + 1000);
				}

				conn.Call("setUseCaches", UseCaches);

				// Headers 복사
				lock (requestHeaders) {
					foreach (var kv in requestHeaders) {
						conn.Call("setRequestProperty", kv.Key, kv.Value);
					}

					// Added after the caller's headers, so it overrides any Accept-Encoding they
					// set.
					conn.Call("setRequestProperty", "Accept-Encoding", "gzip");
				}

				// 데이터 전송
				if (requestBody != null) {
					conn.Call("setDoOutput", true);
					conn.Call("setFixedLengthStreamingMode", requestBody.Length);

					using (var output = conn.Call<AndroidJavaObject>("getOutputStream")) {
						output.Call("write", requestBody, 0, requestBody.Length);
					}
				}

				// 응답 받기
				try {
					input = conn.Call<AndroidJavaObject>("getInputStream");
				}
				catch (Exception ex) {
					// An EOFException makes this attempt return false, so Worker opens a fresh
					// connection. Other failures fall back to the error stream and rethrow only
					// when it is null.
					if (ex.Message.Contains("EOFException")) {
						Debug.LogException(ex);
						return false;
					}

					input = conn.Call<AndroidJavaObject>("getErrorStream");
					if (input == null)
						throw ex;
				}


				Zentazo.Logger.LogError("OnInternelSent", null);
				OnInternelSent();

				// 응답 헤더 받기
				var headers = new Dictionary<string, string>();
				var keyIndex = 0;

				while (true) {
					// Keys are read by index until the first null, and a repeated key overwrites
					// the earlier dictionary entry.
					var key = conn.Call<string>("getHeaderFieldKey", keyIndex);
					if (key == null)
						break;

					var value = conn.Call<string>("getHeaderField", key);
					headers[key] = value;

					++keyIndex;
				}


				// 헤더 처리
				string contentEncoding;
				bool storeCache;
				OnInternalHeaderReceived(conn.Call<int>("getResponseCode"), headers, conn.Call<int>("getContentLength"), out contentEncoding, out storeCache);

				var receiveBufferSize = DefaultReceiveBufferSize;

				// 만약 응답 컨텐츠가 있으면
				if (input != null) {
					// gzip으로 압축되어 있으면
					if (contentEncoding == "gzip" || conn.Call<string>("getContentEncoding") == "gzip") {
						Zentazo.Logger.LogError("OnInternelSent----", null);

						receiveBufferSize = GZipReceiveBufferSize;

						// Disposing input releases only its C# proxy, while the buffered wrapper
						// still holds the Java stream. The Inflater read through the inf field
						// counts compressed bytes consumed.
						using (var bin = new AndroidJavaObject("java.io.BufferedInputStream", input, receiveBufferSize)) {
							input.Dispose();
							input = new AndroidJavaObject("java.util.zip.GZIPInputStream", bin, receiveBufferSize);
							inf = input.Get<AndroidJavaObject>("inf");

							Zentazo.Logger.LogError("GZIPInputStream Created", null);
						}
					}
				}

				if (input != null) {
					long lastBytesTotal = 0;
					barr = AndroidJNI.NewByteArray(receiveBufferSize);

					// The read(byte[],int,int) method ID and argument array are resolved once and
					// reused, so each loop pass is a single raw JNI call into one native buffer.
					var read = AndroidJNI.GetMethodID(input.GetRawClass(), "read", "([BII)I");

					var ret = new jvalue[3];
					ret[0].l = barr;
					ret[1].i = 0;
					ret[2].i = receiveBufferSize;

					Zentazo.Logger.LogError("Start read data", null);

					while (true) {
						int readlen = 0;

						try {
							readlen = AndroidJNI.CallIntMethod(input.GetRawObject(), read, ret);
						}
						finally {
							// A Java exception from read is cleared and rethrown as a C# exception
							// carrying the throwable's toString text, which the outer catch
							// reports.
							var ex = AndroidJNI.ExceptionOccurred();

							if (ex != IntPtr.Zero) {
								Zentazo.Logger.LogError("Found Exception", null);
								AndroidJNI.ExceptionClear();

								var exClass = AndroidJNI.FindClass("java/lang/Throwable");

								try {
									var toString = AndroidJNI.GetMethodID(exClass, "toString", "()Ljava/lang/String;");
									var message = AndroidJNI.CallStringMethod(ex, toString, new jvalue[0]);

									Zentazo.Logger.LogError("message", null);

									throw new Exception(message);
								}
								finally {
									if (exClass != IntPtr.Zero) {
										AndroidJNI.DeleteLocalRef(exClass);
									}

									if (ex != IntPtr.Zero) {
										AndroidJNI.DeleteLocalRef(ex);
									}
								}
							}
						}

						if (readlen <= 0) {
							break;
						}

						if (inf == null) {
							// The whole buffer is copied out, but only the first readlen bytes are
							// valid. For plain bodies the network byte count equals readlen.
							OnInternalReceiveData(AndroidJNI.FromByteArray(barr), readlen, readlen);
						}
						else {
							var bytesTotal = inf.Call<long>("getBytesRead");
							// For gzip the third argument is the compressed bytes consumed since
							// the last pass: getBytesRead going from 1200 to 2000 while read
							// returns 4096 gives 800.
							OnInternalReceiveData(AndroidJNI.FromByteArray(barr), readlen, (int) (bytesTotal - lastBytesTotal));

							lastBytesTotal = bytesTotal;
						}
					}

					Zentazo.Logger.LogError("Done", null);
				}

				// 완료 처리
				OnInternalFinishLoading(string.Empty);
			}
			catch (Exception ex) {
				OnInternalFailWithError(ex, interrupted ? HttpRequestStates.Aborted : HttpRequestStates.Error, true);
			}
			finally {
				if (conn != null) {
					conn.Call("disconnect");
				}

				if (barr != IntPtr.Zero) {
					AndroidJNI.DeleteLocalRef(barr);
				}


				DisposeJavaObject(inf);
				DisposeJavaObject(input);
				DisposeJavaObject(url);
				DisposeJavaObject(conn);
			}

			return true;
		}
#pragma warning restore 0168
	}
}
