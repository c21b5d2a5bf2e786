/*
 * Builds and runs the quest world map scene. Start loads the stage layout data from an asset
 * bundle, shows a dim overlay, and gets the quest world data from a cached world API result, a
 * cached error, or a fresh API call. OnApiComplete copies reward and event data into SharedData.
 * ShowQuestWorldInfo then lays out the background, stage positions, gifts, the reward display and
 * every stage gate, places the player's profile on the active stage and scrolls to it. Depending
 * on SharedData flags it plays a first-visit intro, shows a first-clear reward window, animates
 * moving to a newly opened stage, or reopens stage info.
 */
using UnityEngine;
using System.Collections;
using Zenletia.World;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Quest;
using Spine;
using Spine.Unity;
using LitJson;
using I2.Loc;

namespace Zenletia.Quest
{
    public class QuestWorldManager : WorldBase
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so other code can reach the live map manager only
        /// while this scene object exists.
        /// </summary>
        public static QuestWorldManager instance;

        /// <summary>
        /// Ordered by stage: index i holds stage i + 1. The array length is also treated as the
        /// world's stage count when deciding whether the world is fully cleared.
        /// </summary>
        public GameObject[] stages;
        public GameObject rewardFriendObj;
        public GameObject rewardItemObj;
        public GameObject rewardTreasureObj;
        public UISprite rewardBox;
        public UITexture rewardTreasure;
        public UILabel rewardTreasureInfo;
        public GameObject comment;
        public GameObject clearPanel;
        public UILabel leftTime;
        public GameObject worldPanel;
        public GameObject initDim;
        public Menu menu;
        public GameObject[] background;
        public GameObject rewardObj;
        public WorldFallingEffect worldFallingEffect;

        public GameObject masterPanel;
        public GameObject masterBg;
        public SkeletonAnimation masterCharacter;
        public GameObject masterComment;
        public UILabel masterCommentText;

        /// <summary>
        /// Keyed by the gift's stageNum plus SharedData.questWorldMapNum, not by the local stage
        /// number. Dictionary.Add rejects duplicate keys, so each stage may have at most one entry.
        /// </summary>
        private Dictionary<int, StageSpecialGift> stageSpecialGiftDic = new Dictionary<int, StageSpecialGift>();
        private Dictionary<int, StageSpecialGift> stageStarGiftDic = new Dictionary<int, StageSpecialGift>();
        /// <summary>
        /// Lower clamp for the scroll offset computed in SetPosition, and the offset the
        /// first-visit intro starts from.
        /// </summary>
        private readonly float topY = -1680f;

        private Friend rewardFriend;
        private QuestWorld questWorld;
        /// <summary>
        /// 1-based stage where the player stands: the first uncleared stage, or the last stage once
        /// all are cleared.
        /// </summary>
        private int activeStageNum;

        /// <summary>
        /// Layout per quest map, indexed by questMapId - 1 in SetStagePosition.
        /// </summary>
        private List<WorldInfo> worldInfos;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        // Use this for initialization
        private IEnumerator Start()
        {
            // Recorded so other scenes know which world scene to return to.
            SharedData.instance.beforeWorldSceneName = "QuestWorld";

            // The layout must be parsed before GetQuestWorldInfo. With a cached result,
            // OnApiComplete runs synchronously in this same call, and SetStagePosition reads
            // worldInfos.
            TextAsset worldMapTextAsset = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "QuestWorldMap");
            worldInfos = JsonMapper.ToObject<List<WorldInfo>>(worldMapTextAsset.text);

            // The dim stays up until ShowQuestWorldInfo finishes and calls HideDim.
            ShowDim();
            GetQuestWorldInfo();

            // Background music starts half a second after the data request is made.
            yield return new WaitForSeconds(0.5f);

