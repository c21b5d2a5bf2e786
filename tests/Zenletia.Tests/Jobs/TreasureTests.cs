/*
 * Exercises the treasure screens and an in-game treasure reward against the bodies the tests
 * serve. Most tests start the world and open each window through Open, which runs the given action
 * and returns the window once it is up and settled. Later windows are opened from earlier ones,
 * main to inventory or main to book to info, and the assertions read labels by path under each
 * layer. The last test writes its own game/save.json and changes game/start.json in the served
 * copy before playing a stage, so the clear carries a treasure box and a piece.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>
	/// Tests in the same xUnit collection do not run in parallel, so these tests take turns on the
	/// one engine.
	/// </summary>
	[Collection("engine")]
	public class TreasureTests : IngameTest
	{
		/// <summary>
		/// Open waits for an active window of type T with no scene animation playing, lets five
		/// frames pass, then waits for animations to stop again, so an animation that starts after
		/// the window shows has also ended. An empty action only waits for a window that an earlier
		/// call opened.
		/// </summary>
		static T Open<T>(System.Action open) where T : WindowBase
		{
			open();
			T layer = null;
			// The lambda assigns layer on each try, so the window found by the last successful
			// check is the one returned.
			Xunit.Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<T>()) != null && layer.gameObject.activeSelf
				&& !SceneManager.instance.onPlayAnim, 10), typeof(T).Name + " did not open");
			RunFrames(5);
			Xunit.Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim, 10));
			return layer;
		}

		[Fact]
		public void TheTreasureScreenShowsTheBookAndTheUsersSlots()
		{
			StartToWorld();
			TreasureMainLayer layer = Open<TreasureMainLayer>(() => SceneManager.instance.menu.SendMessage("ShowTreasureMain"));
			Transform magic = layer.transform.Find("PanelMagic");
			Assert.True(magic.gameObject.activeSelf);
			// The magic panel pages through three treasures; this is the first, and two OnNextPage
			// calls reach 3/3 in a later test.
			Assert.Equal("1/3", Text(magic, "SpineTop/LabelPage"));
			// The user's level 2 of T01 shows that level's effect, and 3 of the 10 pieces toward level 3.
			Assert.Equal("코인 10% 추가", Text(magic, "SpineTop/ContainerItemMain/LabelDesc"));
			// 3 of 10 pieces gathered toward the next level, Lv.3.
			Assert.Equal("3/10", Text(magic, "SpineTop/ContainerItemMain/Guage/LabelCount"));
			Assert.Equal("Lv.3", Text(magic, "SpineTop/ContainerItemMain/Guage/LabelNextLV"));
			Transform slots = layer.transform.Find("ContainerBottom/ContainerMagicSlots");
			Assert.Equal("Lv.2", Text(slots, "Slot_0/Level"));
			// Slot_1's 25% sale matches its offer in the locked-slot test: 1000 coins at 25% off
			// is 750.
			Assert.Equal("25%", Text(slots, "Slot_1/Sale/Rate"));
			Assert.True(slots.Find("Slot_1/Sale").gameObject.activeSelf);
			Assert.False(slots.Find("Slot_2/Sale").gameObject.activeSelf);
		}
	
		[Fact]
		public void EquippingAnOwnedTreasureFillsTheSlotFromTheAnswer()
		{
			StartToWorld();
			TreasureMainLayer main = Open<TreasureMainLayer>(() => SceneManager.instance.menu.SendMessage("ShowTreasureMain"));
			GameObject slot0 = main.transform.Find("ContainerBottom/ContainerMagicSlots/Slot_0").gameObject;
			TreasureInventoryLayer inventory = Open<TreasureInventoryLayer>(() => main.SendMessage("OnClickMagicSlot", slot0));
			// Inactive cells are included, and ordering by int.Parse on the name keeps "10" after
			// "2"; a name that is not a number would throw FormatException.
			GridItemTreasure[] items = inventory.GetComponentsInChildren<GridItemTreasure>(true).OrderBy(i => int.Parse(i.name)).ToArray();
			// The owned magic treasures, lower grade first (T02 grade 2, T01 grade 3); the equipped one is marked in use.
			Assert.Equal(6, items.Length);
			Assert.Equal("LV.1", Text(items[0], "NotEmpty/Level/Label"));
			Assert.Equal("LV.2", Text(items[1], "NotEmpty/Level/Label"));
			Assert.False(items[0].transform.Find("NotEmpty/SpInUse").gameObject.activeSelf);
			Assert.True(items[1].transform.Find("NotEmpty/SpInUse").gameObject.activeSelf);
			Assert.True(items[2].transform.Find("Empty").gameObject.activeSelf);

			// Clicking T02 closes the inventory and equips it in slot 0, replacing T01, so the
			// slot's label becomes Lv.1.
			items[0].OnClick();
			Assert.True(RunUntil(() => inventory == null, 10), "the inventory did not close");
			RunFrames(5);
			Assert.Equal("T02", LineGameManager.instance.GetUser().activeTreasures[0].treasureId);
			Assert.Equal("Lv.1", Text(slot0.transform, "Level"));
		}
	
		[Fact]
		public void TheBookListsEveryTreasureAndOpensAnOwnedOnesInfo()
		{
			StartToWorld();
			TreasureMainLayer main = Open<TreasureMainLayer>(() => SceneManager.instance.menu.SendMessage("ShowTreasureMain"));
			TreasureBookLayer book = Open<TreasureBookLayer>(() => main.SendMessage("OnScroll"));
			// Inactive items are gathered and then filtered on activeSelf, so only cells the book
			// shows are counted.
			TreasureBookItem[] items = book.GetComponentsInChildren<TreasureBookItem>(true).Where(i => i.gameObject.activeSelf).ToArray();
			// By order, then padded with placeholders to full rows of three.
			Assert.Equal(new[] { "T01", "T02", "T03", "R01", "COMING_SOON", "COMING_SOON" }, items.Select(i => i.GetTreasure().id).ToArray());
			Assert.Equal("Lv.2", Text(items[0], "TreasureInfo/Level/Label"));
			Assert.True(items[0].transform.Find("TreasureInfo/InUse").gameObject.activeSelf);
			Assert.False(items[1].transform.Find("TreasureInfo/InUse").gameObject.activeSelf);
			Assert.True(items[4].transform.Find("Empty").gameObject.activeSelf);

			// One not owned only tells so; an owned one opens its info at the user's level.
			var notOwned = Open<Zenletia.Common.PopupLayer>(() => book.OnClickItem(items[2].gameObject));
			Assert.Equal("아직 얻지 못한 보물입니다.", notOwned.generalText.text);
			Assert.Null(Object.FindObjectOfType<TreasureInfoLayer>());
			notOwned.CloseByButton();
			// notOwned compares equal to null once Unity has destroyed the closed popup.
			Assert.True(RunUntil(() => notOwned == null && !SceneManager.instance.onPlayAnim, 10));
			TreasureInfoLayer info = Open<TreasureInfoLayer>(() => book.OnClickItem(items[0].gameObject));
			Assert.Equal("2", Text(info, "Icon/LevelObj/Level"));
			Assert.True(info.transform.Find("Info/MagicInfo").gameObject.activeSelf);
			Assert.Equal("코인 10% 추가", Text(info, "Info/MagicInfo/Desc"));
		}

		[Fact]
		public void AProfilesRewardTreasureOpensTheRewardTabWithItsLevels()
		{
			StartToWorld();
			// The profile's call: the treasure's id opens its tab on its page.
			TreasureMainLayer main = Open<TreasureMainLayer>(() => SceneManager.instance.ShowLayer("TreasureMainLayer", SceneManager.HidePrevLayerType.NONE, "R01"));
			Assert.False(main.transform.Find("PanelMagic").gameObject.activeSelf);
			Assert.True(main.transform.Find("PanelReward").gameObject.activeSelf);
			Assert.False(main.transform.Find("ContainerBottom/ContainerMagicSlots").gameObject.activeSelf);
			Assert.Equal("1/1", Text(main.transform.Find("PanelReward"), "SpineTop/LabelPage"));
			// The strip shows the ten reward levels; the user's level 1 has reached the first only.
			Transform grid = main.transform.Find("ContainerBottom/ScrollViewFragments/Grid");
			// The first reward level gives X 100 and is unlocked; the second gives X 2 and is
			// still locked.
			Assert.Equal("X 100", Text(grid, "0/LabelAmount"));
			Assert.Equal("X 2", Text(grid, "1/LabelAmount"));
			Assert.False(grid.Find("0/SpLocked").gameObject.activeSelf);
			Assert.True(grid.Find("1/SpLocked").gameObject.activeSelf);
			// Cell 9 being active shows all ten levels, 0 to 9.
			Assert.True(grid.Find("9").gameObject.activeSelf);
		}
	
		[Fact]
		public void ALockedSlotOffersItsPriceOnlyInTurnAndIsBought()
		{
			StartToWorld();
			TreasureMainLayer main = Open<TreasureMainLayer>(() => SceneManager.instance.menu.SendMessage("ShowTreasureMain"));
			Transform slots = main.transform.Find("ContainerBottom/ContainerMagicSlots");
			// The third slot before the second: only a notice.
			var notice = Open<Zenletia.Common.PopupLayer>(() => main.SendMessage("OnClickMagicSlot", slots.Find("Slot_2").gameObject));
			Assert.Equal("두 번째 슬롯을 먼저 열어 주세요.", notice.generalText.text);
			Assert.Null(Object.FindObjectOfType<Zenletia.Common.DialoguePurchaseTreasureSlot>());
			notice.CloseByButton();
			Assert.True(RunUntil(() => notice == null && !SceneManager.instance.onPlayAnim, 10));

			// The second slot offers its product (the answer's first), at its sale price.
			var offer = Open<Zenletia.Common.DialoguePurchaseTreasureSlot>(() => main.SendMessage("OnClickMagicSlot", slots.Find("Slot_1").gameObject));
			Transform price = offer.transform.Find("BtnOk/ContainerDiscountedPrice");
			Assert.True(price.gameObject.activeSelf);
			Assert.Equal("1000", Text(price, "LabelPriceBefore"));
			Assert.Equal("750", Text(price, "LabelPriceAfter"));
			Assert.Equal("25%", Text(price, "Sale/Rate"));

			// OK buys it with the user's coins (its purchase method): the completion notice, then the slot opens.
			offer.Confirm();
			var done = Open<Zenletia.Common.PopupLayer>(() => { });
			Assert.Equal("구매가 완료되었어요!", done.generalText.text);
			done.SendMessage("Ok");
			// The slot's UnlockEffect turning on marks the bought slot as open.
			Assert.True(RunUntil(() => slots.Find("Slot_1/UnlockEffect").gameObject.activeSelf, 10), "the slot did not open");
		}
	
		[Fact]
		public void PagingToATreasureNotYetOwnedShowsItLockedWithItsCondition()
		{
			StartToWorld();
			TreasureMainLayer main = Open<TreasureMainLayer>(() => SceneManager.instance.menu.SendMessage("ShowTreasureMain"));
			Transform magic = main.transform.Find("PanelMagic");
			Transform viewer = magic.Find("SpineTop/ContainerItemMain");
			Assert.False(viewer.Find("Lock").gameObject.activeSelf);
			Assert.True(viewer.Find("Unlock").gameObject.activeSelf);
			magic.SendMessage("OnNextPage");
			magic.SendMessage("OnNextPage");
			Assert.Equal("3/3", Text(magic, "SpineTop/LabelPage"));
			// On the last page the next button is hidden.
			Assert.False(magic.Find("SpineTop/BtnNext").gameObject.activeSelf);
			// T03 is not owned: chained, no level mark, the first level's piece cost, and the stage that opens it.
			Assert.True(viewer.Find("Lock").gameObject.activeSelf);
			Assert.False(viewer.Find("Unlock").gameObject.activeSelf);
			// An unowned treasure shows 0 of the first level's 5 pieces.
			Assert.Equal("0/5", Text(viewer, "Guage/LabelCount"));
			Assert.Equal("10 스테이지에서 열립니다", Text(viewer, "LabelCond"));
		}

		[Fact]
		public void AClearThatWinsAPieceShowsItsBoxCouponAndLevelUpBeforeTheResult()
		{
			StartToWorld();
			// The save answer clears the stage and gives one T01 piece that raises it from level 3
			// to 4, with oldLevelMaxPiece 10 and nextRemainPiece 9.
			File.WriteAllText(Path.Combine(ServeCopy(), "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":true,\"score\":1234,\"clearGrade\":3,\"friendRankings\":[],"
				+ "\"treasurePieceResult\":{\"treasureId\":\"T01\",\"boxType\":1,\"level\":3,\"nextLevel\":4,\"piece\":1,\"nextRemainPiece\":9,\"oldLevelMaxPiece\":10,\"gainPieceCount\":1,\"levelUpgrade\":true}}}}");
			string start = Path.Combine(ServeCopy(), "game", "start.json");
			// treasureBoxType 1 is appended after the gameKey in the start body, so the stage
			// begins with a treasure box.
			File.WriteAllText(start, File.ReadAllText(start).Replace("\"gameKey\": \"local-game\"", "\"gameKey\": \"local-game\", \"treasureBoxType\": 1"));
			PlayStage(1);
			// The stage's gold treasure box: its appearance played before the ready-go, and one pair became the box.
			Assert.Equal(2, Blocks().OfType<Block_Treasure>().Count());
			MatchAPair();
			MatchAPair();
			// The gold box loops until touched, then opens on the piece's coupon.
			RewardFrom_TreasureBox box = null;
			Assert.True(RunUntil(() => (box = Object.FindObjectOfType<RewardFrom_TreasureBox>()) != null && box.gameObject.activeSelf, 15), "no treasure box");
			Assert.Equal("gold", box.transform.Find("spine").GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SkinName);
			RewardWindow window = Object.FindObjectOfType<RewardWindow>();
			// Sixty frames pass with no coupon, which shows the box stays closed until it is
			// clicked.
			RunFrames(60);
			Assert.Null(Object.FindObjectOfType<Reward_Coupon>());
			window.SendMessage("OnClickBox");
			Reward_Coupon coupon = null;
			Assert.True(RunUntil(() => (coupon = Object.FindObjectOfType<Reward_Coupon>()) != null && window.transform.Find("buttons/ok").gameObject.activeInHierarchy, 10), "no coupon");
			// " x1" follows gainPieceCount 1.
			Assert.Equal(" x1", Text(coupon, "c/info/amount"));
			Assert.False(coupon.transform.Find("c/desc").gameObject.activeSelf);
			// Its level-up follows: level 3 of 4 shown, then the new level's 1 of 10 pieces.
			RunFrames(30);
			window.CloseByButton();
			RewardFrom_TreasureUpgrade upgrade = null;
			Assert.True(RunUntil(() => (upgrade = Object.FindObjectOfType<RewardFrom_TreasureUpgrade>()) != null && window.transform.Find("buttons/ok").gameObject.activeInHierarchy, 10), "no level-up");
			Assert.Equal("Lv 3", Text(upgrade, "ui/currentLevel"));
			// "1 / 10" agrees with piece 1 and the 10 of oldLevelMaxPiece, which is also piece
			// plus nextRemainPiece 9.
			Assert.Equal("1 / 10", Text(upgrade, "ui/gauge_fg/gauge_label"));
			window.CloseByButton();
			// The second close destroys the reward window and the clear result follows.
			Assert.True(RunUntil(() => window == null && Object.FindObjectOfType<Zenletia.Game.ResultClearLayer>() != null, 15), "no clear result");
			// The treasureId from the save answer is kept as the last obtained treasure.
			Assert.Equal("T01", SharedData.instance.lastObtainedTreasureID);
		}
	}
}
