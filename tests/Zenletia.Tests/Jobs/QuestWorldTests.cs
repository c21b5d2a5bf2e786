using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Model;
using Zenletia.Quest;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The quest world: the World menu's quest button, FlyToQuestWorld, and the QuestWorld scene from the quest answer.</summary>
	[Collection("engine")]
	public class QuestWorldTests : IngameTest
	{
		/// <summary>From the World, the quest button (as its UIButtonMessage sends it) until the QuestWorld scene shows its answer.</summary>
		QuestWorldManager FlyToQuestWorld(string questWorld = null)
		{
			StartGame();
			if (questWorld != null)
				AnswerQuest(questWorld);
			Assert.True(RunUntil(() => Application.loadedLevelName == "World" && WorldInitializer.instance != null, 60), "the start did not reach World");
			Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim));
			// The quest button shows while the world answer (world/stages) has a quest world.
			Assert.True(RunUntil(() => SceneManager.instance.menu.quest.activeInHierarchy), "no quest button");
			SceneManager.instance.menu.SendMessage("GoToQuestWorld");
			Assert.NotNull(Object.FindObjectOfType<FlyToQuestWorld>());
			Assert.True(RunUntil(() => QuestWorldManager.instance != null && SharedData.instance.questWorldRemainSeconds > 0, 20), "no quest world");
			return QuestWorldManager.instance;
		}

		/// <summary>The quest answer the stand-in gives from now on.</summary>
		void AnswerQuest(string questWorld)
		{
			Bodies("world/quest", "{\"code\":200,\"result\":{\"questWorld\":" + questWorld + "}}");
		}

		/// <summary>Back into the quest world, as the game goes there from a stage (its own GoToScene).</summary>
		static QuestWorldManager Reenter(QuestWorldManager before)
		{
			SceneManager.instance.GoToScene("QuestWorld");
			Assert.True(RunUntil(() => before == null && QuestWorldManager.instance != null
				&& !string.IsNullOrEmpty(QuestWorldManager.instance.leftTime.text), 20), "no quest world again");
			return QuestWorldManager.instance;
		}

		static StageGate Gate(QuestWorldManager manager, int i)
		{
			return manager.stages[i].GetComponent<StageGate>();
		}

		[Fact]
		public void QuestButtonFliesToTheQuestWorldShowingTheServersQuest()
		{
			QuestWorldManager manager = FlyToQuestWorld();

			Assert.Equal("QuestWorld", Application.loadedLevelName);
			// world/quest: map 1 from quest stage 10041, two stages cleared, a silver box, 90061 s left.
			Assert.Equal(10040, SharedData.instance.questWorldMapNum);
			Assert.Equal(QuestRewardType.SILVER_BOX, SharedData.instance.questWorldRewardType);
			Assert.Equal("1일 1시간 남음", manager.leftTime.text);
			Assert.Equal("quest_world_box_silver_mini", manager.rewardBox.spriteName);
			Assert.True(manager.rewardItemObj.activeSelf);
			Assert.False(manager.rewardFriendObj.activeSelf || manager.rewardTreasureObj.activeSelf);
			Assert.Equal(new[] { STAGE_OPEN_TYPE.CLEARED, STAGE_OPEN_TYPE.CLEARED, STAGE_OPEN_TYPE.OPEN, STAGE_OPEN_TYPE.CLOSED, STAGE_OPEN_TYPE.CLOSED },
				Enumerable.Range(0, 5).Select(i => Gate(manager, i).GetOpenType()));
			Assert.Equal("3", Gate(manager, 2).gateNum.text);
			Assert.NotNull(manager.stages[2].transform.Find("MyProfile"));
			// The stages stand where the quest map (data/QuestWorldMap) puts them.
			Assert.Equal(new Vector3(150, 600, 0), manager.stages[1].transform.localPosition);
		}

		[Fact]
		public void BelowTheirStagesTheQuestAndConWorldButtonsShowTheStageTheyOpenAt()
		{
			StartGame();
			Bodies("login", Into(With("login", "questWorldPlayableActiveStage", "20", "user"), "conWorldPlayableActiveStage", "30", "user"));
			Assert.True(RunUntil(() => Application.loadedLevelName == "World" && WorldInitializer.instance != null, 60), "the start did not reach World");
			Menu menu = SceneManager.instance.menu;
			// The player on stage 1: each button (as its UIButtonMessage sends it) shows its limit instead of going.
			menu.SendMessage("GoToQuestWorld");
			menu.SendMessage("ShowConWorld");
			Assert.True(menu.questLevelLimit.activeSelf && menu.conWorldLevelLimit.activeSelf);
			Assert.Equal(new[] { "20", "30" }, new[] { Text(menu.questLevelLimit.transform, "Text"), menu.conWorldLevelLimitText.text });
		}

		[Fact]
		public void ClearsDecideTheOpenStageTheIntroAndTheClearedWorld()
		{
			QuestWorldManager manager = FlyToQuestWorld("{\"available\":true,\"remainSeconds\":3725,\"rewardType\":6,\"questMapId\":\"1\",\"minStageNum\":10041,\"clearGrades\":[],\"specialGifts\":[]}");

			// The first visit without clears: stage 1 open, the intro once, under a day left in hours and minutes.
			Assert.Equal("1시간 2분 남음", manager.leftTime.text);
			Assert.Equal(1, PlayerPrefs.GetInt("skipCutScene"));
			Assert.Equal(STAGE_OPEN_TYPE.OPEN, Gate(manager, 0).GetOpenType());
			Assert.Equal(STAGE_OPEN_TYPE.CLOSED, Gate(manager, 1).GetOpenType());
			Assert.Equal("quest_world_bronze_mini", manager.rewardBox.spriteName);
			Assert.True(RunUntil(() => manager.worldPanel.transform.localPosition.y >= 0 && !manager.masterPanel.activeSelf));
			RunFrames(60);
			Assert.True(SharedData.instance.questWorldRemainSeconds < 3725);

			// The first stage cleared on two stars (what its clear leaves for the way back): the map moves on to the second
			// gate, now open, with the first gate's stars; the second stage's special gift shows in its stage info.
			AnswerQuest("{\"available\":true,\"remainSeconds\":3000,\"rewardType\":6,\"questMapId\":\"1\",\"minStageNum\":10041,\"clearGrades\":[2],\"specialGifts\":[{\"goodsType\":1,\"amount\":50,\"stageNum\":2}]}");
			SharedData.instance.isOpenNextStage = true;
			manager = Reenter(manager);
			Transform stars = Gate(manager, 0).grades.transform;
			Assert.True(RunUntil(() => stars.Find("child/3").localScale == Vector3.zero && stars.Find("child/2").localScale == Vector3.one, 10), "no stars");
			Assert.Equal(STAGE_OPEN_TYPE.OPEN, Gate(manager, 1).GetOpenType());
			RunFrames(60);
			manager.stages[1].SendMessage("ShowStage");
			StageInfoLayer info = null;
			Assert.True(RunUntil(() => (info = Object.FindObjectOfType<StageInfoLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no stage info");
			Assert.Equal("50", info.transform.Find("Child/Top/Stage/StageType/Special/Reward/rewardIcon/amount").GetComponent<UILabel>().text);
			info.CloseByButton();

			// Every stage cleared: the last stage stays the active one, cleared, and the clear panel replaces the gift.
			AnswerQuest("{\"available\":true,\"remainSeconds\":90061,\"rewardType\":4,\"questMapId\":\"1\",\"minStageNum\":10041,\"clearGrades\":[3,3,2,1,3],\"specialGifts\":[]}");
			manager = Reenter(manager);
			Assert.True(SharedData.instance.clearQuestWorld);
			Assert.Equal(0, PlayerPrefs.GetInt("skipCutScene"));
			Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(STAGE_OPEN_TYPE.CLEARED, Gate(manager, i).GetOpenType()));
			Assert.NotNull(manager.stages[4].transform.Find("MyProfile"));
			Assert.Equal("quest_world_box_gold_mini", manager.rewardBox.spriteName);
			Assert.False(manager.worldPanel.transform.Find("Reward/Gift").gameObject.activeSelf);
		}

		[Fact]
		public void QuestWithoutSpecialGiftsStillShowsItsStages()
		{
			// The answer has no specialGifts at all: the stages show and the dim goes.
			QuestWorldManager manager = FlyToQuestWorld("{\"available\":true,\"remainSeconds\":90061,\"rewardType\":5,\"questMapId\":\"1\",\"minStageNum\":10041,\"clearGrades\":[3]}");
			Assert.Equal(STAGE_OPEN_TYPE.OPEN, Gate(manager, 1).GetOpenType());
			Assert.True(RunUntil(() => !manager.initDim.activeSelf, 10), "the dim stayed");
		}

		[Fact]
		public void FirstClearOpensTheBoxOfTheRewardType()
		{
			QuestWorldManager manager = FlyToQuestWorld();
			// What a cleared last stage's answer leaves for the way back (BoardController): a silver box of 300 coins.
			SharedData data = SharedData.instance;
			data.questWorldFirstCleared = true;
			data.questWorldClearRewardType = QuestRewardType.SILVER_BOX;
			data.questWorldClearGoodsType = GoodsType.COIN;
			data.questWorldClearGoodsAmount = 300;
			manager = Reenter(manager);
			Assert.True(RunUntil(() => Object.FindObjectOfType<RewardFrom_Box>() != null));
			RewardWindow window = Object.FindObjectOfType<RewardWindow>();
			Assert.Equal(RewardWindow.BoxType.QuestSilver, window.CurrentInfo.rewardFrom);
			Assert.Equal(GoodsType.COIN, ((Goods)window.CurrentInfo.reward).goodsType);
			Assert.Equal(300, ((Goods)window.CurrentInfo.reward).amount);
			RewardFrom_Box box = Object.FindObjectOfType<RewardFrom_Box>();
			Assert.True(RunUntil(() => box.transform.Find("spine").GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SkinName == "qw_box_silver"));
			Assert.True(box.transform.Find("titles/3").gameObject.activeSelf && !box.transform.Find("titles/2").gameObject.activeSelf);
			Assert.False(data.questWorldFirstCleared);
			// A touch opens the box: its animation's reward event puts the box away for the reward.
			Assert.True(RunUntil(() => window.transform.Find("touch").gameObject.activeInHierarchy));
			window.SendMessage("OnClickBox");
			Assert.True(RunUntil(() => !box.transform.Find("spine").gameObject.activeSelf), "the box did not open");

			// A coupon reward is no box: the coupon's own goods in the plain chest.
			data.questWorldFirstCleared = true;
			data.questWorldClearRewardType = QuestRewardType.PREMIUM_PET_SPIN_COUPON;
			data.questWorldClearGoodsAmount = 1;
			manager = Reenter(manager);
			Assert.True(RunUntil(() => Object.FindObjectOfType<RewardWindow>() != null));
			window = Object.FindObjectOfType<RewardWindow>();
			Assert.Equal("3", window.CurrentInfo.rewardFrom);
			Assert.Equal(GoodsType.PREMIUM_PET_SPIN_COUPON, ((Goods)window.CurrentInfo.reward).goodsType);
		}

		[Fact]
		public void FriendRewardShowsTheFriendAndAClosedQuestWorldSendsBackToTheWorld()
		{
			QuestWorldManager manager = FlyToQuestWorld("{\"available\":true,\"remainSeconds\":90061,\"rewardType\":1,\"rewardFriendId\":\"f01\",\"questMapId\":\"1\",\"minStageNum\":10081,\"clearGrades\":[1],\"specialGifts\":[]}");
			Assert.Equal(10080, SharedData.instance.questWorldMapNum);
			Assert.Equal("f01", SharedData.instance.questWorldClearFriendsId);
			Assert.True(manager.rewardFriendObj.activeSelf && manager.comment.activeSelf);
			Assert.False(manager.rewardItemObj.activeSelf || manager.rewardTreasureObj.activeSelf);

			AnswerQuest("{\"available\":false,\"remainSeconds\":0}");
			SceneManager.instance.GoToScene("QuestWorld");
			Assert.True(RunUntil(() => manager == null && Object.FindObjectOfType<Zenletia.Common.PopupLayer>() != null && !SceneManager.instance.onPlayAnim, 20), "no popup");
			Object.FindObjectOfType<Zenletia.Common.PopupLayer>().SendMessage("Ok");
			Assert.True(RunUntil(() => Application.loadedLevelName == "World", 20), "not back in the World");
		}

		[Fact]
		public void TheLastStageIsPlayedFromItsGateAndItsFirstClearOpensTheBox()
		{
			QuestWorldManager manager = FlyToQuestWorld("{\"available\":true,\"remainSeconds\":90061,\"rewardType\":5,\"questMapId\":\"1\",\"minStageNum\":10041,\"clearGrades\":[3,3,2,1],\"specialGifts\":[]}");
			File.WriteAllText(Path.Combine(dataPath, "server", "api", "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":true,\"score\":1234,\"clearGrade\":3,\"friendRankings\":[],"
				+ "\"questWorldFirstCleared\":true,\"questWorldClearRewardType\":5,\"questWorldClearGoodsType\":1,\"questWorldClearGoodsAmount\":300}}}");
			// The open fifth gate: its stage info shows the quest's box and time left beside it.
			manager.stages[4].SendMessage("ShowStage");
			QuestWorldStageInfo quest = null;
			Assert.True(RunUntil(() => (quest = Object.FindObjectOfType<QuestWorldStageInfo>()) != null, 10), "no quest stage info");
			Assert.Equal(ZenleTiaUtils.GetBoxSpriteName(QuestRewardType.SILVER_BOX), quest.transform.Find("Content/Item/Top/RewardBox/BoxIcon").GetComponent<UISprite>().spriteName);
			Assert.Equal("1일 1시간 남음", quest.transform.Find("Content/RemainTime").GetComponent<UILabel>().text);
			PlayFromStageInfo();
			Assert.Equal(10045, SharedData.instance.stage);
			MatchAPair();
			MatchAPair();
			Zenletia.Game.ResultClearLayer result = null;
			Assert.True(RunUntil(() => (result = Object.FindObjectOfType<Zenletia.Game.ResultClearLayer>()) != null && !SceneManager.instance.onPlayAnim, 15), "no clear result");
			// Back on the quest map, now cleared: the silver box opens on the 300 coins.
			AnswerQuest("{\"available\":true,\"remainSeconds\":90000,\"rewardType\":5,\"questMapId\":\"1\",\"minStageNum\":10041,\"clearGrades\":[3,3,2,1,3],\"specialGifts\":[]}");
			result.CloseByButton();
			RewardFrom_Box box = null;
			Assert.True(RunUntil(() => Application.loadedLevelName == "QuestWorld" && (box = Object.FindObjectOfType<RewardFrom_Box>()) != null && box.gameObject.activeSelf, 20), "no quest box");
			RewardWindow window = Object.FindObjectOfType<RewardWindow>();
			RunFrames(30);
			window.SendMessage("OnClickBox");
			Reward_Item item = null;
			Assert.True(RunUntil(() => (item = Object.FindObjectOfType<Reward_Item>()) != null && item.gameObject.activeSelf, 10), "the box did not open");
			Assert.Equal(" x300", item.transform.Find("info/amount").GetComponent<UILabel>().text);
			Assert.True(SharedData.instance.clearQuestWorld);
		}
	}
}
