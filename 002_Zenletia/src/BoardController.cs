using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenletia.Model;
using Zenletia.Support;

using Zentazo;

public class BoardController : SingletonGameobject<BoardController>
{
    public const string UsedItemPlayerPrefsKey = "usedItems";
    public const string UsedItemStagePlayerPrefsKey = "usedItemStage";

    public enum BoardStatus
    {
        Prepare,
        Tutorial,

        Playing,
        Animation,
        Paused,

        PhaseSwitch,
        TimeOver,

        ClearAll,
        NoMatchables,

        GameOver,
        GameClear,

        EndGame
    }


    private const float IngameInformationDelay = 1.5f;


    private IngameTouchManager touchManager;
    private StageDetailType stageDetailType;
    private IngameEvent ingameEvent = null;
    private IngameCombo ingameCombo = null;
    private IngameClearConditionBase ingameClearConditionBase = null;

    private Dictionary<GoodsType, int> countItemUsed = new Dictionary<GoodsType, int>();
    private Dictionary<GoodsType, int> amountItems = new Dictionary<GoodsType, int>();
    private GameResult apiResult = null;
    private bool resultWindow = false;

    private IngameConsBombing consBombing = null;

    private List<int> puzzlePieces = null;

    private BoardStatus boardStatus;

    private List<IngameSpecialIcon> specialIcons = new List<IngameSpecialIcon>();

    private String blockCount = "";
    private float healthCheckedTime;

	private long gameStartTime;
	private int cTime;

    public BoardStatus CurrentBoardStatus
    {
        get { return boardStatus; }
    }

    public bool IsPlaying
    {
        get { return boardStatus == BoardStatus.Playing; }
    }

    public bool IsPaused
    {
        get
        {
            return boardStatus == BoardStatus.Paused
                || boardStatus == BoardStatus.TimeOver
                || boardStatus == BoardStatus.NoMatchables
                || boardStatus == BoardStatus.ClearAll;
        }
    }

    public bool IsReadyToClear
    {
        get
        {
            return IsPlaying
                || boardStatus == BoardStatus.ClearAll
                || boardStatus == BoardStatus.PhaseSwitch;
        }
    }


    void Awake()
    {
        healthCheckedTime = Time.realtimeSinceStartup;
    }

    public void InitializeBoard()
    {
        #if !MOBILE_BUILD
        if (SharedData.instance.isGameTestMode)
        {
            SetTestMode();
        }
        #endif

        SceneManager.instance.SetTouchActivate(false);

        if (SharedData.instance.gameStartResult != null && SharedData.instance.gameStartResult.gainRandomBoxStar)
        {
            MapData.instance.HasStarPouch = true;
        }

        stageDetailType = MapData.instance.StageDetailType;

        switch (stageDetailType)
        {
        case StageDetailType.BOSS:
            SoundManager.instance.PlayBGM("bgm_ingame_boss");
            break;

        case StageDetailType.COIN:
            SoundManager.instance.PlayBGM("bgm_conworld");
            break;

        default:
            SoundManager.instance.PlayBGM("bgm_ingame_nomal");
            break;
        }

        transform.parent = null;


        ingameEvent = new IngameEvent();

        touchManager = new IngameTouchManager();
        ingameCombo = new IngameCombo();

        #region 기본 체계 생성
        CreateChildController<SceneAtlasManager>();
        CreateChildController<IngameTimeManager>();

        CreateChildController<BlockManager>();
        CreateChildController<IngameUIManager>();

        CreateChildController<IngameSkillController>();
        CreateChildController<MagicMissileController>();


        SingletonGameobject<BlockManager>.instance.Initialize();
        SingletonGameobject<IngameUIManager>.instance.Initialize(stageDetailType);
        SingletonGameobject<IngameTimeManager>.instance.Initialize();
        SingletonGameobject<MagicMissileController>.instance.Initialize();
        #endregion


        #region 스테이지별 특성 초기화
        AttachClearConditioner();
        #endregion


        ResetItemAmountFromUserData(
            GoodsType.HAMMER_ITEM,
            GoodsType.SHUFFLE_ITEM,
            GoodsType.HINT_ITEM,
            GoodsType.MISSILE_ITEM
            );


        SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);

