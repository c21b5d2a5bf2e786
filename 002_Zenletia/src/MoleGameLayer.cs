/*
 * Runs the HUD of a timed mole-hitting bonus stage: the timer and warning state, the score and
 * coin counters, a star gauge with reward markers, pooled smoke effects, pause, and the hand-off
 * to the result screen at time over. Initialize resolves child objects by path under this
 * transform. InitGame calls it and must run before the update methods, which use the resolved
 * fields. MoleGameManager.instance supplies stage thresholds and reward types and receives the
 * star flags that SetStar writes. At time over the record is posted to the server, and
 * WaitForResult polls until the response has been stored before it opens the result layer.
 */
using System.Collections;
using System.Collections.Generic;
using Zentazo;
using UnityEngine;
using Spine.Unity;
using Zenletia.Model;
using Zenletia.Support;
public class MoleGameLayer : MonoBehaviour {

  private UISprite sideBgSprite;
  private CustomSpriteAnimation leftBulbAnimation;
  private CustomSpriteAnimation rightBulbAnimation;

  private UILabel timeLabel;
  private UILabel scoreLabel;
  private CountingLabel scoreCounting;
  private UILabel lostScoreLabel;
  private UILabel coinCountLabel;
  private SkeletonAnimation coinGainSpineEffect;

  private GameObject infoWarningLight;
  private GameObject boardWarnSpine;
  private GameObject boardNeonDecoSpine;

  private UISprite gaugeSprite;
  private UISlider starGaugeSlider;
  private UISprite gaugeStar2Sprite;
  private UISprite gaugeStar3Sprite;
  private UISprite star2RewardIconSprite;
  private UISprite star2RewardBoxSprite;
  private UISprite star3RewardIconSprite;
  private UISprite star3RewardBoxSprite;

  private GameObject smokeSpritePrefab_3x3;
  private GameObject smokeSpritePrefab_2x3;
  private GameObject smokeSpritePrefab_3x2;
  private GameObject smokeSpritePrefab_2x2;
  private GameObject timeOverLayer;

  /// <summary>
  /// Latest time passed to UpdateTime. The pause-close callback reads it to decide whether to
  /// restart the hurry-up loop.
  /// </summary>
  private float remainTime = 0;
  /// <summary>
  /// Whole seconds shown on the label, rounded up. beforeSec keeps the previous value so the label
  /// pulse fires only when the displayed second changes.
  /// </summary>
  private int remainSec = 0;
  private int beforeSec = 0;

  private readonly float WARNING_TIME = 10.0f;
  /// <summary>
  /// Added once to the depth of every widget in each smoke template when it is first resolved, so
  /// clones made from those templates carry depths 150 higher than authored.
  /// </summary>
  private readonly int RESERVED_SMOKE_DEPTH = 150;
  private Color sideBgColorDefault = new Color(0, 210f / 255f, 1);
  private Color sideBgColorWarning = new Color(49f / 255f, 10f / 255f, 76f / 255f);
  private Color lowTimeColor = new Color(255f / 255f, 99f / 255f, 38f / 255f);

  /// <summary>
  /// Local x range for the star-2 marker. InitGame places it by the ratio of the star-2 score to
  /// the star-3 score.
  /// </summary>
  private readonly float MinStar2X = 82;
  private readonly float MaxStar2X = 210;

  private MoleGameRecord moleGameRecord;
  private MoleGameResult moleGameResult;
  /// <summary>
  /// Smoke instances, matched by GameObject name. Entries are deactivated rather than destroyed
  /// when their tween finishes, so they can be reused.
  /// </summary>
  private List<GameObject> smokePool = new List<GameObject> { };

