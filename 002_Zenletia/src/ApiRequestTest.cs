/*
 * Puts fixed local data into the game's singletons so a board runs with no server. SetTestUser
 * gives LineGameManager a stocked player, SetPetData empties PetInspector's pet metas before its
 * Init, and SetStageMap loads a single-phase map into MapData. The two product getters build their
 * lists through TestProduct. Stage 15 is both the player's active stage and the map's stageNum.
 */
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// Data for playing a board in the board's test mode, without the game server: a player, an empty
/// pet book, a one-phase normal stage of 50 pairs, and the in-play and time-extend products.
/// </summary>
public static class ApiRequestTest
{
	public static void SetTestUser()
	{
		User user = new User();
		user.mid = "test";
		user.activeWorld = 1;
		user.activeStage = 15;
		user.maxClearedStage = 14;
		user.totalCoin = 10000;
		user.totalDiamond = 100;
		user.totalHeart = 5;
		user.ownPets = new List<UserPet>();
		user.activePet = new UserPet[0];
		user.ownTreasures = new UserTreasure[0];
		user.activeTreasures = new UserTreasure[0];
		LineGameManager.instance.SetUser(user);
	}

	public static void SetPetData()
	{
		PetInspector.instance.petMetas = new Dictionary<string, FriendMeta>();
		PetInspector.instance.Init();
	}

	public static void SetStageMap()
	{
		// 13 rows of 12 cells; normal blocks fill the 10x10 middle, the border stays empty.
		int[][] map = new int[13][];
		for (int y = 0; y < 13; y++)
		{
			map[y] = new int[12];
			// Columns 0 and 11 are never written and keep the array's 0, and rows 0, 11 and 12 get
			// 0 too. For example, map[5][5] is 1 while map[5][11] and map[12][5] are 0.
			for (int x = 1; x <= 10; x++)
				map[y][x] = (y >= 1 && y <= 10) ? 1 : 0;
		}

		PlayMapPhase phase = new PlayMapPhase();
		phase.map = map;
		// 10 rows by 10 columns of normal blocks gives 100 removable blocks, the 50 pairs of the
		// stage.
		phase.matchRemovableBlocks = 100;

		PlayMap playMap = new PlayMap();
		playMap.stageNum = 15;
		playMap.time = 60;
		playMap.timeGrade = new int[] { 10, 20, 30 };
		playMap.stageDetailType = StageDetailType.NORMAL;
		playMap.phaseCount = 1;
		playMap.phases = new List<PlayMapPhase> { phase };
		MapData.instance.LoadMapData(playMap);
	}

	public static List<Product> GetInplayProducts()
	{
		return new List<Product>
		{
			TestProduct("hint", ProductGroup.HINT, GoodsType.HINT_ITEM),
			TestProduct("hammer", ProductGroup.HAMMER, GoodsType.HAMMER_ITEM),
			TestProduct("shuffle", ProductGroup.SHUFFLE, GoodsType.SHUFFLE_ITEM),
		};
	}

	public static List<Product> GetTimeExtendProducts()
	{
		return new List<Product>
		{
			TestProduct("time10", ProductGroup.TIME_EXTENDER, GoodsType.ADHOC_TIME_EXTENDER_10),
			TestProduct("time20", ProductGroup.TIME_EXTENDER, GoodsType.ADHOC_TIME_EXTENDER_20),
			TestProduct("time2_10", ProductGroup.TIME_EXTENDER, GoodsType.ADHOC_TIME_EXTENDER_2_10),
			TestProduct("time2_20", ProductGroup.TIME_EXTENDER, GoodsType.ADHOC_TIME_EXTENDER_2_20),
		};
	}

	/// <summary>
	/// Every product built here costs 10 diamonds, with the sale price equal to the original price,
	/// and gives one unit of its goods type.
	/// </summary>
	private static Product TestProduct(string productId, ProductGroup group, GoodsType goodsType)
	{
		Product product = new Product();
		product.productId = productId;
		product.purchaseMethod = PurchaseMethod.DIAMOND;
		product.productGroup = group;
		product.originalPrice = 10;
		product.salePrice = 10;
		product.goodsType = goodsType;
		product.totalGoodsAmount = 1;
		product.goodsPaidAmount = 1;
		return product;
	}
}
