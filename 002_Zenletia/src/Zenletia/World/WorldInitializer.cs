/*
 * Builds and drives a scrolling world map from three reused frame objects. Start loads the map
 * layout from a JSON asset into worldInfos, with two entries per world. It then places three frame
 * prefabs 1430 units apart, fills them around the stage to focus, scrolls there, and requests
 * world data, or consumes a cached result or error instead. ShowWorldInfo waits for that data,
 * refreshes the frames, and hooks OnMove to the panel so frames are moved and reassigned as the
 * view scrolls. It then runs a chain of startup popups that ends in a gate unlock, a next-stage
 * reveal or a first-open animation, with the worlds list, worldInfos and SharedData flags shared
 * across all these steps.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Debug = UnityEngine.Debug;

namespace Zenletia.World
{
    /// <summary>
    /// 월드맵 초기화 클래스
    /// </summary>
    public class WorldInitializer : WorldBase
    {
        /// <summary>
        /// Static reference set in Awake and cleared in OnDestroy; the two dictionary getters below
        /// read through it rather than through this.
        /// </summary>
        public static WorldInitializer instance;

        /// <summary>
        /// Height of one frame; every layout offset in this class is a multiple or half of it, e.g.
        /// frames start at 0, -1430 and -2860.
        /// </summary>
        private const float frameHeight = 1430f;

        /// <summary>
        /// The three frame items, indexed by WorldPos after each sort; index 0 sits highest and
        /// carries the highest positionOrder.
        /// </summary>
        private BetterList<WorldItem> worlds = new BetterList<WorldItem>();

        /// <summary>
        /// Dim overlay laid out by ShowWorldOpenPopupDim, which looks for Top and Bottom children
        /// holding sprites.
        /// </summary>
        public GameObject worldOpenPopupDim;
        /// <summary>
        /// Parent of the three frames created in Start.
        /// </summary>
        public GameObject worldGrid;
        public Menu menu;
        /// <summary>
        /// Scroll view whose UIPanel is read into worldPanel by InitWorldInfo and moved by
        /// MoveRelative in InitWorldInfo and MoveWorld.
        /// </summary>
        public UIScrollView panelScrollView;
        
        /// <summary>
        /// Effects that ShowWorldInfo switches to NONE when a global falling effect type is active.
        /// </summary>
        public List<WorldFallingEffect> worldFallingEffects = new List<WorldFallingEffect>();

        /// <summary>
        /// Clip panel of panelScrollView; OnMove is hooked on its onClipMove and MoveWorld reads
        /// its local y.
        /// </summary>
        private UIPanel worldPanel;

        /// <summary>
        /// Two entries per world in positionOrder 1..2*maxWorld, rebuilt by LoadWorldDataFromFile;
        /// every Find helper searches this list.
        /// </summary>
        public List<WorldInfo> worldInfos;

        /// <summary>
        /// Half the combined height of the three frames (2145 for 1430-unit frames); OnMove
        /// recycles a frame once its offset from the panel center passes this value.
        /// </summary>
        private float extents;

        /// <summary>
        /// positionOrder of the top frame right after the initial scroll in InitWorldInfo;
        /// ScrollWorldStage and PlayShowWorldOpenPopup measure their targets against it.
        /// </summary>
        private int activeWorldInfoPositionOrder;

        /// <summary>
        /// Stage number to clear grade, filled from result.clearGrades; the same object is handed
        /// to SharedData and to each frame update.
        /// </summary>
        private Dictionary<int, int> stageClearGradeDic = new Dictionary<int, int>();
        /// <summary>
        /// Taken from the API result; read only by the LIMITED_SHOP popup check.
        /// </summary>
        private List<LimitedSale> limitedSales;

        /// <summary>
        /// Passed to every frame update; replaced as a whole when the result carries
        /// friendsLocations.
        /// </summary>
        private Dictionary<string, List<GameFriend>> friendsLocationDic = new Dictionary<string, List<GameFriend>>();

        /// <summary>
        /// World number to its decoration object, created on demand by GetWorldObject and pruned by
        /// UpdateWorldObject.
        /// </summary>
        private Dictionary<int, GameObject> worldObjects = new Dictionary<int, GameObject>();

        /// <summary>
        /// Set from the API result and read by InitData; cleared either by the CHEERING_GIFT check
        /// or by the ConWorld branch of ShowWorldInfo.
        /// </summary>
        private bool masterHeartGift;
        /// <summary>
        /// First entry of result.masterLocations, 0 until a result provides one; passed to each
        /// frame update.
        /// </summary>
        private int masterGiftStageNum;
        /// <summary>
        /// Stage number of the first stage-arrive reward, 0 until a result provides one; passed to
        /// each frame update.
        /// </summary>
        private int npcStageNum;

        /// <summary>
        /// Set true at the very end of OnApiComplete; ShowWorldInfo polls it once per frame before
        /// touching frame data.
        /// </summary>
        private bool isInitWorldApi;
        /// <summary>
        /// Read by the WELCOME popup check; null until a result arrives.
        /// </summary>
        private Result recentResult;

        /// <summary>
        /// Index into worlds from top to bottom; Max is the frame count (3) and serves both as a
        /// loop bound and in the extents calculation.
        /// </summary>
        private enum WorldPos
        {
            Top = 0,
            Middle = 1,
            Bottom = 2,
            Max = 3,
        }

        /// <summary>
        /// Expands a two-entry JSON template into the full world list: entry 0 shapes the first
        /// half of every world and entry 1 the second half. Stages copy their positions from the
        /// template but get one running number across the whole map, so a template with 10 and 12
        /// positioned stages gives world 1 stages 1-22, world 2 stages 23-44, and so on. Stage
        /// entries without a position are skipped and take no number.
        /// </summary>
        private void LoadWorldDataFromFile()
        {
            // The existing list is reused and cleared, so a repeated load does not stack entries.
            if (this.worldInfos == null)
            {
                this.worldInfos = new List<WorldInfo>();
            }
            this.worldInfos.Clear();

            TextAsset worldmapText = AssetBundleManager.instance.LoadFrom<TextAsset>("Data", "WorldMapNew");
            List<WorldInfo> PositionJsons = LitJson.JsonMapper.ToObject<List<WorldInfo>>(worldmapText.text);
            // Fewer than two entries, or a maxWorld below 1 in the first, leaves worldInfos empty
            // and SharedData untouched; later Find calls then return null.
            if (PositionJsons == null || PositionJsons.Count < 2 || PositionJsons[0].maxWorld < 1)
            {
                Debug.LogError("No world data.");
                return;
            }

            // 월드 개수
            int maxWorld = PositionJsons[0].maxWorld;

            // 전체 스테이지 넘버
            int stageNum = 1;
            SharedData.instance.lastWorldNo = maxWorld;

            // Two iterations per world. For maxWorld 3, i runs 0..5, and i=3 gives world 2,
            // positionOrder 4, orderInSameWorld 2, built from template entry 1.
            for (int i = 0; i < maxWorld * 2; i++)
            {
                int index = i / 2 + 1;
                WorldInfo worldInfo = new WorldInfo();
                WorldInfo data = PositionJsons[i % 2];
                worldInfo.num = index;
                worldInfo.positionOrder = i + 1;
                worldInfo.orderInSameWorld = i % 2 + 1;
                // The flags are the strings "true"/"false"; only i=0 is marked first and only
                // i=2*maxWorld-1 is marked last.
                worldInfo.isFirstWorld = index == 1 && i % 2 == 0 ? "true" : "false";
                worldInfo.isLastWorld = index == maxWorld && i % 2 == 1 ? "true" : "false";

                {
                    // Both positions are fixed here rather than read from the template.
                    worldInfo.position1 = new Position() { x = 0, y = 0 };
                    worldInfo.position2 = new Position() { x = 0, y = -4 };
                }

                // Every world's second half gets a gate except the final world's.
                worldInfo.hasGate = i % 2 == 1 && worldInfo.isLastWorld == "false" ? "true" : "false";
                worldInfo.gatePosition = new Position() { x = data.gatePosition.x, y = data.gatePosition.y };
                worldInfo.stages = new List<Stage>();
                for (int j = 0; j < data.stages.Count; j++)
                {
                    if (data.stages[j].position == null) continue;

                    Stage info = new Stage();
                    info.num = stageNum++;
                    info.position = new Position() { x = data.stages[j].position.x, y = data.stages[j].position.y };
                    worldInfo.stages.Add(info);
                }

                this.worldInfos.Add(worldInfo);
                // Rewritten on every pass; after the loop it equals the total number of numbered
                // stages.
                SharedData.instance.lastStageNum = stageNum - 1;
            }
        }

        /// <summary>
        /// Both getters return the dictionaries of the static instance, so they answer for the live
        /// initializer whichever object they are called on.
        /// </summary>
        public Dictionary<int, int> GetStageClearGradeDic()
        {
            return instance.stageClearGradeDic;
        }
        
        public Dictionary<string, List<GameFriend>> GetFriendsLocationDic()
        {
            return instance.friendsLocationDic;
        }

        public void OnDestroy()
        {
            // Clears the static reference so a destroyed initializer is no longer reached through
            // instance; isFirstNewWorld is reset at the same time.
            instance = null;

            SharedData.instance.isFirstNewWorld = false;
        }

        /// <summary>
        /// Called through worldPanel.onClipMove once ShowWorldInfo hooks it, this keeps the three
        /// frames wrapped around the visible area. A frame more than extents below the clip center
        /// is lifted by 2*extents (three frames) above the top and shows the half after the top
        /// frame. A frame more than extents above the center drops by the same amount and shows the
        /// half before the bottom frame. Example: with extents 2145, a frame at -2300 from the
        /// center moves to +1990.
        /// </summary>
        public void OnMove(UIPanel panel)
        {
            // Clip center in panel space, the mean of corner 0 and corner 2.
            float panelY = (panel.localCorners[0].y + panel.localCorners[2].y) * 0.5f;

            // Both neighbours are looked up once, before the loop, from the frames at Top and
            // Bottom at that moment.
            WorldInfo nextWorldInfo = this.FindNextWorldInfo(this.worlds[(int)WorldPos.Top].worldInfo);
            WorldInfo prevWorldInfo = this.FindPrevWorldInfo(this.worlds[(int)WorldPos.Bottom].worldInfo);

            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                float localY = this.worlds[i].gameObject.transform.localPosition.y - panelY;
                if (localY < -extents)
                {
                    // No frame is lifted while the top frame already shows the map's final half,
                    // so scrolling produces no frame past the end; the check at the bottom does
                    // the same at the start of the map.
                    if (this.worlds[(int)WorldPos.Top].worldInfo.IsLastWorld())
                        continue;
                    this.worlds[i].gameObject.transform.localPosition += new Vector3(0f, extents * 2, 0f);
                    this.worlds[i].UpdateInfo(nextWorldInfo, this.masterGiftStageNum, stageClearGradeDic, friendsLocationDic, npcStageNum, false, true);
                    // Moving a frame changes which item is highest, and this class reads worlds by
                    // WorldPos index, so the list is re-sorted with WorldItem.Order after each
                    // move before the decoration objects are re-parented.
                    this.worlds.Sort(WorldItem.Order);
                    UpdateWorldObject();
                }
                else if (localY > extents)
                {
                    if (this.worlds[(int)WorldPos.Bottom].worldInfo.IsFirstWorld())
                        continue;
                    this.worlds[i].gameObject.transform.localPosition -= new Vector3(0f, extents * 2, 0f);
                    this.worlds[i].UpdateInfo(prevWorldInfo, this.masterGiftStageNum, stageClearGradeDic, friendsLocationDic, npcStageNum, false, true);
                    this.worlds.Sort(WorldItem.Order);
                    UpdateWorldObject();
                }
            }
        }



        /// <summary>
        /// Awake runs before Start, so the fade mode is fixed and touch is blocked before any map
        /// setup; the popup and animation paths further down enable touch again.
        /// </summary>
        private void Awake()
        {
            // 월드맵에서 사용할 Scene Fade Mode 값을 미리 정해둬야 한다.
            SceneManager.instance.SetFadeModeToWait();
            SceneManager.instance.DisableTouchScreen();

            instance = this;
        }

        /// <summary>
        /// Order matters here: worldInfos must exist before InitWorldInfo's lookups, and the three
        /// frames must exist before InitWorldInfo fills them. After the initial scroll the
        /// coroutine waits for the frame end, then starts the API step, whose data may arrive
        /// later.
        /// </summary>
        IEnumerator Start()
        {
            LoadWorldDataFromFile(); // 월드의 스테이지 정보를 로드

            menu.SetWorldInitializer(this);
            SharedData.instance.beforeWorldSceneName = "World";

            GameObject worldPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "Worldmap");
            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                GameObject worldMap = GameObject.Instantiate(worldPrefab) as GameObject;
                worldMap.transform.parent = this.worldGrid.transform;
                // Frames are stacked downward at 0, -1430 and -2860, matching WorldPos order.
                worldMap.transform.localPosition = new Vector3(0, -frameHeight * i);
                worldMap.transform.localScale = Vector3.one;
                worlds.Add(worldMap.GetComponent<WorldItem>());
            }

            // With three frames this is 1430 * 3 * 0.5 = 2145.
            extents = frameHeight * (int)WorldPos.Max * 0.5f; // 뷰위치가 움직일 범위
            
            InitWorldInfo();                                  // 월드 정보 초기화(현재 스테이지 포커스를 주어 해당 월드가 있을 위치를 찾아준다)
            yield return new WaitForEndOfFrame();
            
            CallApi();                                        // ApiRequest
        }

        /// <summary>
        /// 월드맵 진입시 포커스되어야 할 정보 리턴
        /// </summary>
        /// <returns></returns>
        private int GetStageToWorldFocus()
        {
            // SharedData.stage is used unless it is past lastStageNum, in which case activeStage
            // replaces it, and the value is capped at lastStageNum. It is returned only if it is
            // positive, below QUEST_STAGE_START_NUM and no next stage is being opened; otherwise
            // activeStage is returned. Example: stage 12 with lastStageNum 300 and isOpenNextStage
            // false returns 12; with isOpenNextStage true, activeStage is returned.
            int activeStep = LineGameManager.instance.GetUser().activeStage;

            int stage = SharedData.instance.stage > SharedData.instance.lastStageNum ? activeStep : SharedData.instance.stage;
            stage = Mathf.Min(stage, SharedData.instance.lastStageNum);
            if (stage > 0 && stage < Constant.QUEST_STAGE_START_NUM && !SharedData.instance.isOpenNextStage)
            {
                return stage;
            }

            return activeStep;
        }

        private void InitWorldInfo()
        {
            int stageNum = GetStageToWorldFocus();
            this.worldPanel = this.panelScrollView.gameObject.GetComponent<UIPanel>();

            WorldInfo worldInfo = this.FindWorldInfo(stageNum);
            // The bottom frame gets the focus half's predecessor at distance 0, 1 or 2: 0 when the
            // focus is the map's first half, 2 when it is the last, else 1. This puts the focus at
            // the bottom, top or middle frame. Example with six halves: focus order 1 gives frames
            // 3,2,1 from top to bottom, order 3 gives 4,3,2, and order 6 gives 6,5,4.
            WorldInfo prevWorldInfo = this.FindPrevWorldInfo(worldInfo, worldInfo.IsFirstWorld() ? 0 : worldInfo.IsLastWorld() ? (int)WorldPos.Bottom : (int)WorldPos.Middle);

            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                // Frame i receives bottom + (2 - i), so index 0, the top frame, gets the highest
                // positionOrder.
                this.worlds[i].GetComponent<WorldItem>().Init(this.FindNextWorldInfo(prevWorldInfo, (int)WorldPos.Max - i - 1), this, this.masterGiftStageNum, this.stageClearGradeDic, this.friendsLocationDic, this.npcStageNum);
            }

            Stage stageInfo = worldInfo.GetStage(stageNum);
            // Offset is the number of frames above the focus half times -1430, plus the stage's y
            // inside its frame. Example: frames 4,3,2 with focus order 3 and stage y -300 give
            // -1430 - 300 = -1730, and the panel is moved by +1730.
            float moveY = (worlds[(int)WorldPos.Top].worldInfo.positionOrder - worldInfo.positionOrder) * -frameHeight + (float)stageInfo.position.y;
            // Clamped so the offset never goes below the bottom frame's origin at -2860.
            if (moveY < (-frameHeight * (int)WorldPos.Bottom))
            {
                moveY = (-frameHeight * (int)WorldPos.Bottom);
            }

            this.panelScrollView.MoveRelative(new Vector3(0, -moveY, 0));
            // Recorded only here; later scroll targets are computed relative to this order.
            activeWorldInfoPositionOrder = worlds[(int)WorldPos.Top].worldInfo.positionOrder;

            // 월드맵 진입 첫 화면에서 보여줄 Fade Mode 설정
            SceneManager.instance.SetFadeModeToIn();

            StartCoroutine(LoadWorldAssets());
        }

        IEnumerator LoadWorldAssets()
        {
            yield return new WaitForEndOfFrame();
            
        }

        private void CallApi()
        {
            // ShowWorldInfo starts right after the request; when a cached result is consumed,
            // OnApiComplete has already run and the wait inside ShowWorldInfo passes at once.
            this.CallWorldApi();

            // show
            StartCoroutine(ShowWorldInfo());
        }

        private void InitData()
        {
            // Runs once the API data is in, since it depends on masterHeartGift. A pending master
            // heart gift takes one reserved heart; if hearts are below max and the regeneration
            // timer is not running (0 or less), the timer restarts at 1800 seconds (30 minutes).
            LineGameManager.instance.GetUser().ResetReservedMoney();
            if (this.masterHeartGift)
            {
                LineGameManager.instance.GetUser().reservedHeart--;

                if (!ZenleTiaUtils.IsHeartMax()
                    && LineGameManager.instance.GetUser().heartGenRemainSeconds <= 0)
                {
                    LineGameManager.instance.GetUser().heartGenRemainSeconds = 30 * 60;
                }
            }

            CoinManager.instance.UpdateCoins();
            SingletonGameobject<LoadData>.instance.UpdateTreasureBook(false);
        }

        void CallWorldApi()
        {
            // SharedData can hand over a result or an error prepared before this scene. Each is
            // consumed once and then cleared, so a later call falls through to a fresh
            // ApiRequest.World() request.
            if (SharedData.instance.worldApiResultCache != null)
            {
                OnApiComplete(SharedData.instance.worldApiResultCache);
                SharedData.instance.worldApiResultCache = null;
            }
            else if (SharedData.instance.worldApiErrorType != ApiErrorType.None)
            {
                OnApiError(SharedData.instance.worldApiErrorType);
                SharedData.instance.worldApiErrorType = ApiErrorType.None;
            }
            else
            {
                ApiRequest.World().Call(
                    new System.Action<Result>(OnApiComplete),
                    new System.Action<ApiErrorType>(OnApiError)
                );
            }
        }

        void OnApiError(ApiErrorType apiErrorType)
        {
            // Any API error returns to the Intro scene with its animation skipped; isInitWorldApi
            // stays false, so ShowWorldInfo keeps waiting until the scene changes.
            Zentazo.Logger.Log("##### WorldInit Api Error : " + apiErrorType);
            SharedData.instance.skipIntroAnimation = true;
            SceneManager.instance.GoToScene("Intro");
        }

        public void CloseStarEvent()
        {
            // Ends the star event display: the shared event-gift dictionary is emptied, then every
            // gate special gift in the three frames that has a StageSpecialGiftItem is told to
            // hide it. Null frames, gates and gifts are skipped.
            if (SharedData.instance.stageSpecialEventGiftDic != null)
            {
                SharedData.instance.stageSpecialEventGiftDic.Clear();
            }

            if (worlds != null)
            {
                for (int i = 0; i < worlds.size; ++i)
                {
                    WorldItem item = worlds[i];
                    if (item != null)
                    {
                        StageGate[] stageGates = item.stageGates;
                        if (stageGates != null && stageGates.Length > 0)
                        {
                            foreach (StageGate gate in stageGates)
                            {
                                if (gate != null && gate.specialGift && gate.specialGift.GetComponent<StageSpecialGiftItem>())
                                {
                                    gate.specialGift.GetComponent<StageSpecialGiftItem>().SetActiveStarEvent(false);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        void OnApiComplete(Result result)
        {
            // Copies the world result into fields and SharedData and rebuilds the per-stage
            // lookups. isInitWorldApi is set last, which releases ShowWorldInfo.
            this.recentResult = result;
            this.masterHeartGift = result.masterHeartGift;

            this.limitedSales = result.limitedSales;

            SharedData.instance.newUserCumulativeLoginRewards = result.newUserCumulativeLoginRewards;
            SharedData.instance.cumulativeLoginEvent = result.cumulativeLoginRewardInfo;
            SharedData.instance.comeBackRewards = result.userComeback;
            SharedData.instance.comebackRequest = result.comebackRequest;
            SharedData.instance.lastWeekStageRankgs = result.lastWeekStageRankings;
            SharedData.instance.lastWeekStageRankReward = result.lastWeekStageRankReward;
            SharedData.instance.rewardExistWorlds = result.rewardExistWorlds;
            SharedData.instance.friendsMids = result.friendsMids;
            SharedData.instance.premiumFriendSummonEvent = result.premiumFriendSummonEvent;
            SharedData.instance.currentMillis = result.currentMillis;
            SharedData.instance.starEventRemainTime = result.stageSpecialEventGiftsRemainTime;
            SharedData.instance.onePlusOneEvent = result.onePlusOneEvent;
            SharedData.instance.itemGachaInfo = result.gachaEvent;
            SharedData.instance.globalWorldFallingEffectType = result.particleEvent;
            SharedData.instance.levelItemDisplay = result.levelItemDisplay;
            // treasureRateUp is true whenever any treasureEvent object is present, whatever its
            // contents.
            SharedData.instance.treasureRateUp = result.treasureEvent != null;
            SharedData.instance.puzzleEvent = result.puzzleEvent;
            AnniversaryAssetEvent.instance.SetEventData(result.assetEvent);

            if (result.clearGrades != null)
            {
                // List index i becomes stage number i+1, e.g. clearGrades[0] is stage 1's grade.
                for (int i = 0; i < result.clearGrades.Count; ++i)
                {
                    stageClearGradeDic.Add(i + 1, result.clearGrades[i]);
                }

                // SharedData receives this same dictionary object, so changes made through either
                // reference are visible through both.
                SharedData.instance.stageClearGradeDic = stageClearGradeDic;
            }

            if (result.stageSpecialGifts != null)
            {
                if (SharedData.instance.stageSpecialGiftDic == null)
                {
                    SharedData.instance.stageSpecialGiftDic = new Dictionary<int, StageSpecialGift>();
                }
                // Cleared and refilled keyed by stageNum, and two gifts with the same stageNum
                // would make Add throw. When the result has no list, an existing dictionary is
                // emptied rather than dropped.
                SharedData.instance.stageSpecialGiftDic.Clear();
                for (int i = 0; i < result.stageSpecialGifts.Count; ++i)
                {
                    StageSpecialGift gift = result.stageSpecialGifts[i];
                    SharedData.instance.stageSpecialGiftDic.Add(gift.stageNum, gift);
                }
            }
            else
            {
                if (SharedData.instance.stageSpecialGiftDic != null)
                {
                    SharedData.instance.stageSpecialGiftDic.Clear();
                }
            }

            if (result.stageSpecialEventGifts != null)
            {
                if (SharedData.instance.stageSpecialEventGiftDic == null)
                {
                    SharedData.instance.stageSpecialEventGiftDic = new Dictionary<int, StageSpecialGift>();
                }
                // Same rebuild for event gifts; CloseStarEvent also empties this dictionary.
                SharedData.instance.stageSpecialEventGiftDic.Clear();
                for (int i = 0; i < result.stageSpecialEventGifts.Count; ++i)
                {
                    StageSpecialGift gift = result.stageSpecialEventGifts[i];
                    SharedData.instance.stageSpecialEventGiftDic.Add(gift.stageNum, gift);
                }
            }
            else
            {
                if (SharedData.instance.stageSpecialEventGiftDic != null)
                {
                    SharedData.instance.stageSpecialEventGiftDic.Clear();
                }
            }

            if (result.masterLocations != null
                && result.masterLocations.Count > 0)
            {
                // Only the first master location is used; without one, the previous value stays (0
                // at first).
                this.masterGiftStageNum = result.masterLocations[0];
            }

            if (result.stageArriveRewards != null
                && result.stageArriveRewards.Count > 0)
            {
                // Only the first arrive reward is used; without one, npcStageNum keeps its
                // previous value.
                this.npcStageNum = result.stageArriveRewards[0].stageNum;
            }

            menu.SetPosition(result);

            if (result.giftShop != null)
            {
                this.menu.SetGiftShopEvent(result.giftShop);
            }

            if (result.worldPromotionInfos != null)
            {
                SharedData.instance.promotionInfos = result.worldPromotionInfos;
                this.menu.UpdatePromotionInfo();
            }

            if (result.friendsLocations != null)
            {
                // Replaced by reference, not merged.
                this.friendsLocationDic = result.friendsLocations;
            }

            // Set last, so ShowWorldInfo never proceeds on partly applied data.
            this.isInitWorldApi = true;
        }

        IEnumerator ShowWorldInfo()
        {
            // Music starts before the wait, so it plays while the request is pending. Once data
            // arrives, hearts and coins are updated, each frame is rebuilt with the result's data
            // and the decoration objects are placed. Only then is OnMove attached, so scrolling
            // cannot recycle frames before their data is set; the gate friend, the ConWorld layer
            // or the popup chain follows.
            SoundManager.instance.PlayBGM("bgm_worldmap", true);
            while (!this.isInitWorldApi)
            {
                yield return null;
            }

            this.InitData();

            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                this.worlds[i].InitPrefab();
                this.worlds[i].UpdateInfo(this.worlds[i].worldInfo, this.masterGiftStageNum, stageClearGradeDic, friendsLocationDic, npcStageNum, true, false);
                this.worlds[i].SetWorldFallingEffect();
            }
            this.UpdateWorldObject();
            this.worldPanel.onClipMove = OnMove;
            User user = LineGameManager.instance.GetUser();

            WorldItem currentWorld = FindWorldItemWithGate(user.activeWorld);

            // A friend is attached to the active world's gate only when a loaded frame of that
            // world has a gate, the user is on the last stage of the world, no gate is opening and
            // the active stage already has a clear grade.
            if (currentWorld && user.lastStageInWorld && !SharedData.instance.isOpenGate)
            {
                if (SharedData.instance.stageClearGradeDic != null && SharedData.instance.stageClearGradeDic.ContainsKey(user.activeStage))
                {
                    currentWorld.gate.AttachFriend();
                }
            }

            if (ZenleTiaUtils.IsConWorld())
            {
                // In ConWorld mode the popup chain is skipped; the layer receives masterHeartGift,
                // which is then cleared.
                SceneManager.instance.ShowLayer("ConWorldMainLayer", SceneManager.HidePrevLayerType.NONE, masterHeartGift);

                if (this.masterHeartGift)
                {
                    this.masterHeartGift = false;
                }
            }
            else
            {
                this.ProcessWorldPopupLayer();
            }

            // When a global falling effect type is set, every listed effect is switched to NONE.
            if (SharedData.instance.globalWorldFallingEffectType != WorldFallingEffectType.NONE)
            {
                for (int i = 0; i < worldFallingEffects.Count; ++i)
                {
                    if (worldFallingEffects[i] != null)
                    {
                        worldFallingEffects[i].SetFallingEffect(WorldFallingEffectType.NONE);
                    }
                }
            }
        }

        void ProcessWorldPopupLayer()
        {
            // Candidates are checked in this fixed order and the accepted ones open one after
            // another. CheckShowPopup changes state for some types, so this order and the break
            // below decide which of those flags change. Once WELCOME is accepted the scan stops,
            // and the four entries after it are neither checked nor flagged. Example: if only
            // FULL_NOTICE and GIFT_POPUP pass, the chain is EventNoticeFullLayer, then
            // GameFriend_Layer.
            WorldPopupType[] popupArray = new WorldPopupType[]
            {
                WorldPopupType.KAKAO_NOTICE,
                WorldPopupType.VALRINOR_PROMOTION,
                WorldPopupType.FULL_NOTICE,
                WorldPopupType.NEWBIE_CUMULATIVE_LOGIN,
                WorldPopupType.CUMULATIVE_LOGIN,
                WorldPopupType.COMEBACK_REWARD,
                WorldPopupType.COMEBACK_REQUEST,
                WorldPopupType.STAGE_RANKING,
                WorldPopupType.COMMON_REWARD_FULL_LAYER,
                WorldPopupType.GIFT_POPUP,
                WorldPopupType.WELCOME,
                WorldPopupType.LIMITED_SHOP,
                WorldPopupType.BUNGBUNG_TICKET,
                WorldPopupType.CHEERING_GIFT,
                WorldPopupType.SETTING
            };

            List<WorldPopupType> nextWorldPopup = new List<WorldPopupType>();
            for (int i = 0; i < popupArray.Length; i++)
            {
                if (CheckShowPopup(popupArray[i]))
                {
                    nextWorldPopup.Add(popupArray[i]);
                    if (popupArray[i] == WorldPopupType.WELCOME)
                    {
                        break;
                    }
                }
            }

            // Every type CheckShowPopup can accept maps to a non-empty layer name, so
            // openLayerName has at least one entry whenever this branch runs.
            if (nextWorldPopup.Count != 0)
            {
                List<string> openLayerName = new List<string>();
                for (int i = 0; i < nextWorldPopup.Count; i++)
                {
                    string layerName = GetWorldPopupLayerName(nextWorldPopup[i]);
                    if (!string.IsNullOrEmpty(layerName))
                    {
                        openLayerName.Add(layerName);
                    }
                }
                // The first name opens now; the rest travel with it and are taken from the front
                // one at a time.
                string startWorldLayerName = openLayerName[0];
                openLayerName.RemoveAt(0);

                this.OpenWorldLayer(startWorldLayerName, openLayerName);
            }
            else
            {
                // With no popups at all, the map goes straight to the gate unlock or to the
                // opening animation.
                if (SharedData.instance.isOpenGate)
                {
                    this.ShowWorldGateUnlock();
                }
                else
                {
                    this.InitializeOpeningAnimation();
                }
            }
        }

        public void OpenWorldLayer(string nextLayerName, List<string> nextPopupLayerNames)
        {
            // Opens one entry of the popup chain. The two SDK entries open through SdkManager, and
            // their close callbacks take the next name off the front of the shared list and
            // recurse; when the list is empty there, the chain stops without reaching the gate or
            // opening step. Other names are shown as layers that receive this instance and the
            // remaining list. An empty name ends the chain with the gate unlock or the opening
            // animation.
            if (nextLayerName == "KAKAO_NOTICE")
            {
                // 카카오 공지사항
                SdkManager.instance.OpenNotice(() =>
                {
                    if (nextPopupLayerNames != null && nextPopupLayerNames.Count > 0)
                    {
                        string name = nextPopupLayerNames[0];
                        nextPopupLayerNames.RemoveAt(0);
                        this.OpenWorldLayer(name, nextPopupLayerNames);
                    }
                    // Touch is enabled after the next step has been started, whether or not
                    // another name remained.
                    SceneManager.instance.EnableTouchScreen();
                });
            }
            else if (nextLayerName == "VALRINOR_PROMOTION")
            {
                // 프로모션(X, Y 버튼) 레이어
                SharedData.instance.startPromotionShowed = true;
                // Touch input stays off while the promotion is up and is restored in its callback
                // before the next name is opened.
                SceneManager.instance.SetTouchActivate(false);
                SdkManager.instance.OpenPromotion(false, () =>
                {
                    SceneManager.instance.SetTouchActivate(true);
                    if (nextPopupLayerNames != null && nextPopupLayerNames.Count > 0)
                    {
                        string name = nextPopupLayerNames[0];
                        nextPopupLayerNames.RemoveAt(0);
                        this.OpenWorldLayer(name, nextPopupLayerNames);
                    }
                });
            }
            else
            {
                if (!string.IsNullOrEmpty(nextLayerName))
                {
                    // The layer hides all previous layers and receives this instance and the
                    // remaining names; touch is enabled right after.
                    SceneManager.instance.ShowLayer(nextLayerName, SceneManager.HidePrevLayerType.ALL, this, nextPopupLayerNames);
                    SceneManager.instance.EnableTouchScreen();
                }
                else
                {
                    // 보여질 월드 팝업이 없다. Gate Unlock을 처리한다.
                    if (SharedData.instance.isOpenGate)
                    {
                        this.ShowWorldGateUnlock();
                    }
                    else
                    {
                        this.InitializeOpeningAnimation();
                    }
                }
            }
        }

        private bool CheckShowPopup(WorldPopupType popupType)
        {
            // Decides whether a popup type qualifies, and several cases write state. STAGE_RANKING
            // sets displayLastWeekStarRanking from the ranking data but qualifies on first login
            // for non-guests alone. LIMITED_SHOP and BUNGBUNG_TICKET set their static
            // autoDisplayedAtStart flag whatever the outcome, so only their first check can pass.
            // CHEERING_GIFT and SETTING clear the flag they qualify on, and types with no case
            // return false.
            switch (popupType)
            {
                case WorldPopupType.KAKAO_NOTICE:
                    {
                        // Kakao 공지사항 Popup
                        return SharedData.instance.todayFirstLogin;
                    }
                case WorldPopupType.VALRINOR_PROMOTION:
                    {
                        // 프로모션(X,O) Popup
                        return SharedData.instance.startPromotionShowed == false;
                    }
                case WorldPopupType.FULL_NOTICE:
                    {
                        // 공지사항(풀뷰) Popup
                        if (SharedData.instance.fullNotices != null && SharedData.instance.fullNotices.Count > 0)
                        {
                            for (int i = 0; i < SharedData.instance.fullNotices.Count; i++)
                            {
                                if (ZenleTiaUtils.IsDontShowNotice(SharedData.instance.fullNotices[i]) == false)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
                case WorldPopupType.NEWBIE_CUMULATIVE_LOGIN:
                    {
                        // 뉴비 누적 출석 이벤트 Popup
                        return SharedData.instance.newUserCumulativeLoginRewards != null;
                    }
                case WorldPopupType.CUMULATIVE_LOGIN:
                    {
                        // 일반 유저 누적 출석 이벤트 Popup
                        return SharedData.instance.cumulativeLoginEvent != null;
                    }
                case WorldPopupType.COMEBACK_REWARD:
                    {
                        // Comeback(복귀유저 보상) Popup
                        return SharedData.instance.comeBackRewards != null && !LineGameManager.instance.GetIsGuest();
                    }
                case WorldPopupType.COMEBACK_REQUEST:
                    {
                        // Comeback EVENT(복귀 유저의 친구 소환 보상) Popup
                        return SharedData.instance.comebackRequest != null && !LineGameManager.instance.GetIsGuest();
                    }
                case WorldPopupType.GIFT_POPUP:
                    {
                        // 선물 Popup
                        return SharedData.instance.giftPopup != null && !LineGameManager.instance.GetIsGuest();
                    }
                case WorldPopupType.STAGE_RANKING:
                    {
                        // 랭킹 보상 Popup
                        SharedData.instance.displayLastWeekStarRanking = SharedData.instance.lastWeekStageRankgs != null;   // 랭킹 보상 팝업 표시 여부
                        return SharedData.instance.todayFirstLogin && !LineGameManager.instance.GetIsGuest();
                    }
                case WorldPopupType.LIMITED_SHOP:
                    {
                        // 라인 GST 상품 팝업 
                        if (limitedSales != null && limitedSales.Count > 0 && !LimitedShopLayer.autoDisplayedAtStart)
                        {
                            LimitedShopLayer.autoDisplayedAtStart = true;
                            return true;
                        }
                        else
                        {
                            LimitedShopLayer.autoDisplayedAtStart = true;
                        }
                    }
                    break;
                case WorldPopupType.BUNGBUNG_TICKET:
                    {
                        // 레벨업이 되서 생기는 이벤트 팝업
                        if (SharedData.instance.levelItemDisplay != null && !BungBungTicketLayer.autoDisplayedAtStart)
                        {
                            BungBungTicketLayer.autoDisplayedAtStart = true;
                            // An item already purchased still sets the flag but does not qualify.
                            return !SharedData.instance.levelItemDisplay.purchased;
                        }
                        else
                        {
                            BungBungTicketLayer.autoDisplayedAtStart = true;
                        }
                    }
                    break;
                case WorldPopupType.CHEERING_GIFT:
                    {
                        // Consumes the gift flag; InitData has already used it for the heart
                        // before this check runs.
                        if (this.masterHeartGift)
                        {
                            this.masterHeartGift = false;
                            return true;
                        }
                    }
                    break;
                case WorldPopupType.SETTING:
                    {
                        if (SharedData.instance.isRequiredSettingOpen)
                        {
                            SharedData.instance.isRequiredSettingOpen = false;
                            return true;
                        }
                    }
                    break;
                case WorldPopupType.WELCOME:
                    {
                        // 가장 마지막으로 보여진다.
                        return this.recentResult != null && this.recentResult.giveBasicFriend;
                    }
            }

            return false;
        }

        private string GetWorldPopupLayerName(WorldPopupType worldPopupType)
        {
            // Maps a popup type to the name passed to OpenWorldLayer. The first two results are
            // markers that OpenWorldLayer routes to SdkManager rather than layer names. Types
            // without a case keep the empty string, which the caller drops.
            string popupLayerName = string.Empty;
            switch (worldPopupType)
            {
                case WorldPopupType.KAKAO_NOTICE:
                    {
                        // Kakao 공지사항 Popup
                        return "KAKAO_NOTICE";
                    }
                case WorldPopupType.VALRINOR_PROMOTION:
                    {
                        // 프로모션(X,O) Popup
                        return "VALRINOR_PROMOTION";
                    }
                case WorldPopupType.BANNER_NOTICE:
                    {
                        // 공지사항(배너) Popup
                        return "EventNoticeBannerLayer";
                    }
                case WorldPopupType.FULL_NOTICE:
                    {
                        // 공지사항(풀뷰) Popup
                        return "EventNoticeFullLayer";
                    }
                case WorldPopupType.CONTINUOUS_LOGIN:
                    {
                        // 연속 출석 보상 이벤트 Popup
                        return "ContinueAttendanceRewards_Layer";
                    }
                case WorldPopupType.CUMULATIVE_LOGIN:
                    {
                        // 누적 출석 보상 이벤트 Popup
                        return "CumulativeAttendanceRewards_Layer";
                    }
                case WorldPopupType.LIMITED_SHOP:
                    {
                        // 라인 GST 상품 팝업
                        return "LimitedShopLayer";
                    }
                case WorldPopupType.BUNGBUNG_TICKET:
                    {
                        return "BungBungTicketLayer";
                    }
                case WorldPopupType.CHEERING_GIFT:
                    {
                        return "CheeringGiftLayer";
                    }
                case WorldPopupType.STAGE_RANKING:
                    {
                        // 랭킹 보상 Popup
                        return "StageRankingLayer";
                    }
                case WorldPopupType.COMMON_REWARD_FULL_LAYER:
                    {
                        return "CommonRewardFullLayer";
                    }
                case WorldPopupType.SETTING:
                    {
                        return "SettingLayer";
                    }
                case WorldPopupType.NEWBIE_CUMULATIVE_LOGIN:
                    {
                        // 뉴비 누적 출석 이벤트 Popup
                        return "NewbieAttendanceRewards_Layer";
                    }
                case WorldPopupType.COMEBACK_REQUEST:
                    {
                        // Comeback EVENT(복귀 유저의 친구 소환 보상) Popup
                        return "ComebackRequestLayer";
                    }
                case WorldPopupType.COMEBACK_REWARD:
                    {
                        // Comeback(복귀유저 보상) Popup
                        return "ComebackRewardLayer";
                    }
                case WorldPopupType.POST_LAYER:
                    {
                        return "PostLayer";
                    }
                case WorldPopupType.GIFT_POPUP:
                    {
                        return "GameFriend_Layer";
                    }
                case WorldPopupType.WELCOME:
                    {
                        // 가장 마지막으로 보여지는 popup이다.
                        return "WelcomeLayer";
                    }
            }

            return popupLayerName;
        }

        public void InitializeOpeningAnimation()
        {
            // Final step after the popups, with three exclusive branches: a next-stage reveal, a
            // first-launch world opening, or a plain entry. Touch is enabled directly only in the
            // plain branch. Pending purchase receipts are checked afterwards, except when the
            // bonus-stage return path leaves early.
            if (SharedData.instance.isOpenNextStage && !LineGameManager.instance.GetUser().lastStageInWorld)
            {
                if (!ZenleTiaUtils.IsConWorld())
                {
                    int activeStageNum = LineGameManager.instance.GetUser().activeStage;
                    // The stage just cleared is activeStage - 1. Example: with active stage 15,
                    // gate 14 animates to gate 15 using stage 14's grade, or 0 when it has none.
                    int clearStageNum = activeStageNum - 1;
                    StageGate stageGate = FindStageGate(activeStageNum);
                    StageGate clearStageGate = FindStageGate(clearStageNum);

                    int grade = SharedData.instance.stageClearGradeDic.ContainsKey(clearStageGate.stageNum) ? SharedData.instance.stageClearGradeDic[clearStageGate.stageNum] : 0;
                    this.MoveNextStage(clearStageGate, stageGate, grade);
                    // Cleared right after MoveNextStage is called; GetStageToWorldFocus also reads
                    // this flag.
                    SharedData.instance.isOpenNextStage = false;
                }
            }
            else if (string.IsNullOrEmpty(PlayerPrefs.GetString("gameStart")) && LineGameManager.instance.GetUser().activeStage == 1)
            {
                // The gameStart preference is written before the animation starts, so a later
                // entry with activeStage 1 skips this branch.
                PlayerPrefs.SetString("gameStart", "gameStart");
                this.ShowWorldOpen(1);
            }
            else
            {
                SceneManager.instance.EnableTouchScreen();

                if (SharedData.instance.backToBonusStageEntryPoint)
                {
                    // A bonus stage entered from a stage above QUEST_STAGE_START_NUM clears the
                    // flag and returns at once, which also skips the receipt check below;
                    // otherwise StageInfo_Layer opens.
                    if (SharedData.instance.bonusStageEntryStageNum > Constant.QUEST_STAGE_START_NUM)
                    {
                        SharedData.instance.backToBonusStageEntryPoint = false;
                        return;
                    }
                    else
                    {
                        SharedData.instance.backToBonusStageEntryPoint = false;
                        SceneManager.instance.ShowLayer("StageInfo_Layer");
                    }
                }
            }
            
            if (CoinManager.instance != null)
            {
                CoinManager.instance.CheckIncompletedReceipt();
            }
        }

        public void HideLimitedShop()
        {
            this.menu.HideLimitedShop();
        }

        public void OpenLastWorldLayer()
        {
            SceneManager.instance.ShowLayer("StarCollectionLayer", SceneManager.HidePrevLayerType.ONE, true);
        }

        // world info find
        WorldItem FindWorldItem(int stageNum)
        {
            // Stage 0 is treated as stage 1. If no WorldInfo holds the stage, Find returns null
            // and reading positionOrder throws. The result is null when the half holding the stage
            // is not one of the three loaded frames.
            if (stageNum == 0) stageNum = 1;
            int position = worldInfos.Find(m => m.IsExistStageNum(stageNum)).positionOrder;
            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                if (this.worlds[i].worldInfo.positionOrder == position)
                {
                    return this.worlds[i];
                }
            }
            return null;
        }

        WorldItem FindWorldItemWithGate(int worldNum)
        {
            // Needs both a matching world number and a non-null gate, so it returns null when no
            // loaded frame of that world has a gate.
            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                WorldItem worldItem = this.worlds[i];
                if (worldItem.worldInfo.num == worldNum && worldItem.gate != null) return worldItem;
            }
            return null;
        }

        StageGate FindStageGate(int stageNum)
        {
            // Null when the stage's frame is not loaded or no gate there carries that stage
            // number.
            WorldItem worldItem = this.FindWorldItem(stageNum);
            if (worldItem == null) return null;
            for (int i = 0; i < worldItem.stageGates.Length; i++)
            {
                if (worldItem.stageGates[i].stageNum == stageNum) return worldItem.stageGates[i];
            }
            return null;
        }

        WorldInfo FindWorldInfo(int stageNum)
        {
            // List.Find returns the first half holding the stage, or null.
            return this.worldInfos.Find(m => m.IsExistStageNum(stageNum));
        }

        WorldInfo FindPrevWorldInfo(WorldInfo currentWorldInfo, int range = 1)
        {
            // Looks up the half that is range positions below; null when no entry matches.
            return this.worldInfos.Find(m => m.IsPositionOrder(currentWorldInfo.positionOrder - range));
        }

        WorldInfo FindNextWorldInfo(WorldInfo currentWorldInfo, int range = 1)
        {
            // Looks up the half that is range positions above; null when no entry matches.
            return this.worldInfos.Find(m => m.IsPositionOrder(currentWorldInfo.positionOrder + range));
        }

        public void GoWorld(int worldNum)
        {
            // Only for the user's active world is the active stage kept. Any stage of 4 or less,
            // including the -1 default used for other worlds, becomes -1, which makes
            // ScrollWorldStage pick the world's first half. Example: active world 3 at stage 57
            // scrolls to stage 57, but at stage 3 it scrolls to the start of world 3.
            User user = LineGameManager.instance.GetUser();
            int activeStage = -1;
            if (user != null && user.activeWorld == worldNum)
            {
                activeStage = user.activeStage;
            }

            if (activeStage <= 4)   // 어짜피 0이나 1, 2, 3, 4번 스테이지를 클리어하다가 월드맵에 왔을때는 해당 월드의 포커스가 아닌 무조건 1번 스테이지를 보여줌
            {
                activeStage = -1;
            }
            
            ScrollWorldStage(worldNum, activeStage);
        }

        public void ScrollWorldStage(int world, int stage, float speed = 0f)
        {
            int orderInSameWorld = 1;
            float wTargetPositionY = 0;
            // A positive stage selects the half of that world holding it; otherwise the world's
            // first half is selected. The target is the frame distance from
            // activeWorldInfoPositionOrder times 1430, minus the stage's y when GetStage finds it.
            // Example: reference order 4, target order 2 and stage y -300 give 2860 + 300 = 3160;
            // an unmatched world leaves the target at 0.
            WorldInfo targetStageWorldInfo = this.worldInfos.Find(l => l.num == world && (stage > 0 && l.GetStage(stage) != null || stage <= 0 && l.orderInSameWorld == orderInSameWorld));
            if (targetStageWorldInfo != null)
            {
                wTargetPositionY = (this.activeWorldInfoPositionOrder - targetStageWorldInfo.positionOrder) * WorldInitializer.frameHeight;
                Stage stageInfo = targetStageWorldInfo.GetStage(stage);
                if (stageInfo != null)
                {
                    wTargetPositionY -= (float)stageInfo.position.y;
                }
            }

            this.StartCoroutine(this.MoveWorld(wTargetPositionY, speed));
        }

        /// <summary>
        /// True for the length of a scripted MoveWorld scroll.
        /// </summary>
        private bool isMoving = false;

        IEnumerator MoveWorld(float targetWorldPositionY, float speed = 0f)
        {
            this.panelScrollView.MoveRelative(Vector3.zero);

            yield return new WaitForEndOfFrame();

            // The distance is made positive and cut into whole frames plus a remainder, e.g.
            // moving from 0 to 3160 gives two 1430 steps and then 160. With speed 0 each chunk is
            // one move without yielding. With a speed, each frame moves deltaTime*speed, so the
            // last step of a chunk can pass its end.
            bool isUp = this.worldPanel.transform.localPosition.y < targetWorldPositionY;
            float moveY = (targetWorldPositionY - this.worldPanel.transform.localPosition.y) * (isUp ? 1 : -1);

            int loop = (int)(moveY / WorldInitializer.frameHeight);
            float remain = moveY - WorldInitializer.frameHeight * loop;
            // While set, UpdateWorldObject returns early even though OnMove keeps firing; it runs
            // once after the move instead.
            isMoving = true;
            
            for (int i = 0; i <= loop; i++)
            {
                float movePos = i == loop ? remain : WorldInitializer.frameHeight;
                for (float p = 0; p < movePos; )
                {
                    float mp = speed == 0 ? movePos : Time.deltaTime * speed;
                    this.panelScrollView.MoveRelative(new Vector3(0f, mp * (isUp ? 1 : -1), 0f));
                    p += mp;

                    if (speed > 0)
                    {
                        yield return null;
                    }
                }
            }
            yield return null;
            yield return new WaitForEndOfFrame();
            isMoving = false;

            this.UpdateWorldObject();
            // Momentum is zeroed so the scroll view does not keep drifting after the scripted
            // move.
            this.panelScrollView.currentMomentum = Vector3.zero;
        }
        
        public void ShowWorldOpenPopup()
        {
            StartCoroutine(PlayShowWorldOpenPopup());
        }

        IEnumerator PlayShowWorldOpenPopup(bool isFirst = false)
        {
            // Scrolls to the active stage at speed 2000 with touch off, then opens the dim around
            // the active world's gate and shows GateOpenLayer. With isFirst, the player profile at
            // the current stage is hidden and the attached friend moves from the stage to the gate
            // before the gate unlock plays; this path needs FindStageGate to find the active
            // stage.
            SceneManager.instance.DisableTouchScreen();

            User user = LineGameManager.instance.GetUser();
            float wTargetPositionY = 0;
            // Same target rule as ScrollWorldStage, applied to the user's active world and stage.
            WorldInfo targetStageWorldInfo = this.worldInfos.Find(l => l.num == user.activeWorld && (user.activeStage > 0 && l.GetStage(user.activeStage) != null || user.activeStage <= 0 && l.orderInSameWorld == 1));
            if (targetStageWorldInfo != null)
            {
                wTargetPositionY = (this.activeWorldInfoPositionOrder - targetStageWorldInfo.positionOrder) * WorldInitializer.frameHeight;
                Stage stageInfo = targetStageWorldInfo.GetStage(user.activeStage);
                if (stageInfo != null)
                {
                    wTargetPositionY -= (float)stageInfo.position.y;
                }
            }
            
            yield return this.StartCoroutine(this.MoveWorld(wTargetPositionY, 2000));

            StageGate currentStage = this.FindStageGate(user.activeStage);
            WorldItem currentWorld = this.FindWorldItemWithGate(user.activeWorld);

            // The dim gap defaults to the frame's y plus the panel's y plus 350; when a gate is
            // found, its position in the dim's own space, rounded up, replaces that.
            int dimPos = (int)(this.worldPanel.transform.localPosition.y + (currentWorld != null ? currentWorld.transform.localPosition.y : 0f) + 350);
            if (currentWorld != null && currentWorld.gate != null)
            {
                Vector3 pos = this.worldOpenPopupDim.transform.InverseTransformPoint(currentWorld.gate.transform.position);
                dimPos = Mathf.CeilToInt(pos.y);
            }

            if (isFirst)
            {
                GameObject myProfile = currentStage.myProfile != null ? currentStage.myProfile.gameObject : null;
                if (myProfile != null)
                {
                    if (myProfile.GetComponent<MyProfileItem>() != null)
                    {
                        myProfile.GetComponent<MyProfileItem>().ShowEffect(false);
                    }
                    else
                    {
                        myProfile.SetActive(false);
                    }
                }

                // The friend leaves the stage first, the dim appears, and then the gate gets a
                // friend object that StageFriendIn brings in.
                GameObject friend = currentStage.attachedObject != null ? currentStage.attachedObject.gameObject : null;
                if (friend != null)
                {
                    yield return this.StartCoroutine(StageFriendOut(friend.gameObject));
                    this.StartCoroutine(ShowWorldOpenPopupDim(true, dimPos));

                    yield return new WaitForSeconds(0.1f);

                    GameObject gateFriend = currentWorld.gate.AttachFriend();
                    yield return this.StartCoroutine(StageFriendIn(gateFriend));

                    yield return new WaitForSeconds(0.1f);
                }
                
                yield return this.StartCoroutine(PlayWorldGateUnlockAnim(LineGameManager.instance.GetUser().activeWorld));
            }
            else
            {
                yield return this.StartCoroutine(ShowWorldOpenPopupDim(true, dimPos));
            }

            SceneManager.instance.ShowLayer("GateOpenLayer", SceneManager.HidePrevLayerType.NONE, this);
            SceneManager.instance.EnableTouchScreen();

            yield return null;
        }

        public void ShowWorldGateUnlock()
        {
            // The final world has no gate, so on it only touch is restored; otherwise the isFirst
            // gate sequence runs.
            User user = LineGameManager.instance.GetUser();
            WorldInfo worldInfo = FindWorldInfo(user.activeStage);
            if (worldInfo.IsLastWorld())
            {
                SceneManager.instance.EnableTouchScreen();
                return;
            }

            StartCoroutine(PlayShowWorldOpenPopup(true));
        }

        IEnumerator PlayWorldGateUnlockAnim(int newActiveWorldNum)
        {
            // isOpenGate is cleared only after the gate's EnableGate coroutine finishes, and
            // GateOpenLayer then replaces one previous layer. Touch stays off here;
            // PlayShowWorldOpenPopup turns it back on afterwards.
            SceneManager.instance.DisableTouchScreen();

            WorldItem worldItem = FindWorldItemWithGate(newActiveWorldNum);

            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(worldItem.EnableGate());

            SharedData.instance.isOpenGate = false;

            SceneManager.instance.ShowLayer("GateOpenLayer", SceneManager.HidePrevLayerType.ONE, this);
        }

        public void HideWorldOpenPopup()
        {
            StartCoroutine(ShowWorldOpenPopupDim(false));
        }

        IEnumerator ShowWorldOpenPopupDim(bool visible, int posY = 0)
        {
            // The dim is two sprites around a horizontal gap at posY: Top is 880 - posY tall and
            // Bottom is posY + 1200, so together they always total 2080. Example: posY 200 gives
            // 680 and 1400. Hiding leaves the sizes unchanged, still activates the object and
            // plays the TweenAlpha backward; both cases then wait 0.5 s.
            Transform top = this.worldOpenPopupDim.transform.Find("Top");
            Transform bottom = this.worldOpenPopupDim.transform.Find("Bottom");
            if (this.worldOpenPopupDim != null && top && bottom)
            {
                if (visible)
                {
                    UISprite topSprite = this.worldOpenPopupDim.transform.Find("Top").GetComponent<UISprite>();
                    if (topSprite)
                    {
                        topSprite.height = 880 - posY;
                    }

                    UISprite bottomSprite = this.worldOpenPopupDim.transform.Find("Bottom").GetComponent<UISprite>();
                    if (bottomSprite)
                    {
                        bottomSprite.height = posY + 1200;
                    }
                }

                this.worldOpenPopupDim.SetActive(true);

                UIPanel panel = worldOpenPopupDim.GetComponent<UIPanel>();
                if (panel)
                {
                    // Depth 500 draws the dim above panels of lower depth.
                    panel.depth = 500;
                }

                TweenAlpha ta = this.worldOpenPopupDim.GetComponent<TweenAlpha>();
                ta.Play(visible);

                yield return new WaitForSeconds(0.5f);
            }
            yield return null;
        }

        public void ShowWorldOpen(int newActiveWorldNum)
        {
            StartCoroutine(PlayWorldOpen(newActiveWorldNum));
        }

        IEnumerator PlayWorldOpen(int newActiveWorldNum)
        {
            // For worlds after the first, the friend leaves the previous world's gate, the dim
            // hides and the opening animation runs. The active stage gate then gets a pet object,
            // created from StageFriendsPet if absent, showing the equipped pet's friend. It also
            // gets a profile object, created from MyProfile if absent, with its effect. After the
            // open effect StageFriendIn runs on the pet, and a second later StageInfo_Layer opens.
            if (newActiveWorldNum > 1)
            {
                WorldItem prevWorld = this.FindWorldItemWithGate(newActiveWorldNum - 1);
                prevWorld.gate.DetachFriend();
                this.HideWorldOpenPopup();
                yield return StartCoroutine(PlayWorldOpenPlaneAnim(newActiveWorldNum));
            }

            StageGate currentStage = this.FindStageGate(LineGameManager.instance.GetUser().activeStage);

            if (!currentStage.attachedObject)
            {
                GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageFriendsPet");
                if (prefab)
                {
                    currentStage.attachedObject = NGUITools.AddChild(currentStage.gameObject, prefab);
                    currentStage.attachedObject.AddComponent<StageFriendsPet>();
                }
            }

            StageFriendsPet fp = currentStage.attachedObject.GetComponent<StageFriendsPet>();
            if (fp)
            {
                string friendId = LineGameManager.instance.GetUser().GetEquipPet().friendId;
                fp.SetFriend(friendId);
                fp.SetOnClick(() =>
                {
                    // SendMessageOptions.DontRequireReceiver means the click does nothing if no
                    // component on the gate handles ShowStage.
                    currentStage.SendMessage("ShowStage", this.gameObject, SendMessageOptions.DontRequireReceiver);
                });
                // Kept hidden until StageFriendIn runs on it after the open effect.
                fp.gameObject.SetActive(false);
            }

            if (currentStage.myProfile == null)
            {
                GameObject myProfilePrefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "MyProfile");
                if (myProfilePrefab != null) 
                {
                    currentStage.myProfile = NGUITools.AddChild(currentStage.gameObject, myProfilePrefab);
                }
            }
            
            if (currentStage.myProfile != null) 
            {
                currentStage.myProfile.SetActive(true);
                currentStage.myProfile.GetComponent<MyProfileItem>().Init();
                currentStage.myProfile.GetComponent<MyProfileItem>().ShowEffect(true);
            }
            
            GameObject friendObj = fp.gameObject;
            if (friendObj != null)
            {
                StartCoroutine(currentStage.InitOpenEffect(true));

                yield return new WaitForSeconds(0.3f);

                StartCoroutine(StageFriendIn(friendObj));
            }

            yield return new WaitForSeconds(1f);

            SharedData.instance.stage = currentStage.stageNum;
            SceneManager.instance.ShowLayer("StageInfo_Layer");

            yield return null;
        }

        IEnumerator PlayWorldOpenPlaneAnim(int newActiveWorldNum)
        {
            SceneManager.instance.DisableTouchScreen();

            // The opening plays on the previous world's gate frame, and any loaded frame of the
            // new world has its cloud hidden first. Afterwards the gate of the active stage is set
            // to OPEN and touch is restored.
            WorldItem openWorldItem = this.FindWorldItemWithGate(newActiveWorldNum - 1);

            for (int i = 0; i < (int)WorldPos.Max; i++)
            {
                WorldItem item = this.worlds[i];
                if (item.worldInfo.num == newActiveWorldNum) item.HideCloud();
            }

            yield return StartCoroutine(openWorldItem.OpenWorld());
 
            int targetStageNum = LineGameManager.instance.GetUser().activeStage;
            StageGate endGate = this.FindStageGate(targetStageNum);
            endGate.Init(STAGE_OPEN_TYPE.OPEN, endGate.stageNum);

            SceneManager.instance.EnableTouchScreen();
        }

        public void RefreshFriend()
        {
            // Nothing happens unless an equipped pet with a friend id exists. If the user waits at
            // a cleared last stage of a non-final world, with its gate loaded and no gate opening,
            // the friend goes on the gate. In every other case the pet on the active stage gate,
            // if there is one, receives the friend id.
            User user = LineGameManager.instance.GetUser();
            if (user != null 
                && user.GetEquipPet() != null 
                && !string.IsNullOrEmpty(user.GetEquipPet().friendId))
            {
                WorldItem currentWorld = FindWorldItemWithGate(user.activeWorld);
                if (user.lastStageInWorld && !SharedData.instance.isOpenGate 
                    && SharedData.instance.stageClearGradeDic != null && SharedData.instance.stageClearGradeDic.ContainsKey(user.activeStage) 
                    && currentWorld != null && !currentWorld.worldInfo.IsLastWorld())
                {
                    if (currentWorld.gate != null)
                    {
                        currentWorld.gate.AttachFriend();
                    }
                }
                else
                {
                    StageGate currentStage = this.FindStageGate(user.activeStage);
                    if (currentStage && currentStage.attachedObject != null)
                    {
                        StageFriendsPet fp = currentStage.attachedObject.GetComponent<StageFriendsPet>();
                        if (fp)
                        {
                            fp.SetFriend(user.GetEquipPet().friendId);
                        }
                    }
                }
            }
        }

        private GameObject GetWorldObject(int worldNo)
        {
            // Cache lookup for a world's decoration, loaded from the background bundle as
            // "<n>_object", e.g. "3_object". When the bundle has none, an empty object of that
            // name is cached instead, so each world is loaded at most once while it stays cached.
            if (!worldObjects.ContainsKey(worldNo))
            {
                worldObjects.Add(worldNo, null);
            }

            if (worldObjects[worldNo] != null)
            {
                return worldObjects[worldNo];
            }

            string name = string.Format("{0}_object", worldNo);
            GameObject prefab = AssetBundleManager.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.WORLD_BACKGROUND, name, this.worldGrid);
            
            if (!prefab)
            {
                prefab = new GameObject(name);
            }

            worldObjects[worldNo] = prefab;
            
            return prefab;
        }
        
        private void UpdateWorldObject()
        {
            // Skipped during MoveWorld, which calls this once when it is done.
            if (isMoving)
            {
                return;
            }

            // Attaches each visible world's decoration to its frames and collects the visible
            // world numbers. Both halves of a world share one object, placed at +715 in a
            // first-half frame and -715 in a second-half frame, which is the same point: the seam
            // between the halves. Example: a second half at y 0 gives -715 and a first half at
            // -1430 gives +715, both -715 overall. The later frame in list order becomes the
            // parent.
            List<int> worldNos = new List<int>();
            for (int i = 0; i < this.worlds.size; ++i)
            {
                if (this.worlds[i].worldInfo != null)
                {
                    WorldInfo worldInfo = this.worlds[i].worldInfo;
                    if (!worldNos.Contains(worldInfo.num))
                    {
                        worldNos.Add(worldInfo.num);
                    }
                    var worldObject = GetWorldObject(worldInfo.num);
                    if (worldObject)
                    {
                        worldObject.transform.parent = this.worlds[i].gameObject.transform;
                        worldObject.transform.localPosition = new Vector3(0, ((worldInfo.orderInSameWorld == 1) ? 1 : -1) * WorldInitializer.frameHeight * 0.5f, 0);
                    }
                }
            }

            // Keys are copied to an array first, because removing from a Dictionary while
            // enumerating its key collection throws.
            var keys = this.worldObjects.Keys;
            int[] numKeys = new int[keys.Count];
            keys.CopyTo(numKeys, 0);
                
            foreach (int num in numKeys)
            {
                // Decorations of worlds not shown in any frame are destroyed and dropped from the
                // cache, so they load again when their world returns.
                if (this.worldObjects[num] != null && !worldNos.Contains(num))
                {
                    GameObject.Destroy(this.worldObjects[num]);
                    this.worldObjects.Remove(num);
                }
            }
        }
    }
}