  /// <summary>
  /// Most lookups are guarded by a null check, so repeat calls keep existing references. The depth
  /// shift on smoke templates sits inside those guards and is applied only on first resolution.
  /// </summary>
  public void Initialize() {
    if ( timeOverLayer == null) {
      timeOverLayer = transform.Find("TimeOver").gameObject;
    }
    if (sideBgSprite == null) {
      sideBgSprite = transform.Find("Background/SideBgSprite").GetComponent<UISprite>();
    }
    if (leftBulbAnimation == null) {
      leftBulbAnimation = transform.Find("Background/LightLSprite").GetComponent<CustomSpriteAnimation>();
    }
    if (rightBulbAnimation == null) {
      rightBulbAnimation = transform.Find("Background/LightRSprite").GetComponent<CustomSpriteAnimation>();
    }
    if (timeLabel == null) {
      timeLabel = transform.Find("StageInfo/TimeLabel").GetComponent<UILabel>();
    }
    if (scoreLabel == null) {
      scoreLabel = transform.Find("StageInfo/ScoreLabel").GetComponent<UILabel>();
    }
    if (scoreLabel != null) {
      scoreCounting = scoreLabel.gameObject.AddComponent<CountingLabel>();
      scoreCounting.SetValue(0);
    }
    if (lostScoreLabel == null) {
      lostScoreLabel = transform.Find("StageInfo/LostScoreLabel").GetComponent<UILabel>();
      // The label hides itself when its slide tween ends, so ShowLostScore only has to show it and
      // restart the tween.
      lostScoreLabel.GetComponent<TweenPosition>().SetOnFinished(() => {
        lostScoreLabel.gameObject.SetActive(false);
      });
    }
    if (coinCountLabel == null) {
      coinCountLabel = transform.Find("StageInfo/CoinCounter/CountLabel").GetComponent<UILabel>();
    }
    if (coinGainSpineEffect == null) {
      coinGainSpineEffect = transform.Find("StageInfo/CoinCounter/GainSpineEffect").GetComponent<SkeletonAnimation>();
    }
    if (infoWarningLight == null) {
      infoWarningLight = transform.Find("Background/BgLightSprite").gameObject;
    }
    if (boardWarnSpine == null) {
      boardWarnSpine = transform.Find("Background/BoardWarnSpine").gameObject;
    }
    if (boardNeonDecoSpine == null) {
      boardNeonDecoSpine = transform.Find("Background/BoardNeonDecoSpine").gameObject;
    }
    if (gaugeSprite == null) {
      gaugeSprite = transform.Find("StageInfo/StarGauge/GaugeSprite").GetComponent<UISprite>();
    }
    if (starGaugeSlider == null) {
      starGaugeSlider = transform.Find("StageInfo/StarGauge").GetComponent<UISlider>();
    }
    if (gaugeStar2Sprite == null) {
      gaugeStar2Sprite = transform.Find("StageInfo/StarGauge/StarSprite2").GetComponent<UISprite>();
    }
    if (gaugeStar3Sprite == null) {
      gaugeStar3Sprite = transform.Find("StageInfo/StarGauge/StarSprite3").GetComponent<UISprite>();
    }
    if (star2RewardIconSprite == null) {
      star2RewardIconSprite = transform.Find("StageInfo/StarGauge/StarSprite2/ItemIconSprite").GetComponent<UISprite>();
    }
    if (star3RewardIconSprite == null) {
      star3RewardIconSprite = transform.Find("StageInfo/StarGauge/StarSprite3/ItemIconSprite").GetComponent<UISprite>();
    }
    if (star2RewardBoxSprite == null) {
      star2RewardBoxSprite = transform.Find("StageInfo/StarGauge/StarSprite2/BonusBoxSprite").GetComponent<UISprite>();
    }
    if (star3RewardBoxSprite == null) {
      star3RewardBoxSprite = transform.Find("StageInfo/StarGauge/StarSprite3/BonusBoxSprite").GetComponent<UISprite>();
    }
    if (smokeSpritePrefab_3x3 == null) {
      smokeSpritePrefab_3x3 = transform.Find("Stage/Smoke_3x3").gameObject;
      foreach (UIWidget widget in smokeSpritePrefab_3x3.GetComponentsInChildren<UIWidget>(true)) {
        widget.depth += RESERVED_SMOKE_DEPTH;
      }
    }
    if (smokeSpritePrefab_2x3 == null) {
      smokeSpritePrefab_2x3 = transform.Find("Stage/Smoke_2x3").gameObject;
      foreach (UIWidget widget in smokeSpritePrefab_2x3.GetComponentsInChildren<UIWidget>(true)) {
        widget.depth += RESERVED_SMOKE_DEPTH;
      }
    }
    if (smokeSpritePrefab_3x2 == null) {
      smokeSpritePrefab_3x2 = transform.Find("Stage/Smoke_3x2").gameObject;
      foreach (UIWidget widget in smokeSpritePrefab_3x2.GetComponentsInChildren<UIWidget>(true)) {
        widget.depth += RESERVED_SMOKE_DEPTH;
      }
    }
    if (smokeSpritePrefab_2x2 == null) {
      smokeSpritePrefab_2x2 = transform.Find("Stage/Smoke_2x2").gameObject;
      foreach (UIWidget widget in smokeSpritePrefab_2x2.GetComponentsInChildren<UIWidget>(true)) {
        widget.depth += RESERVED_SMOKE_DEPTH;
      }
    }
    // EventDelegate.Set replaces the button's existing onClick list, so calling Initialize again
    // does not stack pause handlers.
    EventDelegate.Set(transform.Find("PauseButton").GetComponent<UIButton>().onClick, OnClickPause);
  }

