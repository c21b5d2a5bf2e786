/*
 * Checks the friend screens against two sources: the SDK simulation's friend answers, set with
 * TestEnv.DefineResponse, and the server's stage ranking, set with Bodies. The heart and gift
 * lists join the two by player id. A ranked entry whose mid is among the SDK friends shows the SDK
 * nickname and can get a request. An entry not among them shows the server's nickname and only a
 * disabled button. Tests that confirm a request or invite then check that the SDK manager refuses
 * the same message to that friend again.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Valrinor.SDK.Mock;
using Zenletia.Support;
using Zenletia.World;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The game friends: the SDK simulation's friend list, the server's stage ranking, the heart list.</summary>
	[Collection("engine")]
	public class FriendTests : GameTest
	{
		/// <summary>
		/// Two SDK friends: Mina allows messages and Joon does not. Their playerId values are the
		/// mids the server's ranking refers to.
		/// </summary>
		const string Friends = "{\"status\": 200, \"desc\": \"\", \"content\": {\"friendInfos\": ["
			+ "{\"id\": 11, \"uuid\": \"u-mina\", \"playerId\": \"p-mina\", \"profileNickname\": \"Mina\", \"isAllowMsg\": true, \"talkOs\": \"android\"},"
			+ "{\"id\": 12, \"uuid\": \"u-joon\", \"playerId\": \"p-joon\", \"profileNickname\": \"Joon\", \"isAllowMsg\": false, \"talkOs\": \"ios\"}]}}";

		/// <summary>Starts the game with the SDK simulation answering the friend list, up to the World scene.</summary>
		void StartWithFriends()
		{
			StartGame();
			// The answer is defined after StartGame but before UntilWorld, so it is in place when
			// the start reaches the world.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestRegisteredFriends", Friends);
			UntilWorld();
		}


		/// <summary>Opens the heart request list as the menu's heart button does, on this stage ranking; its rows.</summary>
		GameFriendItem[] OpenHeartList(string ranking)
		{
			// The caller passes bare entries, which become the contents of the ranking array
			// answered before the layer asks for it.
			Bodies("social/stageLocationRank", "{\"code\":200,\"result\":{\"stageLocationRanking\":[" + ranking + "]}}");
			SceneManager.instance.ShowLayer("GameFriend_Layer", SceneManager.HidePrevLayerType.NONE, GAMEFRIENDLAYER_TYPE.REQUEST_HEART);
			GameFriendLayer layer = null;
			Assert.True(RunUntil(() => (layer = UnityEngine.Object.FindObjectOfType<GameFriendLayer>()) != null && layer.listObj.activeSelf
				&& !SceneManager.instance.onPlayAnim));
			RunFrames(5);
			// true includes inactive rows, so the tests can also see that unused rows are hidden.
			return layer.grid.GetComponentsInChildren<GameFriendItem>(true);
		}

		[Fact]
		public void HeartListShowsTheRankedFriendsByTheirSdkNamesAndRequestsAHeart()
		{
			StartWithFriends();
			// The login sends the SDK's friends, without the player.
			Assert.Equal(new[] { "p-joon", "p-mina" }, SdkManager.instance.GetFriendMids().OrderBy(m => m).ToArray());

			// The player's own entry (mine) gets no row here. Mina is first, the invite row
			// follows, and the third row is unused and hidden.
			GameFriendItem[] rows = OpenHeartList("{\"score\":12,\"mine\":true,\"gameFriend\":{\"mid\":\"local-player\",\"activeStage\":12}},"
				+ "{\"score\":30,\"gameFriend\":{\"mid\":\"p-mina\",\"activeStage\":30}}");
			Assert.Equal("Mina", rows[0].nameForDisplay.text);
			Assert.True(rows[0].requestHeartButton.activeSelf);
			Assert.True(rows[1].inviteFriendObj.activeSelf);
			Assert.False(rows[2].gameObject.activeSelf);

			rows[0].SendMessage("RequestHeart");
			RequestItemPopupLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = UnityEngine.Object.FindObjectOfType<RequestItemPopupLayer>()) != null
				&& !SceneManager.instance.onPlayAnim));
			// Ok confirms the request, and the row then swaps its request button for the disabled
			// one.
			confirm.Ok();
			Assert.True(RunUntil(() => rows[0].requestHeartButtonDisabled.activeSelf));
			Assert.False(rows[0].requestHeartButton.activeSelf);
			// The friend may not be asked again today.
			Assert.False(SdkManager.instance.CanSendMessageFriend("p-mina", SdkManager.LinkMessageType.HEART_REQUEST));
		}

		[Fact]
		public void HeartListRanksByStageAndKeepsBlockedAndAlreadyAskedFriendsFromRequests()
		{
			StartWithFriends();
			// Mina was asked for a heart earlier today; Joon blocks messages.
			SdkManager.instance.SendMessageComplete("p-mina", SdkManager.LinkMessageType.HEART_REQUEST);

			GameFriendItem[] rows = OpenHeartList("{\"score\":30,\"gameFriend\":{\"mid\":\"p-mina\",\"activeStage\":30}},"
				+ "{\"score\":12,\"mine\":true,\"gameFriend\":{\"mid\":\"local-player\",\"activeStage\":12}},"
				+ "{\"score\":40,\"gameFriend\":{\"mid\":\"p-joon\",\"activeStage\":40}},"
				+ "{\"score\":30,\"gameFriend\":{\"mid\":\"p-ghost\",\"nickname\":\"Ahn\",\"activeStage\":30}}");
			// Best stage first; a tie goes by name.
			Assert.Equal(new[] { 1, 2, 2, 4 }, SdkManager.instance.GetLeaderboard("stage_location_rank").rankInfoes.Select(r => r.rank).ToArray());
			// The rows follow that order without the player: Joon at 40, then Ahn before Mina at
			// 30.
			Assert.Equal(new[] { "Joon", "Ahn", "Mina" }, rows.Select(r => r.nameForDisplay.text).ToArray());
			// Joon's isAllowMsg is false, so his row shows the blocked mark and neither request
			// button.
			Assert.True(rows[0].messageBlocked.activeSelf);
			Assert.False(rows[0].requestHeartButton.activeSelf || rows[0].requestHeartButtonDisabled.activeSelf);
			// The server's entry for a player who is not among the SDK's friends allows no request.
			Assert.True(rows[1].requestHeartButtonDisabled.activeSelf);
			// Mina's row is disabled because a heart request was already recorded for her today.
			Assert.True(rows[2].requestHeartButtonDisabled.activeSelf);
			Assert.False(rows[2].requestHeartButton.activeSelf);
		}

		[Fact]
		public void GiftListSendsAGiftToTheFriendsTheServerAllows()
		{
			StartWithFriends();
			// Only Mina's entry has enableItemSend set to true. Ahn, not among the SDK friends and
			// without the flag, gets the disabled gift button.
			Bodies("social/stageLocationRank", "{\"code\":200,\"result\":{\"stageLocationRanking\":["
				+ "{\"score\":30,\"gameFriend\":{\"mid\":\"p-mina\",\"activeStage\":30,\"enableItemSend\":true}},"
				+ "{\"score\":20,\"gameFriend\":{\"mid\":\"p-ghost\",\"nickname\":\"Ahn\",\"activeStage\":20}}]}}");
			// The menu's heart button opens the list for gifts.
			WorldInitializer.instance.menu.SendMessage("ShowHeart");
			GameFriendLayer layer = null;
			Assert.True(RunUntil(() => (layer = UnityEngine.Object.FindObjectOfType<GameFriendLayer>()) != null && layer.listObj.activeSelf
				&& !SceneManager.instance.onPlayAnim));
			RunFrames(5);
			GameFriendItem[] rows = layer.grid.GetComponentsInChildren<GameFriendItem>(true);
			Assert.Equal(new[] { "Mina", "Ahn" }, rows.Take(2).Select(r => r.nameForDisplay.text));
			Assert.True(rows[0].sendItemButton.activeSelf && rows[1].sendItemButtonDisabled.activeSelf);

			rows[0].SendMessage("SendItem");
			RequestItemPopupLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = UnityEngine.Object.FindObjectOfType<RequestItemPopupLayer>()) != null && !SceneManager.instance.onPlayAnim));
			confirm.Ok();
			Assert.True(RunUntil(() => rows[0].sendItemButtonDisabled.activeSelf));
			Assert.False(rows[0].sendItemButton.activeSelf);
			// Once the gift is sent, the SDK manager refuses another item to Mina.
			Assert.False(SdkManager.instance.CanSendMessageFriend("p-mina", SdkManager.LinkMessageType.ITEM_SEND));
		}

		[Fact]
		public void FailedSdkFriendListStillSignsInWithNoFriends()
		{
			StartGame();
			// With a non-200 status, the friend list fails, and the start must still reach World
			// and sign in.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestRegisteredFriends", "{\"status\": -501, \"desc\": \"not a talk user\", \"content\": {}}");
			// This test waits up to 60 for the World level itself instead of calling UntilWorld.
			Assert.True(RunUntil(() => Application.loadedLevelName == "World", 60), "the start did not reach World");
			Assert.Empty(SdkManager.instance.GetFriendMids());
			// A user is still set on the login manager.
			Assert.NotNull(LineGameManager.instance.GetUser());
		}

		[Fact]
		public void InviteListWhoseFriendRequestFailsClosesAfterTheErrorPopup()
		{
			StartToWorld();
			// A non-200 code makes the friend request fail, which is what brings up the error
			// popup.
			Bodies("social/friends/kakao", "{\"code\":999,\"msg\":\"down\",\"errorAction\":\"NONE\"}");
			SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE, null);
			Zenletia.Common.PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && !SceneManager.instance.onPlayAnim));
			popup.CloseByButton();
			// The window that could not load is not left open, unseen, on top.
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LineFriendLayer>() == null, 10));
			// The layer must be gone from the scene manager's history too, not only from the
			// scene.
			Assert.DoesNotContain(SceneManager.instance.layerManagerHistories, l => l is LineFriendLayer);
		}

		[Fact]
		public void InviteListShowsTheSdksInvitableFriendsAndAnInviteMarksTheFriend()
		{
			StartGame();
			// Bo's talkOs is windows, and that row is the one expected to get the disabled button.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestRecommendedInvitableFriends", "{\"status\": 200, \"desc\": \"\", \"content\": {\"friendInfos\": ["
				+ "{\"id\": 21, \"uuid\": \"u-ara\", \"profileNickname\": \"Ara\", \"isAllowMsg\": true, \"talkOs\": \"android\"},"
				+ "{\"id\": 22, \"uuid\": \"u-bo\", \"profileNickname\": \"Bo\", \"isAllowMsg\": true, \"talkOs\": \"windows\"}]}}");
			// The send answer succeeds, so confirming the invite marks the row.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestSendRecommendedInviteMessage", "{\"status\": 200, \"desc\": \"\", \"content\": {}}");
			UntilWorld();

			// As the invite entry of the heart list does.
			SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE, null);
			LineFriendLayer layer = null;
			Assert.True(RunUntil(() => (layer = UnityEngine.Object.FindObjectOfType<LineFriendLayer>()) != null && !SceneManager.instance.onPlayAnim
				&& layer.transform.Find("Body/FriendList").gameObject.activeSelf));
			LineFriendItem[] rows = layer.GetComponentsInChildren<LineFriendItem>(true);
			Assert.Equal("Ara", rows[0].nameForDisplay.text);
			Assert.True(rows[0].inviteButton.activeSelf);
			// A friend on a device the game doesn't run on can't be invited.
			Assert.Equal("Bo", rows[1].nameForDisplay.text);
			Assert.True(rows[1].disabledButton.activeSelf);
			Assert.False(rows[1].inviteButton.activeSelf);

			rows[0].SendMessage("Invite");
			InviteFriendPopupLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = UnityEngine.Object.FindObjectOfType<InviteFriendPopupLayer>()) != null && !SceneManager.instance.onPlayAnim));
			confirm.SendMessage("Ok");
			Assert.True(RunUntil(() => rows[0].inviteCompleteButton.activeSelf));
			Assert.False(rows[0].inviteButton.activeSelf);
			// The invitable friends' answer has no playerId, so the invite is recorded by the
			// friend's uuid.
			Assert.Contains("u-ara", SharedData.instance.kakaoInvited);
			// Not again within 31 days.
			Assert.False(SdkManager.instance.CanInviteFriend("u-ara"));
		}
	}
}
