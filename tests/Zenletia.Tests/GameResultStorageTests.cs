using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>
	/// A game result kept on the device (SimpleAes through GameResultTemporaryStorage) and uploaded again, as the
	/// Loading scene does after an interrupted game.
	/// </summary>
	[Collection("engine")]
	public class GameResultStorageTests : GameTest
	{
		HttpListener listener;
		string received;

		/// <summary>A server of the test's own that keeps the body of the save request and answers success.</summary>
		void ListenForSave()
		{
			int port;
			// HttpListener needs a concrete port in its prefix, so a free one is found by binding
			// a TcpListener to port 0 and releasing it.
			using (var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0)) { probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop(); }
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					// GetContext throws once Dispose closes the listener, which ends this loop.
					try { context = listener.GetContext(); } catch (System.Exception) { return; }
					using (var reader = new StreamReader(context.Request.InputStream))
						if (context.Request.Url.AbsolutePath == "/api/game/save")
							received = reader.ReadToEnd();
					// Every request gets a success answer; only the save request's body is kept.
					byte[] body = Encoding.UTF8.GetBytes("{\"code\":200,\"result\":{}}");
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
			Constant.GAME_SERVER_HOST = "http://127.0.0.1:" + port;
		}

		public override void Dispose()
		{
			if (listener != null)
				listener.Close();
			base.Dispose();
		}

		const string Result = "{\"stage\":12,\"score\":34500,\"clear\":true}";

		[Fact]
		public void StoredResultIsSentBackAsItWasAndThenDropped()
		{
			StartToWorld();
			GameResultTemporaryStorage.SaveResultData(Result);
			string stored = PlayerPrefs.GetString("RecentResult");
			// The stored form must not show the plain score.
			Assert.DoesNotContain("34500", stored);

			ListenForSave();
			GameResultTemporaryStorage.RestoreResultData();
			// The key is gone only once the upload is done, so its absence is the signal to check
			// the body.
			Assert.True(RunUntil(() => !PlayerPrefs.HasKey("RecentResult")));
			Assert.Equal(Result, received);
		}

		[Fact]
		public void TamperedResultIsNotSent()
		{
			StartToWorld();
			GameResultTemporaryStorage.SaveResultData(Result);
			char[] stored = PlayerPrefs.GetString("RecentResult").ToCharArray();
			// The middle character always changes: to B if it was A, to A otherwise.
			stored[stored.Length / 2] = stored[stored.Length / 2] == 'A' ? 'B' : 'A';
			PlayerPrefs.SetString("RecentResult", new string(stored));

			ListenForSave();
			GameResultTemporaryStorage.RestoreResultData();
			// Nothing is awaited here, so a fixed number of frames stands in for the upload's
			// chance to happen.
			RunFrames(60);
			Assert.Null(received);
			// The tampered entry is left untouched, not dropped.
			Assert.Equal(new string(stored), PlayerPrefs.GetString("RecentResult"));
		}
	}
}