  /// <summary>
  /// Applied to every smoke position by GetSmokeAddPosition, moving each effect 20 units down.
  /// </summary>
  private Vector3 smokeCorrection = new Vector3(0, -20.0f, 0);

  /// <summary>
  /// Pauses the game, dims the layer, pauses the hurry-up loop and freezes only the active smoke
  /// tweens. The callback passed to the pause layer reverses each step; the hurry-up loop restarts
  /// only when fewer than WARNING_TIME seconds remain.
  /// </summary>
  private void OnClickPause() {
    MoleGameManager.instance.PauseToggle(true);
    transform.FindChild("Dim").gameObject.SetActive(true);
    SoundManager.instance.PauseSound("se_hurryup_2");
    // 연기 위치 및 트위닝을 멈춘다.
    for (int i = 0; i < smokePool.Count; i++) {
      if (smokePool[i].activeSelf) {
        smokePool[i].GetComponent<TweenScale>().enabled = false;
      }
    }
    SceneManager.instance.ShowLayer("PauseLayer", SceneManager.HidePrevLayerType.NONE, new System.Action(() => {
      MoleGameManager.instance.PauseToggle(false);
      transform.FindChild("Dim").gameObject.SetActive(false);
      if (remainTime < WARNING_TIME) {
        SoundManager.instance.PlaySound("se_hurryup_2", true);
      }
      // 연기 트위닝을 다시 재생한다.
      for (int i = 0; i < smokePool.Count; i++) {
        if (smokePool[i].activeSelf) {
          smokePool[i].GetComponent<TweenScale>().enabled = true;
        }
      }
    }));
  }

  public void OnClickTutorial() {
    SimpleTutorialLayer.ShowTutorial(true, TutorialType.BONUS_STAGE);
  }

  /// <summary>
  /// Puts the HUD in its pre-start, non-warning state. The bulbs start FLASH only when they are not
  /// already playing it, so a running loop is not restarted.
  /// </summary>
  public void InitGame(float gameTime) {
    Initialize();
    timeLabel.text = Mathf.CeilToInt(gameTime).ToString();
    infoWarningLight.SetActive(false);
    boardWarnSpine.SetActive(false);
    boardNeonDecoSpine.SetActive(false);
    sideBgSprite.color = sideBgColorDefault;
    if (leftBulbAnimation.GetCurrentClipName() != "FLASH") {
      leftBulbAnimation.Play("FLASH");
    }
    if (rightBulbAnimation.GetCurrentClipName() != "FLASH") {
      rightBulbAnimation.Play("FLASH");
    }
    timeLabel.color = Color.white;
    // Example: star-2 score 500 and star-3 score 1000 give 82 + 128 * 500 / 1000 = 146.
    float X = MinStar2X + ((MaxStar2X - MinStar2X) * MoleGameManager.instance.stageInfo.star2RewardScore / MoleGameManager.instance.stageInfo.star3RewardScore);
    gaugeStar2Sprite.transform.localPosition = new Vector3(X, gaugeStar2Sprite.transform.localPosition.y, gaugeStar2Sprite.transform.localPosition.z);
    SetGaugeRewardIcon(MoleGameManager.instance.stageInfo.star2BonusReward, gaugeStar2Sprite);
    SetGaugeRewardIcon(MoleGameManager.instance.stageInfo.star3BonusReward, gaugeStar3Sprite);
    // SetStar(1) shows both gauge stars as unearned and clears both star flags in the game result.
    SetStar(1);
  }