        StartCoroutine(Ready());
    }

    private void AttachClearConditioner()
    {
        switch (stageDetailType)
        {
            case StageDetailType.BOSS:
                CreateChildController<BossController>().Initialize();
                ingameClearConditionBase = new IngameClearConditionBoss();
                break;

            case StageDetailType.MISSION_BLOCK:
                ingameClearConditionBase = new IngameClearConditionMissionFriends();
                break;

            case StageDetailType.MISSION_MONSTER:
                ingameClearConditionBase = new IngameClearConditionMissionMonster();
                break;

            case StageDetailType.COIN:
                CreateChildController<ConworldController>().Initialize();
                ingameClearConditionBase = new IngameClearConditionConworld();
                break;

            default:
                ingameClearConditionBase = new IngameClearConditionBase();
                break;
        }

        ingameClearConditionBase.Initialize();
    }

    private void SetTestMode()
    {
        ApiRequestTest.SetTestUser();
        ApiRequestTest.SetPetData();
        ApiRequestTest.SetStageMap();
        SharedData.instance.stage = 15;
        SharedData.instance.inplayProducts = ApiRequestTest.GetInplayProducts();
        SharedData.instance.timeExtendProducts = ApiRequestTest.GetTimeExtendProducts();
    }

    private void ChangeStatusTo(BoardStatus newStatus)
    {
        Logger.LogWarning(newStatus);
        boardStatus = newStatus;

        touchManager.DeselectBlock();
        switch (newStatus)
        {
            case BoardStatus.PhaseSwitch:
            case BoardStatus.TimeOver:

            case BoardStatus.ClearAll:
            case BoardStatus.NoMatchables:
            case BoardStatus.GameOver:
            case BoardStatus.GameClear:
                
                SingletonGameobject<BlockManager>.instance.HideSelection(BlockManager.SelectionType.ByHint,true);
                SingletonGameobject<BlockManager>.instance.HideSelection(BlockManager.SelectionType.ByAutoHint,true);
                
                break;
        }
    }


    void Update()
    {
        if (IsPlaying)
        {
            touchManager.ProcessTouches();

            SingletonGameobject<BlockManager>.instance.CheckAutoHint();
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            if (IsPlaying)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }

        if (!Debug.isDebugBuild && !SharedData.instance.isGameTestMode) return;

        if (Input.GetKeyDown(KeyCode.C))
        {
            ClearAllBlocks();
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            SingletonGameobject<IngameTimeManager>.instance.MakeTimeZero();
        }

        // Hint
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SingletonGameobject<BlockManager>.instance.UseHint(true, BlockManager.SelectionType.ByHint);
        }

        // Shuffle
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SingletonGameobject<BlockManager>.instance.UseShuffle(true);
        }

        // Hammer
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SingletonGameobject<BlockManager>.instance.UseHammer(true);
        }

        //Missile
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SingletonGameobject<BlockManager>.instance.UseMissile(true);
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            MapData.instance.ResetPhase();
            ProceedNextPhase();
        }


        if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            StartCoroutine(ResetMap());
        }
    }

    private IEnumerator ResetMap()
    {
        int r = -1;
        while (r != 0)
        {
            MapData.instance.ResetPhase();
            SingletonGameobject<BoardController>.instance.ProceedNextPhase();

            r = SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);
            SingletonGameobject<BlockManager>.instance.ShowBlockReservedEffects();
            yield return new WaitForSeconds(3f);
        }
    }

    private bool CheckTutorial()
    {
        if (SharedData.instance.isGameTestMode) return false;
        var dic = SharedData.instance.Tutorials;
        TutorialType tutorial = TutorialType.NONE;
        if (dic != null && dic.ContainsKey(SharedData.instance.stage) && ZenleTiaUtils.CheckTutorial(dic[SharedData.instance.stage]))
        {
            tutorial = dic[SharedData.instance.stage];
        }
        else if (stageDetailType == StageDetailType.COIN && ZenleTiaUtils.CheckTutorial(TutorialType.CONWORLD))
        {
            tutorial = TutorialType.CONWORLD;
        }
  
        if (tutorial != TutorialType.NONE)
        {
            var tutorialLayer = SimpleTutorialLayer.ShowTutorial(false, tutorial);
            if (tutorialLayer)
            {
                tutorialLayer.OnCloseLayer += delegate
                {
                    ChangeStatusTo(BoardStatus.Prepare);
                };
                return true;
            }
        }
        return false;
    }

    private IEnumerator Ready()
    {
        ChangeStatusTo(BoardStatus.Prepare);
        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BLOCK);

        if (CheckTutorial())
        {
            ChangeStatusTo(BoardStatus.Tutorial);
            while (CurrentBoardStatus == BoardStatus.Tutorial)
            {
                yield return null;
            }

            SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BLOCK);
            yield return new WaitForSeconds(0.5f);

            ResetItemAmountFromUserData(
                GoodsType.HAMMER_ITEM,
                GoodsType.SHUFFLE_ITEM,
                GoodsType.HINT_ITEM,
                GoodsType.MISSILE_ITEM
            );

        }

        GameObject stageInfo = SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(
            IngameUIManager.UIEffectTypes.StageInformation, true);
        SoundManager.instance.PlaySound("phone_mission_popup_down");

        SceneManager.instance.SetTouchActivate(true);
        StartCoroutine(Go(stageInfo));
    }

    private IEnumerator Go(GameObject stageInfo)
    {
        yield return StartCoroutine(SingletonGameobject<IngameUIManager>.instance.CWaitForPressDim(IngameInformationDelay));
        stageInfo.GetComponent<IngameInformationPopup>().PlayAnimationTween(false);
        SoundManager.instance.PlaySound("phone_mission_popup_up");

        yield return new WaitForSeconds(0.5f);

        if (SharedData.instance.ingameTreasureBoxType != TreasureBoxType.NONE || MapData.instance.HasStarPouch)
        {
            SingletonGameobject<IngameUIManager>.instance.ShowSpecialBlockAnimation();
            yield return new WaitForSeconds(0.7f);

            SingletonGameobject<BlockManager>.instance.ShowSpecialBlockAnimation();
            yield return new WaitForSeconds(0.5f);
        }

        if (SharedData.instance.gameStartResult != null &&
            SharedData.instance.gameStartResult.puzzleType != PuzzleType.NONE &&
            SharedData.instance.gameStartResult.puzzleIndex >= 0)
        {
            puzzlePieces = SharedData.instance.gameStartResult.puzzleEventResult != null 
				? SharedData.instance.gameStartResult.puzzleEventResult.gainPuzzles : null;

            SingletonGameobject<IngameUIManager>.instance.ShowCollectEventAnimation(
                puzzlePieces,
                SharedData.instance.gameStartResult.puzzleType,
                SharedData.instance.gameStartResult.puzzleIndex,
                SharedData.instance.gameStartResult.puzzleEventResult);
            yield return new WaitForSeconds(2f);

            SingletonGameobject<BlockManager>.instance.ShowSpecialBlockAnimation();
            yield return new WaitForSeconds(0.5f);
        }

        if (MapData.instance.IsBossStage)
        {
            SingletonGameobject<BossController>.instance.OnReady();
        }

        SingletonGameobject<IngameUIManager>.instance.OnReady();
        SingletonGameobject<IngameUIManager>.instance.ShowReadyGo(() =>
        {
            StartGame();
        });

        yield return new WaitForSeconds(0.5f);
        SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(
            IngameUIManager.UIEffectTypes.StageInformation, false);
    }

    private void StartGame()
    {
        StartCoroutine(cStartGame());
    }

    private IEnumerator cStartGame()
    {
        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
        SingletonGameobject<BlockManager>.instance.FlipBlocks(false, BlockManager.FlipEffectType.Step);

        //블럭 효과 보여주기. 스테이션 45팝업과 함께 순서대로 연출을 주기 위해 StartGame에서 분리함.
        SingletonGameobject<BlockManager>.instance.ShowBlockReservedEffects();

        //이벤트 블럭이 매칭가능 판단 공식에서 제거돼서 증가가 없다면 재계산 할 필요도 없음
        SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);

        yield return new WaitForSeconds(0.7f);

        if (MapData.instance.IsBossStage)
        {
            SingletonGameobject<BossController>.instance.OnGo();
        }

        SingletonGameobject<IngameUIManager>.instance.OnGo();

		gameStartTime = ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now);

        ChangeStatusTo(BoardStatus.Playing);

        //블럭 배치 흐름 변경으로 재계산 순서 변경
        SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);
    }


    private IEnumerator ResumeGame()
    {
        HealthCheck();

        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
        SingletonGameobject<BlockManager>.instance.FlipBlocks(false, BlockManager.FlipEffectType.Step);

        //블럭 효과 보여주기. 스테이션 45팝업과 함께 순서대로 연출을 주기 위해 StartGame에서 분리함.
        SingletonGameobject<BlockManager>.instance.ShowBlockReservedEffects();

        //이벤트 블럭이 매칭가능 판단 공식에서 제거돼서 증가가 없다면 재계산 할 필요도 없음
        SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);

        if (MapData.instance.IsBossStage)
        {
            SingletonGameobject<BossController>.instance.OnGo();
        }

        SingletonGameobject<IngameUIManager>.instance.OnGo();

        yield return new WaitForSeconds(1f);

        ChangeStatusTo(BoardStatus.Playing);

        //블럭 배치 흐름 변경으로 재계산 순서 변경
        SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);
    }

    private void MoveToWorld()
    {
        if (ZenleTiaUtils.IsQuestWorld())
        {
            SceneManager.instance.GoToScene("QuestWorld");
        }
        else
        {
            SceneManager.instance.GoToScene("World");
        }
    }

    public bool PlayAnimation(IEnumerator ready, BoardStatus originalStatus = BoardStatus.Playing, Action onComplete = null)
    {
        StartCoroutine( ReadyForAnimation(ready, originalStatus, onComplete) );

        return IsPlaying;
    }

    private IEnumerator ReadyForAnimation(IEnumerator ready, BoardStatus originalStatus = BoardStatus.Playing, Action onComplete = null)
    {
        while (CurrentBoardStatus != originalStatus)
        {
            yield return null;
        }

        if (ready != null)
        {
            ChangeStatusTo(BoardStatus.Animation);

            yield return StartCoroutine( ready );

            ChangeStatusTo(originalStatus);

            if (onComplete != null)
            {
                onComplete( );
            }
        }
    }

    public void NoMoreMatchables()
    {
        if (IsPlaying)
        {
            ChangeStatusTo(BoardStatus.NoMatchables);

            if (GetItemAmountUsed(GoodsType.FreeShuffleForNoMatchables) > 0 ||
                !SingletonGameobject<BlockManager>.instance.UseShuffle(true, delegate
                {
                    AddUsedItem(GoodsType.FreeShuffleForNoMatchables, 1);

                    ChangeStatusTo(BoardStatus.Playing);
                    SingletonGameobject<BlockManager>.instance.RecalculateMatchable(false);

                    AddUsedItem(GoodsType.FreeShuffleForNoMatchables, -1);
                }))
            {
                ShowNoMatchLayer();
            }
        }
        else if (CurrentBoardStatus == BoardStatus.NoMatchables)
        {
            ShowNoMatchLayer();
        }
    }

    private void ShowNoMatchLayer()
    {
        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BOARD);
        SingletonGameobject<BlockManager>.instance.FlipBlocks(true);
        SceneManager.instance.ShowLayer("NoMatchLayer", SceneManager.HidePrevLayerType.ALL, GetItemAmount(GoodsType.HAMMER_ITEM));
    }

    public void SetReadyToClear()
    {
        ChangeStatusTo(BoardStatus.ClearAll);
    }

    public void ClearAllBlocks()
    {
        if (IsReadyToClear)
        {
            SceneManager.instance.SetTouchActivate(false);

            ChangeStatusTo(BoardStatus.ClearAll);
            SingletonGameobject<IngameTimeManager>.instance.FireOnTick();

			cTime = SingletonGameobject<IngameTimeManager>.instance.RemainTime;

            if (SingletonGameobject<MagicMissileController>.instance.IsFiring)
            {
                Invoke("ClearAllBlocks", 0.5f);
                return;
            }

            if (SingletonGameobject<BlockManager>.instance.lastMatchedBlockType == BlockType.None ||
                SingletonGameobject<BlockManager>.instance.lastMatchedBlockType == BlockType.Normal ||
                SingletonGameobject<BlockManager>.instance.lastMatchedBlockType == BlockType.Question ||
                SingletonGameobject<BlockManager>.instance.lastMatchedBlockType == BlockType.Key ||
                SingletonGameobject<BlockManager>.instance.lastMatchedBlockType == BlockType.Lock ||
                SingletonGameobject<BlockManager>.instance.lastMatchedBlockType == BlockType.Blink)
            {
                GameClear();
            }
            else
            {
                // 블럭 제거의 쾌감을 높이기 위해 게임 클리어를 지연함
                // ㄴCleared 되는 블록은 재배치 불가능한 블럭(일반노말, ?, 열쇠, 자물쇠, 색변화)이 최대 블럭 한개만 남아있을 경우
                // 해당 식에 의해 해당 블럭이 매칭이 끝난 직후이면, 최대 1초간 다른 블럭 클리어를 기다림
                Invoke("GameClear", 1f);
            }
        }
    }

    public void BossDead()
    {
        if (MapData.instance.StageDetailType == StageDetailType.BOSS)
        {
            ChangeStatusTo(BoardStatus.ClearAll);
			cTime = SingletonGameobject<IngameTimeManager>.instance.RemainTime;
            SceneManager.instance.SetTouchActivate(false);
            SingletonGameobject<BossController>.instance.GameClearAnimation();
        }
    }


    public void ProceedNextPhase()
    {
        if (IsPlaying)
        {
            if (MapData.instance.RemainPhases)
            {
                ChangeStatusTo(BoardStatus.PhaseSwitch);

                MapData.instance.IncreasePhase();
                ingameCombo.AddComboDelay(5f);

                if (MapData.instance.StageDetailType == StageDetailType.BOSS)
                {
                    SingletonGameobject<BossController>.instance.NextPhase();
                }
                else if (MapData.instance.StageDetailType != StageDetailType.COIN)
                {
                    SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BLOCK);
                }

                SingletonGameobject<IngameUIManager>.instance.NextPhase();
                SingletonGameobject<BlockManager>.instance.NextPhase();
            }
            else
            {
                ClearAllBlocks();
            }
        }
    }


    public void ContinuePlay()
    {
        ChangeStatusTo(BoardStatus.Playing);
    }

    void HealthCheck()
    {
        if (Time.realtimeSinceStartup - healthCheckedTime >= 300f)
        {
            ApiRequest.CreateHeart().Call();
            healthCheckedTime = Time.realtimeSinceStartup;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (!IsPaused && !Pause())
            {
                CancelInvoke("Pause");
                InvokeRepeating("Pause", 0.01f, 0.1f);
            }

            HealthCheck();
        }
    }

    public void TimeOut()
    {
        if (IsPlaying)
        {
            if (SingletonGameobject<MagicMissileController>.instance.IsFiring)
            {
                Invoke("TimeOut", 0.5f);
                return;
            }

            ChangeStatusTo(BoardStatus.TimeOver);

            SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BOARD);
            SingletonGameobject<IngameUIManager>.instance.OnTimeOut();

            SingletonGameobject<BlockManager>.instance.FlipBlocks(true);

            SceneManager.instance.SetTouchActivate(false);
            SoundManager.instance.PlaySound("voice_timeover-01");

            if (MapData.instance.StageDetailType == StageDetailType.BOSS)
            {
                TimeOutAction();
            }
            else
            {
                SingletonGameobject<IngameUIManager>.instance.ShowEffectForSeconds(
                    IngameUIManager.UIEffectTypes.TimeOver, IngameInformationDelay,
                    0, delegate
                    {
                        TimeOutAction();
                    });
            }
        }
    }

    private void TimeOutAction()
    {
        if (CanUseTimeExtend && !SharedData.instance.isGameTestMode)
        {
            SceneManager.instance.ShowLayer("TimeOverLayer", SceneManager.HidePrevLayerType.ALL);
            SceneManager.instance.SetTouchActivate(true);
        }
        else
        {
            GameOver();
        }
    }

    public bool CanUseTimeExtend
    {
        get
        {
            return
                GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_10, GoodsType.ADHOC_TIME_EXTENDER_20) <= 0 ||
                    (SharedData.instance.secondTimeExtendAvailable &&
                     GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_2_10, GoodsType.ADHOC_TIME_EXTENDER_2_20) <= 0);
        }
    }

    #region zero

    private bool ShowItemBuyPopup(GoodsType type)
    {
        Product item = SharedData.instance.inplayProducts.Find(i => i.goodsType == type);
        if (IsPlaying && item != null)
        {
            CancelInvoke("Pause");

            ChangeStatusTo(BoardStatus.Paused);
            SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BOARD);

            SingletonGameobject<BlockManager>.instance.FlipBlocks(true);

            SceneManager.instance.ShowLayer("ItemBuyConfirm_Layer", SceneManager.HidePrevLayerType.ONE, item,
                new Action<List<PurchaseResult>>(delegate(List<PurchaseResult> r)
                {
                    if (r != null && r.Count > 0)
                    {
                        foreach (PurchaseResult pr in r)
                        {
                            AddItem(pr.goodsType, pr.amount);
                        }
                    }

                    Resume();
                }),
                new Action<Product>(delegate(Product r)
                {
                    Resume();
                }));
            return true;
        }
        return false;
    }

    #endregion


    public bool Pause()
    {
        if (IsPlaying)
        {
            CancelInvoke("Pause");

            ChangeStatusTo(BoardStatus.Paused);
            SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BOARD);

            SingletonGameobject<BlockManager>.instance.FlipBlocksimmediately();

            SingletonGameobject<IngameUIManager>.instance.OnPause();
            SingletonGameobject<BlockManager>.instance.PauseGame(true);

            SceneManager.instance.ShowLayer("PauseLayer");

            return true;
        }
        return false;
    }

    public bool Resume(GoodsType itemType = GoodsType.NONE)
    {
        if (IsPaused)
        {
            switch (itemType)
            {
                case GoodsType.ADHOC_TIME_EXTENDER_10:
                case GoodsType.ADHOC_TIME_EXTENDER_20:
                case GoodsType.ADHOC_TIME_EXTENDER_2_10:
                case GoodsType.ADHOC_TIME_EXTENDER_2_20:
                    AddUsedItem(itemType, 1);

                    SingletonGameobject<IngameUIManager>.instance.AddTimeExtendItem(IngameTimeExtendItem.GetInstance(itemType).Initialize());
                    SingletonGameobject<IngameUIManager>.instance.OnResume();

                    if (MapData.instance.IsBossStage)
                    {
                        SingletonGameobject<IngameUIManager>.instance
                            .ShowReadyGoForExtendTime(GoodsType.NONE, () => { StartGame(); });


                        SingletonGameobject<BossController>.instance.Continue();
                    }
                    else
                    {
                        SingletonGameobject<IngameUIManager>.instance
                            .ShowReadyGoForExtendTime(itemType, () => { StartGame(); });
                    }

                    return true;

                case GoodsType.HAMMER_ITEM:
                    if (!SingletonGameobject<BlockManager>.instance.UseHammer(true))
                    {
                        GameOver();
                        return false;
                    }
                    break;

            }


            SingletonGameobject<IngameUIManager>.instance.OnResume();
            SingletonGameobject<BlockManager>.instance.PauseGame(false);

            StartCoroutine(ResumeGame());

            return true;
        }
        return false;
    }


    public void GameOver()
    {
        ChangeStatusTo(BoardStatus.GameOver);

        SoundManager.instance.StopBGM();

        SingletonGameobject<BlockManager>.instance.StopHammer();
        SceneManager.instance.SetTouchActivate(false);

        if (MapData.instance.StageDetailType == StageDetailType.BOSS)
        {
            SingletonGameobject<BossController>.instance.GameOverAnimation();
        }
        else if (SingletonGameobject<BlockManager>.instance.UseHintForTimeover())
        {
            SingletonGameobject<BlockManager>.instance.FlipBlocks(false);
            SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
            SoundManager.instance.PlaySound("se_hint_2-0511");

            SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(IngameUIManager.UIEffectTypes.HintForTimeOver, true);
        }
        else
        {
            SingletonGameobject<BlockManager>.instance.FlipBlocks(true);
            SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BOARD);
        }

        SingletonGameobject<IngameTimeManager>.instance.FireOnTick();

		cTime = SingletonGameobject<IngameTimeManager>.instance.RemainTime;
        CallServerApi(false);

        StartCoroutine(WaitingForApiResult());
    }

    public void GameClear()
    {
		if(boardStatus != BoardStatus.GameClear){
	        SingletonGameobject<BlockManager>.instance.StopHammer();

	        ChangeStatusTo(BoardStatus.GameClear);

	        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BOARD);
	        SingletonGameobject<BlockManager>.instance.DestroyBlocksOnBoard();
	        SceneManager.instance.SetTouchActivate(false);
	        SingletonGameobject<IngameUIManager>.instance.SetClearEffect(true,SingletonGameobject<IngameTimeManager>.instance.CurrentTimeGrade());

	        SoundManager.instance.StopBGM();
            if (stageDetailType == StageDetailType.COIN &&
                SingletonGameobject<ConworldController>.instance.PouchLimit - SingletonGameobject<ConworldController>.instance.PouchTaken > 0)
            {
                SoundManager.instance.Play("voice_finish");
            }
            else
            {
                SoundManager.instance.PlaySound("voice_stage_clear-01");
            }
	        SoundManager.instance.DelayedPlaySound("se_stage_clear1",0.5f);

	        CallServerApi(true);

	        StartCoroutine(WaitingForApiResult());
		}
        
    }

    private IEnumerator WaitingForApiResult()
    {
        float delay = Time.time + 3f;

        while (Time.time < delay || apiResult == null)
        {
            if (Time.time >= delay)
            {
                delay += 2f;
            }
            yield return null;
        }

        if (apiResult.cleared)
        {
            if (apiResult.masterGift != null && apiResult.masterGift.goodsType != GoodsType.NONE)
            {
                SharedData.instance.masterGift = apiResult.masterGift;
            }
            if (apiResult.stageArriveReward != null && apiResult.stageArriveReward.goodsType != GoodsType.NONE)
            {
                SharedData.instance.stageArriveReward = apiResult.stageArriveReward;
            }

            if (apiResult.specialGift != null && apiResult.specialGift.goodsType != GoodsType.NONE)
            {
                SharedData.instance.specialGift = apiResult.specialGift;
            }

            if (apiResult.nextStageOpen)
            {
                SharedData.instance.isOpenNextStage = apiResult.nextStageOpen;
            }

            if (apiResult.gateOpenAvailable)
            {
                SharedData.instance.isOpenGate = apiResult.gateOpenAvailable;
            }


            // 퀘스트 월드 클리어 정보가 있으면 갱신.

            if (apiResult.questWorldClearRewardType != QuestRewardType.NONE)
            {
                SharedData.instance.questWorldClearRewardType = apiResult.questWorldClearRewardType;
            }

            if (apiResult.questWorldClearGoodsType != GoodsType.NONE)
            {
                SharedData.instance.questWorldClearGoodsType = apiResult.questWorldClearGoodsType;
            }

            if (apiResult.questWorldClearGoodsAmount > 0)
            {
                SharedData.instance.questWorldClearGoodsAmount = apiResult.questWorldClearGoodsAmount;
            }

            if (apiResult.questWorldClearReward != null)
            {
                SharedData.instance.questWorldClearReward = apiResult.questWorldClearReward;
            }

            if (apiResult.questWorldFirstCleared)
            {
                SharedData.instance.questWorldFirstCleared = apiResult.questWorldFirstCleared;
            }

            if (SharedData.instance.questWorldFirstCleared)
            {
                SharedData.instance.clearQuestWorld = true;
            }
                


            SharedData.instance.lastObtainedTreasureID = (apiResult.cleared && apiResult.treasurePieceResult != null
                ? apiResult.treasurePieceResult.treasureId
                : null);

            if (ZenleTiaUtils.IsConWorld())
            {
                SharedData.instance.conWorldRewardCoin += 
                    apiResult.brightPouchCoin +
                    apiResult.normalPouchCoin + 
                    apiResult.friendCoin + 
                    apiResult.treasureCoin;
            }
        }
            
        SharedData.instance.lastPlayedStage = SharedData.instance.stage;

        Done();
    }

    private void ShowEventReward(EventReward eventReward)
    {
        if (eventReward != null)
        {
            RewardWindow rewardWindow = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow");

            if (!string.IsNullOrEmpty(apiResult.puzzleEventResult.reward.friendId))
            {
                string friendID = apiResult.puzzleEventResult.reward.friendId;
                apiResult.puzzleEventResult.reward.friendId = null;

                rewardWindow.InitializeWindow(RewardWindow.RewardFrom.Box, "2", friendID);
            }
            else if (apiResult.puzzleEventResult.reward.goodsList != null && apiResult.puzzleEventResult.reward.goodsList.Count > 0)
            {
                Goods goods = apiResult.puzzleEventResult.reward.goodsList[0];
                apiResult.puzzleEventResult.reward.goodsList.RemoveAt(0);

                rewardWindow.InitializeWindow(RewardWindow.RewardFrom.BlockCollectEvent, null, goods);
            }
            else
            {
                Done();
                return;
            }

            rewardWindow.onClose = delegate
            {
                ShowEventReward(eventReward);
            };
            rewardWindow.Show();
        }
        else
        {
            Done();
        }
    }

    private void Done()
    {
        SingletonGameobject<IngameUIManager>.instance.SetClearEffect(false,0);

        if (apiResult.cleared && apiResult.treasurePieceResult != null && !apiResult.treasurePieceResult.resultDisplayed)
        {
            apiResult.treasurePieceResult.resultDisplayed = true;

            RewardWindow rewardWindow = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow");
            rewardWindow.InitializeWindow(RewardWindow.RewardFrom.TreasureBox, apiResult.treasurePieceResult, apiResult.treasurePieceResult);
            rewardWindow.onClose = () => { Done(); };
            rewardWindow.Show();
        }
		else if (SharedData.instance.puzzleEvent != null
			&& apiResult.puzzleEventResult != null
			&& apiResult.puzzleEventResult.gainVal >= 0 
            )
		{
			if (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.ALPHABET)
			{
				CollectBlockABCResultAnimation resultAnimation = CollectBlockABCResultAnimation.Create(
					SingletonGameobject<IngameUIManager>.instance.UIObject,
					puzzlePieces,
					apiResult.puzzleEventResult.gainVal,
					SharedData.instance.gameStartResult.puzzleEventResult,
					apiResult.puzzleEventResult.reward);
	
				resultAnimation.Show( () => 
				{ 
					apiResult.puzzleEventResult.gainVal = -1;
					ShowEventReward(apiResult.puzzleEventResult.reward);
				});
			}
			else if (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.JIGSAW)
			{
				CollectBlockEventResultAnimation resultAnimation = CollectBlockEventResultAnimation.Create(
					SingletonGameobject<IngameUIManager>.instance.UIObject,
					puzzlePieces,
					apiResult.puzzleEventResult.gainVal);
	
				resultAnimation.Show( () => 
				{ 
					apiResult.puzzleEventResult.gainVal = -1;
					ShowEventReward(apiResult.puzzleEventResult.reward);
				});
			}
			else if (SharedData.instance.puzzleEvent.puzzleType == PuzzleType.SPECIAL_DAY)
			{
				CollectBlockSpecialResultAnimation resultAnimation = CollectBlockSpecialResultAnimation.Create(
					SingletonGameobject<IngameUIManager>.instance.UIObject,
					puzzlePieces,
					apiResult.puzzleEventResult.gainVal,
					SharedData.instance.gameStartResult.puzzleEventResult,
					apiResult.puzzleEventResult.reward);

				resultAnimation.Show( () => 
				{ 
					apiResult.puzzleEventResult.gainVal = -1;
					ShowEventReward(apiResult.puzzleEventResult.reward);
				});
			}

			apiResult.puzzleEventResult.gainVal = -1;
		}
		else if (!resultWindow)
		{
			resultWindow = true;
            SharedData.instance.isRetry = false;
			if (apiResult.cleared)
			{
                SharedData.instance.repeatedFailStageHistory.Clear();
				SceneManager.instance.ShowLayer("ResultClearLayer", SceneManager.HidePrevLayerType.ONE
					, apiResult
					, new Action(delegate()
						{
							Done();
						}));
			}
			else
			{
				SceneManager.instance.ShowLayer("ResultFailLayer", SceneManager.HidePrevLayerType.ONE
					, apiResult
					, new Action(delegate()
					{
						Done();
					})
				);
			}
		}
        else if (apiResult.rankupTarget != null && apiResult.friendRankings != null)
        {
            // 급등락에 의한 순위변동
            SceneManager.instance.ShowLayer("ResultRankChangeLayer", SceneManager.HidePrevLayerType.ONE
				, apiResult
				, new Action(delegate()
					{
						Done();
					}));
        }
		else if (apiResult.catchupTarget != null)
		{
			// 추격
			SceneManager.instance.ShowLayer("ResultStageCatchupLayer", SceneManager.HidePrevLayerType.ONE
				, apiResult
				, new Action(delegate()
					{
						Done();
					}));
		}
        else
        {
            if (SharedData.instance.isRetry)
            {
                SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.ONE);
            }
            else
            {
                MoveToWorld();
            }
        }
    }

    private void CallServerApi_gameover()
    {
        CallServerApi(false);
    }

    private void CallServerApi_clear()
    {
        CallServerApi(true);
    }

    private void CallServerApi(bool success)
    {
        SceneManager.instance.SetTouchActivate(false);

        int stageNum = SharedData.instance.stage;
        string successStr = success.ToString().ToLower();
        string timeExtendItem10Used = (GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_10) > 0).ToString().ToLower();
        string timeExtendItem20Used = (GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_20) > 0).ToString().ToLower();
        string timeExtend2Item10Used = (GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_2_10) > 0).ToString().ToLower();
        string timeExtend2Item20Used = (GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_2_20) > 0).ToString().ToLower();
        int seq_of3 = IngameCombo.DailyMissionCombos;
        int matchPairCnt = SingletonGameobject<BlockManager>.instance.NumberOfMatch;
        int matchedExpPair = 0;
        int itemUsedCount = GetItemAmountUsed(
            GoodsType.HINT_ITEM, GoodsType.SHUFFLE_ITEM, 
            GoodsType.HAMMER_ITEM, GoodsType.MISSILE_ITEM, GoodsType.BLIND_ITEM);
        int timeRemain = cTime;

        int timePassed = Mathf.FloorToInt(SingletonGameobject<IngameTimeManager>.instance.TimePassed);

        string timeRemainStr = timeRemain.ToString();
        int clearedSpadePairCount = 0;
        int clearedHeartPairCount = SingletonGameobject<BlockManager>.instance.NumberOfMatchHeartBlock;

        Hashtable req = new Hashtable();
        req.Add("stageNum", stageNum);
        req.Add("gamekey",SharedData.instance.gameKey);
        req.Add("checksum", HashUtil.digest(string.Join(":", new string[]{
            stageNum.ToString(), successStr, timeRemainStr, itemUsedCount.ToString(),
            timeExtendItem10Used, timeExtendItem20Used, seq_of3.ToString(), matchPairCnt.ToString(),
            matchedExpPair.ToString(), timeExtend2Item10Used, timeExtend2Item20Used, clearedSpadePairCount.ToString(),
            clearedHeartPairCount.ToString()
        })));
        req.Add("remainSeconds", timeRemainStr);
        req.Add("cleared", successStr);
        req.Add("usedItemsStr", PlayerPrefs.GetString(UsedItemPlayerPrefsKey, String.Empty));
        req.Add("fiveComboCount", seq_of3);
        req.Add("clearedBlockPairCount", matchPairCnt);
        req.Add("clearedMatchExpPairCount", matchedExpPair);
        req.Add("clearedBlockPair", SingletonGameobject<BlockManager>.instance.CountedBlock);
        req.Add("timeExtendItem10Used", timeExtendItem10Used);
        req.Add("timeExtendItem20Used", timeExtendItem20Used);
        req.Add("timeExtend2Item10Used", timeExtend2Item10Used);
        req.Add("timeExtend2Item20Used", timeExtend2Item20Used);
        req.Add("clearedSpadePairCount", clearedSpadePairCount);
        req.Add("clearedHeartPairCount", clearedHeartPairCount);
        if (MapData.instance.StageDetailType == StageDetailType.COIN)
        {
            req.Add("coinPouchStr", SingletonGameobject<ConworldController>.instance.GetAcquiredPouch());
        }
        req.Add("startTime", gameStartTime);
        req.Add("endTime", ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now));
        if (MapData.instance.IsBossStage)
        {
             req.Add("useSeconds", timePassed);
        }


        SharedData.instance.ingameTreasureBoxType = TreasureBoxType.NONE;

        ApiRequest.SaveGame(req, true).Call(delegate(Result result)
                    {
                        GameResultTemporaryStorage.DeleteResultData();
                        PlayerPrefs.DeleteKey(UsedItemPlayerPrefsKey);
                        PlayerPrefs.DeleteKey(UsedItemStagePlayerPrefsKey);
                        PlayerPrefs.Save();

                        if (success)
                        {
                            if (result.gameResult.friendRankings != null)
                            {
                                SdkManager.instance.SetLeaderboard(Constant.LEADERBOARD_STAGE_SCORE_RANK(stageNum),
                                    result.gameResult.friendRankings);
                            }

                            apiResult = result.gameResult;
                        }
                        else
                        {
                            apiResult = result.gameResult;
                        }

                        #if UNITY_ANDROID || UNITY_IPHONE
                        if (result.gameResult.cleared && result.gameResult.firstClear)
                        {
                            try
                            {
                                string text = string.Format(@"stage_{0}", stageNum);
                                if (Application.platform == RuntimePlatform.Android)
                                {
                                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(text);
                                }
                                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                                {
                                    AdBrixPluginIOS.FirstTimeExperience (text);
                                }
                            }
                            catch
                            {
                            }
                        }
                        #endif
                    }, delegate(ApiErrorType errorType)
                        {
                            Debug.LogError(errorType);
                            if (success)
                            {
                                Invoke("CallServerApi_clear", 1f);
                            }
                            else
                            {
                                Invoke("CallServerApi_gameover", 1f);
                            }
                        }
                    );
    }

    public int GetItemAmountUsed(params GoodsType[] items)
    {
        int sum = 0;
        foreach (GoodsType type in items)
        {
            sum += (countItemUsed.ContainsKey(type)) ? countItemUsed[type] : 0;
        }
        return sum;
    }

    public int GetItemAmount(params GoodsType[] items)
    {
        int sum = 0;
        foreach (GoodsType type in items)
        {
            if (!amountItems.ContainsKey(type))
            {
                amountItems.Add(type, LineGameManager.instance.GetUser().GetOwnItemCount(type));
            }
            sum += amountItems[type];
        }
        return sum;
    }

    private void ResetItemAmountFromUserData(params GoodsType[] items)
    {
        foreach (GoodsType type in items)
        {
            if (!amountItems.ContainsKey(type))
            {
                amountItems.Add(type, LineGameManager.instance.GetUser().GetOwnItemCount(type));
            }
            else
            {
                amountItems[type] = LineGameManager.instance.GetUser().GetOwnItemCount(type);
            }

            int diff = GetItemAmountUsed(type);
            SingletonGameobject<IngameUIManager>.instance.UpdateItemAmount(type, amountItems[type] - diff);
        }
    }

    public void AddItem(GoodsType itemType, int amount)
    {
        if (!amountItems.ContainsKey(itemType))
        {
            amountItems.Add(itemType, LineGameManager.instance.GetUser().GetOwnItemCount(itemType));
        }
        amountItems[itemType] += amount;

        int diff = GetItemAmountUsed(itemType);
        SingletonGameobject<IngameUIManager>.instance.UpdateItemAmount(itemType, amountItems[itemType] - diff);
    }


    void AddUsedItem(GoodsType itemType, int amount)
    {
        if (!countItemUsed.ContainsKey(itemType))
        {
            countItemUsed.Add(itemType, 0);
        }
        countItemUsed[itemType] += amount;
    }

    public bool TryUseItem(GoodsType itemType)
    {
        int used = GetItemAmountUsed(itemType);
        int amount = GetItemAmount(itemType) - used;
        if (amount > 0)
        {
            bool success = false;
            switch (itemType)
            {
                case GoodsType.HINT_ITEM:
                    success = SingletonGameobject<BlockManager>.instance.UseHint(false, BlockManager.SelectionType.ByHint);
                    break;
                case GoodsType.HAMMER_ITEM:
                    success = SingletonGameobject<BlockManager>.instance.UseHammer(false);
                    break;
                case GoodsType.MISSILE_ITEM:
                    success = SingletonGameobject<BlockManager>.instance.UseMissile(false);
                    break;
                case GoodsType.SHUFFLE_ITEM:
                    success = SingletonGameobject<BlockManager>.instance.UseShuffle(false);
                    break;
            }

            if (success)
            {
                AddUsedItem(itemType, 1);
                SingletonGameobject<IngameUIManager>.instance.UpdateItemAmount(itemType, amount- 1);
                SaveItemDataPlayerPrefs();
            }
            else
            {
                Debug.LogWarning("fail to use item. ");
            }

            return success;
        }
        else
        {
            ShowItemBuyPopup(itemType);
            return false;
        }
    }

    void SaveItemDataPlayerPrefs()
    {
        List<string> items = new List<string>();

        foreach (var item in countItemUsed)
        {
            string itemName = null;
            switch (item.Key)
            {
                case GoodsType.HINT_ITEM:
                    itemName = "HINT";
                    break;
                case GoodsType.HAMMER_ITEM:
                    itemName = "HAMMER";
                    break;
                case GoodsType.MISSILE_ITEM:
                    itemName = "MISSILE";
                    break;
                case GoodsType.SHUFFLE_ITEM:
                    itemName = "SHUFFLE";
                    break;
            }
            if (!string.IsNullOrEmpty(itemName))
            {
                for (int i = 0; i < item.Value; i++)
                {
                    items.Add(itemName);
                }
            }
        }

        if (items.Count > 0)
        {
            PlayerPrefs.SetString(UsedItemPlayerPrefsKey, string.Join(",", items.ToArray()));
            PlayerPrefs.SetInt(UsedItemStagePlayerPrefsKey, SharedData.instance.stage);
        }
        else
        {
            PlayerPrefs.DeleteKey(UsedItemPlayerPrefsKey);
            PlayerPrefs.DeleteKey(UsedItemStagePlayerPrefsKey);
        }

        PlayerPrefs.Save();
    }

    public void ShakeBoard()
    {
    }

    public IngameEvent IngameEvent
    {
        get { return ingameEvent; }
    }

    public IngameTouchManager IngameTouchManager
    {
        get { return touchManager; }
    }


    public IngameCombo IngameCombo
    {
        get { return ingameCombo; }
    }

    public StageDetailType StageDetailType
    {
        get { return stageDetailType; }
    }

    public void AddSpecialIcon(IBlock cause)
    {
        IngameSpecialIcon icon = IngameSpecialIcon.GetInstance(SingletonGameobject<IngameUIManager>.instance.UIObject);
        if (icon && cause != null)
        {
            icon.Initialize(cause);
            specialIcons.Add(icon);
        }
    }
}
