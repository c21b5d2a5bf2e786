// Stand-in for the Unity engine (host): WWW download over System.Net.Http (file:// read from disk).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> task;
		Texture2D tex;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				task = client.GetByteArrayAsync(url);
			else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				task = Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath));
			else
				task = Task.FromException<byte[]>(new NotSupportedException("<url> malformed"));
		}

		public string url { get; }
		public bool isDone => task.IsCompleted;
		public override bool keepWaiting => !task.IsCompleted;
		/// <summary>
		/// Progress is only 0 or 1 in this stub, unlike Unity, which reports partial download
		/// progress.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
		public string error => !task.IsCompleted ? null : task.IsFaulted ? task.Exception.InnerException.Message : task.IsCanceled ? "canceled" : null;
		public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
		public int bytesDownloaded => bytes.Length;
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public Texture2D texture
		{
			get
			{
				if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); }
				return tex;
			}
		}
		public void Dispose() { }
	}
}