  public void StartGame() {
    boardNeonDecoSpine.SetActive(true);
  }

  /// <summary>
  /// Finds the icon and box children by name under the given star sprite. Types 22 and 2 show the
  /// icon in its unearned sprite. The listed box types show only the box, and any other type hides
  /// both.
  /// </summary>
  private void SetGaugeRewardIcon(int rewardTypeInt, UISprite gaugeRewardIcon) {
    UISprite iconSprite = gaugeRewardIcon.transform.Find("ItemIconSprite").GetComponent<UISprite>();
    UISprite boxSprite = gaugeRewardIcon.transform.Find("BonusBoxSprite").GetComponent<UISprite>();

    switch (rewardTypeInt) {
      case 22:
        iconSprite.spriteName = GetGaugeItemIconName(rewardTypeInt, false);
        iconSprite.gameObject.SetActive(true);
        boxSprite.gameObject.SetActive(false);
        break;
      case 2:
        iconSprite.spriteName = GetGaugeItemIconName(rewardTypeInt, false);
        iconSprite.gameObject.SetActive(true);
        boxSprite.gameObject.SetActive(false);
        break;
      case 36:
      case 40:
      case 41:
      case 42:
      case 20:
      case 14:
        iconSprite.gameObject.SetActive(false);
        boxSprite.gameObject.SetActive(true);
        break;
      default:
        iconSprite.gameObject.SetActive(false);
        boxSprite.gameObject.SetActive(false);
        break;
    }
  }

  /// <summary>
  /// Returns the earned variant when on is true and the unearned one otherwise. Unlisted types give
  /// an empty string.
  /// </summary>
  private string GetGaugeItemIconName(int rewardTypeInt, bool on) { // whether icon is on or off is based on wether user has achieved the reward
    switch (rewardTypeInt) {
      case 22:
        return (on) ? "bonus_ingame_icon_05" : "bonus_ingame_icon_06";
      case 2:
        return (on) ? "bonus_ingame_icon_03" : "bonus_ingame_icon_04";
      case 36:
      case 40:
      case 41:
      case 42:
      case 20:
      case 14:
        return (on) ? "bonus_ingame_icon_01" : "bonus_ingame_icon_02";
      default:
        return string.Empty;
    }
  }

  /// <summary>
  /// Must agree with SetGaugeRewardIcon: only 22 and 2 count as icon rewards, and every other
  /// value, listed or not, counts as a box.
  /// </summary>
  private bool IsIconSprite(int rewardTypeInt) { // these reward types will not be placed in a box
    switch (rewardTypeInt) {
      case 22:
      case 2:
        return true;
      case 36:
      case 40:
      case 41:
      case 42:
      case 20:
      case 14:
      default:
        return false;
    }
  }

  /// <summary>
  /// Example: 9.2 seconds shows 10, and the next call with 8.7 shows 9. Because beforeSec (10)
  /// differs from 9, the label pulses. Values at or below 0 display 0.
  /// </summary>
  public void UpdateTime(float time) {
    remainTime = time;

    beforeSec = remainSec;
    remainSec = time > 0 ? Mathf.CeilToInt(time) : 0;
    timeLabel.text = remainSec.ToString();

    if (time < WARNING_TIME) {
      // Entry into the warning state runs once, because it is guarded by the light being inactive.
      // The else branch resets the default visuals on every call while time is at or above the
      // threshold.
      if (!infoWarningLight.activeSelf) {
        infoWarningLight.SetActive(true);
        boardWarnSpine.SetActive(true);
        boardNeonDecoSpine.SetActive(false);
        sideBgSprite.color = sideBgColorWarning;
        timeLabel.color = lowTimeColor;
        SoundManager.instance.PlaySound("se_hurryup_2", true);
      }
      // The beforeSec > 0 check skips the pulse when the previous value was 0, as on the first
      // call or on repeated calls after the clock has reached 0.
      if (beforeSec > 0 && beforeSec != remainSec) {
        timeLabel.GetComponent<TweenScale>().ResetToBeginning();
        timeLabel.GetComponent<TweenScale>().PlayForward();
      }
    }
    else {
      infoWarningLight.SetActive(false);
      boardWarnSpine.SetActive(false);
      boardNeonDecoSpine.SetActive(true);
      sideBgSprite.color = sideBgColorDefault;
      timeLabel.color = Color.white;
    }
  }

