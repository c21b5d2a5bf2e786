using System.IO;
using UnityEngine;
using Xunit;
using Zenletia.Game;
using Zenletia.Support;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class ResultTests : IngameTest
	{
		static string Text(Component layer, string path)
		{
			return layer.transform.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void ClearingTheBoardShowsTheServersScoreAndStars()
		{
			StartToWorld();
			PlayStage(1);
			MatchAPair();
			MatchAPair();
			Assert.True(RunUntil(() => Object.FindObjectOfType<ResultClearLayer>() != null, 15), "no clear result");
			var layer = Object.FindObjectOfType<ResultClearLayer>();
			// The save body's score counted up, its three stars, and the played stage.
			Assert.True(RunUntil(() => Text(layer, "child/Top/Frame/Score/Text") == 1234.ToString("N0"), 10));
			Assert.Equal("1", Text(layer, "child/Top/Frame/StageNum"));
			Assert.True(RunUntil(() => layer.transform.Find("child/A/left").gameObject.activeSelf, 10));
			Assert.True(layer.transform.Find("child/Top/StarGrade/Grade3").gameObject.activeSelf);
			Assert.True(layer.transform.Find("child/Center/button").gameObject.activeInHierarchy);
			// The answer came, so the result kept on the device is gone.
			Assert.False(PlayerPrefs.HasKey("RecentResult"));
			Assert.Equal(1, SharedData.instance.lastPlayedStage);
		}

		[Fact]
		public void AFailedGameOrTheTimeRunningOutGoesToItsOwnLayer()
		{
			StartToWorld();
			string api = ServeCopy();
			File.WriteAllText(Path.Combine(api, "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":false,\"score\":0}}}");
			PlayStage(1);
			// Out of time: the time-extend offer first (none used yet).
			IngameTimeManager.instance.MakeTimeZero();
			Assert.True(RunUntil(() => Object.FindObjectOfType<TimeOverLayer>() != null, 10), "no time-over offer");
			Assert.Equal(BoardController.BoardStatus.TimeOver, BoardController.instance.CurrentBoardStatus);
			// Giving up the offer ends the game; the server's answer says not cleared, so the fail layer, not the clear one.
			Object.FindObjectOfType<TimeOverLayer>().SendMessage("CloseWindow");
			Assert.True(RunUntil(() => Object.FindObjectOfType<ResultFailLayer>() != null, 15), "no fail result");
			Assert.Null(Object.FindObjectOfType<ResultClearLayer>());
		}

		[Fact]
		public void TheResultIsKeptUntilTheServerAnswersIt()
		{
			StartToWorld();
			string api = ServeCopy();
			File.WriteAllText(Path.Combine(api, "game", "save.json"), "{\"code\":500,\"msg\":\"busy\",\"errorAction\":\"NONE\"}");
			PlayStage(1);
			MatchAPair();
			MatchAPair();
			Assert.True(RunUntil(() => Object.FindObjectOfType<Zenletia.Common.PopupLayer>() != null, 10), "no error");
			// An error answer keeps it; the retry after the popup meets code 914, which drops it and goes back to the world map.
			Assert.True(PlayerPrefs.HasKey("RecentResult"));
			File.WriteAllText(Path.Combine(api, "game", "save.json"), "{\"code\":914}");
			RunFrames(10);
			Object.FindObjectOfType<Zenletia.Common.PopupLayer>().SendMessage("Ok");
			Assert.True(RunUntil(() => Application.loadedLevelName == "World", 20), "not back to the world");
			Assert.False(PlayerPrefs.HasKey("RecentResult"));
		}
	}
}
