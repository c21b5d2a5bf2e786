using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Valvador.Http {
	/// <summary>
	/// One request. A subclass runs it on its own worker (InternalOpen) and reports through the
	/// OnInternal* methods; the caller polls State until IsFinal(). A 2xx body goes to the file
	/// given to DownloadTo, any other body to ResponseText.
	/// </summary>
	public abstract class HttpRequest : IDisposable {
		protected readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();

		volatile HttpRequestStates state = HttpRequestStates.Unsent;
		long totalRead;
		byte[] requestData;
		string outputFile;
		Stream output;
		MemoryStream responseBody;
		bool useCaches = true;

		public HttpRequest() {
		}

		public HttpRequest(string method, string url) {
			Method = method;
			Url = url;
		}

		public HttpRequest(string method, Uri uri) : this(method, uri.AbsoluteUri) {
		}

		public string Method { get; set; }
		public string Url { get; set; }

		/// <summary>
		/// Milliseconds; 0 or less leaves the platform's default.
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// True only while the platform has a response cache (CanCache).
		/// </summary>
		public bool UseCaches {
			get { return useCaches && CanCache; }
			set { useCaches = value; }
		}

		public bool ComputeHash { get; set; }

		/// <summary>
		/// The body is gzip data (a .gz file) to be inflated, whatever the Content-Encoding says.
		/// </summary>
		public bool DecompressGZip { get; set; }

		public HttpRequestStates State { get { return state; } }
		public int StatusCode { get; private set; }
		/// <summary>
		/// Bytes received from the network (compressed bytes for gzip).
		/// </summary>
		public long TotalRead { get { return Interlocked.Read(ref totalRead); } }
		/// <summary>
		/// Content-Length of the answer, or -1 when the server sent none.
		/// </summary>
		public long ExpectedResponseLength { get; private set; }
		public Exception Exception { get; private set; }
		public string ResponseText { get; private set; }

		protected virtual bool CanCache {
			get { return false; }
		}

		protected virtual bool CanKeepAlive {
			get { return true; }
		}

		protected abstract void InternalOpen(byte[] data, string temporaryFile);

		protected abstract void InternalAbort();

		internal void Open(byte[] data) {
			requestData = data;
			state = HttpRequestStates.Opened;
		}

		/// <summary>
		/// Sends the request; a 2xx body is written to path, replacing the file.
		/// </summary>
		public void DownloadTo(string path) {
			outputFile = path;
			state = HttpRequestStates.Sending;
			InternalOpen(requestData, path);
		}

		protected void OnInternelSent() {
			state = HttpRequestStates.Sent;
		}

		/// <summary>
		/// contentEncoding tells the worker which encoding to undo ("gzip" for DecompressGZip).
		/// </summary>
		protected void OnInternalHeaderReceived(int statusCode, Dictionary<string, string> headers, int contentLength, out string contentEncoding, out bool storeCache) {
			StatusCode = statusCode;
			ExpectedResponseLength = contentLength;

			headers.TryGetValue("Content-Encoding", out contentEncoding);
			if (DecompressGZip) {
				contentEncoding = "gzip";
			}
			storeCache = UseCaches;

			if (outputFile != null && statusCode >= 200 && statusCode < 300) {
				output = File.Create(outputFile);
			}
			else {
				output = responseBody = new MemoryStream();
			}
			state = HttpRequestStates.HeaderReceived;
		}

		/// <summary>
		/// length bytes of data are the body; bytesRead is what came from the network for them.
		/// </summary>
		protected void OnInternalReceiveData(byte[] data, int length, int bytesRead) {
			output.Write(data, 0, length);
			Interlocked.Add(ref totalRead, bytesRead);
			state = HttpRequestStates.Loading;
		}

		protected void OnInternalFinishLoading(string hash) {
			CloseOutput();
			if (responseBody != null) {
				ResponseText = Encoding.UTF8.GetString(responseBody.ToArray());
			}
			state = HttpRequestStates.Done;
		}

		protected void OnInternalFailWithError(Exception ex, HttpRequestStates failState, bool removeFile) {
			CloseOutput();
			if (removeFile && outputFile != null && File.Exists(outputFile)) {
				File.Delete(outputFile);
			}
			Exception = ex;
			state = failState;
		}

		void CloseOutput() {
			if (output != null) {
				output.Dispose();
				output = null;
			}
		}

		/// <summary>
		/// Aborts a request still on its way; its worker then ends it as Aborted.
		/// </summary>
		public void Dispose() {
			if (state > HttpRequestStates.Opened && !state.IsFinal()) {
				InternalAbort();
			}
		}
	}
}