  /// <summary>
  /// The counting label animates to the new score over 0.3 seconds. Gains pulse the scale and
  /// losses play the rotation shake. The gauge fill is score over the star-3 score, e.g. 750 / 1000
  /// = 0.75.
  /// </summary>
  public void UpdateScore(int score, bool decrease) {
    scoreCounting.StartLabelCounting(false, score, 0, 0.3f);
    if (!decrease) {
      scoreLabel.GetComponent<TweenScale>().ResetToBeginning();
      scoreLabel.GetComponent<TweenScale>().PlayForward();
    }
    else {
      scoreLabel.GetComponent<TweenRotation>().ResetToBeginning();
      scoreLabel.GetComponent<TweenRotation>().PlayForward();
    }
    starGaugeSlider.value = (float) score / (float)MoleGameManager.instance.stageInfo.star3RewardScore;
  }

  public void UpdateCoin(int coin) {
    coinCountLabel.text = string.Format("x{0}", coin);
    // Stopping by name before starting means rapid coin gains restart a single waiting coroutine
    // instead of running several.
    StopCoroutine("ShowCoinGainSpine");
    StartCoroutine("ShowCoinGainSpine");
  }

  /// <summary>
  /// Waits frame by frame until the Spine state exists, then plays "animation" once on track 0.
  /// </summary>
  private IEnumerator ShowCoinGainSpine() {
    while (coinGainSpineEffect.state == null) {
      yield return null;
    }

    coinGainSpineEffect.state.SetAnimation(0, "animation", false);
  }

  public void ShowLostScore(int val) {
    // Mathf.Abs makes both 30 and -30 display as "-30".
    lostScoreLabel.text = string.Format("-{0}", Mathf.Abs(val));
    lostScoreLabel.GetComponent<TweenPosition>().ResetToBeginning();
    lostScoreLabel.GetComponent<TweenPosition>().PlayForward();
    lostScoreLabel.gameObject.SetActive(true);
  }

  /// <summary>
  /// Counts other than 1, 2 and 3 change nothing. Each handled count sets the gauge star sprites,
  /// the reward visuals and both result flags together.
  /// </summary>
  public void SetStar(int count) {
    if (count == 1) {
      gaugeStar2Sprite.spriteName = "bonus_ingame_star_2";
      gaugeStar3Sprite.spriteName = "bonus_ingame_star_2";
      ShowStarOnOff(false, false);

      // store star achievements in gameResult
      MoleGameManager.instance.gameResult.star2reward = false;
      MoleGameManager.instance.gameResult.star3reward = false;
    }
    if (count == 2) {
      gaugeStar2Sprite.spriteName = "bonus_ingame_star_1";
      gaugeStar3Sprite.spriteName = "bonus_ingame_star_2";
      ShowStarOnOff(true, false);

      // store star achievements in gameResult
      MoleGameManager.instance.gameResult.star2reward = true;
      MoleGameManager.instance.gameResult.star3reward = false;
    }
    if (count == 3) {
      gaugeStar2Sprite.spriteName = "bonus_ingame_star_1";
      gaugeStar3Sprite.spriteName = "bonus_ingame_star_1";
      ShowStarOnOff(true, true);

      // store star achievements in gameResult
      MoleGameManager.instance.gameResult.star2reward = true;
      MoleGameManager.instance.gameResult.star3reward = true;
    }
  }

