using System.IO;
using UnityEngine;
using Xunit;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class MiniGameTests : GameTest
	{
		// The stage-ready layer's start in the bonus world opens the mole game's info layer; its start button goes on
		// when the prefab's coin animation ends.
		void EnterMoleGame()
		{
			PlayerPrefs.SetString("ShowedTutorials." + LineGameManager.instance.GetUser().mid, "[100004]"); // the bonus stage's tutorial seen
			SharedData.instance.bonusStageTopScore = 1200;
			SharedData.instance.stage = 7;
			SharedData.instance.bonusStageEntryStageNum = 7;
			var info = SceneManager.instance.ShowLayer<MoleGameInfoLayer>("MoleGameInfoLayer", SceneManager.HidePrevLayerType.NONE, new System.Action(() => { }));
			RunFrames(5);
			Assert.Equal("1,200", info.transform.Find("Top/BestScoreLabel").GetComponent<UILabel>().text);
			info.SendMessage("GoToBonusStage");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MoleGame" && MoleGameManager.instance != null
				&& MoleGameManager.instance.stageInfo != null, 10), "the mole game did not start");
			RunFrames(5);
		}

		// The stand-in answers with the usual bodies but the test's (path → result).
		void Serve(params string[] pathsAndResults)
		{
			for (int i = 1; i < pathsAndResults.Length; i += 2)
				pathsAndResults[i] = "{\"code\": 200, \"result\": " + pathsAndResults[i] + "}";
			Bodies(pathsAndResults);
		}

		[Fact]
		public void MoleGameScoresTheHitsAndShowsTheResult()
		{
			StartToSettledWorld();
			// The server grades the game's 300 points with two stars.
			Bodies("game/bonusSave", With("game/bonusSave", "clearGrade", "2", "bonusGameResult"));
			EnterMoleGame();
			MoleGameManager game = MoleGameManager.instance;
			Assert.Equal(30001, SharedData.instance.stage);
			Assert.Equal(100, game.stageInfo.normalMoleScore);

			// Three moles hit, the rest left alone.
			int hits = 0;
			Assert.True(RunUntil(() =>
			{
				foreach (MoleHole hole in game.GetComponentsInChildren<MoleHole>())
					if (hits < 3 && hole.currentState == MoleHoleStateType.EXPOSE)
					{
						Tap(Camera.main.WorldToScreenPoint(hole.transform.position));
						hits++;
					}
				return Object.FindObjectOfType<MoleResultSubLayer>() != null;
			}, 20), "no result");
			RunFrames(120);

			Assert.Equal(300, game.gameResult.score);
			Assert.Equal(3, game.gameResult.normalMoleClear);
			Assert.True(game.gameResult.star2reward);
			Assert.False(game.gameResult.star3reward);
			Transform result = Object.FindObjectOfType<MoleResultSubLayer>().transform;
			Assert.Equal("300", result.Find("BodyPanel/ScoreLabel").GetComponent<UILabel>().text);
			// The server's best score (1,500) beats the one kept (1,200).
			Assert.Equal("1,500", result.Find("BodyPanel/BestScoreLabel").GetComponent<UILabel>().text);
			Assert.Equal("x100", result.Find("BodyPanel/Star2RewardItem/AmountLabel").GetComponent<UILabel>().text);
			// Two stars show, the third stays off.
			Assert.True(result.Find("TopPanel/StarGrade/Grade2").gameObject.activeSelf);
			Assert.False(result.Find("TopPanel/StarGrade/Grade3").gameObject.activeSelf);

			// Home goes back to the world, at the stage the bonus stage was entered from.
			result.SendMessage("OnClickHome");
			Assert.True(RunUntil(() => Application.loadedLevelName == "World", 10), "home did not go back to World");
			Assert.Equal(7, SharedData.instance.stage);
		}
	

		[Fact]
		public void BombsTakePointsAndStarsBackButNotBelowZero()
		{
			StartToSettledWorld();
			Serve("world/playMap", "{\"playMap\": {\"stageNum\": 30001, \"time\": 30, \"phaseCount\": 0, \"phases\": [], \"bonusStageInfo\": "
				+ "{\"normalMoleScore\": 100, \"normalMoleRate\": 3, \"bombMoleRate\": 3, \"bombMoleDemage\": -150, \"star2RewardScore\": 200, \"star3RewardScore\": 600}}}",
				"game/start", "{\"gameStartResult\": {\"gameKey\": \"k\"}}", "game/bonusSave", "{}");
			EnterMoleGame();
			MoleGameManager game = MoleGameManager.instance;
			// A bomb first (the score stays 0), then two moles (200: the second star), then a bomb (50: the star is lost).
			int step = 0;
			int[] wanted = { 1, 0, 0, 1 };
			int[] scores = new int[4];
			Assert.True(RunUntil(() =>
			{
				foreach (MoleHole hole in game.GetComponentsInChildren<MoleHole>())
					if (step < 4 && hole.currentState == MoleHoleStateType.EXPOSE && (hole.moleType >= MoleType.BOMB_NORMAL ? 1 : 0) == wanted[step])
					{
						Tap(Camera.main.WorldToScreenPoint(hole.transform.position));
						scores[step++] = game.gameResult.score;
					}
				return step == 4;
			}, 10), "not enough moles");
			Assert.Equal(new[] { 0, 100, 200, 50 }, scores);
			Assert.Equal(2, game.gameResult.bombMissCount);
			Assert.Equal(300, game.gameResult.paneltyScore);
			Assert.False(game.gameResult.star2reward);
		}

		[Fact]
		public void WithoutStageDataTheBonusStageIsDismissed()
		{
			StartToSettledWorld();
			Serve("world/playMap", "{}", "game/dismissBunusStage", "{}");
			bool cancelled = false;
			SceneManager.instance.ShowLayer("MoleGameInfoLayer", SceneManager.HidePrevLayerType.NONE, new System.Action(() => cancelled = true));
			RunFrames(5);
			var info = Object.FindObjectOfType<MoleGameInfoLayer>();
			info.SendMessage("GoToBonusStage");
			Assert.True(RunUntil(() => Object.FindObjectOfType<Zenletia.Common.PopupLayer>() != null), "no popup");
			RunFrames(3);
			Assert.Equal("NO STAGE DATA!", Object.FindObjectOfType<Zenletia.Common.PopupLayer>().generalText.text);
			Object.FindObjectOfType<Zenletia.Common.PopupLayer>().SendMessage("Ok");
			Assert.True(RunUntil(() => cancelled), "the stage was not dismissed");
			RunFrames(3);
			Assert.Null(Object.FindObjectOfType<MoleGameInfoLayer>());
			Assert.Equal("World", Application.loadedLevelName);
		}
	}
}
