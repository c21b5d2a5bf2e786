/*
 * Runs the end-of-game result window. Initialize expects the game layer, the record and the
 * result; InitResult binds the buttons, caches widgets, fills both reward slots and the coin
 * count, and then the window counts up the score and reveals the earned stars one by one. When the
 * score count finishes, its EndEvent plays a burst on a cloned label and starts PlayResultEffect,
 * which updates the best score if it was beaten, opens earned random boxes, and only then lets the
 * Home button leave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Zenletia.Support;
using Zenletia.Model;

public class MoleResultSubLayer : WindowBase {
	private MoleGameRecord gameRecord;
	private MoleGameResult gameResult;
	private MoleGameLayer mainLayer;

	private int starGrade = 1;

	UILabel bestScoreLabel;
	SkeletonAnimation bestScoreSpine;
	UILabel scoreLabel;
	UILabel coinCountLabel;
	// Star2Reward
	MoleGameRewardItem star2Reward;
	// Star3Reward
	MoleGameRewardItem star3Reward;

	int oldBestScore;
	int newBestScore;

	private bool effectShowEnd = false;

	public override void Initialize (params object[] param)
	{
		// Any other parameter count only logs an error; the window is still shown.
		if (param.Length == 3) {
			InitResult ((MoleGameLayer)param [0], (MoleGameRecord)param [1], (MoleGameResult)param [2]);
		} else {
			Zentazo.Logger.LogError ("Wrong Param");
		}
		base.Initialize (param);

		Show(null, true);
		// The EndEvent set in InitResult chains into PlayResultEffect once this count completes.
		scoreLabel.GetComponent<CountingLabel>().StartLabelCounting(false, (float)gameRecord.score, 0, 0.7f);
		// 점수 올라가는 효과음
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_score");
		// 별 획득 효과
		StartCoroutine ("ShowStarEffect");
	}

	private void InitResult(MoleGameLayer main, MoleGameRecord record, MoleGameResult result){
		mainLayer = main;
		GetComponent<TweenScale> ().ResetToBeginning ();
		GetComponent<TweenScale> ().PlayForward ();

		gameRecord = record;
		gameResult = result;

		// EventDelegate.Set replaces any handlers already on the buttons, so re-initializing the
		// window does not stack callbacks.
		EventDelegate.Set(transform.Find("BodyPanel/HomeButton").GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnClickHome));
		EventDelegate.Set(transform.Find("BodyPanel/TutorialButton").GetComponent<UIButton>().onClick, mainLayer.OnClickTutorial);

		if (bestScoreLabel == null) {
			bestScoreLabel = transform.Find ("BodyPanel/BestScoreLabel").GetComponent<UILabel> ();
		}
		if (bestScoreSpine == null) {
			bestScoreSpine = transform.Find ("BodyPanel/BestScoreSpine").GetComponent<SkeletonAnimation> ();
		}
		if (scoreLabel == null) {
			scoreLabel = transform.Find ("BodyPanel/ScoreLabel").GetComponent<UILabel> ();
		}
		if (coinCountLabel == null) {
			coinCountLabel = transform.Find ("BodyPanel/CoinCountLabel").GetComponent<UILabel> ();
		}
		// The reward slot components are added at runtime on first use and reused afterwards.
		if (star2Reward == null) {
			star2Reward = transform.Find ("BodyPanel/Star2RewardItem").gameObject.AddComponent<MoleGameRewardItem> ();
		}
		if (star3Reward == null) {
			star3Reward = transform.Find ("BodyPanel/Star3RewardItem").gameObject.AddComponent<MoleGameRewardItem> ();
		}
		star2Reward.SetItem (gameRecord.star2reward, gameResult.star2Reward, gameResult.gainStar2Reward);
		star3Reward.SetItem (gameRecord.star3reward, gameResult.star3Reward, gameResult.gainStar3Reward);

		coinCountLabel.text = string.Format ("x{0}", gameRecord.coinCount);

		// PlayResultEffect compares this stored bonus stage top score with this game's result
		// score.
		oldBestScore = AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageTopScore;
		newBestScore = gameResult.score;

		bestScoreLabel.text = oldBestScore.ToString("N0");
		// On finish: stop the label's position tween and particle loop, then clone the label as
		// its own child, scale the clone to 2x while fading it to 0 over 0.5 seconds, and destroy
		// it.
		scoreLabel.GetComponent<CountingLabel>().EndEvent = delegate() {
			scoreLabel.GetComponent<TweenPosition>().enabled = false;
			scoreLabel.transform.FindChild("Effect").GetComponent<ParticleSystem>().loop = false;
			GameObject labelClone = NGUITools.AddChild(scoreLabel.transform.gameObject, scoreLabel.gameObject);
			TweenScale.Begin(labelClone,0.5f,  new Vector3(2,2,1));
			TweenAlpha tweenAlpha = TweenAlpha.Begin(labelClone, 0.5f, 0);
			tweenAlpha.SetOnFinished(delegate {
				Destroy(labelClone);
			});

			StartCoroutine("PlayResultEffect");
		};

		if (transform.Find ("BodyPanel/TestLabel") != null) {
			transform.Find ("BodyPanel/TestLabel").gameObject.SetActive (false);
		}
	}

	private IEnumerator ShowStarEffect() {
		Transform StarGradeNode = transform.FindChild("TopPanel/StarGrade");
		yield return new WaitForSeconds(0.3f);

		//획득 등급애 따라서 한개부터 순차적으로 출력
		int grade = Mathf.Clamp(gameResult.clearGrade, 1, 3);
		List<_2dxFX_Shiny_Reflect> comps = new List<_2dxFX_Shiny_Reflect>();
		int i=1;
		for (int j = grade + 1; j <= 3; j++) {
			StarGradeNode.FindChild(string.Format("Grade{0}", j)).gameObject.SetActive(false);
		}
		while(i <=grade) {
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(string.Format("se_star_{0}grade", i));
			GameObject starClone = StarGradeNode.FindChild(string.Format("Grade{0}", i)).gameObject;
			comps.Add(starClone.GetComponent<_2dxFX_Shiny_Reflect>());
			starClone.SetActive(grade >= i);
			yield return new WaitForSeconds(0.2f);
			i++;
		}
		// The shine starts on all shown stars together, after the last star appears.
		foreach (var comp in comps) {
			comp.UseShinyCurve = true;
		}
	}
	private IEnumerator PlayResultEffect() {
		yield return new WaitForSeconds(0.3f);
		// Only a strictly higher score animates the best label and shows the spine; a tie does
		// not.
		if (oldBestScore < newBestScore) {
			bestScoreLabel.GetComponent<CountingLabel>().StartLabelCounting(false, (float)newBestScore, 0, 0.7f);
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_score");
			yield return new WaitForSeconds(0.5f);
			bestScoreSpine.gameObject.SetActive(true);
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_special_chance");
		}

		yield return new WaitForSeconds (1f);
		star2Reward.ShowOpenBox();
		star3Reward.ShowOpenBox ();

		yield return new WaitForSeconds (1f);
		// Set last, about 2.3 seconds after the count ends when there is no new best and 2.8 with
		// one; until then OnClickHome does nothing.
		effectShowEnd = true;
	}

	void OnClickHome() {
		if (effectShowEnd) {
			// Returns to the stage from which the bonus stage was entered.
			AlwaysOnMonoBehaviour<SharedData>.instance.stage = AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageEntryStageNum;
			SceneManager.instance.GoToPreviousScene(null);
		}
	}
}
