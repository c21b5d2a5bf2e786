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
		public void MapShowsTheStagesGradesAndThePlayersPlace()
		{
			StartToWorld();
			ReturnToWorld(User + ",\"clearGrades\":[3,2,1]");

			StageGate[] gates = Page(1).stageGates;
			Assert.Equal(new[] { "1", "2", "3", "4", "5" }, gates.Select(g => g.gateNum.text));
			Assert.Equal(new[] { "stage_icon_gold", "stage_icon_silver", "stage_icon_bronze", "world_stage_position_body" },
				gates.Take(4).Select(g => g.stageGateSprite.spriteName));
			Assert.True(gates[1].grades.transform.Find("child/2").gameObject.activeSelf);
			Assert.False(gates[1].grades.transform.Find("child/3").gameObject.activeSelf);
			Assert.Null(gates[3].grades);
			Assert.True(gates[3].myProfile.activeSelf);
			Assert.False(gates[4].stageGateSprite.enabled);
			Assert.Equal(6, Page(2).stageGates[0].stageNum);
			Assert.False(Page(2).cloudObj.activeSelf);
			Assert.True(Page(3).cloudObj.activeSelf);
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
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<WorldMapProfileLayer>()) != null && Label(layer, "Profile/Stage/StageNum") != "" && !SceneManager.instance.onPlayAnim, 10), "no profile");
			Assert.Equal(new[] { "Text.Title.MyProfile", "4", "30" }, new[] { "Frame/Title/Text", "Profile/Stage/StageNum", "Profile/Star/StarNum" }.Select(p => Label(layer, p)));
			// The player's own treasures (T01 at level 2, two empty slots), each changeable.
			Transform slots = layer.transform.Find("Info/TreasureInfo");
			Assert.Equal("2", Label(slots, "Slot0/Equip/LevelObj/Level"));
			Assert.True(slots.Find("Slot1/Empty").gameObject.activeSelf && slots.Find("Slot2/BtnChange").gameObject.activeSelf);

			layer.SendMessage("ShowCouponInfoLayer");
			CouponInfoLayer coupons = null;
			Assert.True(RunUntil(() => (coupons = Object.FindObjectOfType<CouponInfoLayer>()) != null, 10), "no coupons");
			// Premium spins, normal spins, 20 s and 10 s extenders, gacha coupons.
			Assert.Equal(new[] { "2", "0", "0", "3", "0" }, Enumerable.Range(0, 5).Select(i => Label(coupons, "ScrollPanel/Grid/" + i + "/AmountLabel")));
		}

		static string Label(Component root, string path)
		{
			return root.transform.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void AClearedLastStageSendsThePlayerToTheWorldGate()
		{
			StartToWorld();
			ReturnToWorld(User.Replace("\"activeStage\":4", "\"activeStage\":10,\"lastStageInWorld\":true") + ",\"clearGrades\":[3,3,3,3,3,3,3,3,3,3]");

			WorldItem page = Page(2);
			Assert.False(page.stageGates[4].myProfile.activeSelf);
			Assert.True(page.gate.boxCollider.enabled);
			Assert.NotNull(page.gate.friendObj);
			Assert.NotNull(page.gate.profileObj);
		}
	}
}
