/*
 * These tests drive the game's SDK wrapper, SdkManager, against the SDK simulation. Each test sets
 * the answer for an SDK address with TestEnv.DefineResponse before it makes the call. It then
 * advances frames with RunFrames or RunUntil and checks popups, callbacks, PlayerPrefs or the
 * loaded scene. Every test starts from a world scene, so the calls run with a signed-in user. The
 * shared "engine" collection stops xUnit from running these tests in parallel with others in that
 * collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Valrinor.SDK.Mock;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The SDK calls as the game makes them (SdkManager / ValrinorSdkManager), answered by the SDK simulation.</summary>
	[Collection("engine")]
	public class SdkCallTests : GameTest
	{
		/// <summary>
		/// Builds the simulated SDK reply by plain concatenation. For example, Answer(500, "{}",
		/// "down") gives {"status": 500, "desc": "down", "content": {}}. Content must already be
		/// JSON, and desc is placed inside quotes as it is.
		/// </summary>
		static string Answer(int status, string content, string desc = "")
		{
			return "{\"status\": " + status + ", \"desc\": \"" + desc + "\", \"content\": " + content + "}";
		}

		/// <summary>
		/// Yields null unless the topmost layer is a popup, so RunUntil on it waits until a popup
		/// is on top.
		/// </summary>
		PopupLayer TopPopup()
		{
			return SceneManager.instance.GetToppestLayer() as PopupLayer;
		}

		[Fact]
		public void CouponFromTheSettingsShowsTheRedeemedPopup()
		{
			StartToSettledWorld();
			TestEnv.DefineResponse("Valrinor://Coupon.showCouponPopup", Answer(200, "{}"));
			WorldInitializer.instance.menu.SendMessage("ShowSetting");
			SettingLayer layer = null;
			// The layer is captured inside the lambda, and the wait also covers its opening
			// animation, so the next message reaches a layer that has finished opening.
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<SettingLayer>()) != null && !SceneManager.instance.onPlayAnim));

			layer.SendMessage("ShowCoupon");
			Assert.True(RunUntil(() => TopPopup() != null), "no coupon popup");
			// The server is told of the new post meanwhile (no error popup comes over it).
			RunFrames(60);
			Assert.Equal("쿠폰이 사용되었습니다.\n우편함을 확인해 주세요.", TopPopup().generalText.text);
			// Shows that input is not left blocked after the coupon flow.
			Assert.False(UICamera.ignoreAllEvents);
		}

		[Fact]
		public void FailedCouponAndPromotionCallsLeaveTheGameGoing()
		{
			StartToSettledWorld();
			// The history size taken here lets the failed coupon be shown to have opened no layer.
			int layers = SceneManager.instance.layerManagerHistories.Count;
			// A coupon popup that fails: touch comes back, nothing opens.
			TestEnv.DefineResponse("Valrinor://Coupon.showCouponPopup", Answer(500, "{}"));
			SdkManager.instance.OpenCoupon();
			RunFrames(20);
			Assert.False(UICamera.ignoreAllEvents);
			Assert.Equal(layers, SceneManager.instance.layerManagerHistories.Count);

			// The ending promotion exists only when the answer holds one (the presets' holds none).
			var exists = new List<bool>();
			// This first call is answered by the preset reply, which holds no promotion. The three
			// results arrive in call order: false, false, true.
			SdkManager.instance.CheckEndingPromotion(exists.Add);
			TestEnv.DefineResponse("Valrinor://Promotion.loadEndingPromotion", Answer(500, "{}"));
			SdkManager.instance.CheckEndingPromotion(exists.Add);
			TestEnv.DefineResponse("Valrinor://Promotion.loadEndingPromotion", Answer(200, "{\"promotion\": {\"id\": 7}}"));
			SdkManager.instance.CheckEndingPromotion(exists.Add);
			Assert.True(RunUntil(() => exists.Count == 3));
			Assert.Equal(new[] { false, false, true }, exists);

			// The popups' close action runs even when the view can't be shown.
			TestEnv.DefineResponse("Valrinor://PromotionUI.showEndingPromotionPopups", Answer(500, "{}"));
			TestEnv.DefineResponse("Valrinor://Support.showNoticeView", Answer(500, "{}"));
			int closed = 0;
			// Each close action adds one, so reaching 2 shows that both ran despite the 500
			// replies.
			SdkManager.instance.OpenPromotion(true, () => closed++);
			SdkManager.instance.OpenNotice(() => closed++);
			Assert.True(RunUntil(() => closed == 2));
		}

		[Fact]
		public void LinkMessageFailuresGiveTheTextForTheirCodeAndType()
		{
			StartToSettledWorld();
			SdkManager sdk = SdkManager.instance;
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestRegisteredFriends", Answer(200, "{\"friendInfos\": ["
				+ "{\"id\": 11, \"uuid\": \"u-mina\", \"playerId\": \"p-mina\", \"profileNickname\": \"Mina\", \"isAllowMsg\": true, \"talkOs\": \"android\"}]}"));
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestRecommendedInvitableFriends", Answer(200, "{\"friendInfos\": ["
				+ "{\"id\": 21, \"uuid\": \"u-ara\", \"profileNickname\": \"Ara\", \"isAllowMsg\": true, \"talkOs\": \"android\"}]}"));
			int loaded = 0;
			// Both friend lists are loaded first, because link messages look up their receivers in
			// them by uuid or playerId.
			sdk.LoadGameFriend(() => loaded++, null);
			sdk.LoadInvitableFriend(() => loaded++, null);
			Assert.True(RunUntil(() => loaded == 2));

			var errors = new List<string>();
			var meta = new Dictionary<string, string>();
			// Invites: -530 is "blocks invitations", a known code its text, another code and description as they are.
			foreach (string code in new[] { "-530", "-531", "-999" })
			{
				TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestSendRecommendedInviteMessage", Answer(int.Parse(code), "{}", "why"));
				sdk.SendLinkMessage(SdkManager.LinkMessageType.INVITE, "u-ara", meta, null, (s, m) => errors.Add(s + ":" + m));
				// The expected count grows by one per code (1, 2, then 3), so each pass waits for
				// its own error.
				Assert.True(RunUntil(() => errors.Count == (code == "-530" ? 1 : code == "-531" ? 2 : 3)));
			}
			// The unknown code -999 is reported as the code, a newline, then the reply's desc.
			Assert.Equal(new[] { "-530:초대메시지 수신을 차단한 유저입니다.", "-531:동일 친구에게 31일 이후에\n메시지 발송이 가능합니다.", "-999:-999\nwhy" }, errors);

			// A receiver in neither list: nothing is sent.
			sdk.SendLinkMessage(SdkManager.LinkMessageType.HEART_SEND, "p-nobody", meta, null, (s, m) => errors.Add(s + ":" + m));
			// This is checked with no frames run, so the -2222 error is reported within the call
			// itself.
			Assert.Equal("-2222:No friend Info", errors.Last());

			// A gift's game message that Kakao won't deliver: a popup says so; the error follows when it is closed.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestSendGameMessage", Answer(-530, "{}", "blocked"));
			sdk.SendLinkMessage(SdkManager.LinkMessageType.HEART_SEND, "p-mina", meta, null, (s, m) => errors.Add(s + ":" + m));
			Assert.True(RunUntil(() => TopPopup() != null), "no popup");
			RunFrames(10);
			Assert.Equal("카카오톡으로는\n메시지가 발송되지 않지만\n게임으로는 발송됩니다.", TopPopup().generalText.text);
			// The count is still 4 while the popup is open, because the -530 error waits until the
			// popup's Ok.
			Assert.Equal(4, errors.Count);
			TopPopup().SendMessage("Ok");
			Assert.True(RunUntil(() => errors.Count == 5));
			Assert.Equal("-530:blocked", errors.Last());
		}

		[Fact]
		public void StageRankingsShareRanksOnTiesAndFindThePlayersOwnRow()
		{
			StartToSettledWorld();
			SdkManager sdk = SdkManager.instance;
			string me = sdk.GetUserID(SdkManager.UserIdType.VALRINOR_ID);
			// Builds a ranking row that holds only a score and the player's mid.
			System.Func<string, int, Ranking> row = (mid, score) => new Ranking { score = score, gameFriend = new GameFriend { mid = mid } };

			// Nobody has a star this week: all share first place.
			sdk.SetLeaderboard("stage_location_last_rank", new List<Ranking> { row("a", 0), row(me, 0) });
			// Reading the board by an upper-case name finds the one set in lower case. The two
			// zero scores both get rank 1.
			Assert.Equal(new[] { 1, 1 }, sdk.GetLeaderboard("STAGE_LOCATION_LAST_RANK").rankInfoes.Select(r => r.rank));
			Assert.Equal(1, sdk.GetMyLeaderboardRank("stage_location_last_rank"));

			sdk.SetLeaderboard("stage_location_rank", new List<Ranking> { row("a", 3), row(me, 9), row("b", 3), row("c", 0) });
			Assert.Equal(9, sdk.GetMyLeaderboardScore("stage_location_rank"));
			// The player's 9 is the top score, so the rank is 1. The rows "a" and "b" tie on 3.
			Assert.Equal(1, sdk.GetMyLeaderboardRank("stage_location_rank"));
			// A board that wasn't loaded, or that doesn't hold the player: 0.
			Assert.Equal(0, sdk.GetMyLeaderboardRank("stage_1_score_rank"));
			sdk.SetLeaderboard("stage_location_rank", new List<Ranking> { row("a", 3) });
			Assert.Equal(0, sdk.GetMyLeaderboardScore("stage_location_rank"));
		}
		[Fact]
		public void HeartRemindersAreSetTwiceADayOnPauseWhileLocalPushIsOn()
		{
			PlayerPrefs.SetString("gameStart", "gameStart");
			StartGame();
			// Hearts not full: a reminder is worth setting.
			Bodies("login", Body("login").Replace("\"totalHeart\": 5", "\"totalHeart\": 2"));
			UntilWorld();
			// The pref value is this date, an underscore, then the count of reminders set today.
			string today = System.DateTime.Now.ToString("yyyy.MM.dd");

			// Three pause and resume cycles still leave a count of 2, so no more than two
			// reminders are set in a day.
			for (int i = 0; i < 3; i++)
			{
				EngineHost.SetPaused(true);
				EngineHost.SetPaused(false);
				RunFrames(5);
			}
			Assert.Equal(today + "_2", PlayerPrefs.GetString("todaySendedPushCount"));

			// Local push off (the setting keeps it per player): none.
			PlayerPrefs.SetString("todaySendedPushCount", today + "_0");
			SdkManager.instance.SetPushEnable(SdkManager.PushType.LOCAL, false, null);
			EngineHost.SetPaused(true);
			EngineHost.SetPaused(false);
			RunFrames(5);
			Assert.Equal(today + "_0", PlayerPrefs.GetString("todaySendedPushCount"));
			// Pausing with local push off leaves the game in the World scene.
			Assert.Equal("World", Application.loadedLevelName);
		}

		[Fact]
		public void LogoutThatTheSdkRefusesStillSignsOutToIntro()
		{
			StartToSettledWorld();
			// The SDK's logout fails with status 500.
			TestEnv.DefineResponse("Valrinor://Auth.logout", Answer(500, "{}", "down"));
			WorldInitializer.instance.menu.SendMessage("ShowSetting");
			SettingLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<SettingLayer>()) != null && !SceneManager.instance.onPlayAnim));
			layer.SendMessage("OnClickLogout");
			Assert.True(RunUntil(() => TopPopup() != null));
			RunFrames(3);
			TopPopup().SendMessage("Ok");
			Assert.True(RunUntil(() => Application.loadedLevelName == "Intro", 10), "no way back to Intro");
			// Signing out clears the game's user even though the SDK refused the logout.
			Assert.Null(LineGameManager.instance.GetUser());
			// And the start signs in again.
			Assert.True(RunUntil(() => Application.loadedLevelName == "World" && Object.FindObjectOfType<WorldInitializer>() != null, 30), "no sign-in after the logout");
		}
	}
}
