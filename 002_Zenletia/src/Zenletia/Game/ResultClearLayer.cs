/*
 * Builds and plays the stage-clear result window: Initialize reads the game result and close
 * callback, lays out the frame, buttons, reward icons and friend, then starts one long
 * ShowStarEffect coroutine once the window is shown. That coroutine runs the sequence: star
 * grades, a counting score (base first, then bonus), reward icon effects, then star-pouch and
 * coin-pouch missiles flying into the merged reward icons. SetFrame caches the pouch objects and
 * SetRewardBox fills commonIcons and isOnlyCoinPouch, and the coroutine reads both, so they must
 * run before Show. The scoring flag is how the coroutine waits for each count-up: SetScore starts
 * Scoring, and OnSetScoreComplete clears the flag. Closing sets retry or next-stage flags on
 * SharedData, closes whichever stage info panel exists, and calls the close callback after the
 * layer hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using ZenleTia.Extensions;

namespace Zenletia.Game
{
    public class ResultClearLayer : WindowBase
    {
        /// <summary>
        /// Starts at -1 so that a first SetScore, even with 0, differs from it and runs the
        /// count-up animation.
        /// </summary>
        private float currentScore = -1;
        private Zenletia.Model.GameResult gameResult;
        private Action onClose;
		private UILabel score;
		private BossRewardInfo bossRewardInfo;
        private Friend friend;

		private Spine.Unity.SkeletonAnimation starPouchSpine;
        private GameObject starTrail;

		private UISprite brightPouchIcon;
		private UILabel brightPouchAmount;
		private GameObject brightPouchTrail;
		private Spine.Unity.SkeletonAnimation brightPouchSpine;

        private UILabel normalPouchAmount;
        private UISprite normalPouchIcon;
        private GameObject normalPouchTrail;
        private Spine.Unity.SkeletonAnimation normalPouchSpine;

		private IngameResultRewardIcon totalCoinIcon;
		private List<IngameResultRewardIcon> commonIcons;
        private bool isOnlyCoinPouch = false;

        /// <summary>
        /// Units per second for the count-up, set in SetScore so the count covers the whole gap in
        /// about one second.
        /// </summary>
        private float scoreEffectSpeed;
        private float targetScore;
        /// <summary>
        /// Track time saved at the background spine's "loop_start" event, which "loop_end" rewinds
        /// to.
        /// </summary>
        private float bgSpineLoopTime;

        /// <summary>
        /// True while a count-up is running; ShowStarEffect sets it before each SetScore and spins
        /// until OnSetScoreComplete clears it.
        /// </summary>
        private bool scoring = true;

        private List<IngameResultRewardIcon[]> rewardIconGroup = new List<IngameResultRewardIcon[]>();

        protected override void GetRefObject()
		{
			// Only the score label is cached here; every other node is looked up by path when it
			// is needed.
			score = transform.FindChild("child/Top/Frame/Score/Text").GetComponent<UILabel>();

		}
        /// <summary>
        /// Runs the score display toward targetScore. In the con world with pouch data it jumps
        /// straight to the target and shows "score/limit"; otherwise it steps the value each frame.
        /// Both paths end in OnSetScoreComplete.
        /// </summary>
        private IEnumerator Scoring()
        {
            if (ZenleTiaUtils.IsConWorld() &&
                AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null &&
                AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList != null)
            {
                currentScore = targetScore;

                // Zero-based index of the current stage within the con world. Example: stage 12
                // with minStageNum 10 gives index 2.
                int stageIndex = AlwaysOnMonoBehaviour<SharedData>.instance.stage - AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.minStageNum;
                // Falls back to a limit of 0 when the pouch list is too short for this stage.
                // Example: a 3-entry list with index 2 uses entry 2, and index 3 gives 0.
                int limitCount = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList.Count > stageIndex ?
                    AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList[stageIndex] : 0;
                score.text = string.Format("{0}/{1}", targetScore, limitCount.ToString());
                score.fontSize = 30;
            }
            else
            {
                // Exact equality is reachable because MoveTowards returns the target itself once
                // it is within one step.
                while (currentScore != targetScore)
                {
                    currentScore = Mathf.MoveTowards(currentScore, targetScore, scoreEffectSpeed * Time.deltaTime);
                    // Rounds up so the label reaches the final value exactly and never shows a
                    // fraction.
                    score.text = Mathf.CeilToInt(currentScore).ToString("N0");
                    yield return null;
                }
            }

            OnSetScoreComplete();
        }
        /// <summary>
        /// Starts a count-up only when the value changes, with a shake tween, sound, particle burst
        /// and highlight. Example: going from -1 to 1200 gives a speed of 1201 per second, about
        /// one second of counting.
        /// </summary>
        private void SetScore(int value, bool showParticle = false)
        {
            if (currentScore != value)
            {
                score.GetComponent<TweenPosition>().enabled = true;
                SoundManager.instance.PlaySound("se_score");
                ParticleSystem particle = score.transform.parent.FindChild("particle_up").GetComponent<ParticleSystem>();
                particle.Play();
                score.transform.parent.FindChild("highlight").gameObject.SetActive(true);

                targetScore = value;
                scoreEffectSpeed = (targetScore - currentScore) / 1;
                StartCoroutine(Scoring());
            }
        }
        /// <summary>
        /// Stops the shake, puts the label back at its resting x of 90, and spawns a centered copy
        /// that grows to 2x while fading over 0.5 s before it is destroyed. Clearing scoring last
        /// releases the waiting ShowStarEffect.
        /// </summary>
        private void OnSetScoreComplete()
        {
            score.GetComponent<TweenPosition>().enabled = false;
            score.transform.localPosition = new Vector3(90, 0, 0);
            // The clone is added under the same parent so it overlaps the real label; only the
            // clone is animated and destroyed.
            GameObject scoreClone = NGUITools.AddChild(score.transform.parent.gameObject, score.gameObject);
            scoreClone.GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
            TweenScale.Begin(scoreClone, 0.5f, new Vector3(2f, 2f, 1f));
            TweenAlpha alpha = TweenAlpha.Begin(scoreClone, 0.5f, 0f);
            alpha.SetOnFinished(() => {
                Destroy(scoreClone);
            });
            scoring = false;
        }
        /// <summary>
        /// Lays out the top frame for boss, event or normal stages, and caches the star-pouch and
        /// coin-pouch objects that ShowStarEffect later animates. Here hasSpecialGift means only a
        /// STAR reward from the clear event or the treasures; SetRewardBox uses a wider meaning.
        /// </summary>
        private void SetFrame()
        {
            // 전리품이든 별을 주는 스페셜 스테이지
            bool hasSpecialGift = ((gameResult.stageClearEventReward != null && gameResult.stageClearEventReward.goodsType == Zenletia.Model.GoodsType.STAR) ||
                                   (gameResult.treasureRewards != null && gameResult.treasureRewards.FindAll(t => t.goodsType == Zenletia.Model.GoodsType.STAR).Count > 0));
            // An event pouch is any clear-event reward or special gift whose goods type is not
            // NONE.
            bool hasEventPouch = ((gameResult.stageClearEventReward != null && gameResult.stageClearEventReward.goodsType != Zenletia.Model.GoodsType.NONE) ||
                                  (gameResult.specialGift != null && gameResult.specialGift.goodsType != Zenletia.Model.GoodsType.NONE));
            bool isBossStage = MapData.instance.IsBossStage;
            // 힌시월드 밝은별 파우치가 있나
            bool hasBrightPouch = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null && gameResult.brightPouchCoin > 0;
            // 힌시월드 일반별 파우치가 있나
            bool hasNormalPouch = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null && gameResult.normalPouchCoin > 0;
            // child
            Transform child = transform.FindChild("child");
            // Boss takes precedence over event pouch for layout. Example: boss gives y 640 and
            // middle height 635, an event pouch gives 490 and 620, and otherwise 475 and 570.
            Transform resultTop = transform.FindChild("child/Top");

            child.transform.SetLocalpositionY(isBossStage ? 640f : hasEventPouch ? 490f : 475f);

            resultTop.FindChild("bg/Middle").GetComponent<UISprite>().height = isBossStage ? 635 : hasEventPouch ? 620 : 570;

            // 스테이지 넘버
            int stageLabelNumber;
            // The label number is relative to the world's start. Example: con world stage 10 with
            // minStageNum 10 shows 1, because of the +1; the quest world subtraction has no +1.
            if (ZenleTiaUtils.IsQuestWorld())
            {
                stageLabelNumber = AlwaysOnMonoBehaviour<SharedData>.instance.stage -
                    AlwaysOnMonoBehaviour<SharedData>.instance.questWorldMapNum;
            }
            else if (ZenleTiaUtils.IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null)
            {
                stageLabelNumber = AlwaysOnMonoBehaviour<SharedData>.instance.stage -
                    AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.minStageNum + 1;
            }
            else
            {
                stageLabelNumber = AlwaysOnMonoBehaviour<SharedData>.instance.stage;
            }
            resultTop.FindChild("Frame/StageNum").GetComponent<UILabel>().text = stageLabelNumber.ToString();

            // 스테이지 타입
            resultTop.FindChild("NormalStage").gameObject.SetActive(!isBossStage && !hasEventPouch);
            // Exactly one of NormalStage, SpecialStage and BossStage is active for any combination
            // of flags.
            resultTop.FindChild("SpecialStage").gameObject.SetActive(!isBossStage && hasEventPouch);
            resultTop.FindChild("BossStage").gameObject.SetActive(isBossStage);
            resultTop.FindChild("NotBossStage").gameObject.SetActive(!isBossStage);
            resultTop.FindChild("bg/normal").gameObject.SetActive(!isBossStage);
            resultTop.FindChild("bg/boss").gameObject.SetActive(isBossStage);

            // 이벤트 보상
            resultTop.FindChild("Frame/Reward/summary/special/title").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get(ZenleTiaUtils.IsConWorld() ? "Text.Ingame.Reward.ConWorld" : (hasSpecialGift ? "Text.Ingame.Reward.Special" : "Text.Ingame.Reward.Event"));
            // The con world labels this row as pouch rewards instead of score rewards.
            resultTop.FindChild("Frame/rewardBack/titleFirst").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get(ZenleTiaUtils.IsConWorld() ? "Text.Ingame.Reward.Pouch" : "Text.Ingame.Reward.Score");

            // 스타파우치
            Transform starPouchParent = resultTop.FindChild("Frame/pouches/starpouch");
            // starPouchSpine stays null when there is no star gift, and ShowStarEffect uses that
            // null to skip the star-pouch animation.
            starPouchParent.gameObject.SetActive(hasSpecialGift);
            if(hasSpecialGift)
            {
                starPouchSpine = starPouchParent.FindChild("RewardStarPouchSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
                starTrail = starPouchParent.FindChild("block_move").gameObject;
            }
            
            // 밝은별 파우치
            Transform brightPouchParent = resultTop.FindChild("Frame/pouches/brightPouch");
            // The pouch references are assigned only when their pouch exists; ShowStarEffect tests
            // brightPouchIcon and normalPouchIcon to decide which missiles to fire.
            if (hasBrightPouch)
            {
                brightPouchIcon = brightPouchParent.FindChild("PouchIcon").GetComponent<UISprite>();
                brightPouchAmount = brightPouchParent.FindChild("Amount").GetComponent<UILabel>();
                brightPouchTrail = brightPouchParent.FindChild("block_move").gameObject;
                brightPouchSpine = brightPouchParent.FindChild("Spine").GetComponent<Spine.Unity.SkeletonAnimation>();

                // The bright pouch is moved further left when the normal pouch is also shown, so
                // both fit side by side.
                brightPouchParent.localPosition = new Vector3(hasNormalPouch ? -206f : -123f, -380f, 0f);
                // The displayed count comes from ConworldController, not from brightPouchCoin,
                // which only decides whether the pouch is shown.
                brightPouchAmount.text = string.Format("x{0}", SingletonGameobject<ConworldController>.instance.GetPouchCount(Conworld.PouchType.Glow));
            }
            brightPouchParent.gameObject.SetActive(hasBrightPouch);

            // 일반 파우치
            Transform normalPouchParent = resultTop.FindChild("Frame/pouches/normalPouch");
            if (hasNormalPouch)
            {
                normalPouchIcon = normalPouchParent.FindChild("PouchIcon").GetComponent<UISprite>();
                normalPouchAmount = normalPouchParent.FindChild("Amount").GetComponent<UILabel>();
                normalPouchTrail = normalPouchParent.FindChild("block_move").gameObject;
                normalPouchSpine = normalPouchParent.FindChild("Spine").GetComponent<Spine.Unity.SkeletonAnimation>();

                normalPouchAmount.text = string.Format("x{0}", SingletonGameobject<ConworldController>.instance.GetPouchCount(Conworld.PouchType.Normal));
            }
            normalPouchParent.gameObject.SetActive(hasNormalPouch);

            UIGrid pouchGrid = resultTop.FindChild("Frame/pouches").GetComponent<UIGrid>();
            if (pouchGrid)
            {
                // Asks the grid to lay out the pouches again after their active states changed.
                pouchGrid.repositionNow = true;
            }

            // 보스
            if (isBossStage)
            {
                // Boss stages get a reward-info widget sorted above this window's highest order
                // and depth, so it draws on top.
                bossRewardInfo = BossController.AttachBossStageRewardInfo(gameObject)
                    .Initialize(-170f, true, gameResult.clearGrade, gameResult.oldClearGrade);
                PopupManager.SetSortingLayer(bossRewardInfo.gameObject, SortingLayerName, SortingOrderMax + 10, DepthMax + 10);
            }
            else
            {
                // Non-boss layout switches between con world decorations and the normal star-grade
                // and cloud decorations.
                bool isConWorld = ZenleTiaUtils.IsConWorld();
                resultTop.transform.FindChild("ConWorld").gameObject.SetActive(isConWorld);
                resultTop.transform.FindChild("StarGrade").gameObject.SetActive(!isConWorld);
                resultTop.transform.FindChild("NotBossStage").gameObject.SetActive(!isConWorld);

                resultTop.transform.FindChild("NormalStage/leaf1").gameObject.SetActive(!isConWorld);
                resultTop.transform.FindChild("NormalStage/leaf2").gameObject.SetActive(!isConWorld);
                resultTop.transform.FindChild("Frame/Cloud").gameObject.SetActive(!isConWorld);
                resultTop.transform.FindChild("Frame/ConWorldBg").gameObject.SetActive(isConWorld);

                if (isConWorld)
                {
                    // Remaining pouch capacity. Example: limit 5 and taken 5 gives 0, which shows
                    // Clear; taken 3 gives 2, which shows Finish.
                    int fillCount = ConworldController.instance.PouchLimit - ConworldController.instance.PouchTaken;
                    resultTop.transform.FindChild("NormalStage/Clear").gameObject.SetActive(fillCount <= 0);
                    resultTop.transform.FindChild("NormalStage/Finish").gameObject.SetActive(fillCount > 0);
                }
                else
                {
                    resultTop.transform.FindChild("NormalStage/Clear").gameObject.SetActive(true);
                    resultTop.transform.FindChild("NormalStage/Finish").gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Spawns the user's pet under the FriendShadow node, hidden at scale 1; ShowStarEffect
        /// later pops it in with a scale tween.
        /// </summary>
        private void CreateFriend()
        {

            Transform mother = transform.FindChild("child/Top/Frame/FriendShadow");
            friend = Friend.CreateUserPet(mother.gameObject);
            if (friend)
            {
                friend.SetSortingLayer(SortingLayerName);
                friend.SetSortingOrder(SortingOrderMin + 30);
                friend.Scale = 1;
                friend.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Creates per-source icons in the pet, treasure and special summaries, while rewardFilter
        /// sums amounts by goods type. Then one merged icon per type is placed in the main panel
        /// and collected into commonIcons. Here hasSpecialGift is true for any event or special
        /// gift, or for any pouch coin.
        /// </summary>
        private void SetRewardBox()
        {
            bool hasSpecialGift = (gameResult.stageClearEventReward != null && gameResult.stageClearEventReward.goodsType != Zenletia.Model.GoodsType.NONE)
                                    || (gameResult.specialGift != null && gameResult.specialGift.goodsType != Zenletia.Model.GoodsType.NONE)
                                    || gameResult.brightPouchCoin > 0 || gameResult.normalPouchCoin > 0;
            Transform mother = transform.FindChild("child/Top/Frame/Reward");
            Transform parentPanel = mother.FindChild("p");
            Transform specialSummary = mother.FindChild("summary/special");
            Transform petSummary = mother.FindChild("summary/pet");
            Transform treasureSummary = mother.FindChild("summary/treasure");
            GameObject iconPrefab = mother.FindChild("iconPrefab").gameObject;
            GameObject iconParent = null;
            IngameResultRewardIcon icon;
            // Order matters: pet, then treasure, then special. The special branch only adds a COIN
            // key with 0 when neither pet nor treasure coin created one first.
            Transform[] summaries = new[] { petSummary, treasureSummary, hasSpecialGift ? specialSummary : null };
            // Goods type to summed amount. Example: friendCoin 30 and treasureCoin 20 give COIN
            // 50, which becomes a single merged coin icon.
            Dictionary<Zenletia.Model.GoodsType, int> rewardFilter = new Dictionary<Zenletia.Model.GoodsType, int>();

            foreach (Transform summary in summaries)
            {
                // The special slot is null unless hasSpecialGift, so that summary is skipped
                // entirely.
                if (!summary) continue;

                iconParent = summary.FindChild("p").gameObject;
                if (summary == specialSummary)
                {
                    Zenletia.Model.GoodsType type = Zenletia.Model.GoodsType.NONE;
                    int amount = 0;
                    // The clear-event reward is preferred over the special gift when both are
                    // present.
                    Zenletia.Model.StageSpecialGift specialGift = gameResult.stageClearEventReward ?? gameResult.specialGift;
                    if (specialGift != null)
                    {
                        type = specialGift.goodsType;
                        amount = specialGift.amount;
                    }
                    if (type != Zenletia.Model.GoodsType.NONE && amount > 0)
                    {
                        if (rewardFilter.ContainsKey(type))
                        {
                            rewardFilter[type] += amount;
                        }
                        else
                        {
                            rewardFilter.Add(type, amount);
                        }
                        icon = CreateRewardIcon(iconParent, iconPrefab, hasSpecialGift, type, amount, false);
                        icon.Show(false);
                    }

                    // Pouch coins get their own icon in the special summary, but they are not
                    // added to the merged amount. The merged coin icon gets them later through
                    // AddAmount when each pouch missile lands.
                    if (ZenleTiaUtils.IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null)
                    {
                        type = Zenletia.Model.GoodsType.COIN;
                        amount = gameResult.brightPouchCoin + gameResult.normalPouchCoin;
                        if (amount > 0)
                        {
                            if (!rewardFilter.ContainsKey(type))
                            {
                                // Adding COIN with 0 makes sure a merged coin icon exists in the
                                // con world for the pouch missiles to hit, even when no other coin
                                // was earned.
                                rewardFilter.Add(type, 0);
                            }
                            icon = CreateRewardIcon(iconParent, iconPrefab, hasSpecialGift, type, amount, false);
                            icon.Show(false);
                        }
                    }
                }
                else if (summary == petSummary)
                {
                    if (gameResult.friendCoin > 0)
                    {
                        if (rewardFilter.ContainsKey(Zenletia.Model.GoodsType.COIN))
                        {
                            rewardFilter[Zenletia.Model.GoodsType.COIN] += gameResult.friendCoin;
                        }
                        else
                        {
                            rewardFilter.Add(Zenletia.Model.GoodsType.COIN, gameResult.friendCoin);
                        }
                        icon = CreateRewardIcon(iconParent, iconPrefab, hasSpecialGift, Zenletia.Model.GoodsType.COIN, gameResult.friendCoin, false);
                        icon.Show(false);
                    }
                }
                else if (summary == treasureSummary)
                {
                    if (gameResult.treasureCoin > 0)
                    {
                        if (rewardFilter.ContainsKey(Zenletia.Model.GoodsType.COIN))
                        {
                            rewardFilter[Zenletia.Model.GoodsType.COIN] += gameResult.treasureCoin;
                        }
                        else
                        {
                            rewardFilter.Add(Zenletia.Model.GoodsType.COIN, gameResult.treasureCoin);
                        }
                        icon = CreateRewardIcon(iconParent, iconPrefab, hasSpecialGift, Zenletia.Model.GoodsType.COIN, gameResult.treasureCoin, false);
                        icon.Show(false);
                    }
                    if (gameResult.treasureRewards != null)
                    {
                        foreach (var reward in gameResult.treasureRewards)
                        {
                            // Null entries and NONE-type treasure rewards are skipped, both for
                            // icons and for the merged totals.
                            if (reward != null && reward.goodsType != Zenletia.Model.GoodsType.NONE)
                            {
                                if (rewardFilter.ContainsKey(reward.goodsType))
                                {
                                    rewardFilter[reward.goodsType] += reward.amount;
                                }
                                else
                                {
                                    rewardFilter.Add(reward.goodsType, reward.amount);
                                }
                                icon = CreateRewardIcon(iconParent, iconPrefab, hasSpecialGift, reward.goodsType, reward.amount, false);
                                icon.Show(false);
                            }
                        }
                    }
                }
                // Each summary lays out and recenters its own icon row after all of its icons are
                // added.
                UIGrid g = iconParent.GetComponent<UIGrid>();
                if (g)
                {
                    g.Reposition();
                }
                CenterAlign c = iconParent.GetComponent<CenterAlign>();
                if (c)
                {
                    c.RecenterOnUpdate = true;
                }
            }

            // 보상 아이콘 중복합치기.
            commonIcons = new List<IngameResultRewardIcon>();

            foreach (var reward in rewardFilter)
            {
                // && binds tighter than ||: either a real type with a positive sum, or any con
                // world COIN entry, including a 0 entry.
                if (reward.Key != Zenletia.Model.GoodsType.NONE && reward.Value > 0 ||//일반 아이템
                    ZenleTiaUtils.IsConWorld() && reward.Key == Zenletia.Model.GoodsType.COIN)//코인이 없어도 힌시월드에서는 보여준다.
                {
                    icon = CreateRewardIcon(parentPanel.gameObject, iconPrefab, hasSpecialGift, reward.Key, reward.Value, false);
                    commonIcons.Add(icon);

                    // A con world coin total of 0 means the merged coin icon exists only to
                    // receive pouch coins. isOnlyCoinPouch then suppresses its early effect and
                    // plays the effect when the pouches land.
                    if (ZenleTiaUtils.IsConWorld() && reward.Key == Zenletia.Model.GoodsType.COIN && reward.Value == 0)
                    {
                        isOnlyCoinPouch = true;
                    }
                }
            }

            // Kept hidden until the reward sequence finishes; ShowStarEffect turns it back on.
            transform.FindChild("child/Top/Frame/Reward/summaryButton").gameObject.SetActive(false);
            UIGrid parentGrid = parentPanel.GetComponent<UIGrid>();
            if (parentGrid)
            {
                parentGrid.Reposition();
            }
        }
        /// <summary>
        /// Every call in this class passes usePouchAlterStar false, so icons created here always
        /// use the 0.25 icon scale.
        /// </summary>
        private IngameResultRewardIcon CreateRewardIcon(GameObject parent, GameObject prefab, bool hasSpecialGift, Zenletia.Model.GoodsType type, int amount, bool usePouchAlterStar = true)
        {
            IngameResultRewardIcon icon = NGUITools.AddChild(parent, prefab).GetComponent<IngameResultRewardIcon>().Initizlize();

            if (type == Zenletia.Model.GoodsType.STAR && usePouchAlterStar)
            {
                icon.SetIconScale(0.4f);
            }
            else
            {
                icon.SetIconScale(0.25f);
            }

            icon.SetItem(type, amount, usePouchAlterStar);
            return icon;
        }

        /// <summary>
        /// Reveals 1 to 3 grade stars one at a time. Each star waits for its position tween's
        /// finish callback and then 0.15 s more, and the shine effect is turned on only after all
        /// stars have landed.
        /// </summary>
        private IEnumerator StarGradeEffect(int grade)
        {
            // Out-of-range grades are forced into 1..3, so at least one star always plays.
            // Example: grade 0 shows one star and grade 5 shows three.
            grade = Mathf.Clamp(grade, 1, 3);

            Transform p = transform.FindChild("child/Top/StarGrade");
            bool isBossStage = MapData.instance.IsBossStage;
            // Boss layouts sit lower, at y 42 instead of 62, matching the taller boss frame.
            p.localPosition = new Vector3(0, isBossStage ? 42 : 62, 0);
            p.FindChild("particle").gameObject.SetActive(true);
            p.FindChild("pivot").gameObject.SetActive(true);

            List<_2dxFX_Shiny_Reflect> comps = new List<_2dxFX_Shiny_Reflect>();

            for (int idx = 1; idx <= grade; ++idx)
            {
                GameObject star = p.FindChild(string.Format("Grade{0}", idx)).gameObject;
                comps.Add(star.GetComponent<_2dxFX_Shiny_Reflect>());

                bool waiting = true;
                TweenPosition tp = star.GetComponent<TweenPosition>();
                // The callback plays the matching grade sound, shakes the camera and starts the
                // star's spine. The loop is held on waiting, so idx still holds this star's number
                // when the callback runs.
                tp.SetOnFinished(() =>
                {
                    waiting = false;
                    SoundManager.instance.PlaySound(string.Format("se_star_{0}grade", idx));
                    FriendsGameController.instance.ShakeCamera();
                    star.transform.FindChild("spine").gameObject.SetActive(true);
                });
                // The coroutine depends on the finish callback firing after the star is enabled;
                // otherwise it would wait forever.
                star.SetActive(grade >= idx);
                while (waiting) yield return null;
                yield return new WaitForSeconds(0.15f);
            }

            foreach (_2dxFX_Shiny_Reflect comp in comps)
            {
                comp.UseShinyCurve = true;
            }

        }
        /// <summary>
        /// Plays effects on the merged non-star icons and lights the reward highlight, then waits
        /// 0.5 s. When only star icons exist it returns at once; star icons get their effect in the
        /// star-pouch step instead.
        /// </summary>
        private IEnumerator ShowRewardEffect()
        {
            if (commonIcons != null)
            {
                // 별이 아닌 아이콘이 있을 때만 기다려주고 연출
                if (commonIcons.FindAll(i => i != null && i.ItemType != Zenletia.Model.GoodsType.STAR).Count > 0)
                {
                    // In the con world coin-only case no icon effect plays here; the coin icon's
                    // effect is delayed until the pouch coins arrive.
                    foreach (IngameResultRewardIcon icon in commonIcons)
                    {
                        // 코인 하나만 존재할 땐 이펙트를 생략한다.
                        if (icon.ItemType != Zenletia.Model.GoodsType.STAR && !isOnlyCoinPouch)
                        {
                            icon.ShowEffect();
                        }
                    }
                    transform.FindChild("child/Top/Frame/Reward/highlight").gameObject.SetActive(true);
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        /// <summary>
        /// The main result sequence, started from Show's callback. It depends on friend,
        /// commonIcons, isOnlyCoinPouch and the pouch fields set during Initialize. Each stage
        /// either yields for a fixed time or spins on a flag set by a tween, missile or score
        /// callback.
        /// </summary>
        private IEnumerator ShowStarEffect(int grade, float bonusFactor)
        {
            SceneManager.instance.SetTouchActivate(false);
            SceneManager.instance.SetTouchActivate(true);

            // 중앙 화면 연출 나오게 하기.
            transform.FindChild("child/Center").gameObject.SetActive(true);

            // The background spine's events drive a loop between two marked times; see
            // BgSpine_state_Event.
            Spine.Unity.SkeletonAnimation bgSpine = transform.FindChild("spine").GetComponent<Spine.Unity.SkeletonAnimation>();
            bgSpine.state.Event += BgSpine_state_Event;
            SoundManager.instance.PlaySound("se_stage_clear2");

            if (friend)
            {
                friend.transform.localScale = Vector3.zero;
                TweenScale ts = TweenScale.Begin(friend.gameObject, 0.3f, Vector3.one);
                ts.method = UITweener.Method.EaseOut;
                friend.gameObject.SetActive(true);
            }

            Spine.Unity.SkeletonAnimation conSpine = null;
            if (ZenleTiaUtils.IsConWorld())
            {
                conSpine = transform.FindChild("child/Top/Frame/rightConWorld").GetComponent<Spine.Unity.SkeletonAnimation>();
            }
            else
            {
                conSpine = transform.FindChild("child/Top/Frame/right").GetComponent<Spine.Unity.SkeletonAnimation>();
            }
            //한단월드 결과창은 낙하하는 스파인을 동작시킨다.
            if (conSpine)
            {
                // The spine's state is not available until its skeleton has initialised after
                // activation, so the coroutine polls for it before subscribing.
                conSpine.gameObject.SetActive(true);
                while(conSpine.state == null)
                {
                    yield return null;
                }
                // "turmbling" plays once, then "jump2" loops. The Start handler sees "jump2" begin
                // and triggers the con particles 0.3 s later.
                conSpine.state.Start += ConSpine_state_Start;
                conSpine.state.SetAnimation(0, "turmbling", false);
                conSpine.state.AddAnimation(0, "jump2", true, 0f);
            }            


            // 스타 등급 보여주기
            StartCoroutine(StarGradeEffect(grade));
            // StarGradeEffect runs in parallel; only this 0.5 s delay separates it from the friend
            // actions and score count.
            yield return new WaitForSeconds(0.5f);

            // 친구 액션 하게 하기.
            InvokeRepeating("ActionFriend", 0f, 3f);

            // 스코어 보여주기.
            int bonusScore = gameResult.friendScore + gameResult.treasureScore;
            // Counts to the base score first, without friend and treasure bonuses. Example: score
            // 10000, friendScore 500 and treasureScore 300 give 9200 here, then 10000 in the bonus
            // step.
            scoring = true;
            SetScore(gameResult.score - bonusScore, true);
            while (scoring) yield return null;

            // 전갈셸 보너스가 있을시에만
            if (bonusScore > 0)
            {
                // bonus연출
                yield return new WaitForSeconds(0.3f);
                // Shows the bonus factor as a percent label during the second count, then plays
                // the scale tween in reverse and hides the bonus node.
                GameObject t1 = transform.FindChild("child/Top/Frame/Score/bonus1").gameObject;
                GameObject b2 = transform.FindChild("child/Top/Frame/Score/bonus2").gameObject;
                t1.SetActive(true);
                t1.GetComponent<TweenScale>().Play(true);
                t1.transform.FindChild("t").GetComponent<UILabel>().text = string.Format("{0}%", bonusFactor);
                b2.SetActive(true);
                scoring = true;
                SetScore(gameResult.score, true);
                while (scoring) yield return null;
                t1.GetComponent<TweenScale>().Play(false);
                b2.SetActive(false);
            }

            // 보상 아이콘에 이펙트 보여주기.
            yield return StartCoroutine(ShowRewardEffect());

            //별파우치가 있을시 오픈 에니메이션
            if (starPouchSpine)
            {
                // starPouchSpine is non-null only when SetFrame found a star gift.
                SoundManager.instance.PlaySound("se_2missile_item");

                starPouchSpine.state.SetAnimation(0, "starpack_open", false);

                yield return new WaitForSeconds(0.5f);

                starPouchSpine.transform.parent.FindChild("FriendShadow").gameObject.SetActive(false);
                // 별 아이콘에 효과주고
                IngameResultRewardIcon starIcon = commonIcons.Find(i => i.ItemType == Zenletia.Model.GoodsType.STAR);
                if (starIcon != null)
                {
                    // 별파우치위의 블록에서 수집한 별아이콘으로 움직인다.
                    bool waiting = true;
                    ObjectMissile missile = starTrail.AddComponent<ObjectMissile>();
                    SoundManager.instance.PlaySound("se_starpocket_open");
                    missile.Fire(starPouchSpine.transform.position, starIcon.transform.position, 0.6f, () => {
                        waiting = false;
                    });
                    while (waiting) yield return null;
                    Destroy(starTrail.gameObject);
                    starIcon.ShowEffect();
                }
                yield return new WaitForSeconds(0.2f);

            }

            if (brightPouchIcon || normalPouchIcon)
            {
                SoundManager.instance.PlaySound("se_2missile_item");

                //코인아이콘을 찾는다.
                IngameResultRewardIcon coinIcon = commonIcons.Find(i => i.ItemType == Zenletia.Model.GoodsType.COIN);
                // Nothing flies when no merged coin icon exists, but the sound and the 0.2 s pause
                // still happen.
                if (coinIcon != null)
                {
                    ObjectMissile missileBright = null;
                    ObjectMissile missileNormal = null;
                    if (brightPouchIcon)
                    {
                        missileBright = brightPouchTrail.AddComponent<ObjectMissile>();
                    }
                    if (normalPouchIcon)
                    {
                        missileNormal = normalPouchTrail.AddComponent<ObjectMissile>();
                    }

                    SoundManager.instance.PlaySound("se_starpocket_open");

                    //밝은포션이 있으면
                    if (brightPouchIcon)
                    {
                        // The bright pouch goes first: its icon and count hide, the open spine
                        // plays, and after 0.2 s its missile flies to the coin icon.
                        bool waitingBright = true;
                        brightPouchIcon.gameObject.SetActive(false);
                        brightPouchAmount.gameObject.SetActive(false);
                        brightPouchSpine.gameObject.SetActive(true);
                        brightPouchSpine.state.SetAnimation(0, "animaitions", false);

                        yield return new WaitForSeconds(0.2f);

                        missileBright.Fire(brightPouchIcon.transform.position, coinIcon.transform.position, 0.6f, () => {
                            waitingBright = false;
                        });

                        while (waitingBright) yield return null;

                        Destroy(brightPouchTrail.gameObject);

                        // The coin icon's amount grows only after the missile lands, so the
                        // displayed total rises in the same order as the animation.
                        coinIcon.AddAmount(gameResult.brightPouchCoin);

                        //코인만 있을 때
                        if (isOnlyCoinPouch)
                        {
                            coinIcon.gameObject.SetActive(true);
                            coinIcon.ShowEffect();
                        }


                    }

                    //일반 포션이 있으면.
                    if (normalPouchIcon)
                    {
                        // The normal pouch repeats the bright-pouch steps after the bright pouch
                        // has landed, so its coins are added second.
                        bool waitingNormal = true;
                        normalPouchIcon.gameObject.SetActive(false);
                        normalPouchAmount.gameObject.SetActive(false);
                        normalPouchSpine.gameObject.SetActive(true);
                        normalPouchSpine.state.SetAnimation(0, "animaitions", false);

                        yield return new WaitForSeconds(0.2f);

                        missileNormal.Fire(normalPouchIcon.transform.position, coinIcon.transform.position, 0.6f, () => {
                            waitingNormal = false;
                        });

                        while (waitingNormal) yield return null;

                        Destroy(normalPouchTrail.gameObject);

                        coinIcon.AddAmount(gameResult.normalPouchCoin);

                        //코인만 있을 때
                        if (isOnlyCoinPouch)
                        {
                            coinIcon.gameObject.SetActive(true);
                            coinIcon.ShowEffect();
                        }
                    }
                }
                yield return new WaitForSeconds(0.2f);
            }


            // The summary toggle appears only when the merged panel has at least one icon.
            transform.FindChild("child/Top/Frame/Reward/summaryButton").gameObject.SetActive(commonIcons.Count > 0);

            // 3등급이면 화면에 조금 춤춘다.
            if (grade == 3)
            {
                // A 3-star grade also enables the dancing character and plays its voice line.
                transform.FindChild("child/A/left").gameObject.SetActive(true);
                SoundManager.instance.PlaySound("voice_3grade");
            }

            // 보스면 높이 올렸던거 보여주고, 골드별 생기는 연출
            if (MapData.instance.IsBossStage && bossRewardInfo)
            {
                // The boss stamp compares the old and new clear grades and runs last in the
                // sequence.
                bossRewardInfo.StampAnimation(gameResult.oldClearGrade, gameResult.clearGrade);
            }
        }
        /// <summary>
        /// Called through InvokeRepeating every 3 s once the sequence starts, so the pet keeps
        /// acting while the window is open.
        /// </summary>
        private void ActionFriend()
        {
            if (friend)
            {
                friend.DoAction();
            }
        }
        /// <summary>
        /// Creates a loop inside a single animation: "loop_start" records its time and "loop_end"
        /// rewinds the current track to it. Example: start at 1.2 s means each end marker jumps the
        /// track back to 1.2 s.
        /// </summary>
        private void BgSpine_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
        {
            switch (e.Data.Name)
            {
                case "loop_start":
                    bgSpineLoopTime = e.Time;
                    break;
                case "loop_end":
                    state.GetCurrent(trackIndex).Time = bgSpineLoopTime;
                    break;
            }
        }
        /// <summary>
        /// Reacts only when "jump2" starts, not "turmbling". Because "jump2" is queued as a looping
        /// animation, this handler decides how often the particle call is scheduled.
        /// </summary>
        private void ConSpine_state_Start(Spine.AnimationState state, int trackIndex)
        {
            if (state.GetCurrent(trackIndex).Animation.Name == "jump2")
            {
                Invoke("SetActiveParticleCon", 0.3f);
            }
        }
        private void SetActiveParticleCon()
        {
            transform.FindChild("child/Top/Frame/particle_con").gameObject.SetActive(true);
        }
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // Expects param[0] to be a GameResult and param[1] a close Action; missing or wrongly
            // typed values leave the fields null.
            if (param != null && param.Length > 1)
            {
                if (param[0] is Zenletia.Model.GameResult)
                    gameResult = (Zenletia.Model.GameResult)param[0];
                if (param[1] is System.Action)
                    onClose = (System.Action)param[1];
            }

            // Without both a result and a callback the window closes at once, before any layout is
            // built.
            if (onClose == null || gameResult == null)
            {
                Close();
                return;
            }

            transform.localPosition = new Vector3(0, 0, 0);

            if (ZenleTiaUtils.IsQuestWorld())
            {
                QuestWorldStageInfo.instance.InitAndShow(GetComponent<UIPanel>());
                QuestWorldStageInfo.instance.transform.parent = transform;
            }
            else if (ZenleTiaUtils.IsConWorld())
            {
                if (gameResult != null &&
                    AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null &&
                    AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades != null)
                {
                    // Stores this run's score as the con world clear grade for the stage. Example:
                    // stage 12, minStageNum 10 and a 2-entry list append at the end instead of
                    // writing to index 2.
                    int clearGradesIndex = AlwaysOnMonoBehaviour<SharedData>.instance.stage - AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.minStageNum;
                    if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades.Count > clearGradesIndex)
                    {
                        AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades[clearGradesIndex] = gameResult.score;
                    }
                    else
                    {
                        AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades.Add(gameResult.score);
                    }
                }

                ConWorldStageInfo.instance.InitAndShow(GetComponent<UIPanel>());
                ConWorldStageInfo.instance.transform.parent = transform;
            }
            else
            {
                // Outside the quest and con worlds the ranking bar is shown and sorted above this
                // window's lowest order.
                BottomRankingObject.instance.InitAndShow(GetComponent<UIPanel>());
                
                PopupManager.SetSortingLayer(BottomRankingObject.instance.gameObject, SortingLayerName, SortingOrderMin + 10, DepthMax + 10);
                BottomRankingObject.instance.transform.parent = transform;
            }
            // SetButton reads gameResult, and SetFrame must run before SetRewardBox and
            // ShowStarEffect because it caches the pouch objects they use.
            SetButton();
            SetFrame();
            SetRewardBox();
            CreateFriend();
            Show(() =>
            {
                StartCoroutine(ShowStarEffect(gameResult.clearGrade, (float)gameResult.bonusFactor));
            });
        }

		/// <summary>
		/// Sets the main button's art from the same condition that OnClickButton acts on. In the
		/// con world the retry button is always hidden; elsewhere it appears only on a first clear,
		/// alongside "next".
		/// </summary>
		private void SetButton()
        {
			Transform c = transform.FindChild("child/Center");
			UISprite frame = c.FindChild("button/frame").GetComponent<UISprite>();
			UISprite label = c.FindChild("button/label").GetComponent<UISprite>();
			GameObject retry = c.FindChild("retry").gameObject;

            if (ZenleTiaUtils.IsConWorld())
            {
                if(gameResult.nextStageOpen)
                {
                    frame.spriteName = "btn_next_01";
                    label.spriteName = "btn_text_next";
                }
                else
                {
                    frame.spriteName = "ui_btn_next_03";
                    label.spriteName = "btn_text_retry";
                }
                
                retry.SetActive(false);
            }
            else
            {
                if (gameResult.firstClear)
                {
                    frame.spriteName = "btn_next_01";
                    label.spriteName = "btn_text_next";
                }
                else
                {
                    frame.spriteName = "ui_btn_next_03";
                    label.spriteName = "btn_text_retry";
                }
                retry.SetActive(gameResult.firstClear);
            }
			label.MakePixelPerfect();
			frame.MakePixelPerfect();
            // Recenters after MakePixelPerfect, because the sprite sizes may have changed.
            c.GetComponent<CenterAlign>().RecenterOnUpdate = true;
		}
		/// <summary>
		/// Mirrors SetButton's condition: "next" sets isPlayNextStage and "retry" sets isRetry on
		/// SharedData before closing.
		/// </summary>
		private void OnClickButton()
        {
            if (ZenleTiaUtils.IsConWorld())
            {
                if (gameResult.nextStageOpen)
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage = true;
                }
                else
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.isRetry = true;
                }
            }
            else
            {
			    if (gameResult.firstClear)
                {
				    AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage = true;
			    }
			    else
                {
				    AlwaysOnMonoBehaviour<SharedData>.instance.isRetry = true;
			    }
            }
			Close();
		}
		/// <summary>
		/// Only does anything on a first clear, the only case where SetButton shows this button; it
		/// sets both the next-stage and retry flags.
		/// </summary>
		private void OnClickRetry()
        {
			if (gameResult.firstClear)
            {
				AlwaysOnMonoBehaviour<SharedData>.instance.isPlayNextStage = true;
				AlwaysOnMonoBehaviour<SharedData>.instance.isRetry = true;
				Close();
			}
        }

        /// <summary>
        /// Closes the first info panel found, checking the ranking bar, then the quest info, then
        /// the con world info. It clears the stage's gift entries when a retry is pending, then
        /// calls onClose only after the layer has hidden.
        /// </summary>
        private void Close()
        {
            if (BottomRankingObject.instance != null)
            {
                BottomRankingObject.instance.Close();
            }
            else if (QuestWorldStageInfo.instance != null)
            {
                QuestWorldStageInfo.instance.Close();
            }
            else if (ConWorldStageInfo.instance != null)
            {
                ConWorldStageInfo.instance.Close();
            }

            // 재도전을 누른상태에서 보상을 받았을 경우 보상 확인 다이얼로그를 제거해준다.
            if (AlwaysOnMonoBehaviour<SharedData>.instance.isRetry)
            {
                // Both gift dictionaries are keyed by stage number; entries for the current stage
                // are removed only when present.
                int stage = AlwaysOnMonoBehaviour<SharedData>.instance.stage;
                if (AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic != null &&
                    AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic.ContainsKey(stage))
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic.Remove(stage);
                }
                if (AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic != null &&
                    AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic.ContainsKey(stage))
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic.Remove(stage);
                }
            }

            SceneManager.instance.HideLayer(() => {
                if (onClose != null) onClose();
            });
        }

        /// <summary>
        /// The base window treats this layer as closable, and its close button routes to the same
        /// Close path.
        /// </summary>
        public override bool Closeable { get { return true; } }
        public override void CloseByButton()
        {
            Close();
        }

        /// <summary>
        /// Opens the per-source summary and hides its toggle; OnClickSummary reverses both.
        /// </summary>
        private void OnClickSummaryButton()
        {
            transform.FindChild("child/Top/Frame/Reward/summary").gameObject.SetActive(true);
            transform.FindChild("child/Top/Frame/Reward/summaryButton").gameObject.SetActive(false);
        }
        private void OnClickSummary()
        {
            transform.FindChild("child/Top/Frame/Reward/summary").gameObject.SetActive(false);
            transform.FindChild("child/Top/Frame/Reward/summaryButton").gameObject.SetActive(true);
        }
    }
}
