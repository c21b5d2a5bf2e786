/*
 * Drives a stage tapped on the world map through the running game. A test starts the settled
 * world, may change the in-memory user or the body served for world/stageDetail, taps a stage
 * gate, and opens the ready window from the info window. OpenStageInfo and OpenReady each wait for
 * their layer and then let five frames pass, so the asserts read labels the layer has already
 * filled. Every test that changes the user or a body does so before the gate is tapped, so the
 * windows are built from the changed data.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>A stage tapped on the map: its info (stageDetail body), the ready window (items, bonus hearts, pet) and the start.</summary>
	[Collection("engine")]
	public class StageReadyTests : GameTest
	{
		// A tap on the stage's gate on the map.
		StageInfoLayer OpenStageInfo(int stage)
		{
			// First throws InvalidOperationException when no gate on the map has that stageNum, so
			// a missing stage fails here rather than in a later wait.
			Object.FindObjectsOfType<StageGate>().First(g => g.stageNum == stage).SendMessage("ShowStage");
			StageInfoLayer info = null;
			// Finding the layer is not enough: the wait also needs its Child object to be active,
			// because every path read later lies beneath it.
			Assert.True(RunUntil(() => (info = Object.FindObjectOfType<StageInfoLayer>()) != null
				&& info.transform.Find("Child").gameObject.activeSelf, 10), "no stage info");
			RunFrames(5);
			return info;
		}

		// The info window's start button.
		StageReadyLayer OpenReady(StageInfoLayer info)
		{
			// ShowReady is called directly on the info layer instead of going through a pressed
			// button.
			info.ShowReady();
			StageReadyLayer ready = null;
			Assert.True(RunUntil(() => (ready = Object.FindObjectOfType<StageReadyLayer>()) != null, 10), "no stage ready");
			RunFrames(5);
			return ready;
		}

		/// <summary>
		/// Transform.Find returns null for a path that is not there, so a wrong path fails as a
		/// NullReferenceException at .gameObject rather than as an assertion.
		/// </summary>
		static Transform At(Transform root, string path) { return root.Find(path); }

		[Fact]
		public void StageInfoShowsTheServersStageAndReadyStartsTheGame()
		{
			StartToSettledWorld();
			StageInfoLayer info = OpenStageInfo(1);
			Assert.Equal("1", Text(info.transform, "Child/Top/Stage/StageType/Normal/Title/StageNo"));
			Assert.Equal("2 : 05", Text(info.transform, "Child/Top/Stage/Time/Text"));
			Assert.True(At(info.transform, "Child/Top/Stage/StarGrade/Grade2").gameObject.activeSelf);
			Assert.False(At(info.transform, "Child/Top/Stage/StarGrade/Grade3").gameObject.activeSelf);

			StageReadyLayer ready = OpenReady(info);
			Assert.Equal("2/5", Text(ready.child.transform, "Start/Progress/Text"));
			Assert.Equal("pet_one", Text(ready.friendsInfoObj.transform, "FriendsInfo(Clone)/Name"));
			Assert.True(At(ready.child.transform, "Top/BuyBoard/ItemList/Item1/Item").gameObject.activeSelf);
			Assert.True(At(ready.child.transform, "Top/BuyBoard/ItemList/Item3/Empty").gameObject.activeSelf);

			// The start moves to the Ingame scene, and the game key is the value served in
			// game/start.json (TreasureTests edits the same key in that body).
			ready.SendMessage("StartGame");
			Assert.True(RunUntil(() => Application.loadedLevelName == "Ingame", 20), "no game");
			Assert.Equal("local-game", SharedData.instance.gameKey);
			Assert.Equal(1, SharedData.instance.stage);
		}

		[Fact]
		public void ItemsOpenByStageAndAnEquippedOneIsHeldBack()
		{
			StartToSettledWorld();
			User user = LineGameManager.instance.GetUser();
			// Both values are set on the user object the game holds before the gate is tapped; the
			// new ownItems array replaces whatever the login gave.
			user.activeStage = 8;
			user.ownItems = new[] { new OwnItems { itemType = ItemsType.EASY, amount = 3 } };
			StageReadyLayer ready = OpenReady(OpenStageInfo(1));

			Transform hint = At(ready.child.transform, "Top/BuyBoard/ItemList/Item1");
			Assert.True(At(hint, "Item/Buttons/Buy").gameObject.activeSelf);
			Transform easy = At(ready.child.transform, "Top/EquipBoard/ItemList/Item1");
			// The owned EASY item sits on the equip board with no Buy button, while the hint on
			// the buy board keeps one.
			Assert.False(At(easy, "Item/Buttons/Buy").gameObject.activeSelf);
			Assert.Equal("3", Text(easy, "Item/Amount/Count"));

			// Equipping moves one of the three owned into use, so the count drops from 3 to 2 and
			// the equip board title changes to 1/3.
			easy.SendMessage("OnClickItem");
			Assert.True(At(easy, "Item/Buttons/Equip/Selected").gameObject.activeSelf);
			Assert.Equal("2", Text(easy, "Item/Amount/Count"));
			Assert.Equal("1/3", Text(ready.child.transform, "Top/EquipBoard/Title/Count"));
		}

		[Fact]
		public void WithoutHeartsTheStartOffersTheHeartShop()
		{
			StartToSettledWorld();
			// With zero hearts the start opens a popup instead of loading the game.
			LineGameManager.instance.GetUser().totalHeart = 0;
			StageReadyLayer ready = OpenReady(OpenStageInfo(1));

			ready.SendMessage("StartGame");
			PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<PopupLayer>()) != null, 10), "no popup");
			// After 150 frames the scene is still World, which shows the start stayed blocked
			// while the popup waited.
			RunFrames(150);
			Assert.Equal("World", Application.loadedLevelName);
			popup.SendMessage("Ok");
			Assert.True(RunUntil(() => Object.FindObjectOfType<ShopLayer>() != null, 10), "no shop");
		}

		// The stand-in answers the game's ask for the stage with the stageDetail body changed by (old, new).
		void AnswerStageDetail(string old, string changed)
		{
			string body = Body("world/stageDetail");
			// The Contains check makes sure the replacement hits, because string.Replace returns
			// the body unchanged when old is not found.
			Assert.Contains(old, body);
			Bodies("world/stageDetail", body.Replace(old, changed));
		}

		[Fact]
		public void AtTheDailyBonusLimitTheHeartGaugeIsHidden()
		{
			StartToSettledWorld();
			// bonusStageCount goes from 0 to 2, the value this test treats as the daily limit.
			AnswerStageDetail("\"bonusStageCount\": 0", "\"bonusStageCount\": 2");

			StageReadyLayer ready = OpenReady(OpenStageInfo(1));
			Assert.False(At(ready.child.transform, "Start/Progress").gameObject.activeSelf);
			// With the gauge hidden, the start label sits at y = 2.
			Assert.Equal(new Vector3(0, 2, 0), At(ready.child.transform, "Start/Text").localPosition);
		}

		[Fact]
		public void AMissionStageInPhasesGrowsTheInfoFrame()
		{
			StartToSettledWorld();
			AnswerStageDetail("\"phaseCount\": 1", "\"stageDetailType\": 2, \"phaseCount\": 3");

			StageInfoLayer info = OpenStageInfo(1);
			// The expected height is written as 495 plus two steps of 50, 595 in all, for a
			// phaseCount of 3.
			Assert.Equal(495 + 50 + 50, At(info.transform, "Child/frame/body").GetComponent<UISprite>().height);
			Assert.Equal("icon_flag_03", At(info.transform, "Child/Top/Stage/Extra/StageCount/Icon/Count").GetComponent<UISprite>().spriteName);
			Assert.Equal("3연속 스테이지", Text(info.transform, "Child/Top/Stage/Extra/StageCount/Icon/Label"));
			Assert.Equal("스튜 항아리를 연결하세요!", Text(info.transform, "Child/Top/Stage/Extra/Condition/Text"));
			Assert.Equal(-100f, At(info.transform, "Child/Top/Stage/Time").localPosition.y);
		}

		[Fact]
		public void AnItemIsBoughtWithCoinsOnTheReadyWindowAndRefusedWithTooFew()
		{
			StartToSettledWorld();
			// The hint-3 product gets a price of 300 coins for 3 items, and the buy window reads
			// these fields.
			AnswerStageDetail("\"productId\": \"hint-3\"", "\"productId\": \"hint-3\", \"purchaseMethod\": 3, \"goodsType\": 4, \"salePrice\": 300, \"originalPrice\": 300, \"goodsPaidAmount\": 3, \"totalGoodsAmount\": 3");
			// The purchase answer is fixed: 1000 held minus 300 gives the 700 coins it sets, and
			// it gives itemType 2 an amount of 3.
			Bodies("shop/purchase", "{\"code\":200,\"result\":{\"user\":{\"mid\":\"local-user\",\"activeStage\":8,\"totalCoin\":700,\"totalHeart\":5,\"ownItems\":[{\"itemType\":2,\"amount\":3}]},\"purchaseResults\":[{\"goodsType\":4,\"amount\":3}]}}");
			User user = LineGameManager.instance.GetUser();
			user.activeStage = 8;
			StageReadyLayer ready = OpenReady(OpenStageInfo(1));
			Transform hint = At(ready.child.transform, "Top/BuyBoard/ItemList/Item1");

			// The item's buy window (ItemBuy_Layer) offers the stage's product; its button opens the confirmation.
			hint.SendMessage("OnClickItem");
			ItemBuyLayer buy = null;
			Assert.True(RunUntil(() => (buy = Object.FindObjectOfType<ItemBuyLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no item buy window");
			Assert.Equal("3", Text(buy.transform, "Button/Buy1/Info/Amount"));
			Assert.Equal("300  ", Text(buy.transform, "Button/Buy1/Button/p/Price"));
			Assert.False(At(buy.transform, "Button/Buy2").gameObject.activeSelf);
			// The local function presses the first buy button, passing its GameObject as the
			// argument, then presses the confirmation's OnBuy. It returns the confirmation so the
			// caller can wait for Unity's destroyed-object equality to make it compare equal to
			// null.
			ItemBuyConfirmLayer BuyOne()
			{
				buy.SendMessage("OnBuy", At(buy.transform, "Button/Buy1/Button").gameObject);
				ItemBuyConfirmLayer confirm = null;
				Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<ItemBuyConfirmLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no confirmation");
				confirm.SendMessage("OnBuy");
				return confirm;
			}

			// 300 coins asked, 200 held: the shortfall notice, no purchase; its cancel closes the confirmation.
			user.totalCoin = 200;
			ItemBuyConfirmLayer refused = BuyOne();
			PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<PopupLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no shortfall notice");
			popup.SendMessage("Cancel");
			Assert.True(RunUntil(() => refused == null && !SceneManager.instance.onPlayAnim, 10), "the confirmation stayed");
			// The refused purchase left the hint's count at 0.
			Assert.Equal("0", Text(hint, "Item/Amount/Count"));

			// With enough: the purchase answer's coins and items; the windows close and the ready window counts the three.
			user.totalCoin = 1000;
			ItemBuyConfirmLayer bought = BuyOne();
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<PopupLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no purchase notice");
			Assert.Equal(700, LineGameManager.instance.GetUser().totalCoin);
			popup.SendMessage("Ok");
			Assert.True(RunUntil(() => bought == null && buy == null, 10), "the buy windows did not close");
			// The count of 3 comes from the purchase answer's ownItems.
			Assert.Equal("3", Text(hint, "Item/Amount/Count"));
		}
	}
}
