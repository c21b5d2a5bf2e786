/*
 * Sends a request with one HttpClient shared by every instance and streams the answer into the
 * base class. InternalOpen builds the message, arms a CancellationTokenSource and starts Worker on
 * the thread pool. Worker reports Sent, HeaderReceived, each chunk and FinishLoading in that
 * order, or FailWithError on any exception. The cancellation source and the interrupted flag are
 * shared between the caller's thread, through InternalAbort, and the worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Valvador.Http {
	/// <summary>
	/// The request off Android: System.Net.Http, worked on the thread pool.
	/// </summary>
	public class ManagedHttpRequest : HttpRequest {
		const int ReceiveBufferSize = 4096;

		/// <summary>
		/// The client's own timeout is off, so only the per-request token armed by CancelAfter
		/// limits how long a request runs.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		CancellationTokenSource cancellation;

		volatile bool interrupted = false;

		public ManagedHttpRequest(string method, string url) : base(method, url) {
		}

		protected override void InternalOpen(byte[] data, string temporaryFile) {
			var message = new HttpRequestMessage(new HttpMethod(Method), Url);
			if (data != null) {
				message.Content = new ByteArrayContent(data);
			}

			lock (requestHeaders) {
				foreach (var kv in requestHeaders) {
					// Headers the request collection refuses, such as Content-Type, go to the
					// body's headers instead; with no body they are dropped.
					if (!message.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && message.Content != null) {
						message.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
				}
			}

			interrupted = false;
			cancellation = new CancellationTokenSource();
			if (Timeout > 0) {
				cancellation.CancelAfter(Timeout);
			}
			// The worker keeps this source even if the field is replaced later.
			var cts = cancellation;
			Task.Run(() => Worker(message, cts));
		}

		protected override void InternalAbort() {
			// Set before cancelling, so the worker reports Aborted rather than TimedOut.
			interrupted = true;
			cancellation.Cancel();
		}

		async Task Worker(HttpRequestMessage message, CancellationTokenSource cts) {
			try {
				using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cts.Token))
				using (var input = await response.Content.ReadAsStreamAsync(cts.Token)) {
					OnInternelSent();

					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var kv in response.Headers) {
						headers[kv.Key] = string.Join(",", kv.Value);
					}
					foreach (var kv in response.Content.Headers) {
						headers[kv.Key] = string.Join(",", kv.Value);
					}

					string contentEncoding;
					bool storeCache;
					OnInternalHeaderReceived((int) response.StatusCode, headers, (int) (response.Content.Headers.ContentLength ?? -1), out contentEncoding, out storeCache);

					var buffer = new byte[ReceiveBufferSize];
					int read;
					if (contentEncoding == "gzip") {
						// Progress counts the compressed bytes as they come; the inflated body is
						// written once all of them are in.
						var received = new MemoryStream();
						while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0) {
							received.Write(buffer, 0, read);
							// A length of 0 writes nothing to the output and only adds read to
							// TotalRead. The inflated chunks below do the reverse: they are
							// written, with bytesRead 0.
							OnInternalReceiveData(buffer, 0, read);
						}

						received.Position = 0;
						using (var gzip = new GZipStream(received, CompressionMode.Decompress)) {
							while ((read = gzip.Read(buffer, 0, buffer.Length)) > 0) {
								OnInternalReceiveData(buffer, read, 0);
							}
						}
					}
					else {
						while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0) {
							OnInternalReceiveData(buffer, read, read);
						}
					}
				}

				OnInternalFinishLoading(string.Empty);
			}
			catch (Exception ex) {
				// interrupted is tested first, and a cancelled token without it means CancelAfter
				// fired. Any other failure, bad gzip data included, is Error, and the partial file
				// is removed in every case.
				var failState = interrupted ? HttpRequestStates.Aborted
					: cts.IsCancellationRequested ? HttpRequestStates.TimedOut : HttpRequestStates.Error;
				OnInternalFailWithError(ex, failState, true);
			}
		}
	}
}
