/*
 * Drives the running game through xUnit to check the tutorial flow. Each test starts with
 * StartToWorldAt, which rewrites the recorded login answer's tutorialStep and optional tutorials
 * map and then waits for the World scene to settle. It then opens a tutorial in one of three ways:
 * by entering a stage, through the tutorial menu, or directly with
 * SimpleTutorialLayer.ShowTutorial. The assertions read three pieces of shared state: the user's
 * tutorialStep held by LineGameManager, the per-user PlayerPrefs string under ShownKey, and
 * ZenleTiaUtils.CheckTutorial. ShownKey needs the logged-in user, so it is read only after
 * StartToWorldAt.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The tutorials: the login answer's tutorialStep, SimpleTutorialLayer, the tutorial menu, and the steps saved.</summary>
	[Collection("engine")]
	public class TutorialTests : IngameTest
	{
		/// <summary>Starts with the login answer's user at this tutorialStep.</summary>
		void StartToWorldAt(int tutorialStep, string tutorials = "null")
		{
			StartGame();
			string login = Body("login");
			// The Replace calls only match the exact texts "\"tutorialStep\": 4" and "\"events\":
			// []"; if either is missing, that part of the body passes unchanged. For example,
			// StartToWorldAt(2) turns "tutorialStep": 4 into "tutorialStep": 2. The tutorials text
			// is spliced in as raw JSON before "events".
			Bodies("login", login.Replace("\"tutorialStep\": 4", "\"tutorialStep\": " + tutorialStep)
				.Replace("\"events\": []", "\"tutorials\": " + tutorials + ", \"events\": []"));
			// Both conditions are needed: the scene name alone can change before the World scene's
			// WorldInitializer exists.
			Assert.True(RunUntil(() => Application.loadedLevelName == "World"
				&& Object.FindObjectOfType<Zenletia.World.WorldInitializer>() != null, 60), "the start did not reach World");
			// Each test begins with no scene animation running.
			Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim));
		}

		/// <summary>
		/// The saved list is kept per user, because the key ends with the logged-in user's mid.
		/// </summary>
		static string ShownKey { get { return "ShowedTutorials." + LineGameManager.instance.GetUser().mid; } }

		[Fact]
		public void NewUsersFirstStageOpensItsTutorialWhichIsReportedAndKeptThenPlays()
		{
			StartToWorldAt(0);
			// A step-0 user still has the stage-1 tutorial pending before the stage is played.
			Assert.True(ZenleTiaUtils.CheckTutorial(SharedData.instance.Tutorials[1]));
			string key = ShownKey;

			// Stage 1 entered: its board opens the first tutorial for a user who hasn't seen it.
			PlayStage(1, false);
			SimpleTutorialLayer layer = null;
			// The lambda assigns layer, so the steps below use the instance that was found.
			Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<SimpleTutorialLayer>()) != null, 10), "no tutorial");
			RunFrames(5);
			Transform basic = layer.GetComponentInChildren<SimpleTutorial_Basic>(true).transform;
			Assert.True(basic.Find("1").gameObject.activeSelf);
			// Skipping a first-time tutorial does not close it; it jumps to the "complete" page,
			// and the touch on that page ends it.
			layer.SendMessage("OnClickSkip");
			Assert.True(basic.Find("complete").gameObject.activeSelf);
			basic.SendMessage("OnTouch");

			// Unity's == treats a destroyed object as null, so this waits for the layer to be
			// destroyed.
			Assert.True(RunUntil(() => layer == null));
			// The shown tutorial is saved as a bracketed list of numbers under the user's key.
			Assert.Equal("[1]", PlayerPrefs.GetString(key));
			// The completeTutorial answer's user (step 1) replaced the new user.
			Assert.Equal(1, LineGameManager.instance.GetUser().tutorialStep);
			Assert.False(ZenleTiaUtils.CheckTutorial(TutorialType.NORMAL));
			// The closed tutorial lets the stage go on: its ready-go's "block_open" starts the play.
			Assert.True(RunUntil(() => BoardController.instance.IsPlaying, 10), "not playing");
		}

		[Fact]
		public void LoginTutorialsJoinTheStageTableOnlyWhereNeitherStageNorTypeIsTaken()
		{
			// NORMAL at 3 and STONE_TRAP at 6 collide with a type or stage already in the table,
			// and NO_SUCH is no known type. So only KEY_BLOCK at 21 and OCTOPUS_BLOCK at 40 join,
			// stage 6 keeps ACTIVE_ITEM, and the table ends with 6 entries.
			StartToWorldAt(0, "{\"KEY_BLOCK\": 21, \"NORMAL\": 3, \"STONE_TRAP\": 6, \"NO_SUCH\": 30, \"OCTOPUS_BLOCK\": 40}");
			var table = SharedData.instance.Tutorials;
			Assert.Equal(TutorialType.KEY_BLOCK, table[21]);
			Assert.Equal(TutorialType.OCTOPUS_BLOCK, table[40]);
			Assert.Equal(TutorialType.ACTIVE_ITEM, table[6]);
			Assert.False(table.ContainsKey(3) || table.ContainsKey(30));
			Assert.Equal(6, table.Count);
		}

		[Fact]
		public void TutorialMenuReplaysWithoutSavingProgress()
		{
			StartToWorldAt(0);
			string key = ShownKey;
			TutorialSelectionLayer menu = SceneManager.instance.ShowLayer<TutorialSelectionLayer>("TutorialSelectionLayer");
			Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim));

			Transform[] buttons = menu.transform.Find("grid").Cast<Transform>().ToArray();
			// The menu grid holds nine buttons, told apart by the Button index (0 is the basic
			// one, 8 the last).
			Assert.Equal(9, buttons.Length);
			Transform basic = buttons.Single(b => b.GetComponent<Zenletia.Common.Button>().index == 0);
			Assert.Equal("기본", basic.Find("text").GetComponent<UILabel>().text);
			Assert.Equal("콘 월드", buttons.Single(b => b.GetComponent<Zenletia.Common.Button>().index == 8).Find("text").GetComponent<UILabel>().text);

			menu.SendMessage("OnClickTutorial", basic.gameObject);
			SimpleTutorialLayer layer = Object.FindObjectOfType<SimpleTutorialLayer>();
			Assert.NotNull(layer);
			RunFrames(5);
			layer.SendMessage("OnClickSkip");   // a replay closes at once

			Assert.True(RunUntil(() => layer == null));
			Assert.True(menu != null);
			// A replay leaves every kind of progress as it was: no saved key, step still 0, and
			// NORMAL still pending.
			Assert.False(PlayerPrefs.HasKey(key));
			Assert.Equal(0, LineGameManager.instance.GetUser().tutorialStep);
			Assert.True(ZenleTiaUtils.CheckTutorial(TutorialType.NORMAL));
		}

		[Fact]
		public void StepsTheServerHasAreNotSentAgainAndLaterTutorialsGoByPrefs()
		{
			// At step 2, the step covers NORMAL and ACTIVE_ITEM, while EQUIP_ITEM and TREASURE
			// remain pending.
			StartToWorldAt(2);
			string key = ShownKey;
			Assert.False(ZenleTiaUtils.CheckTutorial(TutorialType.NORMAL));
			Assert.False(ZenleTiaUtils.CheckTutorial(TutorialType.ACTIVE_ITEM));
			Assert.True(ZenleTiaUtils.CheckTutorial(TutorialType.EQUIP_ITEM));
			Assert.True(ZenleTiaUtils.CheckTutorial(TutorialType.TREASURE));

			foreach (TutorialType type in new[] { TutorialType.ACTIVE_ITEM, TutorialType.TREASURE })
			{
				SimpleTutorialLayer layer = SimpleTutorialLayer.ShowTutorial(false, type);
				RunFrames(5);
				layer.OnClickOk();
				Assert.True(RunUntil(() => layer == null && !SceneManager.instance.onPlayAnim));
			}

			// Step 2 was not sent (the server's answer would have set step 1); both are kept as shown.
			Assert.Equal(2, LineGameManager.instance.GetUser().tutorialStep);
			// Both tutorials shown here are saved locally, including the one the step already
			// covered.
			Assert.Equal("[2,100003]", PlayerPrefs.GetString(key));
			Assert.False(ZenleTiaUtils.CheckTutorial(TutorialType.TREASURE));
			// Saving TREASURE closes only that type; ITEM_GACHA stays pending.
			Assert.True(ZenleTiaUtils.CheckTutorial(TutorialType.ITEM_GACHA));
		}
	}
}
