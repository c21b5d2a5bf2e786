using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The World scene's map: pages of stage gates from the layout data, filled from the world body (user, clear grades).</summary>
	[Collection("engine")]
	public class WorldMapTests : GameTest
	{
		const string User = "\"user\":{\"mid\":\"local-user\",\"sessionKey\":\"local-session\",\"activeWorld\":1,\"activeStage\":4,\"totalHeart\":5,"
			+ "\"tutorialStep\":4,\"termsAgreed\":true,\"activePet\":[{\"friendId\":\"A1\",\"level\":1}]}";

		/// <summary>Back to the World scene (through Loading, as after a game) with the test's own world body.</summary>
		void ReturnToWorld(string worldResult)
		{
			Bodies("world/stages", "{\"code\":200,\"result\":{" + worldResult + "}}");

			WorldInitializer old = WorldInitializer.instance;
			SceneManager.instance.GoToScene("World");
			Assert.True(RunUntil(() => WorldInitializer.instance != null && WorldInitializer.instance != old, 30), "no world");
			RunFrames(30);
		}

		static WorldItem Page(int positionOrder)
		{
			return Object.FindObjectsOfType<WorldItem>().First(w => w.worldInfo.positionOrder == positionOrder);
		}

		[Fact]
		public void MapShowsTheStagesGradesFriendsAndThePlayersPlace()
		{
			StartToWorld();
			ReturnToWorld(User + ",\"clearGrades\":[3,2,1],\"friendsLocations\":{\"2\":[{\"mid\":\"local-friend\"}]}");

			StageGate[] gates = Page(1).stageGates;
			Assert.Equal(new[] { "1", "2", "3", "4", "5" }, gates.Select(g => g.gateNum.text));
			Assert.Equal(new[] { "stage_icon_gold", "stage_icon_silver", "stage_icon_bronze", "world_stage_position_body" },
				gates.Take(4).Select(g => g.stageGateSprite.spriteName));
			Assert.True(gates[1].grades.transform.Find("child/2").gameObject.activeSelf);
			Assert.False(gates[1].grades.transform.Find("child/3").gameObject.activeSelf);
			// The friend on stage 2: one of the three profile slots.
			Assert.Equal(new[] { true, false, false }, gates[1].friendProfiles.GetComponent<FriendProfileItem>().profiles.Select(p => p.activeSelf));
			Assert.False(gates[0].friendProfiles.activeSelf);
			Assert.Null(gates[3].grades);
			Assert.True(gates[3].myProfile.activeSelf);
			Assert.False(gates[4].stageGateSprite.enabled);
			Assert.Equal(6, Page(2).stageGates[0].stageNum);
			Assert.False(Page(2).cloudObj.activeSelf);
			Assert.True(Page(3).cloudObj.activeSelf);
		}

		[Fact]
		public void NewPlayersFirstEntryWelcomesThemWithPetsToPickThenWalksToStageOne()
		{
			StartGame();
			Bodies("world/stages", With("world/stages", "giveBasicFriend", "true"));
			// The welcome comes after the promotion, the first entry's only other popup; the plane lands with the server's three pets.
			WelcomeLayer welcome = null;
			Assert.True(RunUntil(() => (welcome = Object.FindObjectOfType<WelcomeLayer>()) != null && welcome.transform.Find("con").gameObject.activeSelf, 60), "no welcome");
			Transform pivots = welcome.transform.Find("friends");
			Assert.Equal(new[] { "A1", "A2", "A3" }, pivots.GetComponentsInChildren<Friend>().Select(f => f.FriendCode).OrderBy(c => c));
			// The plane idles in its loop (the skeleton's loop_start to loop_end) while the player chooses.
			RunFrames(90);
			Assert.InRange(welcome.transform.Find("spine2").GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Time, 1f, 2f);

			// A pet picked and confirmed: the welcome closes and the opening walk plays once, to stage 1, whose info opens.
			welcome.SendMessage("OnClickFriend", pivots.Find("1").gameObject);
			Assert.True(welcome.transform.Find("confirm").gameObject.activeSelf && pivots.Find("1/spine").gameObject.activeSelf);
			welcome.SendMessage("Ok");
			StageInfoLayer info = null;
			Assert.True(RunUntil(() => welcome == null && (info = Object.FindObjectOfType<StageInfoLayer>()) != null, 20), "no stage info");
			StageGate gate = Page(1).stageGates[0];
			Assert.NotNull(gate.stageGateSprite.transform.Find("StageOpenEffect(Clone)/SpineEffect02"));
			Assert.True(gate.stageGateSprite.enabled && gate.myProfile.activeSelf);
			Assert.Equal(1, SharedData.instance.stage);
			Assert.Equal("gameStart", PlayerPrefs.GetString("gameStart"));
		}

		[Fact]
		public void NavigatorListsTheWorldsWithTheirStarsAndScrollsToOne()
		{
			StartToWorld();
			ReturnToWorld(User + ",\"clearGrades\":[3,2,1]");
			WorldNavigator navigator = null;
			Transform cloud = null;
			Assert.True(RunUntil(() => (navigator = Object.FindObjectOfType<WorldNavigator>()) != null
				&& (cloud = navigator.transform.Find("child/frames/cloud")).GetComponent<UIEventTrigger>() != null, 10), "no navigator");
			Assert.Same(SceneManager.instance.layerParent.transform, navigator.transform.parent);

			// The cloud pressed: the list slides in with the four worlds, the stars gathered in each.
			cloud.SendMessage("OnPress", true);
			Transform panel = navigator.transform.Find("child/basePanel");
			WorldNavigatorItem[] items = null;
			Assert.True(RunUntil(() => panel.gameObject.activeSelf
				&& (items = panel.GetComponentsInChildren<WorldNavigatorItem>().Where(i => i.transform.Find("animatedRoot").gameObject.activeSelf).ToArray()).Length == 4, 10), "no worlds listed");
			RunFrames(30);
			items = items.OrderBy(i => Text(i, "animatedRoot/world_no")).ToArray();
			Assert.Equal(new[] { "1", "2", "3", "4" }, items.Select(i => Text(i, "animatedRoot/world_no")));
			Assert.Equal("6/45", Text(items[0], "animatedRoot/star_bar/star_label"));
			Assert.Equal(new[] { "navi_back_now", "navi_back_off", "navi_back_off", "navi_back_off" }, items.Select(i => i.transform.Find("animatedRoot").GetComponent<UISprite>().spriteName));

			// World 2 tapped: the map scrolls to its first page and the list slides out.
			float y = WorldInitializer.instance.panelScrollView.transform.localPosition.y;
			items[1].SendMessage("OnClickItem");
			Assert.True(RunUntil(() => !panel.gameObject.activeSelf, 10), "the list stayed");
			Assert.NotEqual(y, WorldInitializer.instance.panelScrollView.transform.localPosition.y);
		}

		[Fact]
		public void MyProfileOnTheMapShowsTheServersProfileAndMyCoupons()
		{
			StartGame();
			Bodies("login", With("login", "ownItems", "[{\"itemType\": 13, \"amount\": 2}, {\"itemType\": 10, \"amount\": 3}]", "user"),
				"social/friend/game/profile", "{\"code\":200,\"result\":{\"gameFriendProfile\":{\"mid\":\"local-user\",\"activeStage\":4,"
					+ "\"adventureModeProfile\":{\"star\":30},\"activeUserFriends\":{\"friendId\":\"A1\",\"level\":1},\"activeTreasures\":[]}}}");
			PlayerPrefs.SetString("gameStart", "gameStart");
			Assert.True(RunUntil(() => WorldInitializer.instance != null && Page(1).stageGates[0].myProfile != null, 60), "no profile on the map");
			RunFrames(30);

			// The player's picture on the map.
			Page(1).stageGates[0].myProfile.SendMessage("ShowMyProfile");
			WorldMapProfileLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<WorldMapProfileLayer>()) != null && Text(layer, "Profile/Stage/StageNum") != "" && !SceneManager.instance.onPlayAnim, 10), "no profile");
			Assert.Equal(new[] { "Text.Title.MyProfile", "4", "30" }, new[] { "Frame/Title/Text", "Profile/Stage/StageNum", "Profile/Star/StarNum" }.Select(p => Text(layer, p)));
			// The player's own treasures (T01 at level 2, two empty slots), each changeable.
			Transform slots = layer.transform.Find("Info/TreasureInfo");
			Assert.Equal("2", Text(slots, "Slot0/Equip/LevelObj/Level"));
			Assert.True(slots.Find("Slot1/Empty").gameObject.activeSelf && slots.Find("Slot2/BtnChange").gameObject.activeSelf);

			layer.SendMessage("ShowCouponInfoLayer");
			CouponInfoLayer coupons = null;
			Assert.True(RunUntil(() => (coupons = Object.FindObjectOfType<CouponInfoLayer>()) != null, 10), "no coupons");
			// Premium spins, normal spins, 20 s and 10 s extenders, gacha coupons.
			Assert.Equal(new[] { "2", "0", "0", "3", "0" }, Enumerable.Range(0, 5).Select(i => Text(coupons, "ScrollPanel/Grid/" + i + "/AmountLabel")));
		}

		[Fact]
		public void AClearedLastStageSendsThePlayerToTheWorldGateWhichOpensForCoinsAndAsksForAReview()
		{
			StartToWorld();
			ReturnToWorld(User.Replace("\"activeStage\":4", "\"activeStage\":10,\"lastStageInWorld\":true,\"totalCoin\":1000") + ",\"clearGrades\":[3,3,3,3,3,3,3,3,3,3]");

			WorldItem page = Page(2);
			Assert.False(page.stageGates[4].myProfile.activeSelf);
			Assert.True(page.gate.boxCollider.enabled);
			Assert.NotNull(page.gate.friendObj);
			Assert.NotNull(page.gate.profileObj);

			// The gate tapped: its ways to open, from the server's conditions; it opens for 500 of the 1000 coins.
			page.gate.ShowWorldOpenPopup();
			GateLayer gate = null;
			Assert.True(RunUntil(() => (gate = Object.FindObjectOfType<GateLayer>()) != null && Text(gate, "Body/OpenCoin/Area/LabelCost") != "" && !SceneManager.instance.onPlayAnim, 10), "no gate layer");
			Assert.Equal(new[] { "500", "30", "/30" }, new[] { "Body/OpenCoin/Area/LabelCost", "Body/OpenCond/Area/LabelCurrent", "Body/OpenCond/Area/LabelTotal" }.Select(p => Text(gate, p)));
			Assert.StartsWith("01:02:0", Text(gate, "Body/OpenTime/Area/Timer"));
			Assert.True(gate.transform.Find("Body/OpenCond/Button/Enable").gameObject.activeSelf && gate.transform.Find("Body/OpenCond/Area/Icon/Star").gameObject.activeSelf);
			gate.SendMessage("OpenCoin");
			Zenletia.Common.PopupLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null), "no confirmation");
			RunFrames(5);
			// The server's answer asks for a review: the prompt's button sends it and thanks, then the world opens.
			Bodies("world/gateOpen", With("world/gateOpen", "marketReviewEvent", "{\"eventType\":6}"));
			confirm.SendMessage("Ok");
			WindowBase review = null;
			Assert.True(RunUntil(() => (review = Object.FindObjectOfType<MarketReviewLayer>()) != null && !SceneManager.instance.onPlayAnim), "no review prompt");
			Assert.Equal(2, LineGameManager.instance.GetUser().activeWorld);
			Assert.DoesNotContain(gate, SceneManager.instance.layerManagerHistories);
			Assert.Equal(500, LineGameManager.instance.GetUser().totalCoin);
			review.SendMessage("Review");
			Zenletia.Common.PopupLayer thanks = null;
			Assert.True(RunUntil(() => (thanks = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && !SceneManager.instance.onPlayAnim), "no thanks");
			Assert.Equal("소중한 리뷰 감사해요!", thanks.generalText.text);
			thanks.SendMessage("Ok");
			// The plane flies to the new world, whose first stage's info opens.
			Assert.True(RunUntil(() => Object.FindObjectOfType<StageInfoLayer>() != null, 20), "no walk into world 2");
			Assert.Equal(11, SharedData.instance.stage);
		}
	}
}
