using System.IO;
using System.Linq;
using SA.iOS.StoreKit;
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
	public class ShopTests : GameTest
	{
		ShopLayer shop;

		// The world opens the stage to play next by itself after it starts; it is closed as a player would.
		void StartToWorldAndCloseItsStage()
		{
			StartToWorld();
			if (RunUntil(() => Object.FindObjectOfType<StageInfoLayer>() != null && !SceneManager.instance.onPlayAnim, 5))
				SceneManager.instance.HideLayer();
			RunFrames(5);
		}

		// The shop as the world menu opens it on a tab, and the item the server's product list made for a product.
		ShopItem OpenShopItem(ProductGroup group, string productId)
		{
			StartToWorldAndCloseItsStage();
			shop = (ShopLayer)SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, group);
			ShopItem item = null;
			Assert.True(RunUntil(() => (item = Object.FindObjectsOfType<ShopItem>().FirstOrDefault(i => i.name == productId)) != null, 10), "no shop item " + productId);
			RunFrames(5);
			return item;
		}

		// Presses OK on the popup on top (a purchase's confirmation, a shortfall notice).
		void PressOk()
		{
			PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<PopupLayer>()) != null), "no popup");
			RunFrames(5);
			popup.SendMessage("Ok");
			RunFrames(5);
		}

		[Fact]
		public void CoinShopListsTheServersProductsAndBuysCoinsWithGems()
		{
			ShopItem item = OpenShopItem(ProductGroup.COIN, "CP001");
			Assert.Equal("1200", item.amount.text);
			Assert.Equal("6", item.price.text);

			item.SendMessage("Buy");
			PressOk();
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser().totalCoin != 1000, 10), "no purchase answer");
			User user = LineGameManager.instance.GetUser();
			Assert.Equal(2200, user.totalCoin);
			Assert.Equal(4, user.totalDiamond);
		}

		[Fact]
		public void TooFewGemsBuyNothingAndTurnTheShopToGems()
		{
			ShopItem item = OpenShopItem(ProductGroup.COIN, "CP002");
			item.SendMessage("Buy");
			PressOk();
			// 60 gems asked, 10 held: the shortfall notice instead of a purchase; its OK turns the shop to the gem tab.
			PressOk();
			RunFrames(10);
			Assert.Equal(1000, LineGameManager.instance.GetUser().totalCoin);
			Assert.Equal(10, LineGameManager.instance.GetUser().totalDiamond);
			Assert.True(shop.transform.Find("Body/List/1").gameObject.activeSelf);
			Assert.False(shop.transform.Find("Body/List/2").gameObject.activeSelf);
		}

		[Fact]
		public void TheStoreDoesNotPaySoNoGemsAreGranted()
		{
			ShopItem item = OpenShopItem(ProductGroup.DIAMOND, "DP001");
			// The product as the shop took it: from the game's own shop request.
			Product product = null;
			ApiRequest.Shop("normal").Call(r => product = r.productsMap["DIAMOND"].First(p => p.productId == "DP001"), e => { });
			Assert.True(RunUntil(() => product != null, 10), "no product");
			item.SendMessage("Buy");
			PressOk();
			// The purchase asks the server for a payment token and locks the screen until the store answers.
			Assert.True(RunUntil(() => SceneManager.instance.IsProcessIAP, 10), "the purchase did not start");

			// The store answers "not paid": the game's failure handling unlocks the screen and grants nothing.
			iOSPurchaseManager.instance.BuyProduct(product);
			RunFrames(5);
			Assert.False(SceneManager.instance.IsProcessIAP);
			Assert.Equal(10, LineGameManager.instance.GetUser().totalDiamond);

			// A "purchased" answer without a receipt fails the game's own check the same way.
			IOSInAppPurchaseManager.NextResultForTests = new IOSStoreKitResult(product.iapProductId, InAppPurchaseState.Purchased);
			CoinManager.instance.BuyProduct(product, null);
			Assert.True(RunUntil(() => SceneManager.instance.IsProcessIAP, 10), "the second purchase did not start");
			iOSPurchaseManager.instance.BuyProduct(product);
			RunFrames(5);
			Assert.False(SceneManager.instance.IsProcessIAP);
			Assert.Equal(10, LineGameManager.instance.GetUser().totalDiamond);
		}

		[Fact]
		public void TheWorldOpensItsLimitedSaleAndGemsBuyIt()
		{
			StartToSettledWorld();
			// The world opens the server's sale by itself after it starts, and the menu shows its button.
			LimitedShopLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<LimitedShopLayer>()) != null && !SceneManager.instance.onPlayAnim), "no limited sale");
			Assert.True(SceneManager.instance.menu.transform.Find("Right/LimitedShop").gameObject.activeSelf);
			// 6 gems, worked back from 40% off to 10; coins are named on two lines.
			Assert.Equal(new[] { "6", "10", "40%", "Text.Item.1.Name", "1200" }, new[] { "BuyButton/Price/Sale/Text", "BuyButton/Price/Original/Text",
				"Front/Percent/Text", "Item/Desc/MultiLine/Name", "Item/Desc/MultiLine/Amount/Amount" }.Select(p => Text(layer, p)));
			Assert.StartsWith("02:02:", Text(layer, "Timer/Time"));
			Assert.False(layer.transform.Find("Item/Gem").gameObject.activeSelf);

			layer.SendMessage("BuyItem");
			PressOk();
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser().totalCoin != 1000, 10), "no purchase answer");
			PressOk();
			Assert.True(RunUntil(() => !SceneManager.instance.layerManagerHistories.Contains(layer)), "the sale stayed open");
			Assert.Equal(2200, LineGameManager.instance.GetUser().totalCoin);
			Assert.Equal(4, LineGameManager.instance.GetUser().totalDiamond);
		}

		[Fact]
		public void TheBungBungTicketOffersItsStageRewards()
		{
			PlayerPrefs.SetString("gameStart", "gameStart");
			StartGame();
			string login = Body("login");
			// A player who has cleared stage 12; the world tells of the ticket (bought, with a new reward).
			Bodies("login", login.Replace("\"maxClearedStage\": 0", "\"maxClearedStage\": 12"),
				"world/stages", With("world/stages", "levelItemDisplay", "{\"newReward\": true, \"purchased\": true}"));
			Menu menu = null;
			Assert.True(RunUntil(() => (menu = Object.FindObjectOfType<Menu>()) != null && menu.bungBungTicket.activeSelf, 60), "no ticket on the menu");
			Assert.True(menu.bungBungTicket.transform.Find("NewSprite").gameObject.activeSelf);

			menu.OnClickBungBungTicket();
			BungBungTicketLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<BungBungTicketLayer>()) != null && layer.achieveIAPEvents != null && !SceneManager.instance.onPlayAnim, 10), "no ticket offer");
			Assert.False(menu.bungBungTicket.transform.Find("NewSprite").gameObject.activeSelf);
			Assert.Equal("$9.90", Text(layer, "BuyButton/PriceLabel"));
			Assert.False(layer.transform.Find("CompleteButton").gameObject.activeSelf);
			// Stage 10's reward is taken, stage 12 (the highest cleared) can be, stage 20's friend not yet.
			Transform[] rows = layer.achieveTargets.Select(t => t.transform).ToArray();
			Assert.Equal(new[] { "RecieveComplete", "Recievable/RecieveButton", "Recievable/DisableButton" },
				rows.Select(r => new[] { "RecieveComplete", "Recievable/RecieveButton", "Recievable/DisableButton" }.Single(p => r.Find(p).gameObject.activeInHierarchy)));
			Assert.Equal(new[] { "10", "12", "20" }, rows.Select(r => Text(r, "TargetLabel")));
			Assert.Equal("5", Text(rows[1], "Item/AmountLabel"));
			Assert.True(rows[2].Find("Friends").gameObject.activeSelf && !rows[2].Find("Item").gameObject.activeSelf);

			// Stage 12's button: the server's reward in the reward window, and the row taken.
			rows[1].SendMessage("OnClickRecieve");
			RewardWindow window = null;
			Assert.True(RunUntil(() => (window = Object.FindObjectOfType<RewardWindow>()) != null, 10), "no reward window");
			Assert.True(rows[1].Find("RecieveComplete").gameObject.activeSelf);
		}

		[Fact]
		public void ItemGachaFromTheMenuPullsFreeAndShowsItsReward()
		{
			StartToSettledWorld();

			// The world's answer shows the menu's button; it plays its click, then the machine shows the free pull's button (the server's first pull of the day).
			Menu menu = Object.FindObjectOfType<Menu>();
			Assert.True(menu.itemGacha.activeSelf && menu.itemGacha.transform.Find("Event/FreeSprite").gameObject.activeSelf);
			menu.OnClickItemGacha();
			ItemGachaLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<ItemGachaLayer>()) != null && layer.transform.Find("GachaButton").gameObject.activeSelf, 10), "no gacha button");
			Assert.True(layer.transform.Find("GachaButton/FreeButton").gameObject.activeSelf);
			Assert.False(layer.transform.Find("GachaButton/ConButton").gameObject.activeSelf);

			layer.OnClickGachaButton();
			PressOk();
			// The capsule opens on the server's reward: two hammers.
			RewardWindow window = null;
			Assert.True(RunUntil(() => (window = Object.FindObjectOfType<RewardWindow>()) != null && window.CurrentInfo != null, 10), "no reward window");
			Goods reward = (Goods)window.CurrentInfo.reward;
			Assert.Equal(GoodsType.HAMMER_ITEM, reward.goodsType);
			Assert.Equal(2, reward.amount);
			Assert.False(layer.transform.Find("GachaButton").gameObject.activeSelf);
			Assert.False(SharedData.instance.itemGachaInfo.free);
		}

		// Opens the item gacha from the menu, with these fields in the gacha answer, until its buttons show or the layer is gone.
		ItemGachaLayer OpenItemGacha(params string[] fieldsAndJson)
		{
			PlayerPrefs.SetString("gameStart", "gameStart");
			StartGame();
			string gacha = Body("gacha");
			for (int i = 0; i < fieldsAndJson.Length; i += 2)
				gacha = Into(gacha, fieldsAndJson[i], fieldsAndJson[i + 1]);
			Bodies("gacha", gacha);
			UntilWorld();
			Object.FindObjectOfType<Menu>().OnClickItemGacha();
			ItemGachaLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<ItemGachaLayer>()) != null, 10), "no gacha");
			RunUntil(() => layer == null || layer.transform.Find("GachaButton").gameObject.activeSelf, 10);
			return layer;
		}

		[Fact]
		public void ItemGachaPaidPullStillOpensItsCapsuleWhenTheGachaInfoAfterItFails()
		{
			ItemGachaLayer layer = OpenItemGacha("gachaEvent", "{\"free\":false,\"totalCount\":3,\"count\":1,\"remainSeconds\":3600}");
			Assert.True(layer.transform.Find("GachaButton/ConButton").gameObject.activeSelf);

			// The coin pull is bought; the purchase's answer holds no gacha info, and asking for it fails after that.
			Bodies("gacha", "{\"code\":500,\"msg\":\"busy\",\"errorAction\":\"NONE\"}");
			layer.OnClickGachaButton();
			PressOk();
			PressOk();
			RewardWindow window = null;
			Assert.True(RunUntil(() => (window = Object.FindObjectOfType<RewardWindow>()) != null && window.CurrentInfo != null, 10), "no reward window");
			Assert.Equal(1200, ((Goods)window.CurrentInfo.reward).amount);
		}

		[Fact]
		public void ItemGachaWithoutACoinProductClosesInsteadOfShowingItsButtons()
		{
			ItemGachaLayer layer = OpenItemGacha("gachaEvent", "{\"free\":false,\"totalCount\":3,\"count\":1,\"remainSeconds\":3600}", "products", "[]");
			Assert.True(RunUntil(() => layer == null, 10), "the gacha stayed open");
		}

		// Buys a star shop item through its confirmation.
		void BuyForStars(StarShopItem item)
		{
			item.SendMessage("OnBuy");
			ItemBuyConfirmLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<ItemBuyConfirmLayer>()) != null), "no confirmation");
			RunFrames(5);
			confirm.SendMessage("OnBuy");
		}

		[Fact]
		public void StarShopSellsForStarsAndRefusesWhatTheyDoNotPay()
		{
			StartToWorldAndCloseItsStage();
			var layer = SceneManager.instance.ShowLayer("StarShopLayer", SceneManager.HidePrevLayerType.ONE, null);
			const string stars = "Top/SpineTop/StarCountBg/Count";
			Assert.True(RunUntil(() => Text(layer, stars) != "", 10), "the star shop did not show");
			RunFrames(5);
			Assert.Equal("12", Text(layer, stars));
			StarShopItem[] items = layer.GetComponentsInChildren<StarShopItem>().Where(i => Text(i, "Product/Button/Center/Price") != "").ToArray();
			Assert.Equal(new[] { "300", "2" }, items.Select(i => Text(i, "Product/Item/AmountBg/Amount")));

			// 5 of the 12 stars buy 300 coins; the server's answer sets the user and the count.
			BuyForStars(items[0]);
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser().star == 7, 10), "no star purchase answer");
			RunFrames(5);
			Assert.Equal(1300, LineGameManager.instance.GetUser().totalCoin);
			Assert.Equal("7", Text(layer, stars));

			// 40 stars are more than 7: the notice with the item's remaining count, and no request.
			BuyForStars(items[1]);
			StarShopFailLayer fail = null;
			Assert.True(RunUntil(() => (fail = Object.FindObjectOfType<StarShopFailLayer>()) != null), "no shortfall notice");
			Assert.Equal("1", Text(fail, "Content/BuyCount/RemainCount"));
			Assert.Equal("7", Text(fail, "Content/Desc/UseInfo/Count"));
			Assert.Equal(7, LineGameManager.instance.GetUser().star);
		}

		[Fact]
		public void AStarShopTheServerRefusesClosesAfterItsNotice()
		{
			StartToWorldAndCloseItsStage();
			Bodies("starShop", "{\"code\":500,\"msg\":\"closed\",\"errorAction\":\"NONE\"}");
			SceneManager.instance.ShowLayer("StarShopLayer", SceneManager.HidePrevLayerType.ONE, null);
			PressOk();
			Assert.True(RunUntil(() => Object.FindObjectOfType<StarShopLayer>() == null, 10), "the star shop stayed open");
		}
	}
}
