using UnityEngine;

namespace Zenletia.Tests
{
	/// <summary>
	/// A test on the running game: the program's own start (stubs/Player) with the game-server stand-in on a free
	/// loopback port, from the Intro scene on.
	/// </summary>
	public abstract class GameTest : EngineTest
	{
		protected string ServerUrl { get { return Player.Start.Server.Url; } }

		protected void StartGame()
		{
			Player.Start.Begin(0);
		}

		/// <summary>Starts the game and runs it until the World scene is up and its WorldInitializer has started.</summary>
		protected void StartToWorld()
		{
			StartGame();
			Xunit.Assert.True(RunUntil(() => Application.loadedLevelName == "World"
				&& Object.FindObjectOfType<Zenletia.World.WorldInitializer>() != null, 60), "the start did not reach World");
			RunFrames(30);
		}

		protected static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				EngineHost.RunFrame();
				System.Threading.Thread.Sleep(1);
			}
		}

		public override void Dispose()
		{
			if (Player.Start.Server != null)
				Player.Start.Server.Stop();
			base.Dispose();
		}
	}
}