            SoundManager.instance.PlayBGM("bgm_questworld", true);
        }

        private void ShowDim()
        {
            initDim.SetActive(true);
        }

        private void HideDim()
        {
            // Fades the "Dim" child and deactivates the whole overlay when the tween ends.
            // EventDelegate.Set replaces any earlier finish callbacks rather than adding one.
            TweenAlpha dimTweenAlpha = initDim.transform.FindChild("Dim").GetComponent<TweenAlpha>();
            dimTweenAlpha.PlayForward();
            EventDelegate.Set(dimTweenAlpha.onFinished, () =>
            {
                initDim.SetActive(false);

            });
        }

        private void SetPosition(int stage)
        {
            // The stage's y is negated and shifted by 840, then clamped to [topY, 0]. Stage y 300
            // gives -1140, passed as -1.78125. Stage y 1200 gives -2040, clamped to -1680. Stage y
            // -1000 gives 160, clamped to 0.
            float start = -stages[stage - 1].transform.localPosition.y - 840f;
            if (start > 0) start = 0;
            else if (start < topY) start = topY;

            // The clamped offset is divided by 640 before the scroll view moves to it.
            worldPanel.GetComponent<UIScrollView>().MoveAbsolute(new Vector3(0, start / 640f, 0));
        }

        private void OnApiComplete(Result result)
        {
            // Kept in a field because every later layout method reads it.
            questWorld = result.questWorld;

            if (questWorld != null && questWorld.available)
            {
                // Offset turning a local 1-based stage number into the key used by the gift
                // dictionaries. For example, minStageNum 41 gives offset 40, so local stage 3
                // becomes key 43.
                SharedData.instance.questWorldMapNum = result.questWorld.minStageNum - 1;
                // These SharedData values must be set before ShowQuestWorldInfo, because
                // ShowReward reads the treasure id from SharedData.
                SharedData.instance.questWorldClearFriendsId = result.questWorld.rewardFriendId;
                SharedData.instance.questWorldClearTreasureId = result.questWorld.rewardTreasureId;
                SharedData.instance.questWorldClearTreasureMessage = result.questWorld.message;
                SharedData.instance.questWorldRewardType = (QuestRewardType)result.questWorld.rewardType;

                if (result.questWorld.stageClearEventRewards != null)
                {
                    if (SharedData.instance.stageSpecialEventGiftDic == null)
                        SharedData.instance.stageSpecialEventGiftDic = new Dictionary<int, StageSpecialGift>();

                    // Cleared before refilling so entries from an earlier visit do not remain and
                    // Add does not meet an existing key.
                    SharedData.instance.stageSpecialEventGiftDic.Clear();

                    for (int i = 0; i < result.questWorld.stageClearEventRewards.Count; i++)
                    {
                        var giftInfo = result.questWorld.stageClearEventRewards[i];
                        SharedData.instance.stageSpecialEventGiftDic.Add(giftInfo.stageNum + SharedData.instance.questWorldMapNum, giftInfo);
                    }
                }

                ShowQuestWorldInfo();

                CoinManager.instance.UpdateCoins();
            }
            else
            {
                // A null or unavailable quest world only shows a popup, whose confirm button goes
                // back to the World scene. No layout is built.
                string message = ScriptLocalization.Get("Text.QuestWorld.NotAvailable");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message,
                    UIWidget.Pivot.Center, () =>
                {
                    SceneManager.instance.GoToScene("World");

                }, null);
            }

            // Promotion info is applied on both branches, whether or not the quest world is
            // available.
            if (result.worldPromotionInfos != null)
            {
                SharedData.instance.promotionInfos = result.worldPromotionInfos;
                menu.UpdatePromotionInfo();
            }
        }

        private void OnApiError(ApiErrorType apiErrorType)
        {
            // Touch is disabled before the scene change so no input reaches this scene while it
            // unloads.
            SceneManager.instance.SetTouchActivate(false);
            SceneManager.instance.GoToScene("World");
        }

        private void GetQuestWorldInfo()
        {
            // A cached result or cached error is used once and then cleared, so the next visit
            // makes a real API call. In these cases the handler runs synchronously inside Start.
            if (SharedData.instance.worldApiResultCache != null)
            {//cache data
                OnApiComplete(SharedData.instance.worldApiResultCache);
                SharedData.instance.worldApiResultCache = null;
            }
            else if (SharedData.instance.worldApiErrorType != ApiErrorType.None) {
                OnApiError(SharedData.instance.worldApiErrorType);
                SharedData.instance.worldApiErrorType = ApiErrorType.None;
            }
            else
            {
                // The live request reports back through the same two handlers as the cache paths.
                ApiRequest.World().Call(OnApiComplete, OnApiError);
            }
        }

        private void SetBackground()
        {
            for (int i = 0; i < background.Length; i++)
            {
                // Texture names combine questMapId and the 1-based background index. For example,
                // questMapId "2" and i = 0 give "QuestBg_02-1_Img".
                background[i].GetComponent<UITexture>().mainTexture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>("QuestWorldBg", "QuestBg_0" + questWorld.questMapId + "-" + (i + 1) + "_Img");
            }

            // Map-specific decoration is instantiated under worldPanel. The returned instance is
            // not kept.
            GameObject questObject = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.QUESTWORLD, string.Format("QuestObject{0}", questWorld.questMapId), worldPanel);
            if (worldFallingEffect != null)
            {
                worldFallingEffect.SetFallingEffect(SharedData.instance.globalWorldFallingEffectType);
            }
        }

        private void SetStagePosition()
        {
            // questMapId is a 1-based number stored as a string, and int.Parse throws if it is not
            // numeric. If no layout exists for it, the stages keep their scene positions.
            if (worldInfos == null || worldInfos.Count < int.Parse(questWorld.questMapId))
                return;

            WorldInfo worldInfo = worldInfos[int.Parse(questWorld.questMapId) - 1];
            // Assumes this layout entry holds at least as many stage positions as the stages array
            // has gates.
            for (int i = 0; i < stages.Length; i++)
                stages[i].transform.localPosition = new Vector3((float)worldInfo.stages[i].position.x, (float)worldInfo.stages[i].position.y, 0);

            // The reward object is moved to the gate's y from the data, or to 0 when no gate
            // position is given. x is always 0.
            float gateY = (worldInfo != null && worldInfo.gatePosition != null) ? (float)worldInfo.gatePosition.y : 0;
            rewardObj.transform.localPosition = new Vector3(0, gateY, 0);
        }

        private void SetSpecialStage()
        {
            // Publishes this world's special gifts to SharedData under the offset stage keys used
            // by OnApiComplete.
            if (questWorld.specialGifts != null)
            foreach (var stageGift in questWorld.specialGifts)
            {
                stageSpecialGiftDic.Add(stageGift.stageNum + SharedData.instance.questWorldMapNum, stageGift);
            }

            SharedData.instance.stageSpecialGiftDic = stageSpecialGiftDic;
        }

        private void ShowQuestWorldInfo()
        {
            // Order matters. Stage positions must be set before SetPosition reads them, and
            // ShowReward creates rewardFriend, which the intro animation uses.
            SetBackground();
            SetStagePosition();
            SetSpecialStage();
            ShowReward();

            bool firstIn = false;
            // No clear grades means nothing has been cleared. The first such entry sets
            // skipCutScene to 1 and plays the intro. Any later entry with clears resets it to 0,
            // so a world with no clears can play the intro again.
            if (questWorld.clearGrades == null || questWorld.clearGrades.Count == 0)
            {
                if (PlayerPrefs.GetInt("skipCutScene", 0) == 0)
                {
                    PlayerPrefs.SetInt("skipCutScene", 1);
                    PlayerPrefs.Save();
                    firstIn = true;
                }

                activeStageNum = 1;
            }
            else
            {
                PlayerPrefs.SetInt("skipCutScene", 0);
                PlayerPrefs.Save();

                // One grade per cleared stage. With 3 grades out of 10 stages, stage 4 is active.
                // With 10 grades, stage 10 stays active and the world is flagged as cleared.
                activeStageNum = questWorld.clearGrades.Count + 1;
                if (questWorld.clearGrades.Count >= stages.Length)
                {
                    activeStageNum = questWorld.clearGrades.Count;
                    SharedData.instance.clearQuestWorld = true;
                }
            }

            StageSpecialGift eventGift = null;
            StageSpecialGift specialGift = null;
            StageReward stageReward = null;
            StageGate stageGate = null;

            for (int i = 0; i < stages.Length; i++)
            {
                stageGate = stages[i].GetComponent<StageGate>();

                // Stages after the active one are CLOSED. The active stage is OPEN unless the
                // world is cleared. All others are CLEARED. For example, with active stage 4,
                // stages 1-3 are cleared, 4 is open and 5 onward are closed.
                STAGE_OPEN_TYPE stageOpenType = (i + 1 > activeStageNum) ? STAGE_OPEN_TYPE.CLOSED
                    : ((i + 1 == activeStageNum && !SharedData.instance.clearQuestWorld) ? STAGE_OPEN_TYPE.OPEN : STAGE_OPEN_TYPE.CLEARED);

                stageGate.Init(stageOpenType, i + 1);

                //stage grade
                if (questWorld.clearGrades != null && i < questWorld.clearGrades.Count)
                {
                    // The grade display is created once per gate and reused on later calls.
                    if (stageGate.grades == null)
                        stageGate.grades = NGUITools.AddChild(stageGate.gameObject, SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageGrade"));

                    stageGate.SetGrade(questWorld.clearGrades[i]);
                    stageGate.grades.SetActive(true);
                }

                //init special gift
                if (questWorld.specialGifts != null)
                {
                    // The gift variables are declared outside the loop. Find resets them to null
                    // for stages without a match, but only when the list exists.
                    specialGift = questWorld.specialGifts.Find(r => r.stageNum == i + 1);
                }

                // The active stage gets no gift markers. AttachStageSpecialGift also requires
                // stageNum >= activeStageNum, so only later stages keep one. Earlier stages have
                // any "SpecialGift" child destroyed.
                if (specialGift != null && activeStageNum != i + 1)
                {
                    AttachStageSpecialGift(stageGate, specialGift);
                }

                //init reward gift
                if (questWorld.stageArriveRewards != null)
                {
                    stageReward = questWorld.stageArriveRewards.Find(r => r.stageNum == i + 1);
                }

                if (stageReward != null && activeStageNum != i + 1)
                {
                    // Only the stage right after the active one shows the stage NPC. All other
                    // gates hide theirs.
                    AttachStageArriveReward(stageGate, stageReward);
                }

                if (questWorld.stageClearEventRewards != null)
                {
                    eventGift = questWorld.stageClearEventRewards.Find(r => r.stageNum == i + 1);
                }

                if (eventGift != null && activeStageNum != i + 1)
                {
                    // Star events use the same "SpecialGift" child name. Because this call comes
                    // after the special gift call, a marker that call removed can be recreated
                    // here as a star event.
                    AttachStarEvent(stageGate, eventGift);
                }

                if (stageOpenType == STAGE_OPEN_TYPE.OPEN)
                {
                    // Only the OPEN gate carries the equipped pet, and there is at most one OPEN
                    // gate.
                    AttachFriend(stageGate);
                }
            }

            //create my profile
            GameObject myprofile = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "MyProfile");
            // activeStageNum is at least 1 here, so the index is valid. Each call adds a new
            // profile child.
            GameObject profileItem = NGUITools.AddChild(stages[activeStageNum - 1].gameObject, myprofile);
            profileItem.name = "MyProfile";
            profileItem.GetComponent<MyProfileItem>().Init();

            ShowLeftTime();
            SetPosition(activeStageNum);
            HideDim();

            if (firstIn)
            {
                // On a first visit the view jumps to the topY extreme, and PlayMoveScroll later
                // scrolls it back up to 0.
                worldPanel.GetComponent<UIScrollView>().MoveAbsolute(new Vector3(0, topY / 640f, 0));
                StartCoroutine(PlayIntroAnim());
            }
            else if (SharedData.instance.questWorldFirstCleared)
            {
                // The flag is reset so the reward window appears only once per first clear.
                SharedData.instance.questWorldFirstCleared = false;
                var rewardType = SharedData.instance.questWorldClearRewardType;
                RewardWindow window = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.NONE);
                if (rewardType == QuestRewardType.FRIEND)
                {
                    window.InitializeWindow(RewardWindow.RewardFrom.Box, "3", questWorld.rewardFriendId);
                }
                else if (rewardType == QuestRewardType.TREASURE && SharedData.instance.questWorldClearReward != null)
                {
                    if (SharedData.instance.questWorldClearReward.treasure != null)
                    {
                        var pieceResult = SharedData.instance.questWorldClearReward.treasure;
                        window.InitializeWindow(RewardWindow.RewardFrom.None, pieceResult, pieceResult);
                    }
                    else if (SharedData.instance.questWorldClearReward.goodsList != null && SharedData.instance.questWorldClearReward.goodsList.Count > 0)
                    {
                        window.InitializeWindow(RewardWindow.RewardFrom.Box, "3", SharedData.instance.questWorldClearReward.goodsList[0]);
                    }
                }
                else
                {
                    // Only the three quest box reward types map to a box type. Every other type
                    // keeps None.
                    RewardWindow.BoxType boxType = RewardWindow.BoxType.None;
                    switch (rewardType)
                    {
                        case QuestRewardType.BRONZE_BOX:
                            boxType = RewardWindow.BoxType.QuestBronze;
                            break;
                        case QuestRewardType.SILVER_BOX:
                            boxType = RewardWindow.BoxType.QuestSilver;
                            break;
                        case QuestRewardType.GOLD_BOX:
                            boxType = RewardWindow.BoxType.QuestGold;
                            break;
                    }

                    GoodsType goodsType;
                    // The two coupon reward types map to fixed goods types. Any other type uses
                    // the goods type stored in SharedData.
                    switch (rewardType)
                    {
                        case QuestRewardType.PREMIUM_PET_SPIN_COUPON:
                            goodsType = GoodsType.PREMIUM_PET_SPIN_COUPON;
                            break;
                        case QuestRewardType.NORMAL_FRIEND_SPIN_COUPON:
                            goodsType = GoodsType.NORMAL_PET_SPIN_COUPON;
                            break;
                        default:
                            goodsType = SharedData.instance.questWorldClearGoodsType;
                            break;
                    }
                    Goods goods = new Goods
                    {
                        goodsType = goodsType,
                        amount = SharedData.instance.questWorldClearGoodsAmount
                    };
                    // Without a box type the window gets the string "3". Otherwise it gets the box
                    // type boxed as object.
                    if (boxType == RewardWindow.BoxType.None)
                        window.InitializeWindow(RewardWindow.RewardFrom.Box, "3", goods);
                    else
                        window.InitializeWindow(RewardWindow.RewardFrom.Box, (object)boxType, goods);
                }
                window.Show();
            }
            else if (SharedData.instance != null && SharedData.instance.isOpenNextStage)
            {
                // Animates from the previous stage to the newly active one, which needs
                // activeStageNum >= 2. For example, active 4 uses gate index 2 (stage 3) and grade
                // index 2. Grade 0 is used when that index has no grade.
                int activeStageIndex = activeStageNum - 1;
                StageGate openStage = stages[activeStageIndex].GetComponent<StageGate>();
                StageGate beforeStage = stages[activeStageIndex - 1].GetComponent<StageGate>();
                int clearedCount = questWorld.clearGrades.Count > beforeStage.stageNum - 1 ? questWorld.clearGrades[beforeStage.stageNum - 1] : 0;
                MoveNextStage(beforeStage, openStage, clearedCount);
                SharedData.instance.isOpenNextStage = false;
            }
            else if (SharedData.instance.backToBonusStageEntryPoint)
            {
                // Coming back from a bonus stage entered below Constant.QUEST_STAGE_START_NUM only
                // clears the flag. Otherwise the StageInfo layer reopens and hides the other
                // layers.
                if(SharedData.instance.bonusStageEntryStageNum < Constant.QUEST_STAGE_START_NUM)
                {
                    SharedData.instance.backToBonusStageEntryPoint = false;
                    return;
                }

                SharedData.instance.backToBonusStageEntryPoint = false;
                SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.ALL);
            }
        }

        IEnumerator PlayIntroAnim()
        {
            // Touch stays disabled for the whole sequence. Stage 1's pet is hidden while the
            // master scene plays, then brought in after the scroll. A pet exists only if
            // AttachFriend found an equipped pet for the open gate.
            StageFriendsPet fp = null;
            if (stages != null && stages.Length > 0)
            {
                StageGate stageGate = stages[0].GetComponent<StageGate>();
                if (stageGate && stageGate.attachedObject)
                {
                    fp = stageGate.attachedObject.GetComponent<StageFriendsPet>();
                }
            }

            SceneManager.instance.DisableTouchScreen();

            if (fp)
            {
                fp.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(0.2f);

            // Each master element is hidden before the panel appears, so they can be shown one by
            // one in the timed steps below.
            masterBg.SetActive(false);
            masterCharacter.gameObject.SetActive(false);
            masterComment.SetActive(false);
            masterPanel.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            masterBg.SetActive(true);

            yield return new WaitForSeconds(0.1f);

            masterCharacter.gameObject.SetActive(true);
            masterCharacter.state.SetAnimation(0, "move", false);

            yield return new WaitForSeconds(1f);

            masterComment.SetActive(true);
            // The reward friend performs an action in step with the master's comment, if one was
            // created by ShowReward.
            if (rewardFriend)
            {
                rewardFriend.DoAction(0);
            }

            yield return new WaitForSeconds(4f);

            masterComment.SetActive(false);
            masterCharacter.gameObject.SetActive(false);

            // The fade is forced from 1 to 0, whatever the inspector settings, and restarted from
            // the beginning.
            TweenAlpha bgAlpah = masterBg.GetComponent<TweenAlpha>();
            if (bgAlpah)
            {
                bgAlpah.from = 1;
                bgAlpah.to = 0;
                bgAlpah.ResetToBeginning();
                bgAlpah.Play();
            }

            yield return new WaitForSeconds(0.3f);

            // The scroll must finish before the open effect starts, so this step is awaited.
            yield return StartCoroutine(PlayMoveScroll());

            StageGate gate = null;
            if (stages != null && stages.Length > 0)
            {
                gate = stages[0].GetComponent<StageGate>();
                if (gate)
                {
                    // The open effect and the pet entry start without being awaited, so touch is
                    // re-enabled as soon as they begin.
                    StartCoroutine(gate.InitOpenEffect(true));
                }
            }

            if (fp)
            {
                StartCoroutine(StageFriendIn(fp.gameObject));
            }

            SceneManager.instance.EnableTouchScreen();
        }

        IEnumerator PlayMoveScroll()
        {

            masterPanel.SetActive(false);

            // Moves 20 units per step until the panel's y reaches 0. WaitForSeconds resumes on a
            // later frame, so there is at most one step per frame.
            while (worldPanel.transform.localPosition.y < 0f)
            {
                worldPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, 20f, 0f));
                yield return new WaitForSeconds(0.01f);
            }
        }

        private void ShowLeftTime()
        {
            // Starting by name allows StopCoroutine by name, so repeated calls never run two
            // countdowns at once.
            StopCoroutine("UpdateQuestWorldTimer");
            StartCoroutine("UpdateQuestWorldTimer");
        }

        private IEnumerator UpdateQuestWorldTimer()
        {
            int day;
            int hour;
            int min;

            // Runs while remainSeconds >= 0, so 0 is still shown before the loop ends at -1. The
            // count drops once per one-second wait, not by the real clock, and is mirrored into
            // SharedData.
            while (questWorld.remainSeconds > -1)
            {
                // With 90061 seconds, day = 1 and hour = 3661 / 3600 = 1. With 3700 seconds, day =
                // 0, hour = 1 and min = 100 / 60 = 1.
                day = questWorld.remainSeconds / 86400;

                if (day > 0)
                {
                    hour = (questWorld.remainSeconds % 86400) / 3600;
                    leftTime.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), day, hour);
                }
                else
                {
                    hour = questWorld.remainSeconds / 3600;
                    min = (questWorld.remainSeconds % 3600) / 60;
                    leftTime.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), hour, min);
                }

                questWorld.remainSeconds--;
                SharedData.instance.questWorldRemainSeconds = questWorld.remainSeconds;

                yield return new WaitForSeconds(1f);
            }
        }

        private void AttachStarEvent(StageGate stageGate, StageSpecialGift gift)
        {
            if (gift != null && gift.stageNum == stageGate.stageNum)
            {
                // A new star-event marker is created only if the gate has no "SpecialGift" child.
                // An existing child of that name is left unchanged.
                Transform t = stageGate.transform.FindChild("SpecialGift");
                if (t == null)
                {
                    GameObject prefabGift = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageSpecialGift");
                    GameObject stageSpecialGift = NGUITools.AddChild(stageGate.gameObject, prefabGift);
                    stageSpecialGift.name = "SpecialGift";
                    stageSpecialGift.GetComponent<StageSpecialGiftItem>().InitStarEvent(stageGate.gameObject);
                }
            }
            else
            {
                Transform t = stageGate.transform.FindChild("SpecialGift");
                if (t != null)
                {
                    NGUITools.Destroy(t.gameObject);
                }
            }
        }

        private void AttachStageSpecialGift(StageGate stageGate, StageSpecialGift gift)
        {
            // An existing "SpecialGift" child is reused through ActivateSpecialGift. Otherwise a
            // new one is created with the gate's current open type.
            if (gift != null && gift.stageNum == stageGate.stageNum && activeStageNum <= gift.stageNum)
            {
                Transform t = stageGate.transform.FindChild("SpecialGift");
                if (t != null)
                {
                    t.GetComponent<StageSpecialGiftItem>().ActivateSpecialGift(gift);
                }
                else
                {
                    GameObject prefabGift = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageSpecialGift");
                    GameObject stageSpecialGift = NGUITools.AddChild(stageGate.gameObject, prefabGift);
                    stageSpecialGift.name = "SpecialGift";
                    stageSpecialGift.GetComponent<StageSpecialGiftItem>().InitSpecial(gift, stageGate.GetOpenType(), 0);
                }
            }
            else
            {
                Transform t = stageGate.transform.FindChild("SpecialGift");
                if (t != null)
                {
                    NGUITools.Destroy(t.gameObject);
                }
            }
        }

        private void AttachStageArriveReward(StageGate stageGate, StageReward stageReward)
        {
            // The NPC prefab is instantiated lazily, once per gate, and is shown only when the
            // reward is for the stage after the active one.
            if (stageReward != null && stageReward.stageNum == stageGate.stageNum && activeStageNum + 1 == stageReward.stageNum)
            {
                if (stageGate.stageNpc == null)
                {
                    GameObject prefabNpc = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageMaster");
                    if (prefabNpc != null)
                    {
                        stageGate.stageNpc = NGUITools.AddChild(stageGate.gameObject, prefabNpc);
                    }
                }

                stageGate.stageNpc.SetActive(true);
            }
            else
            {
                if (stageGate.stageNpc != null)
                {
                    stageGate.stageNpc.SetActive(false);
                }
            }
        }

        private void AttachFriend(StageGate gate)
        {
            string friendId = null;

            // The pet shown comes from the user's equipped pet. With none, or with an empty
            // friendId, an existing pet object has its friend removed instead.
            UserPet pet = LineGameManager.instance.GetUser().GetEquipPet();
            if (pet != null)
            {
                friendId = pet.friendId;
            }

            if (!string.IsNullOrEmpty(friendId))
            {
                // The pet holder is created once per gate, and the StageFriendsPet component is
                // added to the new instance.
                if (!gate.attachedObject)
                {
                    GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageFriendsPet");
                    if (prefab)
                    {
                        gate.attachedObject = NGUITools.AddChild(gate.gameObject, prefab);
                        gate.attachedObject.AddComponent<StageFriendsPet>();
                    }
                }

                StageFriendsPet obj = gate.attachedObject.GetComponent<StageFriendsPet>();
                if (obj)
                {
                    obj.SetFriend(friendId);
                }
            }
            else
            {
                if (gate.attachedObject)
                {
                    StageFriendsPet obj = gate.attachedObject.GetComponent<StageFriendsPet>();
                    if (obj)
                    {
                        obj.RemoveFriend();
                    }
                }
            }
        }

        private void ShowReward()
        {
            // The reward type decides which single one of the three reward displays is active.
            bool isFriend = (questWorld.rewardType == (int)QuestRewardType.FRIEND);
            bool isTreasure = (questWorld.rewardType == (int)QuestRewardType.TREASURE);

            rewardFriendObj.SetActive(isFriend);
            rewardTreasureObj.SetActive(isTreasure);
            rewardItemObj.SetActive(isFriend == false && isTreasure == false);

            if (isFriend)
            {
                if (rewardFriend == null)
                {
                    // Created once and kept for the life of this object. Each call schedules
                    // another DoFriendAction loop after 2 seconds.
                    rewardFriend = Friend.Create(questWorld.rewardFriendId, rewardFriendObj);
                }

                if (rewardFriend != null)
                {
                    rewardFriend.SetSortingLayer("Top");
                    rewardFriend.SetSortingOrder(2);
                    rewardFriend.Scale = 0.7f;

                    Invoke("DoFriendAction", 2f);
                }
            }
            else if (isTreasure)
            {
                string treasureId = SharedData.instance.questWorldClearTreasureId;
                // The texture comes from the treasure id stored in SharedData. It is sized
                // pixel-perfect and then halved.
                rewardTreasure.mainTexture = TreasureInspector.instance.GetTextureLarge(treasureId);
                rewardTreasure.MakePixelPerfect();
                rewardTreasure.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                rewardTreasureInfo.text = questWorld.message;
            }
            else
            {
                rewardBox.enabled = true;
                // The box sprite name is derived from the quest reward type.
                rewardBox.spriteName = ZenleTiaUtils.GetBoxSpriteName((QuestRewardType)questWorld.rewardType);
                rewardBox.MakePixelPerfect();
            }

            comment.SetActive(isFriend);
            // Chooses the master's intro line: one text for a friend reward, another for every
            // other reward type.
            masterCommentText.text = ScriptLocalization.Get(isFriend ? "Text.QuestWorld.Intro.Friends" : "Text.QuestWorld.Intro.Box");

            // When every stage has a grade, the gift object is hidden and the clear panel is
            // shown. The gift is found by a fixed path from this object's parent.
            if (questWorld.clearGrades != null && questWorld.clearGrades.Count >= stages.Length)
            {
                transform.parent.Find("WorldMap/WorldPanel/Reward/Gift").gameObject.SetActive(false);
                clearPanel.SetActive(true);
            }
        }

        private void DoFriendAction()
        {
            // Reschedules itself with a random 5-10 second delay. Unity's boolean check on a
            // destroyed object returns false, which ends the chain.
            if (rewardFriend)
            {
                rewardFriend.DoAction(0);

                float delay = Random.Range(5f, 10f);
                Invoke("DoFriendAction", delay);
            }
        }

        public void RefreshFriend()
        {
            User user = LineGameManager.instance.GetUser();
            if (user != null && user.GetEquipPet() != null && !string.IsNullOrEmpty(user.GetEquipPet().friendId))
            {
                // Only updates a pet already attached to the active gate. It never creates one.
                StageGate gate = stages[activeStageNum - 1].GetComponent<StageGate>();
                if (gate && gate.attachedObject != null)
                {
                    StageFriendsPet obj = gate.attachedObject.GetComponent<StageFriendsPet>();
                    if (obj)
                    {
                        obj.SetFriend(user.GetEquipPet().friendId);
                    }
                }
            }
        }

        public void OnTreasureTip()
        {
            // A treasure the player does not own is shown at level 1.
            UserTreasure myTreasure = TreasureInspector.instance.GetMyTreasure(questWorld.rewardTreasureId);
            SceneManager.instance.ShowLayer("TreasureInfoLayer", SceneManager.HidePrevLayerType.NONE,
                    new object[] { questWorld.rewardTreasureId, myTreasure != null ? myTreasure.level : 1, false });
        }
    }
}
