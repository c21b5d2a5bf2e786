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
		void StartToWorldAndCloseItsStage()
		{
			StartToWorld();
			if (RunUntil(() => Object.FindObjectOfType<StageInfoLayer>() != null && !SceneManager.instance.onPlayAnim, 5))
				SceneManager.instance.HideLayer();
			RunFrames(5);
		}

		// The pet shop as the world menu opens it, shown once its spin products and the pet metas are in.
		PetShopLayer OpenPetShop()
		{
			StartToWorldAndCloseItsStage();
			var layer = (PetShopLayer)SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.NONE, false);
			Assert.True(RunUntil(() => Label(layer, "Collected/OwnCount").text != "", 10), "the pet shop did not show");
			RunFrames(10);
			return layer;
		}

		static UILabel Label(Component root, string path)
		{
			return root.transform.Find(path).GetComponent<UILabel>();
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
			// Two pets owned of the three the metas list; the equipped one's level and the spin price from the server.
			Assert.Equal("2/3", Label(layer, "Collected/OwnCount").text);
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

			// Change: the selector lists the owned pets; picking one sends it to the server.
			layer.SendMessage("OnEquipChange");
			PetSelectorLayer selector = null;
			Assert.True(RunUntil(() => (selector = Object.FindObjectOfType<PetSelectorLayer>()) != null));
			RunFrames(5);
			Assert.Equal(2, selector.GetComponentsInChildren<GridItemPet>().Count(i => i.transform.Find("NotEmpty").gameObject.activeSelf));
			Item(selector, "A2").SendMessage("OnClick");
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