  /// <summary>
  /// When play is false, every tweener on the sprite is rewound and disabled. When play is true, T
  /// picks which tweener's enabled flag is tested. If that tweener is still enabled, nothing is
  /// replayed, so repeated SetStar calls do not restart the animation or the sound.
  /// </summary>
  private void StarRewardTween<T>(UISprite targetSprite, bool play) where T : UITweener {
    if (!play) {
      foreach (var tween in targetSprite.GetComponents<UITweener>()) {
        tween.ResetToBeginning();
        tween.enabled = false;
      }
    }
    else if (!targetSprite.GetComponent<T>().enabled) {
      foreach (var tween in targetSprite.GetComponents<UITweener>()) {
        tween.ResetToBeginning();
        tween.PlayForward();
      }
      SoundManager.instance.PlaySound("se_reward_bonus");
    }
  }
  /// <summary>
  /// For each star, icon rewards use the icon sprite with a position tween, and box rewards use the
  /// box sprite with a rotation tween. The chosen sprite then gets its earned or unearned name,
  /// with alpha 0.3 when unearned. The sprite variable is reused for star 3.
  /// </summary>
  private void ShowStarOnOff(bool star2, bool star3) {
    var sprite = star2RewardIconSprite;
    if (IsIconSprite(MoleGameManager.instance.stageInfo.star2BonusReward)) {
      sprite = star2RewardIconSprite;
      StarRewardTween<TweenPosition>(sprite, star2);
    }
    else {
      sprite = star2RewardBoxSprite;
      StarRewardTween<TweenRotation>(sprite, star2);
    }

    sprite.spriteName = GetGaugeItemIconName(MoleGameManager.instance.stageInfo.star2BonusReward, star2);
    sprite.alpha = (star2) == false ? 0.3f : 1f;

    if (IsIconSprite(MoleGameManager.instance.stageInfo.star3BonusReward)) {
      sprite = star3RewardIconSprite;
      StarRewardTween<TweenPosition>(sprite, star3);
    }
    else {
      sprite = star3RewardBoxSprite;
      StarRewardTween<TweenRotation>(sprite, star3);
    }

    sprite.spriteName = GetGaugeItemIconName(MoleGameManager.instance.stageInfo.star3BonusReward, star3);
    sprite.alpha = (star3) == false ? 0.3f : 1f;
  }

  public void ShowTimeOver(MoleGameRecord gameResult) {
    timeOverLayer.SetActive(true);
    SoundManager.instance.PlaySound("voice_timeover-01");
    moleGameRecord = gameResult;
    // Schedules the first result check 2.5 seconds later, so the time-over overlay stays up at
    // least that long even if the server replies sooner.
    Invoke("WaitForResult", 2.5f);
    Hashtable param = new Hashtable();
    // stageNum falls back to 30001 when no SharedData instance exists.
    param.Add("stageNum", AlwaysOnMonoBehaviour<SharedData>.instance != null ? AlwaysOnMonoBehaviour<SharedData>.instance.stage : 30001);
    param.Add("gamekey", AlwaysOnMonoBehaviour<SharedData>.instance.gameKey);
    param.Add("score", gameResult.score);
    param.Add("coinCount", gameResult.coinCount);
    param.Add("normalMoleCount", gameResult.normalMoleClear);
    param.Add("fastMoleCount", gameResult.fastMoleClear);
    param.Add("helmetMoleCount", gameResult.helmetMoleClear);
    param.Add("bombMoleCount", gameResult.bombMoleClear);
    param.Add("coinMoleCount", gameResult.coinMoleClear);
    param.Add("bombDemegeCount", gameResult.bombMissCount);
    param.Add("startTime", gameResult.gameStartTime);
    // The end time is taken now and converted with the project utility. The start time comes from
    // the record.
    param.Add("endTime", ZenleTiaUtils.DateTimeToJavaTimestamp(System.DateTime.Now));
    // On success the response is stored for WaitForResult. Without a result, the error is logged
    // and the scene returns to World.
    ApiRequest.MoleGameResult(param).Call((r) => {
      if (r.bonusGameResult != null) {
        moleGameResult = r.bonusGameResult;
      }
      else {
        Zentazo.Logger.LogError("No MoleGameResult!!");
        SceneManager.instance.GoToScene("World", null);
      }
    });
  }

  /// <summary>
  /// Checks again every 0.5 seconds until the server callback has stored a result. It then hides
  /// the overlay and passes this layer, the record and the result to the result layer.
  /// </summary>
  private void WaitForResult() {
    if (moleGameResult != null) {
      timeOverLayer.SetActive(false);
      SceneManager.instance.ShowLayer("MoleResultSubLayer", SceneManager.HidePrevLayerType.NONE, this, moleGameRecord, moleGameResult);
    }
    else {
      Invoke("WaitForResult", 0.5f);
    }
  }

  /// <summary>
  /// Turns off the warning visuals and pauses the hurry-up loop. The side background and time label
  /// colours are left unchanged.
  /// </summary>
  public void OffWarning() {
    boardWarnSpine.SetActive(false);
    boardNeonDecoSpine.SetActive(true);
    infoWarningLight.SetActive(false);
    SoundManager.instance.PauseSound("se_hurryup_2");
  }

