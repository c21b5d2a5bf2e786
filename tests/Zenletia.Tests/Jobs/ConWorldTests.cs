using System.IO;
using UnityEngine;
using Xunit;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class ConWorldTests : IngameTest
	{
		/// <summary>Serves the stage map as a coin ("con world") stage: the whale jumps after this many cleared pairs;
		/// the line moves on its own only every lineSpeed seconds.</summary>
		void ServeCoinStage(int waterJetHeight, int lineSpeed)
		{
			ServeMap(
				"............",
				".o.o.o.o....",
				"............",
				".o.o.o.o....",
				"............", "............", "............", "............", "............",
				"............", "............", "............", "............");
			string file = Path.Combine(dataPath, "server", "api", "world", "stageDetail.json");
			File.WriteAllText(file, File.ReadAllText(file).Replace("\"stageNum\": 1,", "\"stageNum\": 20001, \"stageDetailType\": 5, "
				+ "\"coinStageInfo\": {\"waterJetHeight\": " + waterJetHeight + ", \"waterJetReduceSec\": 5, \"lineSpeed\": " + lineSpeed + "},"));
		}

		[Fact]
		public void TheWhaleTakesPouchesUpToTheStageLimit()
		{
			StartToWorld();
			LineGameManager.instance.GetUser().activePet[0].friendId = null;
			// A player back for another go: the con world's tutorial has been seen.
			ZenleTiaUtils.SetTutorialShown(TutorialType.CONWORLD);
			ServeCoinStage(1, 1000);
			File.WriteAllText(Path.Combine(dataPath, "server", "api", "game", "save.json"),
				"{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":true,\"score\":3,\"normalPouchCoin\":10,\"friendRankings\":[]}}}");
			// The con world's map (world/coin): its first stage has 2 of its 3 pouches.
			SceneManager.instance.ShowLayer("ConWorldMainLayer", SceneManager.HidePrevLayerType.NONE, null);
			Assert.True(RunUntil(() => Object.FindObjectOfType<ConWorldMapIcon>() != null && !SceneManager.instance.onPlayAnim, 10), "no con world map");
			var map = Object.FindObjectOfType<ConWorldMainLayer>();
			Assert.Equal("120", Text(map, "Top/TotalCoin/Amount"));
			Assert.Equal("[FFD02EFF]2[-][D5CDCDFF]/3[-]", Text(map, "Map/MapIcons/0/MapIcon/Coin/Amount"));
			// Its icon opens that stage.
			map.transform.Find("Map/MapIcons/0/MapIcon").SendMessage("OnStage");
			PlayFromStageInfo();
			Assert.Equal(20001, SharedData.instance.stage);
			var header = Object.FindObjectOfType<IngameConHeader>();
			Assert.Equal("[ffff00]2[-]/3", Text(header, "PouchCounter/count"));
			// Once the line has brought a pouch to the whale, a glow block's skill turns the water bombs on it into glowing pouches.
			RunFrames(60);
			ConworldController.instance.InvokeEffect(ConworldController.EffectType.MakePouchGlow);
			// One cleared pair fills the whale's gauge of one: it jumps and takes the pouch on the line, the last one
			// the stage gives, so the board is cleared and the stage saved.
			MatchAPair();
			Assert.True(RunUntil(() => ConworldController.instance.PouchTaken == 3, 10), "no pouch taken");
			Assert.Equal("[ffff00]3[-]/3", Text(header, "PouchCounter/count"));
			Assert.True(RunUntil(() => Object.FindObjectOfType<Zenletia.Game.ResultClearLayer>() != null, 10), "no result");
			// The saved score is the stage's new pouch count, shown against the stage's limit.
			Assert.Equal(3, SharedData.instance.conWorld.clearGrades[0]);
			var result = Object.FindObjectOfType<Zenletia.Game.ResultClearLayer>();
			Assert.True(RunUntil(() => Text(result, "child/Top/Frame/Score/Text") == "3/3", 10), Text(result, "child/Top/Frame/Score/Text"));
			// Back on the con world's map, the stage's 10 coins (already in the server's total of 120, so shown from 110) fly from
			// its icon into the total; touch, held meanwhile, comes back.
			Assert.Equal(10, SharedData.instance.conWorldRewardCoin);
			result.CloseByButton();
			Assert.True(RunUntil(() => Application.loadedLevelName == "World" && (map = Object.FindObjectOfType<ConWorldMainLayer>()) != null
				&& Text(map, "Top/TotalCoin/Amount") == "110", 20), "no con world map");
			Assert.True(RunUntil(() => Text(map, "Top/TotalCoin/Amount") == "120" && SharedData.instance.conWorldRewardCoin == 0, 10), "no coins flew");
			Assert.True(RunUntil(() => !UICamera.ignoreAllEvents, 10), "touch stayed off");
		}

		[Fact]
		public void TheMapsTipShowsTheConWorldTutorialUntilOk()
		{
			StartToSettledWorld();
			SceneManager.instance.ShowLayer("ConWorldMainLayer", SceneManager.HidePrevLayerType.NONE, null);
			Assert.True(RunUntil(() => Object.FindObjectOfType<ConWorldMapIcon>() != null && !SceneManager.instance.onPlayAnim, 10), "no con world map");
			Object.FindObjectOfType<ConWorldMainLayer>().SendMessage("OnTip");
			SimpleTutorialLayer tutorial = Object.FindObjectOfType<SimpleTutorialLayer>();
			RunFrames(5);
			// Its one page shows with the ok button; ok closes it, and it is kept as seen.
			Assert.True(tutorial != null && tutorial.transform.Find("buttons/bottom/ok").gameObject.activeSelf, "no tutorial page");
			tutorial.OnClickOk();
			Assert.True(RunUntil(() => tutorial == null));
			Assert.False(ZenleTiaUtils.CheckTutorial(TutorialType.CONWORLD));
		}

		[Fact]
		public void TheSlotMachineAfterTheLastStageSpinsForItsReward()
		{
			StartToWorld();
			Bodies("world/coin", "{\"code\":200,\"result\":{\"coinWorld\":{\"available\":true,\"minStageNum\":20001,\"remainSeconds\":97200,\"rewardsCoinPouchList\":[3,5,7,9,11],\"clearGrades\":[3,5,7,9,11]},\"coinWorldTotalCoin\":500,\"coinWorldSlotMachineExtraBuyCount\":1}}");
			SceneManager.instance.ShowLayer("ConWorldMainLayer", SceneManager.HidePrevLayerType.NONE, null);
			Assert.True(RunUntil(() => Object.FindObjectOfType<ConWorldMapIcon>() != null && !SceneManager.instance.onPlayAnim, 10), "no con world map");
			// The icon after the five stages opens the machine; its intro ends with the spins left.
			Object.FindObjectOfType<ConWorldMainLayer>().transform.Find("Map/MapIcons/5/MapIcon").SendMessage("OnStage");
			ConWorldSlotMachineLayer machine = null;
			Assert.True(RunUntil(() => (machine = Object.FindObjectOfType<ConWorldSlotMachineLayer>()) != null && machine.transform.Find("CloseButton").gameObject.activeSelf, 10), "no slot machine");
			Assert.Equal("1", Text(machine, "TalkBox/Tween/RemainCountLabel"));
			// A spin: the answer's 100 coins stop on all three reels, then come in the reward window.
			machine.OnClickSlotMachine();
			Reward_Item reward = null;
			Assert.True(RunUntil(() => (reward = Object.FindObjectOfType<Reward_Item>()) != null && reward.gameObject.activeSelf, 15), "no slot reward");
			Assert.Equal(" x100", Text(reward, "info/amount"));
			Assert.Equal(100, SharedData.instance.conWorldRewardCoin);
			Assert.All(machine.GetComponentsInChildren<ConWorldSlotItem>(), i => Assert.Equal("icon_coin", i.transform.Find("ItemSprite").GetComponent<UISprite>().spriteName));
			// No spin left: closing the reward closes the machine too.
			RunFrames(30);
			Object.FindObjectOfType<RewardWindow>().CloseByButton();
			Assert.True(RunUntil(() => machine == null, 10), "the machine stayed");
		}

		[Fact]
		public void ALossWhenTheMachineHoldsOneKindOfRewardEndsInItsPopup()
		{
			StartToWorld();
			Bodies("world/coin", "{\"code\":200,\"result\":{\"coinWorld\":{\"available\":true,\"minStageNum\":20001,\"remainSeconds\":97200,\"rewardsCoinPouchList\":[3,5,7,9,11],\"clearGrades\":[3,5,7,9,11]},\"coinWorldTotalCoin\":500,\"coinWorldSlotMachineExtraBuyCount\":1}}",
				"world/coinSlotMachine", "{\"code\":200,\"result\":{\"coinWorldSlotMachineReward\":[{\"goodsType\":1,\"amount\":100}],\"coinWorldSlotMachineExtraBuyCount\":1}}",
				"world/coinSlotMachineBuy", "{\"code\":200,\"result\":{\"rewardResult\":{\"goodsList\":[]},\"coinWorldSlotMachineExtraBuyCount\":0}}");
			SceneManager.instance.ShowLayer("ConWorldMainLayer", SceneManager.HidePrevLayerType.NONE, null);
			Assert.True(RunUntil(() => Object.FindObjectOfType<ConWorldMapIcon>() != null && !SceneManager.instance.onPlayAnim, 10), "no con world map");
			Object.FindObjectOfType<ConWorldMainLayer>().transform.Find("Map/MapIcons/5/MapIcon").SendMessage("OnStage");
			ConWorldSlotMachineLayer machine = null;
			Assert.True(RunUntil(() => (machine = Object.FindObjectOfType<ConWorldSlotMachineLayer>()) != null && machine.transform.Find("CloseButton").gameObject.activeSelf, 10), "no slot machine");
			// Only coins can come, and the answer is a loss: the reels still stop and the loss popup shows.
			machine.OnClickSlotMachine();
			Zenletia.Common.PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && !SceneManager.instance.onPlayAnim, 15), "no loss popup");
			RunFrames(3);
			Assert.Equal("꽝! 아쉽네요.\n다시 도전하세용!", popup.generalText.text);
			// No spin left: its ok closes the machine.
			popup.SendMessage("Ok");
			Assert.True(RunUntil(() => machine == null, 10), "the machine stayed");
		}
	}
}
