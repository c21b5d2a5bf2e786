using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The special shop: the world's special sales, the menu's button and the shop's pages.</summary>
	[Collection("engine")]
	public class SpecialShopTests : GameTest
	{
		const string Sales = "[{\"limitedSaleType\": 1, \"discountRate\": 0, \"product\": {\"productId\": \"SP003\", \"purchaseMethod\": 2, \"productGroup\": 8, \"goodsType\": 1,"
			+ " \"salePrice\": 5, \"originalPrice\": 10, \"discountRate\": 50, \"totalGoodsAmount\": 3000}},"
			+ " {\"limitedSaleType\": 1, \"discountRate\": 0, \"product\": {\"productId\": \"SP004\", \"purchaseMethod\": 1, \"productGroup\": 8, \"goodsType\": 2,"
			+ " \"salePrice\": 3300, \"originalPrice\": 3300, \"originalPriceTwd\": 3300, \"salePriceTwd\": 3300, \"totalGoodsAmount\": 50, \"iapProductId\": \"gem_50\"}}]";

		static string Sale(string productId, int goodsType)
		{
			return "{\"limitedSaleType\": 1, \"product\": {\"productId\": \"" + productId + "\", \"purchaseMethod\": 2, \"productGroup\": 8, \"goodsType\": "
				+ goodsType + ", \"salePrice\": 5, \"originalPrice\": 5, \"totalGoodsAmount\": 1}}";
		}

		/// <summary>Starts the game with these sales in the world's answer (and these more bodies), and presses the menu's special shop button.</summary>
		SpecialShopLayer OpenSpecialShop(string sales, System.Func<string[]> bodies)
		{
			PlayerPrefs.SetString("gameStart", "gameStart");
			StartGame();
			Bodies(new[] { "world/stages", With("world/stages", "specialSales", sales) }.Concat(bodies()).ToArray());
			Assert.True(RunUntil(() => Application.loadedLevelName == "World" && Object.FindObjectOfType<WorldInitializer>() != null, 60));
			Menu menu = null;
			Assert.True(RunUntil(() => (menu = Object.FindObjectOfType<Menu>()) != null && menu.specialShop.activeSelf, 10), "no special shop button");
			RunFrames(30);
			menu.SendMessage("ShowSpecialShop");
			SpecialShopLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<SpecialShopLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no special shop");
			RunFrames(5);
			return layer;
		}

		// Presses OK on the popup on top (a purchase's confirmation, its completion notice).
		void Confirm()
		{
			PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = SceneManager.instance.layerManagerHistories.LastOrDefault() as PopupLayer) != null), "no popup");
			RunFrames(5);
			popup.SendMessage("Ok");
		}

		[Fact]
		public void MenuButtonShowsTheWorldsSalesTheStoreDoesNotPayAndGemsBuyCoins()
		{
			SpecialShopLayer layer = OpenSpecialShop(Sales, () => new[] { "shop/purchaseLimited", With("shop/purchase", "specialSales", "[" + Sales.Substring(Sales.IndexOf("}},") + 3)) });
			// One page per sale; the first page's price: 5 gems, 10 struck through, 50% off.
			SpecialShopItem[] items = layer.GetComponentsInChildren<SpecialShopItem>();
			Assert.Equal(new[] { "3000", "50" }, items.Select(i => i.amountCount.text));
			Assert.Equal(new[] { "5  ", "10  ", "50%" }, new[] { layer.normalSalePrice.text, layer.normalOriginalPrice.text, layer.saleButtonRate.text });
			Assert.True(layer.normalBuyButton.activeSelf && layer.saleIcon.activeSelf && !layer.prevPage.activeSelf && layer.nextPage.activeSelf);

			// The next arrow (as its button sends it) scrolls the carousel to the second page: bought with real money.
			layer.SendMessage("MoveNextPage");
			Assert.True(RunUntil(() => layer.iapBuyButton.activeSelf), "no second page");
			Assert.True(!layer.normalBuyButton.activeSelf && layer.prevPage.activeSelf && !layer.nextPage.activeSelf && layer.nextButtonBoxCollider.enabled);
			Assert.Equal("₩3300", layer.iapSalePrice.text);
			layer.SendMessage("BuyItem");
			Confirm();
			Assert.True(RunUntil(() => SceneManager.instance.IsProcessIAP, 10), "the purchase did not start");
			// The store stand-in answers "not paid": nothing is granted and the shop stays open.
			iOSPurchaseManager.instance.BuyProduct(items[1].GetLimitedSale().product);
			RunFrames(5);
			Assert.False(SceneManager.instance.IsProcessIAP);
			Assert.Equal(10, LineGameManager.instance.GetUser().totalDiamond);
			Assert.True(layer.gameObject.activeSelf);

			// The previous arrow, back to the first page: 5 of the 10 gems buy the coins; the shop closes and the menu keeps the sales the answer lists.
			layer.SendMessage("MovePrevPage");
			Assert.True(RunUntil(() => layer.normalBuyButton.activeSelf), "no first page");
			layer.SendMessage("BuyItem");
			Confirm();
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser().totalCoin != 1000, 10), "no purchase answer");
			// The completion notice's OK hands the purchase back to the shop.
			Confirm();
			RunFrames(30);
			Assert.Equal(2200, LineGameManager.instance.GetUser().totalCoin);
			Assert.Equal(4, LineGameManager.instance.GetUser().totalDiamond);
			Assert.DoesNotContain(layer, SceneManager.instance.layerManagerHistories);
			Assert.Equal(new[] { "SP004" }, SharedData.instance.specialSales.Select(s => s.product.productId));
		}

		[Fact]
		public void SalesOfWhatTheUserAlreadyHasAreDroppedAndThePagerIsCentred()
		{
			// The user holds a heart extender, not a game freezer: of the three sales, the extender's goes.
			SpecialShopLayer layer = OpenSpecialShop("[" + Sale("SP010", 12) + "," + Sale("SP011", 1) + "," + Sale("SP012", 13) + "]",
				() => new[] { "login", With("login", "ownItems", "[{\"itemType\": 8, \"amount\": 1}]", "user") });
			Assert.Equal(new[] { "SP011", "SP012" }, SharedData.instance.specialSales.Select(s => s.product.productId));
			Assert.Equal(2, layer.GetComponentsInChildren<SpecialShopItem>().Length);
			// Two dots, 30 apart around the middle.
			Assert.Equal(new[] { -15f, 15f }, layer.page.transform.Cast<Transform>().Select(t => t.localPosition.x));
		}

		[Fact]
		public void ShopWhoseOnlySaleTheUserAlreadyHasOpensEmpty()
		{
			// The user holds a heart extender and the only sale is one: the shop opens with no page.
			SpecialShopLayer layer = OpenSpecialShop("[" + Sale("SP010", 12) + "]",
				() => new[] { "login", With("login", "ownItems", "[{\"itemType\": 8, \"amount\": 1}]", "user") });
			Assert.Empty(layer.GetComponentsInChildren<SpecialShopItem>());
			Assert.False(layer.prevPage.activeSelf || layer.nextPage.activeSelf);
		}
	}
}
