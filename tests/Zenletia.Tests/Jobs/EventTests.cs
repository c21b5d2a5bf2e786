/*
 * Drives the game through its event screens in the engine and checks what they show against
 * answers the tests set up for the server. Each test swaps in answers for paths such as
 * world/stages, login or dailymission/list before the start, menu button or layer that requests
 * them. It then waits with RunUntil for the layer to appear and for SceneManager's animation to
 * stop, and sends the same UI messages a button would. OpenEvent and OpenAttendance share that
 * start, so the puzzle-event and attendance tests differ only in the data they feed in and the
 * labels, bars and marks they read back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Zenletia.Support;
using Zenletia.World;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The events: daily missions, attendance, the puzzle events, the star event and the event notices.</summary>
	[Collection("engine")]
	public class EventTests : GameTest
	{
		/// <summary>Starts the game with an event running (the world's answer tells of it), and presses the menu's event button;
		/// the event's progress is the server's (or this one).</summary>
		T OpenEvent<T>(int puzzleType, string puzzleEventResult = null, string rewards = "{\"count\": 1, \"reward\": {\"friendId\": \"A1\"}}", int rewardCount = 1) where T : WindowBase
		{
			// StartGame comes first and UntilWorld comes after the answers, so the world's first
			// request already sees the puzzle event.
			StartGame();
			// The puzzle type and reward count are spliced into the event JSON. The puzzles array
			// holds twelve ids, which is the 12 in the 3/12 labels. rewards becomes the inside of
			// the puzzleRewards array, so callers pass bare objects separated by commas.
			Bodies("world/stages", With("world/stages", "puzzleEvent", "{\"remainSeconds\": 86400, \"begin\": 1700000000000, \"end\": 1900000000000, \"socialPowerEnd\": 1700000000000, \"puzzleType\": "
					+ puzzleType + ", \"rewardCount\": " + rewardCount + ", \"displayWords\": \"ZEN TIA\", \"puzzles\": [0,1,2,3,4,5,6,7,8,9,10,11], \"puzzleRewards\": [" + rewards + "]}"));
			// Null leaves the puzzleEvent answer as it was. An empty string still replaces it,
			// giving a result with no fields, which the ended-event test relies on.
			if (puzzleEventResult != null)
				Bodies("puzzleEvent", "{\"code\":200,\"result\":{" + puzzleEventResult + "}}");
			UntilWorld();
			// SendMessage calls the menu's OnEventProgress by name, as its event button would.
			Object.FindObjectOfType<Menu>().SendMessage("OnEventProgress");
			T layer = null;
			// The layer is taken from the scene manager's layer history, not found in the scene,
			// and only once no animation is playing. If it never appears, RunUntil returns false
			// and the assert fails.
			Assert.True(RunUntil(() => (layer = SceneManager.instance.layerManagerHistories.OfType<T>().FirstOrDefault()) != null && !SceneManager.instance.onPlayAnim));
			RunFrames(5);
			return layer;
		}

		[Fact]
		public void DailyMissionsShowTheServersProgressAndAClaimCompletesTheMission()
		{
			StartToWorld();
			// The mission of type 99 is shown in the AllClearMission row rather than the list,
			// which is why three missions give two list rows. The reward answer is what the claim
			// gets back: mission 2's progress becomes -1 with no reward left, and the type 99
			// mission goes from 1 to 2.
			Bodies("dailymission/list", "{\"code\":200,\"result\":{\"dailyMissionResetRemainSeconds\":3601,\"dailyMissions\":["
					+ "{\"dailyMissionType\":1,\"progress\":2,\"maxProgress\":5,\"rewardExists\":false,\"rewardGoodsType\":1,\"rewardAmount\":100},"
					+ "{\"dailyMissionType\":2,\"progress\":3,\"maxProgress\":3,\"rewardExists\":true,\"rewardGoodsType\":1,\"rewardAmount\":50},"
					+ "{\"dailyMissionType\":99,\"progress\":1,\"maxProgress\":3,\"rewardExists\":true,\"rewardGoodsType\":3,\"rewardAmount\":5}]}}",
				"dailymission/reward", "{\"code\":200,\"result\":{\"dailyMissionResetRemainSeconds\":3500,\"dailyMissions\":["
					+ "{\"dailyMissionType\":1,\"progress\":2,\"maxProgress\":5,\"rewardExists\":false,\"rewardGoodsType\":1,\"rewardAmount\":100},"
					+ "{\"dailyMissionType\":2,\"progress\":-1,\"maxProgress\":3,\"rewardExists\":false,\"rewardGoodsType\":1,\"rewardAmount\":50},"
					+ "{\"dailyMissionType\":99,\"progress\":2,\"maxProgress\":3,\"rewardExists\":true,\"rewardGoodsType\":3,\"rewardAmount\":5}]}}");

			// As the menu's daily mission button does.
			SceneManager.instance.ShowLayer("DailyMissionLayer", SceneManager.HidePrevLayerType.ONE, null);
			DailyMissionLayer layer = null;
			// Waiting for three DailyMissionItem components counts the all-clear item along with
			// the two list rows.
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<DailyMissionLayer>()) != null
				&& layer.GetComponentsInChildren<DailyMissionItem>().Length == 3));
			Transform list = layer.transform.Find("DailyMissionList"), allClear = layer.transform.Find("AllClearMission");
			// The template row is hidden; one clone per ordinary mission, in the server's order.
			Transform[] rows = list.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
			Assert.Equal(2, rows.Length);
			// The label is the progress, then the maximum inside a colour tag: 2 and 5 give
			// 2/[FFF900]5[-].
			Assert.Equal("2/[FFF900]5[-]", Text(rows[0], "ProgressSlider/ProgressLabel"));
			// Mission 1 has no reward waiting, so its row shows its progress. Mission 2, at 3 of 3
			// with a reward, shows the accept button with its amount.
			Assert.True(rows[0].Find("Progress").gameObject.activeSelf);
			Assert.True(rows[1].Find("Accept").gameObject.activeSelf);
			Assert.Equal("x50", Text(rows[1], "Accept/RewardAcceptLabel"));
			Assert.Equal("1/[FFF900]3[-]", Text(allClear, "ProgressSlider/ProgressLabel"));

			// The accept button.
			rows[1].SendMessage("OnClickAcceptReward");
			// After the claim, progress -1 is shown as full, 3/3, and the Complete stamp takes the
			// button's place.
			Assert.True(RunUntil(() => rows[1].Find("Complete").gameObject.activeSelf));
			Assert.False(rows[1].Find("Accept").gameObject.activeSelf);
			Assert.Equal("3/[FFF900]3[-]", Text(rows[1], "ProgressSlider/ProgressLabel"));
			Assert.Equal("2/[FFF900]3[-]", Text(allClear, "ProgressSlider/ProgressLabel"));
		}

		[Fact]
		public void FinishedMissionWhoseRewardWaitsOffersTheClaim()
		{
			StartToWorld();
			Bodies("dailymission/list", "{\"code\":200,\"result\":{\"dailyMissionResetRemainSeconds\":3601,\"dailyMissions\":["
					+ "{\"dailyMissionType\":2,\"progress\":-1,\"maxProgress\":3,\"rewardExists\":true,\"rewardGoodsType\":1,\"rewardAmount\":50},"
					+ "{\"dailyMissionType\":99,\"progress\":1,\"maxProgress\":3,\"rewardExists\":true,\"rewardGoodsType\":3,\"rewardAmount\":5}]}}");
			SceneManager.instance.ShowLayer("DailyMissionLayer", SceneManager.HidePrevLayerType.ONE, null);
			DailyMissionLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<DailyMissionLayer>()) != null
				&& layer.GetComponentsInChildren<DailyMissionItem>().Length == 2));
			// Done (progress -1) with its reward still there: the accept button, not the stamp.
			Transform row = layer.transform.Find("DailyMissionList").Cast<Transform>().Single(t => t.gameObject.activeSelf);
			Assert.True(row.Find("Accept").gameObject.activeSelf);
			Assert.False(row.Find("Complete").gameObject.activeSelf);
		}

		[Fact]
		public void EventButtonShowsTheJigsawWithThePiecesCollected()
		{
			// The server's progress: pieces 0, 3 and 5.
			EventPuzzleLayer layer = OpenEvent<EventPuzzleLayer>((int)PuzzleType.JIGSAW);
			// Three pieces against the twelve in the puzzles array give 3/12. RewardInfo shows,
			// not RewardClear, so the event is not cleared.
			Assert.Equal("3/12", layer.transform.Find("Reward/ProgressBar/SliderTop/Text").GetComponent<UILabel>().text);
			Assert.True(layer.transform.Find("Reward/RewardInfo").gameObject.activeSelf);
			Assert.False(layer.transform.Find("Reward/RewardClear").gameObject.activeSelf);
			// The menu remembers which event's icon was seen.
			Assert.Equal("1700000000000:2", PlayerPrefs.GetString("eventIcon"));
		}

		[Fact]
		public void JigsawWithARewardStillToGainShowsThePiecesCollected()
		{
			// One of the event's two rewards gained: not cleared, the pieces 0, 3 and 5 of twelve.
			EventPuzzleLayer layer = OpenEvent<EventPuzzleLayer>((int)PuzzleType.JIGSAW,
				"\"puzzleEventResult\": {\"gainPuzzles\": [0, 3, 5], \"gainRewardCount\": 1}", Rewards(1, 2), 2);
			// gainRewardCount 1 out of a rewardCount of 2 leaves the event open, so RewardInfo
			// stays and RewardClear is hidden.
			Assert.Equal("3/12", layer.transform.Find("Reward/ProgressBar/SliderTop/Text").GetComponent<UILabel>().text);
			Assert.True(layer.transform.Find("Reward/RewardInfo").gameObject.activeSelf);
			Assert.False(layer.transform.Find("Reward/RewardClear").gameObject.activeSelf);
		}

		/// <summary>
		/// Builds two entries for the puzzleRewards array: a friend reward at the first count and a
		/// goods reward at the second. They are returned without brackets because OpenEvent wraps
		/// them.
		/// </summary>
		static string Rewards(int first, int second)
		{
			return "{\"count\": " + first + ", \"reward\": {\"friendId\": \"A1\"}}, {\"count\": " + second + ", \"reward\": {\"goodsList\": [{\"goodsType\": 2, \"amount\": 5}]}}";
		}

		/// <summary>
		/// Reads, for each reward unit in child order, whether its Complete mark is shown, giving
		/// one flag per reward to compare.
		/// </summary>
		static bool[] Completed(Component layer)
		{
			return layer.GetComponentsInChildren<EventRewardGagueUnit>().Select(u => u.transform.Find("Reward/Complete").gameObject.activeSelf).ToArray();
		}

		[Fact]
		public void RunningAlphabetEventShowsTheRewardsTakenAndTheLettersFound()
		{
			// gainPuzzles repeats id 2, and the bar counts only two letters, so the repeat is
			// counted once.
			EventAlphabetLayer layer = OpenEvent<EventAlphabetLayer>((int)PuzzleType.ALPHABET,
				"\"puzzleEventResult\": {\"gainPuzzles\": [0, 2, 2], \"gainRewardCount\": 1}", Rewards(1, 2));
			// Of a 100 wide bar in two rewards' halves: the first half, and 2 of the 6 letters of the second (50 / 6 * 2).
			Assert.Equal(66, layer.transform.Find("Reward/Info/ProgressBar/Bar").GetComponent<UISprite>().width);
			Assert.Equal(new[] { true, false }, Completed(layer));
			// While a reward is still to be gained, the goal shows its Effect, not its Complete
			// mark.
			Assert.True(layer.transform.Find("Reward/Info/ProgressBar/SliderTop/Goal/Effect").gameObject.activeSelf);
			Assert.False(layer.transform.Find("Reward/Info/ProgressBar/SliderTop/Goal/Complete").gameObject.activeSelf);
		}

		[Fact]
		public void SpecialEventShowsTheCountGainedAgainstItsRewards()
		{
			EventSpecialLayer layer = OpenEvent<EventSpecialLayer>((int)PuzzleType.SPECIAL_DAY,
				"\"puzzleEventResult\": {\"gainVal\": 25, \"gainRewardCount\": 1}", Rewards(10, 40));
			// gainVal 25 is shown against the last reward's count, 40.
			Assert.Equal("25/40", layer.transform.Find("Reward/ProgressBar/Text").GetComponent<UILabel>().text);
			// 100 / 40 = 2 a count.
			Assert.Equal(50, layer.transform.Find("Reward/ProgressBar/Bar").GetComponent<UISprite>().width);
			// With one reward gained, the unit at 10 is complete and the unit at 40 is not. 25 * 2
			// gives the 50 wide bar.
			Assert.Equal(new[] { true, false }, Completed(layer));
			// Each unit's Count label is its reward's count exactly as given.
			Assert.Equal(new[] { "10", "40" }, layer.GetComponentsInChildren<EventRewardGagueUnit>().Select(u => u.transform.Find("Count").GetComponent<UILabel>().text));
		}

		[Fact]
		public void EventThatHasEndedShowsTheAlertInsteadOfTheAlphabet()
		{
			// The server has no result for an event that is over.
			EventAlphabetLayer layer = OpenEvent<EventAlphabetLayer>((int)PuzzleType.ALPHABET, "");
			Zenletia.Common.PopupLayer alert = null;
			// The alert is found anywhere in the scene, and its text is compared with the
			// localization key.
			Assert.True(RunUntil(() => (alert = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null));
			Assert.Equal("Text.Event.Alert", alert.generalText.text);
			// The alphabet layer that OpenEvent returned still exists but is deactivated.
			Assert.False(layer.gameObject.activeSelf);
		}

		// The world opens the attendance on its own, for a new player on the given login day with a reward of 100 coins a day.
		NewbieAttendanceRewardLayer OpenAttendance(int loginDays, int days)
		{
			StartGame();
			// A format string: doubled braces stand for the JSON's own braces, {0} is the day and
			// {1} the amount. Day d therefore pays d * 100 coins.
			string day = "{{\"day\": {0}, \"reward\": {{\"friendId\": \"\", \"goodsList\": [{{\"goodsType\": 1, \"amount\": {1}}}]}}}}";
			// The login answer gets newUserLoginDays as today's day, and world/stages gets one
			// reward for each day from 1 to days.
			Bodies("login", With("login", "newUserLoginDays", loginDays.ToString(), "user"),
				"world/stages", With("world/stages", "newUserCumulativeLoginRewards", "{\"begin\": 0, \"end\": 0, \"newUserCumulativeLoginRewards\": ["
					+ string.Join(",", Enumerable.Range(1, days).Select(d => string.Format(day, d, d * 100))) + "]}"));
			NewbieAttendanceRewardLayer layer = null;
			// Besides the layer and the end of the animation, the wait needs Reward0 built in the
			// grid, and it allows up to 60.
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<NewbieAttendanceRewardLayer>()) != null && !SceneManager.instance.onPlayAnim
				&& layer.transform.Find("Body/ListPanel/Grid/Reward0") != null, 60));
			RunFrames(90);
			return layer;
		}

		[Fact]
		public void NewPlayersAttendanceStampsTodayAndShowsTomorrowsReward()
		{
			NewbieAttendanceRewardLayer layer = OpenAttendance(2, 3);
			Transform grid = layer.transform.Find("Body/ListPanel/Grid");
			// Reward1 is day 2, so 2 * 100 gives x200 after the goods' name key.
			Assert.Equal("Text.Item.1.Name x200", Text(grid.Find("Reward1"), "Name"));
			Assert.Equal(3, grid.childCount);
			// Day 2 is today's: its name alone is in the focus colour.
			Color[] colors = new[] { "Reward0", "Reward1", "Reward2" }.Select(r => grid.Find(r + "/Name").GetComponent<UILabel>().color).ToArray();
			Assert.Equal(colors[0], colors[2]);
			Assert.NotEqual(colors[0], colors[1]);
			Assert.True(layer.transform.Find("SpineTop/Date/Today").gameObject.activeSelf);

			// Accept is sent by name, as the stamp button would. Afterwards the date switches to
			// Tomorrow, the Ok button shows and the tip uses the tomorrow key.
			layer.SendMessage("Accept");
			RunFrames(30);
			Assert.True(layer.transform.Find("SpineTop/Date/Tomorrow").gameObject.activeSelf);
			Assert.True(layer.transform.Find("SpineTop/Button/Ok").gameObject.activeSelf);
			Assert.Equal("Text.NewUserLoginEvent.Desc.Tomorrow", Text(layer.transform, "SpineTop/TipDesc"));
		}

		[Fact]
		public void NewPlayersAttendanceOnDayZeroStillOpensOnTheFirstDay()
		{
			NewbieAttendanceRewardLayer layer = OpenAttendance(0, 2);
			Assert.True(layer.transform.Find("SpineTop/Date/Today").gameObject.activeSelf);
		}

		[Fact]
		public void FullNoticesShowInTurnAndDontShowTodayIsKept()
		{
			StartGame();
			// Both notice URLs point into the test server's files folder, where the two files are
			// written next.
			string a = ServerUrl + "/files/notice_a.png", b = ServerUrl + "/files/notice_b.png";
			string login = Body("login");
			// The regex replaces the login answer's empty fullNotice array, whatever its spacing,
			// with the two URLs. If the array there were not empty, nothing would match and the
			// answer would stay unchanged.
			Bodies("login", System.Text.RegularExpressions.Regex.Replace(login, "\"fullNotice\"\\s*:\\s*\\[\\]", "\"fullNotice\": [\"" + a + "\", \"" + b + "\"]"));
			// The test compares texture objects, not pixels, so each file holds a single byte.
			File.WriteAllBytes(Path.Combine(Player.Start.Server.Folder, "files", "notice_a.png"), new byte[] { 1 });
			File.WriteAllBytes(Path.Combine(Player.Start.Server.Folder, "files", "notice_b.png"), new byte[] { 2 });
			// The world opens the notices on its own, with the images the start downloaded.
			Zenletia.Notice.EventNoticeFullLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<Zenletia.Notice.EventNoticeFullLayer>()) != null && !SceneManager.instance.onPlayAnim, 60));
			UITexture picture = layer.transform.Find("NoticeTexture").GetComponent<UITexture>();
			// Assert.Same checks that the layer shows the very texture kept in
			// SharedData.noticeImage under notice a's URL.
			Assert.Same(SharedData.instance.noticeImage[a], picture.mainTexture);

			// Ticking the box records notice a as hidden and moves on to b, which stays unhidden.
			layer.OnClickDontShowCheckbox();
			Assert.Same(SharedData.instance.noticeImage[b], picture.mainTexture);
			Assert.True(ZenleTiaUtils.IsDontShowNotice(a));
			Assert.False(ZenleTiaUtils.IsDontShowNotice(b));
			// Closing after the last notice clears SharedData.fullNotices.
			layer.Close();
			Assert.Null(SharedData.instance.fullNotices);
			// The server's limited sale comes next, and is closed.
			LimitedShopLayer sale = null;
			Assert.True(RunUntil(() => (sale = Object.FindObjectOfType<LimitedShopLayer>()) != null && !SceneManager.instance.onPlayAnim), "no sale");
			sale.CloseByButton();

			// The settings' notice button asks the server for the list and shows all of it, the hidden one too, without the box.
			Bodies("notice/list", "{\"code\":200,\"result\":{\"bannerNotice\":[],\"fullNotice\":[\"" + a + "\"],\"fullNoticeUrl\":[]}}");
			// The settings are opened only once no layer is on top and no animation is playing.
			Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim && SceneManager.instance.GetToppestLayer() == null));
			SceneManager.instance.menu.SendMessage("ShowSetting");
			Assert.True(RunUntil(() => Object.FindObjectOfType<Zenletia.World.SettingLayer>() != null && !SceneManager.instance.onPlayAnim));
			Object.FindObjectOfType<Zenletia.World.SettingLayer>().SendMessage("ShowEventNoticeBanner");
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<Zenletia.Notice.EventNoticeFullLayer>()) != null && !SceneManager.instance.onPlayAnim, 10), "no notices");
			Assert.Same(SharedData.instance.noticeImage[a], layer.transform.Find("NoticeTexture").GetComponent<UITexture>().mainTexture);
			// Notices opened from the settings hide the DontShow box, and notice a is shown even
			// though it was hidden above.
			Assert.False(layer.transform.Find("DontShow").gameObject.activeSelf);
		}

		[Fact]
		public void StarEventOffersTheGiftStagesReachedAndATapOpensThatStageWithItsGift()
		{
			StartGame();
			string login = Body("login");
			// activeStage 3 puts the player past stage 1 and short of stage 5, the two gift
			// stages.
			Bodies("login", login.Replace("\"activeStage\": 1,", "\"activeStage\": 3,"),
				"world/stages", Into(With("world/stages", "stageSpecialEventGifts", "[{\"goodsType\":1,\"amount\":10,\"stageNum\":1},{\"goodsType\":1,\"amount\":20,\"stageNum\":5}]"),
					"stageSpecialEventGiftsRemainTime", "5000"));
			PlayerPrefs.SetString("gameStart", "gameStart");
			UntilWorld();
			Menu menu = Object.FindObjectOfType<Menu>();
			Assert.True(menu.starEvent.activeSelf);
			// The map marks the gift stage behind the player (on stage 3) with the event, whose tap goes to that stage's gate.
			StageGate gate = Object.FindObjectsOfType<WorldItem>().First(w => w.worldInfo.positionOrder == 1).stageGates[0];
			Transform mark = gate.specialGift.transform.Find("Event");
			Assert.True(mark.gameObject.activeSelf);
			mark.SendMessage("OnClick");
			Assert.True(RunUntil(() => Object.FindObjectOfType<StageInfoLayer>() != null && !SceneManager.instance.onPlayAnim), "the mark's tap opened no stage");
			// The tap on the mark selects stage 1, the gift stage.
			Assert.Equal(1, SharedData.instance.stage);
			// HideLayer closes the stage info, and the wait makes sure it is gone before the menu
			// opens the star collection.
			SceneManager.instance.HideLayer();
			Assert.True(RunUntil(() => Object.FindObjectOfType<StageInfoLayer>() == null && !SceneManager.instance.onPlayAnim));

			menu.SendMessage("ShowStarEvent");
			StarCollectionLayer layer = null;
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<StarCollectionLayer>()) != null && !SceneManager.instance.onPlayAnim));
			// Only stage 1 is reached (the player is past it); the time left is in hours and minutes.
			StarCollectionItem[] items = layer.stageItems.Where(i => i.gameObject.activeSelf).ToArray();
			Assert.Equal(new[] { "1" }, items.Select(i => i.eventNumLabel.text));
			// 5000 seconds is 83 minutes, so the label ends with 1 hour and 23 minutes, each unit
			// taken from the localized Hour and Min texts.
			Assert.EndsWith("1" + I2.Loc.ScriptLocalization.Get("Text.Common.Hour") + " 23" + I2.Loc.ScriptLocalization.Get("Text.Common.Min"), layer.eventRemainTime.text);

			// Challenge on the stage 1 item opens the same stage info that the mark did.
			items[0].SendMessage("Challenge");
			StageInfoLayer info = null;
			Assert.True(RunUntil(() => (info = Object.FindObjectOfType<StageInfoLayer>()) != null && !SceneManager.instance.onPlayAnim));
			RunFrames(30);
			Assert.Equal(1, SharedData.instance.stage);
			Transform reward = info.transform.Find("Child/Top/Stage/StageType/Special/Reward");
			Assert.True(reward.gameObject.activeSelf);
			// The special reward shows stage 1's gift amount, 10, not stage 5's 20.
			Assert.Equal("10", reward.Find("rewardIcon/amount").GetComponent<UILabel>().text);
		}
	}
}
