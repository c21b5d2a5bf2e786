using System.IO;
using System.Linq;
using UnityEngine;
using Valrinor.SDK.Mock;
using Xunit;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The world's start popups for attendance, comebacks and the cheering gift, and the menu's friend power.</summary>
	[Collection("engine")]
	public class AttendanceTests : GameTest
	{
		static string Reward(int day, int goodsType, int amount)
		{
			return "{\"day\": " + day + ", \"reward\": {\"goodsList\": [{\"goodsType\": " + goodsType + ", \"amount\": " + amount + "}]}}";
		}

		/// <summary>Starts the game with these fields in the world's answer (and the login's user), until the layer the world opens on its own.</summary>
		T StartToPopup<T>(string[] world, string[] user = null) where T : WindowBase
		{
			PlayerPrefs.SetString("gameStart", "gameStart");
			StartGame();
			string stages = Body("world/stages"), login = Body("login");
			for (int i = 0; i < world.Length; i += 2) stages = Into(stages, world[i], world[i + 1]);
			for (int i = 0; user != null && i < user.Length; i += 2) login = Into(login, user[i], user[i + 1], "user");
			Bodies("world/stages", stages, "login", login);
			return Shown<T>(60);
		}

		static T Shown<T>(double seconds = 10) where T : WindowBase
		{
			T layer = null;
			Assert.True(RunUntil(() => (layer = SceneManager.instance.layerManagerHistories.OfType<T>().FirstOrDefault()) != null && !SceneManager.instance.onPlayAnim, seconds), "no " + typeof(T).Name);
			RunFrames(5);
			return layer;
		}

		static bool Active(Component root, string path)
		{
			return root.transform.Find(path).gameObject.activeSelf;
		}

		[Fact]
		public void MonthlyAttendanceShowsTheMonthsRewardsAndStampsToday()
		{
			// 28 days of coins, day 28 a pet coupon; the user's 3rd login this month.
			string days = string.Join(",", Enumerable.Range(1, 27).Select(d => Reward(d, 1, d * 10))) + "," + Reward(28, 21, 1);
			var layer = StartToPopup<CumulativeAttendanceRewardLayer>(new[] { "cumulativeLoginRewardInfo", "{\"cumulativeLoginRewards\": [" + days + "]}" },
				new[] { "monthlyLoginDays", "3" });
			Assert.Equal("x30", Text(layer, "Body/ItemObj/Item3/Amount"));
			Assert.True(Active(layer, "Body/ItemObj/Item28") && !Active(layer, "Body/ItemObj/Item29") && !Active(layer, "Background/Day29"));
			Assert.Equal("30", Text(layer, "Body/Button/Accept/Amount"));
			// Past days stamped, today's stamp comes after a second; the close button waits for it.
			Assert.True(Active(layer, "Body/ItemObj/Item2/Attend") && !Active(layer, "Body/ItemObj/Item3/Attend") && !Active(layer, "Body/ItemObj/Item4/Attend"));
			Assert.False(layer.Closeable);
			Assert.True(RunUntil(() => Active(layer, "Body/ItemObj/Item3/Attend")), "no stamp");
			Assert.True(layer.Closeable);
			layer.CloseByButton();
			RunFrames(10);
			Assert.Null(SharedData.instance.cumulativeLoginEvent);
			Assert.DoesNotContain(layer, SceneManager.instance.layerManagerHistories);
		}

		[Fact]
		public void ComebackRewardsShowByDayThenTheRequestAsksTheFriendBack()
		{
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestRegisteredFriends", "{\"status\": 200, \"desc\": \"\", \"content\": {\"friendInfos\": ["
				+ "{\"id\": 11, \"uuid\": \"u-mina\", \"playerId\": \"p-mina\", \"profileNickname\": \"Mina\", \"isAllowMsg\": true, \"talkOs\": \"android\"}]}}");
			var layer = StartToPopup<ComebackRewardLayer>(new[] {
					"userComeback", "[" + Reward(3, 2, 5) + "," + Reward(1, 1, 100) + "," + Reward(2, 10, 3) + "]",
					"comebackRequest", "{\"mid\": \"p-mina\", \"reward\": {\"goodsType\": 2, \"amount\": 7}}" },
				new[] { "comebackUserLoginDays", "2" });
			// Sorted by day: day 1 received, day 2 today, day 3 still to come.
			Assert.Equal(new[] { "Text.Item.1.Namex100", "Text.Item.10.Namex3", "Text.Item.2.Namex5" },
				new[] { 1, 2, 3 }.Select(i => Text(layer, "DayReward" + i + "/RewardDescLabel")));
			Assert.Equal(new[] { "returnfriend_img_01", "returnfriend_img_02", "returnfriend_img_01" },
				new[] { 1, 2, 3 }.Select(i => layer.transform.Find("DayReward" + i + "/BgSprite").GetComponent<UISprite>().spriteName));
			Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => Active(layer, "DayReward" + i + "/StampSprite")));

			// Its close opens the next popup of the world's queue: the request to call a friend back.
			layer.SendMessage("OnClose");
			var request = Shown<ComebackRequestLayer>();
			Assert.Null(SharedData.instance.comeBackRewards);
			Assert.Equal("Mina", Text(request, "Body/User/NameLabel"));
			Assert.Equal("7", Text(request, "Body/BgSprite/AmountLabel"));

			request.SendMessage("RequestComebackToFriend");
			PopupLayer done = null;
			Assert.True(RunUntil(() => (done = SceneManager.instance.layerManagerHistories.LastOrDefault() as PopupLayer) != null), "no answer");
			RunFrames(5);
			done.SendMessage("Ok");
			RunFrames(10);
			Assert.Null(SharedData.instance.comebackRequest);
			Assert.DoesNotContain(request, SceneManager.instance.layerManagerHistories);
		}

		[Fact]
		public void CheeringGiftHoldsBackOneHeartUntilItCloses()
		{
			// The server's limited sale comes first; its close opens the gift.
			StartToPopup<LimitedShopLayer>(new[] { "masterHeartGift", "true" }).CloseByButton();
			var layer = Shown<CheeringGiftLayer>();
			// The login's 5 hearts less the gift's while it shows; its close hands it over.
			Assert.Equal(4, LineGameManager.instance.GetUser().totalHeart);
			layer.Close();
			RunFrames(10);
			Assert.Equal(5, LineGameManager.instance.GetUser().totalHeart);
			Assert.DoesNotContain(layer, SceneManager.instance.layerManagerHistories);
		}

		[Fact]
		public void FriendPowerShowsTheServersGaugeAndScore()
		{
			// The server's event (the world's answer) is still in its friend power days.
			StartToSettledWorld();
			Object.FindObjectOfType<Menu>().SendMessage("OnEventReady");
			var layer = Shown<CollectFriendPowerLayer>();
			Assert.True(RunUntil(() => Text(layer, "gauge/percent") == "75%", 10), "no gauge");
			Assert.Equal("기여한 파워 : [ffff00]1234[-]", Text(layer, "decos/my_power"));
			Assert.Equal(0.06f + 0.88f * 0.75f, layer.transform.Find("gauge/fg").GetComponent<UISprite>().fillAmount, 3);
			Assert.Equal(new[] { "t1" }, layer.transform.Find("main").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		}
	}
}
