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

		[Fact]
		public void ClearingTheBoardShowsTheServersScoreAndStars()
		{
			StartToWorld();
			string save = Path.Combine(ServeCopy(), "game", "save.json");
			File.WriteAllText(save, File.ReadAllText(save).Replace("\"clearGrade\": 3", "\"clearGrade\": 2"));
			PlayStage(1);
			MatchAPair();
			MatchAPair();
			Assert.True(RunUntil(() => Object.FindObjectOfType<ResultClearLayer>() != null, 15), "no clear result");
			var layer = Object.FindObjectOfType<ResultClearLayer>();
			// The save body's score counted up, its two stars (dropped in one by one), and the played stage.
			Assert.True(RunUntil(() => Text(layer, "child/Top/Frame/Score/Text") == 1234.ToString("N0"), 10));
			Assert.Equal("1", Text(layer, "child/Top/Frame/StageNum"));
			Assert.True(RunUntil(() => layer.transform.Find("child/A/left").gameObject.activeSelf, 10));
			Assert.True(RunUntil(() => layer.transform.Find("child/Top/StarGrade/Grade2/spine").gameObject.activeSelf, 10), "no second star");
			Assert.True(layer.transform.Find("child/Top/StarGrade/Grade1").gameObject.activeSelf);
			Assert.False(layer.transform.Find("child/Top/StarGrade/Grade3").gameObject.activeSelf);
			Assert.True(layer.transform.Find("child/Center/button").gameObject.activeInHierarchy);
			// The answer came, so the result kept on the device is gone.
			Assert.False(PlayerPrefs.HasKey("RecentResult"));
			Assert.Equal(1, SharedData.instance.lastPlayedStage);
		}

		[Fact]
		public void AFailedGameOrTheTimeRunningOutGoesToItsOwnLayer()
		{
			StartToWorld();
			string api = ServeCopy(), detail = Path.Combine(api, "world", "stageDetail.json");
			File.WriteAllText(Path.Combine(api, "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":false,\"score\":0}}}");
			File.WriteAllText(detail, File.ReadAllText(detail).Replace("\"time\": 125", "\"time\": 9"));
			PlayStage(1);
			// The nine-second clock runs down: seven seconds before the end the hurry alert plays its spine's "timealarm",
			// then out of time, the time-extend offer first (none used yet).
			var alarm = GameObject.Find("UI Root").transform.Find("UI/Effect/Hurry/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
			Assert.True(RunUntil(() => alarm.state.GetCurrent(0)?.Animation.Name == "timealarm", 10), "no time alarm");
			Assert.True(RunUntil(() => Object.FindObjectOfType<TimeOverLayer>() != null, 20), "no time-over offer");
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

		[Fact]
		public void BuyingMoreTimeOnTheTimeOverOfferPlaysOnWithItsTenSeconds()
		{
			StartToWorld();
			PlayStage(1);
			IngameTimeManager.instance.MakeTimeZero();
			TimeOverLayer offer = null;
			Assert.True(RunUntil(() => (offer = Object.FindObjectOfType<TimeOverLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no time-over offer");
			// The offer's first item: the server grants it (game/extend10), and its notice's confirm plays on.
			offer.SendMessage("SelectItem1");
			Zenletia.Common.PopupLayer notice = null;
			Assert.True(RunUntil(() => (notice = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no notice");
			notice.SendMessage("Ok");
			Assert.True(RunUntil(() => BoardController.instance.IsPlaying, 10), "the board did not play on");
			Assert.Equal(10, IngameTimeManager.instance.RemainTime);
			Assert.Equal(4, Blocks().Count);
		}

		[Fact]
		public void TheSecondFailOfAStageRecommendsAnItemAndItsBuyWindow()
		{
			StartToWorld();
			LineGameManager.instance.GetUser().activeStage = 9;
			File.WriteAllText(Path.Combine(ServeCopy(), "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":false,\"score\":0,\"specialSales\":[]}}}");
			PlayStage(1);
			ResultFailLayer Fail()
			{
				IngameTimeManager.instance.MakeTimeZero();
				Assert.True(RunUntil(() => Object.FindObjectOfType<TimeOverLayer>() != null && !SceneManager.instance.onPlayAnim, 10), "no time-over offer");
				Object.FindObjectOfType<TimeOverLayer>().SendMessage("CloseWindow");
				ResultFailLayer layer = null;
				Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<ResultFailLayer>()) != null, 15), "no fail result");
				RunFrames(60);
				return layer;
			}
			// The first fail recommends nothing; its retry plays the stage again.
			var recommander = Fail().GetComponentInChildren<FailRecommander>(true);
			Assert.False(recommander.gameObject.activeSelf);
			Object.FindObjectOfType<ResultFailLayer>().SendMessage("Retry");
			PlayFromStageInfo();
			// The second recommends the first of its turn, the hint, and its button opens the stage's hint products.
			recommander = Fail().GetComponentInChildren<FailRecommander>(true);
			Assert.True(recommander.gameObject.activeSelf);
			Assert.Equal("힌트", Text(recommander, "TitleLabel"));
			recommander.SendMessage("OnClickBuy");
			Zenletia.World.ItemBuyLayer buy = null;
			Assert.True(RunUntil(() => (buy = Object.FindObjectOfType<Zenletia.World.ItemBuyLayer>()) != null, 10), "no buy window");
			Assert.True(buy.transform.Find("Button/Buy1").gameObject.activeSelf);
			Assert.False(buy.transform.Find("Button/Buy2").gameObject.activeSelf);
		}

		[Fact]
		public void ACatchUpIsSharedWithTheFriendForItsReward()
		{
			StartToWorld();
			File.WriteAllText(Path.Combine(ServeCopy(), "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":true,\"score\":1234,\"clearGrade\":3,"
				+ "\"companionShareRewardCoin\":5,\"catchupTarget\":{\"mid\":\"local-friend\",\"nickname\":\"Friend\"}}}}");
			PlayStage(1);
			MatchAPair();
			MatchAPair();
			ResultClearLayer clear = null;
			Assert.True(RunUntil(() => (clear = Object.FindObjectOfType<ResultClearLayer>()) != null && !SceneManager.instance.onPlayAnim, 15), "no clear result");
			clear.SendMessage("OnClickButton");
			// After the clear, the catch-up with the friend overtaken; its share asks, sends the link and notices the answer's reward.
			ResultStageCatchupLayer catchup = null;
			Assert.True(RunUntil(() => (catchup = Object.FindObjectOfType<ResultStageCatchupLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no catch-up");
			Assert.Equal("5", Text(catchup, "BottomButton/ShareButton/AmountLabel"));
			catchup.OnClickShare();
			Zenletia.Common.PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no question");
			popup.SendMessage("Ok");
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && popup.generalText.text.Contains("5 콘을 받았어요") && !SceneManager.instance.onPlayAnim, 10), "no reward notice");
			popup.SendMessage("Ok");
			// Not a first clear: on to the stage's info for another try.
			Assert.True(RunUntil(() => catchup == null && Object.FindObjectOfType<Zenletia.World.StageInfoLayer>() != null, 10), "no stage info");
		}
	}
}
