/*
 * Downloads one URL into a folder under Application.persistentDataPath and reports start,
 * progress, completion and failure through static events. DownloadFile builds a RequestState, adds
 * this component to a new GameObject and starts a coroutine. URLs ending in ".gz" go through
 * HttpRequestFactory with gzip decompression, and all others go through BestHTTP streaming. In the
 * streaming path, BestHTTP callbacks queue fragments into a JHStream, a worker thread drains it
 * into a ".bundle" file or unzips it, and the coroutine polls that thread under a ten-second idle
 * timeout. Both paths check written sizes against the expected length before reporting completion,
 * then destroy their GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
using Valvador.Http;
using System.Security.Cryptography;
using Zentazo;
using ICSharpCode.SharpZipLib.Zip;
using BestHTTP;
using System.Threading;

public class FileDownloader : MonoBehaviour {
	private const int WebReqeustTimeout = 10000;

    /// <summary>
    /// Chunk size used when copying stream data to files, and the buffer size given to
    /// ZipInputStream.
    /// </summary>
    private const int BufferSize = 10240;

	/// <summary>
	/// Instances come only from AddComponent in CreateGameobject, one GameObject per download.
	/// </summary>
	private FileDownloader() {
	}

    public enum DownloadType
    {
        DOWNLOAD,
        UNZIP
    }

	private static bool supportGzip = true;
	public delegate void OnDownloadProgressChangedDelegate(string filename, float progress);
	/// <summary>
	/// Both download paths clamp the progress value to 0..1 before raising this.
	/// </summary>
	public static event OnDownloadProgressChangedDelegate OnDownloadProgressChanged;

	public delegate void OnDownloadErrorDelegate(RequestState state);
	/// <summary>
	/// Handlers get the whole RequestState; internalException holds the cause when one was
	/// recorded, and it stays null for a non-2xx reply on the gzip path.
	/// </summary>
	public static event OnDownloadErrorDelegate OnDownloadError;

	public delegate void OnDownloadCompleteDelegate(string url);
	public static event OnDownloadCompleteDelegate OnDownloadComplete; 

	public delegate void OnDownloadStartDelegate(string url);
	public static event OnDownloadStartDelegate OnDownloadStart;

    /// <summary>
    /// The state that the BestHTTP callbacks and OnApplicationPause act on. Each streaming download
    /// overwrites it, so while two run, the callbacks see the later one.
    /// </summary>
    static RequestState currentRequestState;
	void Awake(){
		gameObject.SetActive (true);
	}

	private static void Log(object s) {
    }

	/// <summary>
	/// A fileLength of 0 or less turns off the size check and streaming progress. An invalid url
	/// makes new Uri throw before any GameObject exists. The return value only says a coroutine was
	/// started; results arrive through the events.
	/// </summary>
	public static bool DownloadFile(string url, string path, string fileName, long fileLength = 0, DownloadType downloadType = DownloadType.DOWNLOAD, bool overwrite = true)
	{
		RequestState state = new RequestState() {
            Uri = new Uri(url),
			Url = url,
			Path = path,
			FileName = fileName,
			Overwrite = overwrite,
            FileDownloadType = downloadType,
			basePath = System.IO.Path.Combine(Application.persistentDataPath, path),
			byteExpected = fileLength
		};

		FileDownloader downloader = CreateGameobject ();
        Zentazo.Logger.Log(string.Format("Start Download: {0}", url.ToString()), null);
		return downloader.StartDownload(state);
	}

	private static FileDownloader CreateGameobject ()
	{
		GameObject gameObject = new GameObject ("_bFileDownloader");
		return gameObject.AddComponent<FileDownloader> ();
	}

	/// <summary>
	/// MD5 of the file's bytes. BitConverter yields text like "AB-CD", which becomes "abcd", giving
	/// 32 lowercase hex characters.
	/// </summary>
	public static string GetFileHash(string file)
    { 
		string ret = null;
		using (var md5 =  MD5.Create()) {
			using (var stream = File.OpenRead(file)) {
				ret = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
			}
		}
		return ret;
	}

	/// <summary>
	/// Same format as GetFileHash, computed over the UTF-8 bytes of str.
	/// </summary>
	public static string GetStringHash(string str) 
	{
		string ret = null;
		using(var md5 = MD5.Create()) {
			ret = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(str))).Replace("-", string.Empty).ToLower();
		}
		return ret;
	}

	bool StartDownload(RequestState rs)
	{
		if (rs == null)
			return false;

		// The suffix test is case-sensitive, so a URL ending in ".GZ" takes the BestHTTP path.
		if (rs.Url.EndsWith(".gz"))
		{
			StartCoroutine(_download(rs));
		}			
		else
		{
			StartCoroutine (PerformDownloadWithBestHTTP(rs));
		}
		return true;
	}

	private void _createAssetBundleFolder (string folderPath) {
		var dir = new DirectoryInfo (folderPath);
		if(!dir.Exists) {
			dir.Create();
		}
	}

 	/// <summary>
 	/// Runs the whole gzip download on the main thread, checking the request once per frame. The
 	/// output file is FileName plus ".bundle" and holds decompressed data, so byteExpected must be
 	/// the decompressed size.
 	/// </summary>
 	IEnumerator _download(RequestState rs)
 	{
		_createAssetBundleFolder(rs.basePath);
		using (HttpRequest request = HttpRequestFactory.Open("GET", rs.Url, null))
		{
			if (OnDownloadStart != null) {
				OnDownloadStart(rs.Url);
			}
			request.ComputeHash = false;
			request.DecompressGZip = true;
			string dest = System.IO.Path.Combine(rs.basePath, rs.FileName + ".bundle");
			// Any earlier file is removed here regardless of rs.Overwrite.
			if (File.Exists(dest)) {
				File.Delete(dest);
			}
			request.DownloadTo(System.IO.Path.Combine(rs.basePath, rs.FileName + ".bundle"));
			
			// Yielding first lets the request run for a frame before its counters are read.
			// Progress is raised only once the response length is known; for example, 5120 of
			// 10240 bytes gives 0.5.
			do {
				yield return null;
				var totalRead = request.TotalRead;
				var expectedLength = request.ExpectedResponseLength;
				if (expectedLength > 0) {
					float progress = Mathf.Clamp01((float)totalRead / expectedLength);
					
					if (OnDownloadProgressChanged != null) {
						OnDownloadProgressChanged(rs.Url, progress);
					}
				}
			} while (!request.State.IsFinal());


            // Only Done with a 2xx status can reach OnDownloadComplete; every other outcome raises
            // OnDownloadError.
            switch (request.State)
			{
                case HttpRequestStates.Done:
					if (request.StatusCode >= 200 && request.StatusCode < 300)
					{
						UnityEngine.Debug.Log("Success");
						// Recording the path lets IsFilesizeOK add its size.
						rs.fileCreated.Add(System.IO.Path.Combine(rs.basePath, rs.FileName + ".bundle"));
						if (IsFilesizeOK(rs)) {
							if (OnDownloadComplete != null) {
								OnDownloadComplete(rs.Url);
							}
						}
						else {
							rs.internalException = new FileDownloadWrongFileSizeException();
							if (OnDownloadError != null) {
								OnDownloadError(rs);
							}
						}
					}
					else
					{
						UnityEngine.Debug.LogWarning(request.StatusCode);
						UnityEngine.Debug.LogWarning(request.ResponseText);						
						if (OnDownloadError != null) {
							OnDownloadError(rs);
						}
					}
					break;
				case HttpRequestStates.Error:
					supportGzip = false;
					UnityEngine.Debug.LogWarning("Error");
					UnityEngine.Debug.LogException(request.Exception);					
					if (OnDownloadError != null) {
						OnDownloadError(rs);
					}
					break;
				case HttpRequestStates.Aborted:
					UnityEngine.Debug.LogWarning("Aborted");
					if (OnDownloadError != null) {
						OnDownloadError(rs);
					}
					break;
				case HttpRequestStates.TimedOut:
					UnityEngine.Debug.LogWarning("Timed out");
					if (OnDownloadError != null) {
						OnDownloadError(rs);
					}
					break;
				default:
					if (OnDownloadError != null) {
						OnDownloadError(rs);
					}
					break;
			}
			// Runs after every outcome, so this GameObject lives only as long as its coroutine.
			Destroy(gameObject);
		}
 	}

	/// <summary>
	/// Main-thread side of the streaming path: it sets up the request, starts the worker thread,
	/// then checks that thread every frame until it ends.
	/// </summary>
	IEnumerator PerformDownloadWithBestHTTP(RequestState rs) {
		if (rs != null)
		{
            currentRequestState = rs;
			if (OnDownloadStart != null) {
				OnDownloadStart(rs.Url);
			}
			//----------------------------------
            //		Request Thread
            //----------------------------------
			HTTPRequest request = new HTTPRequest (rs.Uri);
			request.DisableRetry = false;
			// With streaming on, the body reaches OnStreaming in fragments sized by
			// StreamFragmentSize, here 2048 * 1024 = 2,097,152 bytes.
			request.UseStreaming = true;
			request.StreamFragmentSize = 2048 * 1024;
			request.DisableCache = true;
			
 
            // The stream must exist before Send, because every callback and the worker thread
            // dereference it.
            currentRequestState.jhStream = new JHStream(currentRequestState);

			request.OnProgress = new OnDownloadProgressDelegate(OnProgressRequest);
			
			request.OnStreaming = new OnStreamingDelegate(OnStreaming);
			// This callback captures rs directly instead of reading currentRequestState.
			request.Callback = (req, resp) => OnRequestFinished(rs, req, resp);

            request.Send();

			// The worker blocks inside JHStream.Read, so it ends only when the stream is closed
			// and drained, or when it throws.
			Thread processingThread = new Thread(DownloadThreadBestHTTP);
			processingThread.Priority = System.Threading.ThreadPriority.Highest;
			processingThread.Start(rs);
			
			// Idle limit in seconds of Time.time; OnProgressRequest refreshes lastDownloadTime
			// whenever data arrives.
			float timeout = 10.0f;
			float prev = 0.0f;
			
			currentRequestState.lastDownloadTime = Time.time;
			
			// Join(0) checks without blocking, so frames and callbacks keep running on the main
			// thread.
			while(!processingThread.Join(0))
			{
				yield return null;
				if (Time.time - currentRequestState.lastDownloadTime > timeout)
				{
					// Closing the stream is what stops the worker. The IsClosed test keeps an
					// earlier cause from being replaced by the timeout.
					if (!currentRequestState.jhStream.IsClosed) {
						currentRequestState.internalException = new TimeoutException();
						currentRequestState.jhStream.CloseStream();
					}
				}
				
				// This is the fraction of byteExpected that the worker has consumed; in unzip mode
				// it counts decompressed bytes. Because prev takes each new value, the event fires
				// on any rise, and never when byteExpected is 0 or less.
				var r = Mathf.Clamp01((rs.byteExpected > 0) ? (float)rs.byteDownloaded / rs.byteExpected : 0);
                var rate = r * 10;
				if (prev < rate && OnDownloadProgressChanged != null)
				{
					prev = rate;
					OnDownloadProgressChanged(currentRequestState.Url, r);
				}
			}
			// Stops the HTTP request if it is still running after the worker has finished.
			request.Abort ();
			
			// A cause set by a callback, the timeout or the worker leads to an error. Only a clean
			// end goes on to the size check.
			if (currentRequestState.internalException != null)
			{
				UnityEngine.Debug.LogError(currentRequestState.internalException);
				if (OnDownloadError != null) {
					OnDownloadError(currentRequestState);
				}
			}
			else
			{
				if (IsFilesizeOK(currentRequestState)) {
					if (OnDownloadComplete != null) {
						OnDownloadComplete(currentRequestState.Url);
					}
				}
				else {
					currentRequestState.internalException = new FileDownloadWrongFileSizeException();
					if (OnDownloadError != null) {
						OnDownloadError(currentRequestState);
					}
				}
			}
			Destroy(gameObject);
		}
		yield return null;
	}

	/// <summary>
	/// If the stream is closed, this aborts the request. Otherwise it refreshes the idle timer, and
	/// it closes the stream once the response has finished streaming, so the worker ends after
	/// draining the queue.
	/// </summary>
	void OnProgressRequest(HTTPRequest request, int downloaded, int length)
	{
        if (currentRequestState != null)
        {
            if (currentRequestState.jhStream.IsClosed)
            {
                request.Abort();
                return;
            }

            currentRequestState.lastDownloadTime = Time.time;
            HTTPResponse resp = request.Response;

            if (resp != null && resp.IsStreamingFinished)
            {
				currentRequestState.jhStream.CloseStream ();
			}
        }
	}

	/// <summary>
	/// Pausing closes the current stream without recording a cause, so the download then ends
	/// through the size check. A partial file fails that check only when byteExpected is above 0.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause && currentRequestState != null)
		{
			currentRequestState.jhStream.CloseStream();
		}
	}

	/// <summary>
	/// A non-2xx status records a FileDownloadException carrying the code and closes the stream.
	/// While the stream is open, each fragment is queued for the worker; once it is closed, the
	/// request is aborted.
	/// </summary>
	void OnStreaming (HTTPRequest request, byte[] buffer, int pos, int length)
	{
        if (currentRequestState == null) return;

		HTTPResponse resp = request.Response;

        if (currentRequestState.jhStream != null)
        {
			if (resp != null && (resp.StatusCode < 200 || resp.StatusCode >= 300) && !currentRequestState.jhStream.IsClosed) {
				currentRequestState.internalException = new FileDownloadException(resp.StatusCode.ToString());
				currentRequestState.jhStream.CloseStream();
			}
			if (currentRequestState.jhStream.IsClosed) {
                request.Abort();
			} else {
                currentRequestState.jhStream.WriteStream(buffer, pos, length);
			}

        }
	}

	/// <summary>
	/// If the stream is already closed, the earlier cause or clean finish stands. Otherwise a
	/// failed state, a missing response or a non-2xx status is recorded, preferring
	/// request.Exception. The stream is closed either way so the worker can end.
	/// </summary>
	private static void OnRequestFinished(RequestState rs, HTTPRequest request, HTTPResponse response)
	{
		if (rs.jhStream.IsClosed) {
			return;
		}
		if (request.State != HTTPRequestStates.Finished || response == null || response.StatusCode < 200 || response.StatusCode >= 300) {
			rs.internalException = request.Exception ?? new FileDownloadException(request.State.ToString());
		}
		rs.jhStream.CloseStream();
	}

	/// <summary>
	/// Worker-thread body. DOWNLOAD copies the stream to FileName plus ".bundle". UNZIP writes each
	/// file entry to basePath under its bare file name, so folder paths inside the archive are
	/// dropped and entries with equal names collide.
	/// </summary>
	void DownloadThreadBestHTTP(System.Object arg)
	{
		var rs = arg as RequestState;
		try {
		if (rs != null) 
        {
			if (rs.FileDownloadType == DownloadType.DOWNLOAD) 
			{
				string dest = System.IO.Path.Combine(rs.basePath, rs.FileName + ".bundle");
				using (Stream output = GetFileStream (rs.basePath, rs.FileName + ".bundle", rs.Overwrite)) {
					ReadFromStream (rs, rs.jhStream, output);
				}
				// Contains keeps a path from being counted twice in IsFilesizeOK.
				if (!rs.fileCreated.Contains (dest)) {
					rs.fileCreated.Add (dest);
				}
			}
			else
			{
				using(var unzip = new ZipInputStream(rs.jhStream, BufferSize))
				{
					ZipEntry entry = null;
					while ((entry = unzip.GetNextEntry ()) != null) {
						// A single entry with an unsupported method ends the whole extraction
						// through the catch below.
						if (!entry.IsCompressionMethodSupported ()) {
							throw new Exception ("Not supported compression method.");
						}
						if (entry.IsFile) {
							string filename = System.IO.Path.GetFileName (entry.Name);
							string dest = System.IO.Path.Combine (rs.basePath, filename);
							if (!rs.fileCreated.Contains (dest)) {
								rs.fileCreated.Add (dest);
							}
							using (Stream output = GetFileStream (rs.basePath, filename, rs.Overwrite)) {
								ReadFromStream (rs, unzip, output);
								output.Flush ();
								output.Close ();
							}
						}
					}
				}
			}
		}
		} catch (Exception e) {
			// Closing the stream makes the BestHTTP callbacks abort the request and lets the
			// coroutine report the cause.
			rs.internalException = e;
			rs.jhStream.CloseStream();
		}
	}

	/// <summary>
	/// When byteExpected is above 0, the sizes of all recorded files must add up to it exactly, and
	/// a missing file counts as 0. For example, expected 3000 with files of 1000 and 2000 bytes
	/// passes.
	/// </summary>
	bool IsFilesizeOK(RequestState rs)
	{
		if (rs.fileCreated != null) {
			if (rs.byteExpected <= 0) {
				return true;
			}
			long downloadedFileSize = 0;

			rs.fileCreated.ForEach((path)=>{
				downloadedFileSize += GetFilesize(path);
				UnityEngine.Debug.Log(path+" --> "+GetFilesize(path));
			});

		
			UnityEngine.Debug.Log(rs.Url+"("+rs.byteExpected+") -->"+downloadedFileSize);
			return rs.byteExpected == downloadedFileSize;
		}
		return false;
	}

	public static long GetFilesize(string path)
	{
		if (File.Exists(path)) {
			var  fInfo = new FileInfo(path);
			return (long)fInfo.Length;
		}
		return 0;
	}

	/// <summary>
	/// Copies until Read returns 0, which JHStream does only after it is closed and empty. Every
	/// count read, including the final 0, is added to byteDownloaded.
	/// </summary>
	private void ReadFromStream(RequestState rs, Stream input, Stream output)
	{
		var buffer = new byte[BufferSize];
		while(true) {
			int count = input.Read(buffer, 0, buffer.Length);
			rs.byteDownloaded += count;
			if (count > 0) {
				output.Write(buffer, 0, count);
			}
			else {
				break;
			}
		}
	}

	/// <summary>
	/// Creates the folder and an empty .nomedia marker in it if either is missing. An existing file
	/// is deleted when overwrite is set; otherwise FileDownloadException is thrown.
	/// </summary>
	private Stream GetFileStream(string basePath, string filename, bool overwrite)
	{
		if (string.IsNullOrEmpty(filename)) {
			throw new Exception("No filename");
		}

		if (!Directory.Exists(basePath)) {
			Directory.CreateDirectory(basePath);
		}

		var noMedia = System.IO.Path.Combine(basePath, ".nomedia");
		if (!File.Exists(noMedia)) {
			var fs = File.Create(noMedia);
			fs.Close();
		}

		string path = System.IO.Path.Combine(basePath, filename);
		if (File.Exists(path)) {
			if (overwrite) {
				File.Delete(path);
			}
			else {
                throw new FileDownloadException(string.Empty, null);
			}
		}
		return File.OpenWrite(path);
	}

	/// <summary>
	/// Settings and progress of one download, shared by the coroutine, the BestHTTP callbacks and
	/// the worker thread.
	/// </summary>
	public class RequestState
	{
        /// <summary>
        /// First recorded failure; when it is not null, the streaming path reports an error.
        /// </summary>
        public Exception internalException;

		/// <summary>
		/// Written by the worker thread and read by the coroutine to compute progress.
		/// </summary>
		public long byteDownloaded;
		public long byteTotal;
		public long byteExpected;

		public float progressRate;
        public Uri Uri;
		public string Url;
		public string Path;
		/// <summary>
		/// persistentDataPath combined with Path; every output file is written here.
		/// </summary>
		public string basePath;
		public string FileName;
		public bool Overwrite;

        public DownloadType FileDownloadType;

		public float lastDownloadTime;

		/// <summary>
		/// Paths whose sizes IsFilesizeOK adds up.
		/// </summary>
		public List<string> fileCreated = new List<string>();

		public JHStream jhStream;

		public RequestState()
		{
			byteDownloaded = 0;
			byteTotal = 0;
		}
	}

	/// <summary>
	/// Recorded when the written sizes do not add up to byteExpected.
	/// </summary>
	public class FileDownloadWrongFileSizeException : Exception {
		public FileDownloadWrongFileSizeException() {
		}
	}

	public class FileDownloadException : Exception { 

		public RequestState State;

		/// <summary>
		/// Uses the enum member's name as the message.
		/// </summary>
		public FileDownloadException(ExceptionType type, Exception innerException = null)
			: base(type.ToString (), innerException) {
		}
		
		public FileDownloadException(string message = null, Exception innerException = null)
			: base(message, innerException) {
		}
		
		public enum ExceptionType 
		{
			FileAlreadyExists,
		}
	}

	/// <summary>
	/// Read-only stream that links two threads: WriteStream queues copies of BestHTTP fragments,
	/// and Read hands them to the worker. The stream ends only when it is closed and drained, so
	/// data queued before CloseStream is still read.
	/// </summary>
	public class JHStream : Stream {

        private RequestState mRequestState;

		private Queue<byte[]> queue;
		private byte[] remains;
		/// <summary>
		/// Stays true until the constructor runs; after that, only CloseStream sets it again.
		/// </summary>
		private bool isClosed = true;

		/// <summary>
		/// Guards the queue between Enqueue in WriteStream and Dequeue in Read.
		/// </summary>
		private object l = new object();

        public JHStream(RequestState rs)
		{
			mRequestState = rs;

			queue = new Queue<byte[]> ();

            isClosed = false;
        }

		public void WriteStream(byte[] buffer, int pos, int length)
        {
			// Copies the slice so the queued data no longer depends on the caller's buffer.
			byte [] data = new byte[length];
			Array.Copy (buffer, pos, data, 0, length);

			lock(l) {
				queue.Enqueue (data);
			}

        }

		/// <summary>
		/// Only sets the flag; data already queued stays readable.
		/// </summary>
		public void CloseStream()
		{
			isClosed = true;
		}

		public bool IsClosed {
			get {
				return isClosed;
			}
		}

		/// <summary>
		/// Serves leftover bytes first, then the next fragment, so one call returns at most one
		/// fragment's worth. While the stream is open and empty it loops until data arrives or it
		/// closes. For example, a 2,097,152-byte fragment read with count 10240 returns 10240 and
		/// leaves 2,086,912 in remains.
		/// </summary>
		public override int Read(byte [] buffer, int offset, int count)
        {
			while(!isClosed || remains != null || queue.Count > 0) {
				if (remains != null) {
					return CopyBuffer(remains, buffer, offset, count);
				}

				if (queue.Count > 0) {
					byte[] data = null;
					lock(l) {
						data = queue.Dequeue();
					}
					return CopyBuffer(data, buffer, offset, count);
				}
			}
			return 0;
		}

		/// <summary>
		/// Copies min(count, source.Length) bytes. For example, 5 bytes with count 3 copies 3 and
		/// keeps 2 in remains, while a count of 5 or more clears remains.
		/// </summary>
		private int CopyBuffer(byte [] source, byte [] dest, int offset, int count) {
			int copySize = count;
			if (copySize > source.Length)
				copySize = source.Length;

			Array.Copy(source, 0, dest, offset, copySize);
			if (copySize < source.Length) {
				var remain = new byte[source.Length - copySize];
				Array.Copy (source, copySize, remain, 0, source.Length - copySize);
				remains = remain;
			} else {
				remains = null;
			}
			return copySize;

		}

        /// <summary>
        /// Only reading is supported; writing, seeking, flushing and the length and position
        /// members throw.
        /// </summary>
        public override void Flush()
        {
            throw new NotImplementedException();
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public override bool CanRead
        {
			get { 
				return true;
			}
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotImplementedException(); }
        }

        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
