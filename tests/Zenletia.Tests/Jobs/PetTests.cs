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

	[Collection("engine")]
	public class PetTests : GameTest
	{
		const string EquippedLevel = "Background/anchor_top/Equip/PetInfoForWorld/NotEmpty/Left/Bg/LevelBg/Level";

		// The world opens the stage to play next by itself after it starts; it is closed as a player would.
		// beforeWorld, if any, runs once the game has started (to replace the server's bodies).
		void StartToWorldAndCloseItsStage(System.Action beforeWorld = null)
		{
			StartGame();
			if (beforeWorld != null)
				beforeWorld();
			UntilWorld();
			if (RunUntil(() => Object.FindObjectOfType<StageInfoLayer>() != null && !SceneManager.instance.onPlayAnim, 5))
				SceneManager.instance.HideLayer();
			RunFrames(5);
		}

		// The pet shop as the world menu opens it, shown once its spin products and the pet metas are in.
		PetShopLayer OpenPetShop(System.Action beforeWorld = null)
		{
			StartToWorldAndCloseItsStage(beforeWorld);
			var layer = (PetShopLayer)SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.NONE, false);
			Assert.True(RunUntil(() => Label(layer, "Collected/OwnCount").text != "", 10), "the pet shop did not show");
			RunFrames(10);
			return layer;
		}

		static UILabel Label(Component root, string path)
		{
			return root.transform.Find(path).GetComponent<UILabel>();
		}

		// The explore tab's slot i (0 bronze, 1 silver, 2 gold).
		static Transform Slot(Component layer, int i)
		{
			return layer.transform.Find("Background/anchor_top/Explore/slot" + i);
		}

		// A grid item (in the shop or the selector) showing the pet.
		static GridItemPet Item(Component layer, string friendId)
		{
			return layer.GetComponentsInChildren<GridItemPet>().First(i => Label(i, "NotEmpty/Name").text == "Text.Pet." + friendId + ".Name");
		}

		[Fact]
		public void PetShopListsTheServersPetsAndEquipsOne()
		{
			PetShopLayer layer = OpenPetShop();
			// Four pets owned of the five the metas list; the equipped one's level and the spin price from the server.
			Assert.Equal("4/5", Label(layer, "Collected/OwnCount").text);
			Assert.Equal("1", Label(layer, EquippedLevel).text);
			Assert.Equal("Lv. 3", Label(Item(layer, "A2"), "NotEmpty/Level").text);
			Assert.Equal("30", Label(layer, "Collected/BuyButton/Premium/Cost/Price").text);

			// A pet's card shows its level.
			Item(layer, "A2").SendMessage("OnClick");
			PetInfoLayer info = null;
			Assert.True(RunUntil(() => (info = Object.FindObjectOfType<PetInfoLayer>()) != null), "no pet card");
			RunFrames(5);
			Assert.Equal("3", Label(info, "Info/FriendIcon/SpineTop/LevelObj/Level").text);
			SceneManager.instance.HideLayer();
			RunFrames(5);

			// Change: the selector lists the owned pets, A2 marked as out exploring (the server's silver explorer);
			// picking it asks to call it back first, and only the ok sends the change.
			layer.SendMessage("OnEquipChange");
			PetSelectorLayer selector = null;
			Assert.True(RunUntil(() => (selector = Object.FindObjectOfType<PetSelectorLayer>()) != null));
			RunFrames(5);
			Assert.Equal(4, selector.GetComponentsInChildren<GridItemPet>().Count(i => i.transform.Find("NotEmpty").gameObject.activeSelf));
			Assert.True(Item(selector, "A2").transform.Find("NotEmpty/Explore").gameObject.activeSelf);
			Item(selector, "A2").SendMessage("OnClick");
			PopupLayer ask = null;
			Assert.True(RunUntil(() => (ask = Object.FindObjectOfType<PopupLayer>()) != null && !SceneManager.instance.onPlayAnim), "no question");
			Assert.Equal("Text.Pet.Explore.ExploreCancel", ask.generalText.text);
			Assert.Equal("A1", LineGameManager.instance.GetUser().GetEquipPet().friendId);
			ask.SendMessage("Ok");
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser().GetEquipPet().friendId == "A2"), "the change was not answered");
			RunFrames(5);
			Assert.Equal("3", Label(layer, EquippedLevel).text);
		}

		[Fact]
		public void NormalSpinUpgradesTheDrawnPet()
		{
			PetShopLayer layer = OpenPetShop();
			layer.SendMessage("NormalPetSpin");
			FriendsMaxLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<FriendsMaxLayer>()) != null), "no spin confirmation");
			RunFrames(5);
			confirm.SendMessage("OnOk");

			// The machine asks the server; the drawn pet (owned already) comes back a level higher, paid in coins.
			Assert.True(RunUntil(() => PetInspector.instance.GetUserPet("A2").level == 4, 10), "the spin was not answered");
			Assert.Equal(500, LineGameManager.instance.GetUser().totalCoin);
			// The player presses the machine's table; the spin's loop ends and the reward window shows the drawn pet upgraded, then its buttons.
			Object.FindObjectOfType<FriendsMachineLayer>().SendMessage("OnPressTable");
			var window = Object.FindObjectOfType<RewardWindow>();
			var reward = (Component)window.CurrentInfo.rewardObjectInstance;
			Assert.True(RunUntil(() => Label(reward, "mainFriend/Level").text == "LV.4" && window.transform.Find("buttons/ok").gameObject.activeInHierarchy, 10), "no upgrade shown");
			Assert.Equal("pet_two", Label(reward, "info/Name").text);
			Assert.True(window.transform.Find("buttons/retry").gameObject.activeInHierarchy);

			// The retry (TP003, 300 of the 500 coins left) draws again through its own machine: a new pet this time.
			window.SendMessage("OnClickRetry");
			Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<FriendsMaxLayer>()) != null && !SceneManager.instance.onPlayAnim), "no retry confirmation");
			confirm.SendMessage("OnOk");
			Assert.True(RunUntil(() => PetInspector.instance.HasPet("A3"), 10), "the retry was not answered");
			Assert.Equal(200, LineGameManager.instance.GetUser().totalCoin);
			Object.FindObjectOfType<FriendsMachineLayer>().SendMessage("OnPressTable");
			window = Object.FindObjectOfType<RewardWindow>();
			reward = (Component)window.CurrentInfo.rewardObjectInstance;
			Assert.True(RunUntil(() => Label(reward, "info/Name").text == "pet_three" && Label(reward, "mainFriend/Level").text == "LV.1", 10), "no new pet shown");
		}

		[Fact]
		public void ExploreTabShowsTheServersExplorersAndCallsBackSendsAndOpensTheirBoxes()
		{
			PetShopLayer layer = OpenPetShop();
			layer.SendMessage("OnExplore");
			RunFrames(5);
			// The slots, bronze to gold, show the server's explorers: A4 back with its box, A2 and A5 still out.
			Assert.Equal(new[] { "A4", "A2", "A5" }, Enumerable.Range(0, 3).Select(i => Slot(layer, i).Find("NotEmpty/FriendsObj").GetComponentInChildren<Friend>().FriendCode));
			Assert.True(Slot(layer, 0).Find("NotEmpty/Alert").gameObject.activeSelf);
			Assert.False(Slot(layer, 1).Find("NotEmpty/Alert").gameObject.activeSelf);

			// A2 called back, after the question: its slot is empty and offers the silver pets; A2 goes out again.
			layer.SendMessage("OnExploreNotEmpty", Slot(layer, 1).Find("NotEmpty").gameObject);
			PopupLayer ask = null;
			Assert.True(RunUntil(() => (ask = Object.FindObjectOfType<PopupLayer>()) != null && !SceneManager.instance.onPlayAnim), "no question");
			Assert.Equal("Text.Pet.Explore.Cancel", ask.generalText.text);
			ask.SendMessage("Ok");
			Assert.True(RunUntil(() => Slot(layer, 1).Find("Empty").gameObject.activeSelf), "the explore was not cancelled");
			layer.SendMessage("OnExploreEmpty", Slot(layer, 1).Find("Empty").gameObject);
			PetSelectorLayer selector = null;
			Assert.True(RunUntil(() => (selector = Object.FindObjectOfType<PetSelectorLayer>()) != null && !SceneManager.instance.onPlayAnim), "no selector");
			Assert.True(selector.transform.Find("Silver").gameObject.activeSelf);
			Item(selector, "A2").SendMessage("OnClick");
			Assert.True(RunUntil(() => Slot(layer, 1).Find("NotEmpty").gameObject.activeSelf), "the pet was not sent");

			// A4's box: the server's 300 coins in the bronze explorer box.
			layer.SendMessage("OnExploreNotEmpty", Slot(layer, 0).Find("NotEmpty").gameObject);
			RewardWindow window = null;
			Assert.True(RunUntil(() => (window = Object.FindObjectOfType<RewardWindow>()) != null && window.CurrentInfo != null), "no reward");
			Assert.Equal(RewardWindow.BoxType.ExplorerBronze, window.CurrentInfo.rewardFrom);
			Assert.Equal(300, ((Goods)window.CurrentInfo.reward).amount);
			Assert.Equal(1300, LineGameManager.instance.GetUser().totalCoin);
		}

		[Fact]
		public void AnOffSalePetGetsNoItemAndCallingAnExplorerBackStillGivesTheTouchBack()
		{
			// A3, which the player lacks, sold only before the shop's time 0: the list makes no item for it.
			PetShopLayer layer = OpenPetShop(() => Bodies("friend/metas", Body("friend/metas").Replace(
				"\"startDtm\":-1,\"endDtm\":-1,\"skill\":[{\"skillType\":\"TIME\"", "\"startDtm\":1,\"endDtm\":2,\"skill\":[{\"skillType\":\"TIME\"")));
			Assert.Equal(4, layer.GetComponentsInChildren<GridItemPet>().Length);

			// A2 called back: the list is refreshed and the touch, off during the request, comes back.
			layer.SendMessage("OnExplore");
			RunFrames(5);
			layer.SendMessage("OnExploreNotEmpty", Slot(layer, 1).Find("NotEmpty").gameObject);
			PopupLayer ask = null;
			Assert.True(RunUntil(() => (ask = Object.FindObjectOfType<PopupLayer>()) != null && !SceneManager.instance.onPlayAnim), "no question");
			ask.SendMessage("Ok");
			Assert.True(RunUntil(() => Slot(layer, 1).Find("Empty").gameObject.activeSelf), "the explore was not cancelled");
			Assert.True(RunUntil(() => !UICamera.ignoreAllEvents, 10), "touch stayed off");
		}

		[Fact]
		public void SpinsWithoutTheGemsOrWithoutAPetGiveNothing()
		{
			PetShopLayer layer = OpenPetShop();
			// The premium spin costs 30 gems, 10 are held: a notice instead of the spin.
			layer.SendMessage("PremiumPetSpin");
			RunFrames(5);
			Assert.Equal("Text.DiamondLack", Object.FindObjectOfType<PopupLayer>().generalText.text);
			Assert.Null(Object.FindObjectOfType<FriendsMaxLayer>());
			SceneManager.instance.HideLayer();
			RunFrames(5);

			// A normal spin that the server answers without a pet closes the machine; the pets stay as they were.
			Bodies("friend/spin", "{\"code\":200,\"result\":{\"newFriends\":[]}}");
			layer.SendMessage("NormalPetSpin");
			FriendsMaxLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<FriendsMaxLayer>()) != null), "no spin confirmation");
			RunFrames(5);
			confirm.SendMessage("OnOk");
			Assert.True(RunUntil(() => Object.FindObjectOfType<FriendsMachineLayer>() != null), "no machine");
			Assert.True(RunUntil(() => Object.FindObjectOfType<FriendsMachineLayer>() == null, 10), "the machine stayed open");
			Assert.Equal(3, PetInspector.instance.GetUserPet("A2").level);
			Assert.Equal(1000, LineGameManager.instance.GetUser().totalCoin);
		}
	}
}
