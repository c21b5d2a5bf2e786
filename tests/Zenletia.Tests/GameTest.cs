using System.IO;
using System.Text.Json.Nodes;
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
			UntilWorld();
		}

		/// <summary>Runs the started game until the World scene is up and its WorldInitializer has started.</summary>
		protected static void UntilWorld()
		{
			Xunit.Assert.True(RunUntil(() => Application.loadedLevelName == "World"
				&& Object.FindObjectOfType<Zenletia.World.WorldInitializer>() != null, 60), "the start did not reach World");
			RunFrames(30);
		}

		/// <summary>Has the game server answer from a copy of its folder, with these bodies replaced.</summary>
		protected void Bodies(params string[] pathsAndBodies)
		{
			string folder = Path.Combine(dataPath, "server"), from = Player.Start.Server.Folder;
			foreach (string file in from == folder ? new string[0] : Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(folder, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to, true);
			}
			for (int i = 0; i < pathsAndBodies.Length; i += 2)
			{
				string to = Path.Combine(folder, "api", pathsAndBodies[i] + ".json");
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.WriteAllText(to, pathsAndBodies[i + 1]);
			}
			Player.Start.Server.Folder = folder;
		}

		/// <summary>The game server's body for this path with this field added to its object "result" (or another).</summary>
		protected static string With(string path, string field, string json, string into = "result")
		{
			return Into(Body(path), field, json, into);
		}

		/// <summary>The game server's body for this path.</summary>
		protected static string Body(string path)
		{
			return File.ReadAllText(Path.Combine(Player.Start.Server.Folder, "api", path + ".json"));
		}

		/// <summary>This body with this field set in its object "result" (or another).</summary>
		protected static string Into(string body, string field, string json, string into = "result")
		{
			JsonNode root = JsonNode.Parse(body);
			Field(root, into)[field] = JsonNode.Parse(json);
			return root.ToJsonString();
		}

		static JsonObject Field(JsonNode node, string name)
		{
			if (node is JsonObject o)
				foreach (var pair in o)
					if ((pair.Key == name ? pair.Value as JsonObject : Field(pair.Value, name)) is JsonObject found) return found;
			return null;
		}

		/// <summary>StartToWorld for a player who has played before: the world opens without its first-start walk to
		/// stage 1's info.</summary>
		protected void StartToSettledWorld()
		{
			PlayerPrefs.SetString("gameStart", "gameStart");
			StartToWorld();
		}

		/// <summary>The text of the UILabel at this path under root.</summary>
		protected static string Text(Component root, string path)
		{
			return root.transform.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>A finger's tap at this point of the screen, handed in as the device would: down on the next frame, up
		/// on the one after.</summary>
		protected static void Tap(Vector3 screenPoint)
		{
			Xunit.Assert.True(screenPoint.x >= 0 && screenPoint.x <= Screen.width && screenPoint.y >= 0 && screenPoint.y <= Screen.height,
				"off the screen: " + screenPoint);
			EngineHost.Touch(screenPoint, TouchPhase.Began);
			EngineHost.Touch(screenPoint, TouchPhase.Ended);
			RunFrames(2);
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
			base.Dispose();
			if (Player.Start.Server != null)
				Player.Start.Server.Stop();
		}
	}
}
