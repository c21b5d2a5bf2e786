using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Zenletia.Tests
{
	/// <summary>
	/// The engine stand-in is one static host: tests that use it run one at a time, each on a fresh engine and a
	/// fresh folder for PlayerPrefs and downloads.
	/// </summary>
	[CollectionDefinition("engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}

	public abstract class EngineTest : IDisposable
	{
		protected readonly string dataPath;

		protected EngineTest()
		{
			EngineHost.Reset();
			dataPath = Path.Combine(Path.GetTempPath(), "zenletia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			EngineHost.PersistentDataPath = dataPath;
			PlayerPrefs.DeleteAll();
			// The SDK simulation keeps its answers across engine runs: each test starts from its presets.
			Valrinor.SDK.Mock.NZMock.Initialize();
			// and the game's own once-per-login flags are as a new process has them.
			Zenletia.World.WorldPopupLayer.ResetAutoDisplayedAtStart();
		}

		/// <summary>Runs frames until the condition holds; false when it didn't within the time given.</summary>
		protected static bool RunUntil(Func<bool> condition, double seconds = 10)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
					return false;
				EngineHost.RunFrame();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		public virtual void Dispose()
		{
			// The app quits: what the SDK and the requests still have on their way ends with this test's game.
			Application.Quit();
			EngineHost.Reset();
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
		}
	}
}
