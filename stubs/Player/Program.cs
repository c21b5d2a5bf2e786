// Stands in for the host's part of the Unity engine: the program's start (loads "Intro", runs the frames).
using System;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Valrinor.SDK;
using Valrinor.SDK.Mock;

namespace Player
{
	public static class Start
	{
		public static GameServerStandIn Server;

		/// <summary>Starts the game-server stand-in (port 0: a free one), points the game at it and loads "Intro".</summary>
		public static void Begin(int port = 0)
		{
			Scenes.NoScene = false;
			Server = new GameServerStandIn();
			Server.Start(port);
			string url = Server.Url, files = url + "/files";
			Debug.Log("[Player] game server stand-in at " + url);

			// The SDK's simulation loads its presets when its object wakes; the info desk answer is redefined after that.
			NZApplication.Initialize();
			TestEnv.DefineResponse("Valrinor://Infodesk.getCurrentInfodesk",
				"{\"status\": 200, \"desc\": \"Success\", \"content\": {\"infodesk\": {\"marketUrl\": \"\", \"appOption\": {\"gameServerAddr\": \""
				+ url + "\", \"cdnAddr1\": \"" + files + "\", \"kakaoCSURL\": \"" + files + "/cs.html\"}}}}");
			Zenletia.Support.Constant.GAME_SERVER_HOST = url;

			EngineHost.SceneLoader = Scenes.Load;
			EngineHost.LoadScene("Intro");

			// The download addresses on the scene's SDK manager (the notice address has no setter).
			SdkManager sdk = UnityEngine.Object.FindObjectOfType<SdkManager>();
			if (sdk != null)
			{
				sdk.movieCdnAddress = files;
				typeof(SdkManager).GetField("noticeCdnAddress", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sdk, files);
			}
		}

		/// <summary>Runs frames until Application.Quit, the frame limit (0: none) or no scene; paced to real time, or 1 ms apart when fast.</summary>
		public static int Run(int frames, bool fast)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			int n = 0;
			while (!EngineHost.QuitRequested && !Scenes.NoScene && (frames <= 0 || n < frames))
			{
				EngineHost.RunFrame();
				n++;
				int wait = fast ? 1 : (int)(n * EngineHost.FrameTime * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0)
					Thread.Sleep(wait);
			}
			return n;
		}

		public static int Main(string[] args)
		{
			int frames = 0, port = 0;
			bool fast = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--frames") frames = int.Parse(args[++i]);
				else if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--fast") fast = true;
				else
				{
					Console.Error.WriteLine("options: [--frames N] [--port N] [--fast]");
					return 2;
				}
			}
			Begin(port);
			int n = Run(frames, fast);
			Debug.Log("[Player] stopped after " + n + " frames in scene \"" + Application.loadedLevelName + "\""
				+ (EngineHost.QuitRequested ? " (Application.Quit)" : Scenes.NoScene ? " (no such scene)" : ""));
			Server.Stop();
			return 0;
		}
	}
}
