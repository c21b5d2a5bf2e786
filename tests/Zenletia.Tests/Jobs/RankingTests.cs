/*
 * Checks the friends' stage ranking, the rank change after a clear, and the event banner notices
 * by driving the running game through its menu messages. Each test starts the game, rewrites the
 * served answer bodies or files where its case needs them, and sends the messages a button would
 * send. It then waits with RunUntil for the layer it expects and reads its labels. OpenRanking is
 * shared by the two ranking tests: it opens the layer and returns its built rows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.World;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The stage ranking among friends, and the event notices.</summary>
	[Collection("engine")]
	public class RankingTests : IngameTest
	{
		/// <summary>
		/// Builds one stageLocationRanking entry, a score plus the gameFriend's mid and nickname,
		/// as the JSON text the ranking answer carries.
		/// </summary>
		static string Rank(int score, string mid, string nickname)
		{
			return "{\"score\": " + score + ", \"gameFriend\": {\"mid\": \"" + mid + "\", \"nickname\": \"" + nickname + "\"}}";
		}

		/// <summary>The menu's ranking button; the rows.</summary>
		StageRankingItem[] OpenRanking()
		{
			Object.FindObjectOfType<Menu>().SendMessage("ShowRanking");
			StageRankingLayer layer = null;
			// Waits up to ten for the layer to exist and for the scene's opening animation to end,
			// so the list is in place.
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<StageRankingLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no ranking");
			// A few frames let the list view build its rows before they are read.
			RunFrames(5);
			// The item template sits under the same parent as the rows, so it is filtered out and
			// only built rows remain.
			return layer.rankListView.m_ItemTemplate.transform.parent.GetComponentsInChildren<StageRankingItem>()
				.Where(r => r.gameObject != layer.rankListView.m_ItemTemplate).ToArray();
		}

		[Fact]
		public void AHeartGoesToTheRankedFriendWithTheShippedAnswersAlone()
		{
			StartToSettledWorld();
			// With the shipped answers the first row is the ranked friend, whose heart button
			// shows.
			StageRankingItem row = OpenRanking()[0];
			Assert.True(row.sendButton.activeSelf);
			row.SendMessage("SendHeart");
			RequestItemPopupLayer confirm = null;
			Assert.True(RunUntil(() => (confirm = Object.FindObjectOfType<RequestItemPopupLayer>()) != null && !SceneManager.instance.onPlayAnim));
			confirm.Ok();
			Assert.True(RunUntil(() => row.doneButton.activeSelf));
			// After the confirm the row shows its done button, and the SDK no longer allows
			// another heart to "local-friend".
			Assert.False(SdkManager.instance.CanSendMessageFriend("local-friend", SdkManager.LinkMessageType.HEART_SEND));
			// The SDK sent the game message: no error popup comes.
			RunFrames(10);
			Assert.Null(Object.FindObjectOfType<Zenletia.Common.PopupLayer>());
		}

		[Fact]
		public void RankingButtonShowsTheFriendsBestFirstWithSharedRanks()
		{
			StartToSettledWorld();
			// Five entries out of score order with a tie at 300; "local-user" is the player's own
			// entry.
			Bodies("social/stageLocationRank", "{\"code\":200,\"result\":{\"nextRewardRemainSec\": 90061, \"nextRewardTimestamp\": 1700000000000, \"stageLocationRanking\": ["
				+ string.Join(",", Rank(500, "m1", "Ann"), Rank(900, "local-user", "Me"), Rank(300, "m3", "Bo"), Rank(300, "m4", "Cy"), Rank(100, "m5", "Di")) + "]}}");
			StageRankingItem[] rows = OpenRanking();
			// Five ranked rows plus the invite row make six.
			Assert.Equal(6, rows.Length);
			// The rows come sorted by score, highest first: 900 (the player), 500, 300, 300, 100.
			Assert.Equal(new[] { "900", "500", "300", "300", "100" }, rows.Take(5).Select(r => r.score.text));
			// The first three places show medals (no number); the tie at 300 shares third, so the last is fifth.
			Assert.Equal(new[] { "", "", "", "", "5" }, rows.Take(5).Select(r => r.rankingLabel.text));
			// The last row is the invite, with none of a ranking's buttons.
			Assert.True(rows[5].inviteFriendObj.activeSelf);
			Assert.False(rows[5].stageRankObj.activeSelf);
			Assert.False(rows[5].sendButton.activeSelf || rows[5].doneButton.activeSelf || rows[5].disabledButton.activeSelf);
		}

		[Fact]
		public void AClearThatOvertakesAFriendShowsTheRankChange()
		{
			StartToWorld();
			// ServeCopy gives the folder of api answers the game reads, so a file written there
			// becomes the save answer; me is the player's id, placed as the second entry.
			string api = ServeCopy(), me = SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID);
			// The save's answer: my new score puts me second, over friend m9 (third now); the stage's friend ranking is kept.
			File.WriteAllText(Path.Combine(api, "game", "save.json"), "{\"code\":200,\"result\":{\"gameResult\":{\"cleared\":true,\"score\":1234,\"clearGrade\":3,"
				+ "\"companionShareRewardCoin\":7,\"rankupTarget\":{\"mid\":\"m9\",\"nickname\":\"Zed\"},\"friendRankings\":[{\"rank\":1,\"score\":2000,\"gameFriend\":{\"mid\":\"m1\",\"nickname\":\"Ann\"}},"
				+ "{\"rank\":2,\"score\":1234,\"gameFriend\":{\"mid\":\"" + me + "\",\"nickname\":\"Me\"}},{\"rank\":3,\"score\":1000,\"gameFriend\":{\"mid\":\"m9\",\"nickname\":\"Zed\"}}]}}}");
			PlayStage(1);
			MatchAPair();
			MatchAPair();
			Assert.True(RunUntil(() => Object.FindObjectOfType<ResultClearLayer>() != null && !SceneManager.instance.onPlayAnim, 15), "no clear result");
			RunFrames(5);
			// The save answer carries a rankupTarget, and this test expects the clear's button to
			// lead on to the rank change.
			Object.FindObjectOfType<ResultClearLayer>().SendMessage("OnClickButton");
			ResultRankChangeLayer change = null;
			Assert.True(RunUntil(() => (change = Object.FindObjectOfType<ResultRankChangeLayer>()) != null, 10), "no rank change");
			// The ranks show when the stages' one-second swap has played.
			Assert.True(RunUntil(() => change.transform.Find("FriendRankLabel").GetComponent<UILabel>().text != "", 10), "no ranks");
			Assert.Equal("2", change.transform.Find("MyRankLabel").GetComponent<UILabel>().text);
			Assert.Equal("3", change.transform.Find("FriendRankLabel").GetComponent<UILabel>().text);
			Assert.Equal("Zed", change.transform.Find("RankProfileFriend/NameLabel").GetComponent<UILabel>().text);
			// The friend's score 1000 shows grouped as "1,000".
			Assert.Equal("1,000", change.transform.Find("RankProfileFriend/ScoreLabel").GetComponent<UILabel>().text);
			// The answer's companionShareRewardCoin of 7 shows as the share amount.
			Assert.Equal("7", change.transform.Find("ShareButton/AmountLabel").GetComponent<UILabel>().text);
		}

		[Fact]
		public void BannerNoticesShowInTheirOrderAndATapOpensThatBanner()
		{
			StartGame();
			// Builds the URL of a png served from the test server's files folder.
			string Url(string name) => ServerUrl + "/files/" + name + ".png";
			string login = Body("login");
			// Three banners; the second in order has its images on a server that can't be reached, so it is left out.
			Bodies("login", System.Text.RegularExpressions.Regex.Replace(login, "\"bannerNotice\"\\s*:\\s*\\[\\]", "\"bannerNotice\": ["
				+ "{\"orderId\": 3, \"titleTextureName\": \"" + Url("c_title") + "\", \"contentTextureName\": \"" + Url("c_content") + "\"},"
				+ "{\"orderId\": 1, \"titleTextureName\": \"" + Url("a_title") + "\", \"contentTextureName\": \"" + Url("a_content") + "\"},"
				+ "{\"orderId\": 2, \"titleTextureName\": \"http://127.0.0.1:1/b_title.png\", \"contentTextureName\": \"http://127.0.0.1:1/b_content.png\"}]"));
			// Only banners a and c get image files, so only they can load.
			foreach (string name in new[] { "a_title", "a_content", "c_title", "c_content" })
				File.WriteAllBytes(Path.Combine(Player.Start.Server.Folder, "files", name + ".png"), new byte[] { 1 });
			UntilWorld();

			// The menu's notice button.
			Object.FindObjectOfType<Menu>().SendMessage("ShowEventNoticeBanner");
			Zenletia.Notice.EventNoticeBannerLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<Zenletia.Notice.EventNoticeBannerLayer>()) != null
				&& !layer.transform.Find("Loading").gameObject.activeSelf, 10), "no banners");
			Zenletia.Notice.EventNoticeBannerItem[] items = layer.bannerTable.GetComponentsInChildren<Zenletia.Notice.EventNoticeBannerItem>();
			// Banner 2's images can't be fetched, so two items remain: a (order 1) then c (order
			// 3).
			Assert.Equal(2, items.Length);
			// Each item shows the texture object kept in noticeImage under its URL.
			Assert.Same(SharedData.instance.noticeImage[Url("a_title")], items[0].smallBanner.mainTexture);
			Assert.Same(SharedData.instance.noticeImage[Url("c_content")], items[1].largeBanner.mainTexture);
			// The first banner starts opened.
			Assert.True(items[0].bannerActive);
			// A tap on the second banner opens it and folds the first.
			items[1].ChangeBannerStatus();
			Assert.True(items[1].bannerActive);
			Assert.False(items[0].bannerActive);
		}
	}
}
