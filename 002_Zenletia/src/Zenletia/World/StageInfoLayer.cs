/*
 * Shows the pre-play information window for the stage number held in SharedData.instance.stage.
 * Initialize picks the boss or normal layout, asks the server for the stage once, and starts Show.
 * Show waits until SetResult has stored stageInfo, then fills in the view. SetResult also pushes
 * products, bonus-stage data and map data into the SharedData and MapData singletons, which
 * ShowStageInfo and its helpers read afterwards. GetRefObject looks up only the objects of the
 * layout chosen by isBossStageInfo. Close and ShowReady shut whichever bottom panel (quest world,
 * con world or ranking) Show attached before moving to another layer or scene.
 */
using System;
using ZenleTia.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// Window layer that reports itself as closeable; the close button and CloseByButton both end
    /// up in Close.
    /// </summary>
    public class StageInfoLayer : WindowBase
    {
        /// <summary>
        /// Set on the first Initialize only; later calls keep this value because initComplete skips
        /// the refresh.
        /// </summary>
        private int currentStage;
        private bool isRepositionMap = false;
        //=============
        // Models
        //=============
        private StageStatus stageInfo;
        private Dictionary<string, List<Product>> productsMap;
        private List<Product> products;

        //=============
        // Views
        //=============
        private GameObject child;
        /// <summary>
        /// Filled by SetNormalStageMinimap, and hidden when no minimap texture is produced for the
        /// stage.
        /// </summary>
        private UITexture minimapTexture;
        private GameObject normalStageObjects;
        private GameObject specialStageObjects;
        private GameObject bossStageObjects;

        //공통
        private List<CenterAlign> centerAligns;
        /// <summary>
        /// Holds one label in the boss layout and two (normal and special titles) otherwise;
        /// ShowStageInfo writes the same number into each.
        /// </summary>
        private List<UILabel> stageNums;

        // 일반, 보너스 스테이지에 표시되는 오브젝트
        private GameObject[] starGrades;
        private UILabel targetTime;
        private GameObject reward;
        private GameObject starGradeObj;
        private GameObject conWorldObj;
        private GameObject leftLeafObj;
        private GameObject rightLeafObj;
        private GameObject phaseCount;
        private UISprite phaseCountSprite;
        private UILabel phaseCountDescLabel;



        //=============
        // Variables
        //=============
        bool initComplete = false;
        /// <summary>
        /// Taken from the first Initialize argument; when true, Close also requests
        /// StarCollectionLayer.
        /// </summary>
        private bool isCalledLastWorldLayer;

        //=============
        // Flags
        //=============

        StageType stageStatus;
        private StageSpecialGift specialGift;

        //퍼즐 이벤트
        //복잡한 설명
        private GameObject desc1;
        private GameObject desc2;
        private GameObject puzzleEvenDecoAlphabet;
        private GameObject puzzleEvenDecoJigsaw;
        private GameObject puzzleEvenDecoSpecialDay;
        //간소화된 설명.
        private GameObject puzzleEvenDecoAlphabet_Simple;
        private GameObject puzzleEvenDecoJigsaw_Simple;
        private GameObject puzzleEvenDecoSpecialDay_Simple;

        //트레저 풍년  이벤트 
        private GameObject treasureRateUpEvent;

        /// <summary>
        /// True when SharedData.instance.bossStages has a key equal to the stage number as a
        /// string, e.g. "15".
        /// </summary>
        private bool isBossStageInfo;


        enum StageType
        {
            NORMAL,
            QUEST,
            SPECIAL,
            BONUS,
        }


        /// <summary>
        /// Resolves child objects by hierarchy path; Transform.Find returns null for a missing
        /// path, so a renamed node makes the following .gameObject or GetComponent throw. Star
        /// grades are fetched in both layouts, everything else only for its own layout, so the
        /// other layout's fields stay null.
        /// </summary>
        protected override void GetRefObject()
        {
            child = transform.Find ("Child").gameObject;

            Transform stage = transform.Find ("Child/Top/Stage");

            centerAligns = new List<CenterAlign> ();
            stageNums = new List<UILabel> ();
            starGrades = new GameObject[] {
                stage.Find ("StarGrade/Grade1").gameObject,
                stage.Find ("StarGrade/Grade2").gameObject,
                stage.Find ("StarGrade/Grade3").gameObject
            };

            if (isBossStageInfo)
            {
                stageNums.Add (stage.Find ("StageType/Boss/Title/StageNo").GetComponent<UILabel> ());
            }
            else
            {
                // Normal-layout lookups; in the boss layout these fields remain null, so code
                // using them has to stay on the non-boss path.
                targetTime = stage.Find ("Time/Text").GetComponent<UILabel> ();

                reward = stage.Find ("StageType/Special/Reward").gameObject;
                normalStageObjects = stage.Find ("StageType/Normal").gameObject;
                specialStageObjects = stage.Find ("StageType/Special").gameObject;

                leftLeafObj = normalStageObjects.transform.Find ("Leaf1").gameObject;
                rightLeafObj = normalStageObjects.transform.Find ("Leaf2").gameObject;

                conWorldObj = stage.Find ("ConWorld").gameObject;
                starGradeObj = stage.Find ("StarGrade").gameObject;

                centerAligns.Add(normalStageObjects.transform.Find ("Title").GetComponent<CenterAlign> ());

                stageNums.Add (normalStageObjects.transform.Find ("Title/StageNo").GetComponent<UILabel> ());
                stageNums.Add (specialStageObjects.transform.Find ("Title/StageNo").GetComponent<UILabel> ());

                minimapTexture = stage.Find ("Map/Minimap").GetComponent<UITexture> ();

                phaseCount = stage.FindChild ("Extra/StageCount").gameObject;
                phaseCountSprite = stage.FindChild ("Extra/StageCount/Icon/Count").GetComponent<UISprite> ();
                phaseCountDescLabel = stage.FindChild ("Extra/StageCount/Icon/Label").GetComponent<UILabel> ();

                // ======================================
                // 복잡한거
                // ======================================
                desc1 = transform.FindChild ("Child/frame/desc1").gameObject;
                desc2 = transform.FindChild ("Child/frame/desc2").gameObject;
                // 퍼즐 이벤트
                puzzleEvenDecoAlphabet = transform.FindChild ("Child/frame/PuzzleAlphabet").gameObject;
                puzzleEvenDecoJigsaw = transform.FindChild ("Child/frame/PuzzleJigsaw").gameObject;
                puzzleEvenDecoSpecialDay = transform.FindChild ("Child/frame/PuzzleSpecialDay").gameObject;

                // ======================================
                // 간소화된거
                // ======================================
                // 퍼즐 이벤트
                puzzleEvenDecoAlphabet_Simple = stage.FindChild ("Event/PuzzleAlphabet_Simple").gameObject;
                puzzleEvenDecoJigsaw_Simple = stage.FindChild ("Event/PuzzleJigsaw_Simple").gameObject;
                puzzleEvenDecoSpecialDay_Simple = stage.FindChild ("Event/PuzzleSpecialDay_Simple").gameObject;
            
                treasureRateUpEvent = stage.Find ("Event/TreasureRateUpSprite").gameObject;
            }
        }

        /// <summary>
        /// Content stays hidden until Show has data and re-enables child.
        /// </summary>
        protected override void SetActiveStatus()
        {
            child.SetActive (false);
        }

        public override void Initialize (params object[] param)
        {
            // Computed before base.Initialize; GetRefObject reads this flag to decide which
            // layout's objects to look up.
            isBossStageInfo = SharedData.instance.bossStages != null && SharedData.instance.bossStages.ContainsKey(SharedData.instance.stage.ToString()) ? true : false;
            base.Initialize (param);

            if (param != null && param.Length > 0)
            {
                // The first argument has to be a bool; any other type throws on this cast.
                isCalledLastWorldLayer = (bool)param [0];
            }

            // Only the first Initialize contacts the server; afterwards the stored stageInfo and
            // currentStage are reused unchanged.
            if (!initComplete) {
                currentStage = SharedData.instance.stage;
                GetStageInfo ();
            }

            StartCoroutine (Show ());
        }

        /// <summary>
        /// Polls every 0.1 seconds until SetResult has assigned stageInfo, then builds the view,
        /// attaches the bottom panel for the world type under this transform, and enables child.
        /// </summary>
        IEnumerator Show()
        {
            while (stageInfo == null) {
                yield return new WaitForSeconds (0.1f);
            }

            ShowStageInfo ();

            // Quest world is tested before con world, so a stage matching both gets the quest
            // panel.
            if (ZenleTiaUtils.IsQuestWorld ())
            {
                QuestWorldStageInfo.instance.InitAndShow (GetComponent<UIPanel> ());
                QuestWorldStageInfo.instance.transform.parent = transform;
            }
            else if (ZenleTiaUtils.IsConWorld ())
            {
                ConWorldStageInfo.instance.InitAndShow (GetComponent<UIPanel> ());
                ConWorldStageInfo.instance.transform.parent = transform;
            }
            else
            {
                BottomRankingObject.instance.InitAndShow (GetComponent<UIPanel> ());
                BottomRankingObject.instance.transform.parent = transform;
            }

            child.SetActive (true);

            if (isBossStageInfo)
            {
                // The boss movie runs only for stage 15 and only when CheckTutorial for BOSS
                // returns true.
                if (currentStage == 15 && ZenleTiaUtils.CheckTutorial (TutorialType.BOSS))
                {
                    MovieManager.PlayMovie(MovieType.BOSS ,Color.white, FullScreenMovieControlMode.CancelOnInput);
                }
            }
            else
            {
                SetNormalStageMinimap();
            }
            
            //Treasure rate up Event Show or not
            if (treasureRateUpEvent != null)
            {
                // In the boss layout this field is never looked up and stays null, so the treasure
                // banner is left untouched there.
                treasureRateUpEvent.SetActive (!isBossStageInfo && SharedData.instance.treasureRateUp == true ? true : false);
            }
            Show (null, true);
        }
        
        
        /// <summary>
        /// A new StageMinimapCreator builds the texture for currentStage on each call; when it
        /// returns null the Minimap object is hidden.
        /// </summary>
        void SetNormalStageMinimap()
        {
            StageMinimapCreator minimapCreator = new StageMinimapCreator();
            Texture2D minimap = minimapCreator.GetMinimap(currentStage);
            if (minimap != null)
            {
                minimapTexture.mainTexture = minimap;
                minimapTexture.depth = 52;
                minimapTexture.MakePixelPerfect();
                minimapTexture.gameObject.SetActive(true);
            }
            else
            {
                minimapTexture.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Sends the stage number plus any item usage stored in PlayerPrefs under usedItems and
        /// usedItemStage, defaulting to an empty string and 0. A successful reply goes to
        /// SetResult; an API error closes the window.
        /// </summary>
        void GetStageInfo()
        {
            Hashtable param = new Hashtable ();
            param.Add ("stageNum", currentStage);
            param.Add ("unattendedItemsStr", PlayerPrefs.GetString("usedItems", ""));
            param.Add ("unattendedItemsStageNum", PlayerPrefs.GetInt("usedItemStage", 0));

            ApiRequest.Stage (param).Call ((Result result) => {
                SetResult (result);
            }, (ApiErrorType apiErrorType) => {
                Close ();
            });
        }

        /// <summary>
        /// Unpacks the server reply into this layer and the shared singletons; assigning stageInfo
        /// is what lets the waiting Show coroutine continue.
        /// </summary>
        void SetResult(Result result)
        {
            SdkManager.instance.SetLeaderboard (Constant.LEADERBOARD_STAGE_SCORE_RANK (currentStage), result.stageStatus.friendRankings);
            stageInfo = result.stageStatus;
            SharedData.instance.outplayProducts = result.productsMap;
            SharedData.instance.petProducts = result.products;
            MapData.instance.LoadMapData (result.playMap);
            
            if (result != null)
            {
                if (result.playMap != null)
                {
                    // HasStarPouch is true only when the event gift table has a non-null entry for
                    // the map's stage number whose goods type is RANDOMBOX_STAR.
                    MapData.instance.HasStarPouch = SharedData.instance.stageSpecialEventGiftDic != null &&
                                                    SharedData.instance.stageSpecialEventGiftDic.ContainsKey (result.playMap.stageNum) &&
                                                    SharedData.instance.stageSpecialEventGiftDic [result.playMap.stageNum] != null &&
                                                    SharedData.instance.stageSpecialEventGiftDic [result.playMap.stageNum].goodsType == GoodsType.RANDOMBOX_STAR;
                }
            
                if (result.userBonusStage != null)
                {
                    // If the reply has user bonus data but no bonus stage, an empty BonusStageInfo
                    // replaces whatever was stored before.
                    if (result.bonusStage != null)
                    {
                        SharedData.instance.bonusStageInfo = result.bonusStage;
                    }
                    else
                    {
                        SharedData.instance.bonusStageInfo = new BonusStageInfo ();
                    }
                    
                    SharedData.instance.dailyHeartMileage = result.userBonusStage.dailyHeartMileage;
                    SharedData.instance.bonusStageCount = result.userBonusStage.bonusStageCount;
                    SharedData.instance.bonusStageTopScore = result.userBonusStage.topScore;
                }
            }
            
            // Runs only on a successful reply, so after an API error the stored item usage stays
            // and is sent again with the next request.
            PlayerPrefs.DeleteKey ("usedItems");
            PlayerPrefs.DeleteKey ("usedItemStage");
            PlayerPrefs.Save ();
        }

        // 스테이지 정보 표시
        void ShowStageInfo()
        {
            // Quest-world stages show currentStage minus questWorldMapNum. Con-world stages count
            // from 1 at minStageNum: with minStageNum 301, stage 305 shows 5. All other stages
            // show currentStage itself.
            if (stageNums != null)
            {
                int showStageNumber = currentStage;
                if (ZenleTiaUtils.IsQuestWorld ())
                {
                    showStageNumber = currentStage - SharedData.instance.questWorldMapNum;
                }
                else if (ZenleTiaUtils.IsConWorld () && SharedData.instance.conWorld != null)
                {
                    showStageNumber = currentStage - SharedData.instance.conWorld.minStageNum + 1;
                }
                stageNums.ForEach(l => l.text = showStageNumber.ToString ());
            }
            
            if (centerAligns != null)
            {
                centerAligns.ForEach (c => c.RecenterOnUpdate = true);
            }
            //===============================================
            // 공통
            //===============================================

            // 별 등급 표시
            for (int i = 0; i < starGrades.Length; i++)
            {
                // Show has already waited for stageInfo. A clearGrade of 2 turns on Grade1 and
                // Grade2 and turns off Grade3; 0 or less hides all three.
                starGrades [i].SetActive (stageInfo.clearGrade >= (i + 1));
            }
            
            // The boss panel needs both the bossStages entry and MapData reporting a boss stage.
            if (isBossStageInfo && MapData.instance.IsBossStage)
            {
                Transform boss = transform.FindChild ("Child/Top/Stage/StageType/Boss");
                UILabel bossName = boss.FindChild ("BossName").GetComponent<UILabel>();
                UILabel bossLevel = boss.FindChild ("BossLevel").GetComponent<UILabel>();
                UILabel bossHealth = boss.FindChild ("BossHP").GetComponent<UILabel>();
                UITexture bossPosition = boss.FindChild ("BossPosition").GetComponent<UITexture>();
                
                BossStageInfo bossStageInfo = MapData.instance.BossStageInfo;
                // The division is integer and happens before CeilToInt, so the level steps every
                // 15 stages. Stages 15 to 29 give level 1 and 30 to 44 give level 2. Stages below
                // 15 also give level 1 through the Max with 0.
                int level = Mathf.Max (0, Mathf.CeilToInt((currentStage - 15) / 15)) + 1;
                bossName.text = BossController.GetBossName (bossStageInfo.bossType);
                bossLevel.text = string.Format ("LEVEL {0}", level);
                // N0 inserts group separators with no decimals, e.g. 12500 becomes 12,500 under an
                // English culture.
                bossHealth.text = string.Format ("HP. {0:N0}", bossStageInfo.bossHp);
                
                // The texture changes only when a boss type is set and a texture is found;
                // otherwise the prefab's texture stays.
                if (bossStageInfo != null && !string.IsNullOrEmpty (bossStageInfo.bossType))
                {
                    Texture2D bossTexture = BossController.GetBossTexture (bossStageInfo.bossType);
                    if (bossTexture)
                    {
                        bossPosition.mainTexture = bossTexture;
                        bossPosition.MakePixelPerfect ();
                    }
                }
                
                BossRewardInfo bossRewardInfo = BossController.AttachBossStageRewardInfo (gameObject).Initialize (-165f, true, stageInfo.clearGrade, stageInfo.clearGrade, true);
                // Sorting order and depth are set 10 above this layer's maximums so the reward
                // info draws over the window.
                PopupManager.SetSortingLayer (bossRewardInfo.gameObject, SortingLayerName, SortingOrderMax + 10, DepthMax + 10);
            }
            else
            {
                // Con-world stages show the con-world marker in place of the two leaves and the
                // star grades.
                bool isConWorldStage = ZenleTiaUtils.IsConWorld ();
                conWorldObj.SetActive (isConWorldStage);
                leftLeafObj.SetActive (!isConWorldStage);
                rightLeafObj.SetActive (!isConWorldStage);
                starGradeObj.SetActive (!isConWorldStage);
                
                // 보너스, 일반 스테이지
                StageSpecialGift normalSpecialGift = SharedData.instance.stageSpecialGiftDic != null && SharedData.instance.stageSpecialGiftDic.ContainsKey (currentStage) ? SharedData.instance.stageSpecialGiftDic [currentStage] : null;
                StageSpecialGift eventSpecialGift = SharedData.instance.stageSpecialEventGiftDic != null && SharedData.instance.stageSpecialEventGiftDic.ContainsKey (currentStage) ? SharedData.instance.stageSpecialEventGiftDic [currentStage] : null;
                
                // A stage is special when either table holds a gift whose goods type is not NONE.
                // The special and normal title objects are toggled opposite to each other.
                bool isSpecialStage = (normalSpecialGift != null && normalSpecialGift.goodsType != GoodsType.NONE) || (eventSpecialGift != null && eventSpecialGift.goodsType != GoodsType.NONE);
                if (specialStageObjects)
                {
                    specialStageObjects.SetActive (isSpecialStage);
                }
                if (normalStageObjects)
                {
                    normalStageObjects.SetActive (!isSpecialStage);
                }
                
                SetMissionCondition ();
                SetStageReward (normalSpecialGift != null && normalSpecialGift.goodsType != GoodsType.NONE ? normalSpecialGift : eventSpecialGift); // 무조건 일반 이벤트를 우선한다
                
                if (isSpecialStage && eventSpecialGift != null && eventSpecialGift.goodsType != GoodsType.NONE)
                {
                    reward.transform.FindChild ("Title/Label").GetComponent<UILabel> ().text = "이벤트";
                }
                
                SetConditionLabel ();
                SetMapTime ();
                // The phase indicator appears for more than one phase except on COIN stages; with
                // 3 phases the sprite becomes icon_flag_03.
                phaseCount.SetActive (MapData.instance.TotalPhaseCount > 1 && MapData.instance.StageDetailType != StageDetailType.COIN);
                if (MapData.instance.TotalPhaseCount > 1 && MapData.instance.StageDetailType != StageDetailType.COIN)
                {
                    phaseCountSprite.spriteName = string.Format ("icon_flag_{0:D2}", MapData.instance.TotalPhaseCount);
                    phaseCountDescLabel.text = string.Format ("{0}연속 스테이지", MapData.instance.TotalPhaseCount);
                }
                
                UISprite bg = transform.FindChild ("Child/frame/body").GetComponent<UISprite> ();
                const int heightDefault = 495;
                // The conditional has the lowest precedence, so a special stage adds a flat 100.
                // Other stages add 50 for multiple phases and 50 for a mission: a non-special
                // three-phase mission stage gets 595 and a plain single-phase stage 495.
                bg.height = heightDefault + (isSpecialStage ? 100 : (MapData.instance.TotalPhaseCount > 1 ? 50 : 0) + (MapData.instance.IsMissionStage ? 50 : 0));
                
                // Puzzle decorations appear only outside the con world, while a puzzle event
                // exists, is OK and is not showing social power; this branch also hides desc1 and
                // desc2.
                if (isConWorldStage == false && SharedData.instance.puzzleEvent != null && SharedData.instance.puzzleEvent.IsShowingSocialPower == false && SharedData.instance.puzzleEvent.IsOK)
                {
                    const bool isShowingSimpleInfo = true;
                    // The simplified variant is used on non-special mission stages while a puzzle
                    // type is set; otherwise the full frame decorations are used.
                    bool isSimpleInfo = SharedData.instance.puzzleEvent.puzzleType != PuzzleType.NONE && MapData.instance.IsMissionStage == true && isSpecialStage == false;
                    
                    //기본 [복잡한 설명이 활성화 중일때 기본 활성]
                    if (puzzleEvenDecoAlphabet != null)
                    {
                        puzzleEvenDecoAlphabet.SetActive (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.ALPHABET && !isSimpleInfo);
                    }
                    
                    if (puzzleEvenDecoJigsaw != null)
                    {
                        puzzleEvenDecoJigsaw.SetActive (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.JIGSAW && !isSimpleInfo);
                    }
                    
                    if (puzzleEvenDecoSpecialDay != null)
                    {
                        puzzleEvenDecoSpecialDay.SetActive (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.SPECIAL_DAY && !isSimpleInfo);
                    }

                    //두가지로 나눈 이유 : 복잡한 설명은 body의 keep aspect ratio를 none으로 활성화 해줬었는 데 간소화된 설명의 경우 heightDefault를 -3해서 활성화를 해줘서 총 길이가 정상화 안됨.
                    //	따라서 간소화된 설명의 경우는 이런 상황을 고려하지 않음.
                    if (puzzleEvenDecoAlphabet_Simple != null)
                    {
                        // isShowingSimpleInfo is constant true, so this compares with isSimpleInfo
                        // alone. At most one of the three simple objects turns on, the one
                        // matching puzzleType.
                        puzzleEvenDecoAlphabet_Simple.SetActive (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.ALPHABET && isSimpleInfo == isShowingSimpleInfo);
                    }

                    if (puzzleEvenDecoJigsaw_Simple != null)
                    {
                        puzzleEvenDecoJigsaw_Simple.SetActive (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.JIGSAW && isSimpleInfo == isShowingSimpleInfo);
                    }

                    if (puzzleEvenDecoSpecialDay_Simple != null)
                    {
                        puzzleEvenDecoSpecialDay_Simple.SetActive (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.SPECIAL_DAY && isSimpleInfo == isShowingSimpleInfo);
                    }

                    if (isSimpleInfo == true)
                    {
                        // Simple mode adds 3 to the body height; on multi-phase stages the simple
                        // decorations also move to local y 5.
                        bg.height += 3;

                        if (MapData.instance.TotalPhaseCount > 1)
                        {
                            if (puzzleEvenDecoAlphabet_Simple != null)
                            {
                                puzzleEvenDecoAlphabet_Simple.transform.SetLocalpositionY(5f);
                            }
                            if (puzzleEvenDecoJigsaw_Simple != null)
                            {
                                puzzleEvenDecoJigsaw_Simple.transform.SetLocalpositionY(5f);
                            }
                            if (puzzleEvenDecoSpecialDay_Simple != null)
                            {
                                puzzleEvenDecoSpecialDay_Simple.transform.SetLocalpositionY(5f);
                            }
                        }
                    }
                    
                    desc1.SetActive (false);
                    desc2.SetActive (false);
                }
                else
                {
                    // Plain descriptions appear only for single-phase stages of the NORMAL detail type,
                    // desc1 for normal and desc2 for special stages.
                    desc1.SetActive (MapData.instance.StageDetailType == StageDetailType.NORMAL && MapData.instance.TotalPhaseCount == 1 && !isSpecialStage);
                    desc2.SetActive (MapData.instance.StageDetailType == StageDetailType.NORMAL && MapData.instance.TotalPhaseCount == 1 && isSpecialStage);
                }
            }
            // Marks the first display as done so a later Initialize skips the server request.
            initComplete = true;
        }
        // 미션 조건 표시
        void SetMissionCondition()
        {
            // Mission stages get the condition display at scale 1.3, and the Time bar and
            // StageCount move down by 100. The offset is added to the current position, so each
            // call shifts them again.
            if (MapData.instance.IsMissionStage)
            {
                GameObject conditionObj = transform.FindChild ("Child/Top/Stage/Extra/Condition/p").gameObject;
                MissionConditionDisplayer.Create (conditionObj).Initialize (1.3f);
                float offset = -100f;
                Transform timeBar = transform.FindChild ("Child/Top/Stage/Time");
                timeBar.SetLocalpositionY(timeBar.localPosition.y + offset);
                Transform phaseCountObj = transform.FindChild ("Child/Top/Stage/Extra/StageCount");
                phaseCountObj.SetLocalpositionY(phaseCountObj.localPosition.y + offset);
            }
        }

        // 스테이지 보상
        void SetStageReward(StageSpecialGift r)
        {
            // Hides the reward area when there is no gift or its goods type is NONE.
            reward.SetActive (r != null && r.goodsType != GoodsType.NONE);
            if (r != null && r.goodsType != GoodsType.NONE)
            {
                IngameResultRewardIcon icon = reward.transform.FindChild ("rewardIcon").GetComponent<IngameResultRewardIcon> ();
                icon.Initizlize (0.8f);
                // Star random boxes use full icon scale, other goods 0.45.
                icon.SetIconScale ((r.goodsType == GoodsType.RANDOMBOX_STAR ? 1f : 0.45f));
                icon.SetItem (r.goodsType, r.amount, true).Show (false);
            }
        }

        // 스테이지 조건
        void SetConditionLabel()
        {
            string label = null;
            // MISSION_BLOCK, MISSION_MONSTER and COIN each get their own goal text; every other
            // detail type falls back to the default text.
            switch (MapData.instance.StageDetailType)
            {
            case StageDetailType.MISSION_BLOCK:
                label = "스튜 항아리를 연결하세요!";
                break;
            case StageDetailType.MISSION_MONSTER:
                label = "미니몬을 모두 혼내주세요!";
                break;
            case StageDetailType.COIN:
                label = "모든 주머니를 획득하세요!";
                break;
            default:
                label = "모든 블록을 연결하세요!";
                break;
            }
            if (!string.IsNullOrEmpty(label))
            {
                UILabel conditionText = transform.FindChild ("Child/Top/Stage/Extra/Condition/Text").GetComponent<UILabel> ();
                conditionText.text = label;
            }
        }

        void SetMapTime()
        {
            // The time is treated as seconds and split into unpadded minutes and two-digit
            // seconds, so 125 becomes "2 : 05".
            int mapTime = MapData.instance.GetTime ();
            int min = mapTime / 60;
            int sec = mapTime % 60;

            targetTime.text = string.Format ("{0:D}", min) + " : " + string.Format ("{0:D2}", sec);
        }

        public void OnClickClose()
        {
            Close ();
        }

        /// <summary>
        /// Hides this layer. The callback returns to the QuestWorld or World scene when the Ingame
        /// scene is loaded; otherwise it closes the first existing bottom panel, checked in the
        /// order quest, con world, ranking.
        /// </summary>
        void Close()
        {
            SceneManager.instance.HideLayer (() => {
                if (Application.loadedLevelName == "Ingame")
                {
                    if (ZenleTiaUtils.IsQuestWorld ())
                    {
                        SceneManager.instance.GoToScene ("QuestWorld", null);
                    }
                    else
                    {
                        SceneManager.instance.GoToScene ("World", null);
                    }
                }
                else if (QuestWorldStageInfo.instance != null)
                {
                    QuestWorldStageInfo.instance.Close ();
                }
                else if (ConWorldStageInfo.instance != null)
                {
                    ConWorldStageInfo.instance.Close ();
                }
                else if (BottomRankingObject.instance != null)
                {
                    BottomRankingObject.instance.Close ();
                }
            });
            // This is outside the HideLayer callback and runs once HideLayer returns.
            if (isCalledLastWorldLayer)
            {
                SceneManager.instance.ShowLayer ("StarCollectionLayer", SceneManager.HidePrevLayerType.ONE, true);
            }
        }

        /// <summary>
        /// Closes the first existing bottom panel in the same order as Close, then opens
        /// StageReady_Layer, hiding one previous layer.
        /// </summary>
        public void ShowReady()
        {
            if (QuestWorldStageInfo.instance != null)
            {
                QuestWorldStageInfo.instance.Close ();
            }
            else if (ConWorldStageInfo.instance != null)
            {
                ConWorldStageInfo.instance.Close ();
            }
            else if (BottomRankingObject.instance != null)
            {
                BottomRankingObject.instance.Close ();
            }

            SceneManager.instance.ShowLayer ("StageReady_Layer", SceneManager.HidePrevLayerType.ONE);
        }

        public override void CloseByButton()
        {
            OnClickClose();
        }

        public override bool Closeable { get { return true; }}
    }
}