  /// <summary>
  /// Reuses the first inactive pooled smoke whose name matches the hole's edge shape. Active ones
  /// are never taken, so overlapping effects each get their own instance. Otherwise it clones the
  /// template under Stage. The clone is named so later lookups match, and it is hooked to
  /// deactivate when its tween finishes, which returns it to the pool.
  /// </summary>
  public void ShowSmoke(MoleHole hole) {
    string smokeName = GetSmokeName(hole.rowIndex, hole.colIndex);
    GameObject pooled = null;
    for (int i = 0; i < smokePool.Count; i++) {
      if (!smokePool[i].activeSelf && smokePool[i].name == smokeName) {
        pooled = smokePool[i];
        pooled.transform.localPosition = hole.transform.localPosition + GetSmokeAddPosition(hole.rowIndex, hole.colIndex);
        pooled.SetActive(true);
        pooled.GetComponent<TweenScale>().ResetToBeginning();
        pooled.GetComponent<TweenScale>().PlayForward();
        SoundManager.instance.PlaySound("se_bomb_bonus");
        return;
      }
    }
    var smoke = NGUITools.AddChild(transform.Find("Stage").gameObject, GetSmokePrefab(smokeName));
    smokePool.Add(smoke);
    smoke.transform.localPosition = hole.transform.localPosition + GetSmokeAddPosition(hole.rowIndex, hole.colIndex);
    smoke.name = smokeName;
    smoke.GetComponent<TweenScale>().SetOnFinished(() => {
      smoke.SetActive(false);
    });
    smoke.SetActive(true);
    SoundManager.instance.PlaySound("se_bomb_bonus");
  }

  /// <summary>
  /// First row shifts x by half a hole width and the last row shifts it back; first and last
  /// columns do the same on y. Example: row 0, column 0 gives (HOLE_SIZE_X/2, HOLE_SIZE_Y/2) plus
  /// (0, -20). In a single row or column, the later check wins.
  /// </summary>
  private Vector3 GetSmokeAddPosition(int row, int col) { // widget의 중심이 서로 일치하지 않기 때문에 연기 관련 Widget의 위치를 보정한다.
    Vector3 ap = Vector3.zero;
    if (row == 0) {
      ap.x = MoleGameManager.instance.HOLE_SIZE_X / 2;
    }
    if (row == MoleGameManager.instance.MOLE_COUNT_ROW - 1) {
      ap.x = -MoleGameManager.instance.HOLE_SIZE_X / 2;
    }
    if (col == 0) {
      ap.y = MoleGameManager.instance.HOLE_SIZE_Y / 2;
    }
    if (col == MoleGameManager.instance.MOLE_COUNT_COL - 1) {
      ap.y = -MoleGameManager.instance.HOLE_SIZE_Y / 2;
    }
    return ap + smokeCorrection;
  }

  /// <summary>
  /// Edge columns shrink the column size to 2 and edge rows shrink the row size to 2. An interior
  /// hole gives "Smoke_3x3", row 0 with a middle column gives "Smoke_2x3", and a corner gives
  /// "Smoke_2x2".
  /// </summary>
  private string GetSmokeName(int row, int col) {
    int row_size = 3;
    int col_size = 3;

    if (col == 0 || col == MoleGameManager.instance.MOLE_COUNT_COL - 1) {
      col_size = 2;
    }

    if (row == 0 || row == MoleGameManager.instance.MOLE_COUNT_ROW - 1) {
      row_size = 2;
    }
    return string.Format("Smoke_{0}x{1}", row_size, col_size);
  }

  /// <summary>
  /// GetSmokeName yields only these four names. Anything else falls back to the 3x3 template.
  /// </summary>
  private GameObject GetSmokePrefab(string smokeName) {
    switch (smokeName) {
      case "Smoke_3x3":
        return smokeSpritePrefab_3x3;
      case "Smoke_2x3":
        return smokeSpritePrefab_2x3;
      case "Smoke_3x2":
        return smokeSpritePrefab_3x2;
      case "Smoke_2x2":
        return smokeSpritePrefab_2x2;
      default:
        return smokeSpritePrefab_3x3;
    }
  }
}
