using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;

using ZenleTia.Extensions;

using Spine.Unity;

/// <summary>
/// 인게임 상단 UI 표시부. 시간표시, 클리어 목표 표시부(NormalClearInfo나 MissionClearInfo 등)를 가지고 있다.
/// </summary>
public class IngameHeader : SingletonGameobject<IngameHeader>
{
    protected UIWidget parentWidget; // 상단 표시부 위젯. 기본적으로는 IngameXrayLayer에 속해 있고 앵커도 그곳에 맞추어 있다. 이것을 IngameLayer의 앵커로 바꾸어줌
    protected bool isInitialized; // 초기화 여부
    protected int stageTimeLimit; // 스테이지 전체 시간
    protected int[] stageTimeGrade; // 각 3등급별 시간
    protected GameObject[] stageGradationObjects; // 시간 등급표시 스프라이트
    protected UIProgressBar timeProgressbar; // 남은 시간 프로그래스바
    protected UISprite[] stageGradationSprites; // 시간등급에 따른 색상변경(초록색, 빨간색 등)을 위한 스프라이트 컨트롤
    private UILabel labelTimeLeft; // 남은 시간 표시 라벨
    protected int lastGradeIndex; // 마지막 등급 기록 stageTimeGrade의 배열 인덱스 (클수록 등급 높음)

    private GameObject timerObject; // 시간 관련 아이템들을 붙여놓을 대상

    protected GameObject iconPlaceholder; // 아이템 아이콘들이 붙을 대상
    protected SkeletonAnimation iconSpineAnimation_GameStart; // 게임 시작 버튼이 활성화되면 같이 활성화되는 뒷판

    protected GameObject characterBorderParticle; // 프리엔드 뒤에 붙어있는 파티클
    protected IngameHeaderClearInfo ingameHeaderClearInfo; // 클리어 정보 표시부 = NoramlClearInfo나 MissionClearInfo
    protected Friend friend; // 프리엔드 아이콘
    private UISprite friendGradeStar; // 프리엔드의 등급(★) 이미지

    protected Dictionary<CharacterBorderSpineEffectType, CharacterBorderSpineEffect> characterBorderSpineEffects; // 프리엔드 배경 Spine 이펙트

    float timeProgressbarWidth = 200f; // 타임바의 너비 고정
    protected List<IAdditionalTimeItem> additionalTimeItems = new List<IAdditionalTimeItem>(); // 아이템 등으로 인해 추가 발생하는 시간에 대해 별도의 표시부(시간멈추기, 3초 추가 등) 

    protected List<IIngameItemIcon> itemIcons = new List<IIngameItemIcon>(); // 게임 시작 시 확인하는 아이템들


    // 스테이지 이동 마크 영역
    GameObject stagePhaseFlagPrefab;
    GameObject stagePhaseMarker;
    UILabel stagePhaseLabel;

    // 스테이지 이동 마크 옮기기 처리 관련
    float markerTarget;
    bool isMoving;
    UISpriteAnimation spriteAnimation;
    float[] flagPositions;

    /// <summary>
    /// 필수 초기화. 생성자는 부적합
    /// </summary>
    public virtual IngameHeader Initialize(GameObject anchor) {
        // Object references must come first; every later init step reads the transforms,
        // placeholders and flag prefab found here.
        InitializeObjectRefs(anchor);
        // Flags are cloned before the grid repositions; the marker is placed only once the grid
        // reports new positions through onReposition.
        InitializePhaseIndicator();
        InitializeAdditionalTimeItem();
        InitializeIcons();
        InitializeClearInfo();
        // Runs after InitializeObjectRefs, so if no pet is equipped, friend stays null and
        // friend-dependent calls do nothing.
        SetFriend();
        return this;
    }

    /// <summary>
    /// 아이템 아이콘 활성화 등 게임 시작 준비 시 호출
    /// 게임시작 버튼을 누르고 실제로 맵 블럭이 올라오기 직전에 호출된다.
    /// </summary>
    public virtual void OnReady() {
        PrepareToGo(true);
    }

    /// <summary>
    /// 실질적인 게임 첫 진입만이 아닌 부활 시에도 사용
    /// </summary>
    public virtual void OnResume() {
        PrepareToGo(false);
    }

    /// <summary>
    /// IngameHeaderClearInfo에 다음 단계로 진입함을 표현
    /// </summary>
    public virtual void NextPhase() {
        if (ingameHeaderClearInfo) {
            ingameHeaderClearInfo.NextPhase();
        }
    }

    /// <summary>
    /// 프렌드 애니 처리
    /// </summary>
    public virtual void DoFriendAction() {
        if (friend) {
            friend.DoAction();
        }
    }

    /// <summary>
    /// 아이템 활성화 전 준비. 아이템을 사용할 수 있음을 표시(반짝임)
    /// </summary>
    /// <param name="first">부활로 인한 호출이면 false, 게임 첫 진입이면 true</param>
    protected virtual void PrepareToGo(bool first) {
        // Icons and time items may have been destroyed since the last call, so dead entries are
        // dropped before Ready is called on them.
        additionalTimeItems.RemoveAll(p => p == null);
        itemIcons.RemoveAll(p => p == null);

        // 게임 진행 중 새로 붙은 아이템이 있을 수 있으므로 다시 Ready 해준다.
        foreach (IAdditionalTimeItem item in additionalTimeItems) {
            item.Ready(first);
        }

        // The game-start backing animation plays only when at least one item icon exists, and only
        // on first entry, never on revive.
        if (itemIcons.Count > 0) {
            foreach (IIngameItemIcon icon in itemIcons) {
                icon.Ready(first);
            }

            if (first) {
                iconSpineAnimation_GameStart.state.SetAnimation(0, "ingame_ready_itembackimage", false);
                iconSpineAnimation_GameStart.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 보유 시간 카운팅 일시 정지(시간멈추기 아이템 등으로 인함)
    /// </summary>
    public virtual void OnPause() {
        foreach (IAdditionalTimeItem item in additionalTimeItems) {
            item.Pause();
        }
    }

    public virtual void OnTimeOut() {
    }

    /// <summary>
    /// 낙엽 표시 처리
    /// </summary>
    public void HideLeaf(bool state) {
        Transform leaf;
        leaf = transform.FindChild("Leaf1");
        if (leaf) {
            leaf.gameObject.SetActive(state);
        }
        leaf = transform.FindChild("Leaf2");
        if (leaf) {
            leaf.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// 게임 시작 시 호출
    /// </summary>
    public virtual void OnGo() {
        // The friend quad was hidden in SetFriend; it is shown only here, at game start. The
        // lookup throws if the child is missing.
        GameObject go = transform.FindChild("Character/FriendPivot/quad").gameObject;
        go.SetActive(true);

        // 프렌드가 있으면 아이템 사용 효과
        if (friend) {
            HighlightChracterBorder(CharacterBorderSpineEffectType.Default);
        }

        // 시간 아이템의 Go 처리
        foreach (IAdditionalTimeItem item in additionalTimeItems) {
            item.Go();
        }

        // 아이템들의 Go메서드를 호출함
        foreach (IIngameItemIcon item in itemIcons) {
            item.Go();
        }
        // Icons are cleared after Go, so a later OnReady or OnResume readies only icons added
        // afterwards, such as the revive time-extend icon.
        itemIcons.Clear();
    }


    /// <summary>
    /// 프렌드 보더부터 스파인 이펙트 활성화
    /// </summary>
    protected virtual void HighlightChracterBorder(CharacterBorderSpineEffectType type) {
        // Types without an entry are ignored, so an effect that is never registered plays nothing.
        if (characterBorderSpineEffects.ContainsKey(type)) {
            StartCoroutine(_highlightChracterBorder(characterBorderSpineEffects[type]));
        }
    }


    protected virtual IEnumerator _highlightChracterBorder(CharacterBorderSpineEffect spineEffect) {
        SkeletonAnimation spine = spineEffect.spine;
        if (spine) {
            spine.gameObject.SetActive(true);

            // 문서에 따르면 유니티 대상 구현에서는 그 순간에는 null인 경우가 존재한다
            // http://en.esotericsoftware.com/spine-unity#What-if-my-scripts-access-the-API-instead-of-the-Animation-tab
            while (spine.state == null) {
                // Waits one frame at a time until the Spine state exists; with no state, the
                // coroutine never ends.
                yield return null;
            }

            // TrackEntry는 체크만 함
            Spine.TrackEntry tracker = spine.state.SetAnimation(0, spineEffect.spineAnimaitonName, false);
        }
        // The particle is a single shared object, so two overlapping calls can hide it early when
        // the first one's second ends.
        if (spineEffect.useParticle) {
            characterBorderParticle.SetActive(true);
            yield return new WaitForSeconds(1f);
            characterBorderParticle.SetActive(false);
        }
    }

    /// <summary>
    /// 스테이지별 남은 블럭 제거 개수 표시
    /// 특정 배열을 찾아 삭제해야 하는 미션 일 경우(클리어 정보 표시부 = NoramlClearInfo나 MissionClearInfo)
    /// </summary>
    /// <param name="remains">남은 개수</param>
    public virtual void UpdateNumberOfRemainBlocks(int remains)
    {
        if(ingameHeaderClearInfo)
        {
            ingameHeaderClearInfo.UpdateNumberOfRemainBlocks(remains);
        }

        // 플래그 위치 계산
        if (this.flagPositions != null)
        {
            // Progress is measured against all removable blocks. For example, with total 120 and
            // remains 90, the marker gets current 30.
            int total = MapData.instance.GetRemovableBlocks();
            SetPhaseMarkerPosition(total - remains, total);
        }
    }

    public virtual void UpdateNumberOfMatchesPairs(int remains)
    {
        if(ingameHeaderClearInfo)
        {
            ingameHeaderClearInfo.UpdateNumberOfMatchesPairs(remains);
        }
    }

    /// <summary>
    /// 스테이지별 남은 표식 위치 블럭 삭제 개수 표시
    /// 특정 위치 표식 찾아 삭제해야 하는 미션 일 경우(클리어 정보 표시부 = NoramlClearInfo나 MissionClearInfo)
    /// </summary>
    /// <param name="amountOfMissionBlocks"></param>
    public virtual void UpdateRemainMissionBlocks(Dictionary<int, int> amountOfMissionBlocks) {
        if (ingameHeaderClearInfo != null && ingameHeaderClearInfo is IngameHeaderMissionClearInfo) {
            ((IngameHeaderMissionClearInfo)ingameHeaderClearInfo).UpdateRemainMissionBlocks(amountOfMissionBlocks);
        }
    }

    /// <summary>
    /// 사용되는 오브젝트들의 게임상 레퍼런스 획득
    /// </summary>
    protected virtual void InitializeObjectRefs(GameObject anchor) {
        // Repeat calls are ignored, so anchors, lookups and effect registrations happen once per
        // instance.
        if (isInitialized) {
            return;
        }

        gameObject.SetActive(true);

        // 가장 처음 안테나 영역 레이어에 속해서 화면 전체에 깔려있는 위젯을 anchor로 설정된 위젯의 크기로 앵커를 다시 맞춰준다.
        parentWidget = GetComponent<UIWidget>();
        if (parentWidget) {
            // OnEnable means the anchor is recomputed only when the widget is enabled, not every
            // frame.
            parentWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            // Anchors left, right and top edges to the same sides of anchor with zero offsets. The
            // bottom also follows the anchor's top, so the height stays fixed.
            parentWidget.SetAnchor(anchor, 0f, 0, 1f, 0, 1f, 0, 1f, 0);
        }

        timeProgressbar = transform.FindChild("Time/progressBar").GetComponent<UIProgressBar>();
        labelTimeLeft = transform.FindChild("Time/label").GetComponent<UILabel>();

        // The header always has exactly three star marks; MarkTimerGradation skips placement when
        // the stage grade count differs.
        stageGradationObjects = new GameObject[3];
        stageGradationObjects[0] = transform.FindChild("Time/Star1").gameObject;
        stageGradationObjects[1] = transform.FindChild("Time/Star2").gameObject;
        stageGradationObjects[2] = transform.FindChild("Time/Star3").gameObject;

        stageGradationSprites = new UISprite[3];
        stageGradationSprites[0] = transform.FindChild("Time/Star1/icon").GetComponent<UISprite>();
        stageGradationSprites[1] = transform.FindChild("Time/Star2/icon").GetComponent<UISprite>();
        stageGradationSprites[2] = transform.FindChild("Time/Star3/icon").GetComponent<UISprite>();

        iconSpineAnimation_GameStart = transform.FindChild("Items/spine").GetComponent<SkeletonAnimation>();
        iconPlaceholder = transform.FindChild("Items/placeholder").gameObject;
        characterBorderParticle = transform.FindChild("Character/borderEffects/particle").gameObject;
        characterBorderParticle.SetActive(false);

        timerObject = transform.FindChild("Time").gameObject;

        // 스테이지 플래그 관련
        stagePhaseFlagPrefab = transform.FindChild("StageProgress/Flags/flag").gameObject;
        stagePhaseMarker = transform.FindChild("StageProgress/Marker").gameObject;
        stagePhaseLabel = transform.FindChild("StageProgress/Title").GetComponent<UILabel>();
        spriteAnimation = stagePhaseMarker.GetComponent<UISpriteAnimation>();

        characterBorderSpineEffects = new Dictionary<CharacterBorderSpineEffectType, CharacterBorderSpineEffect>();
        characterBorderSpineEffects.Add(CharacterBorderSpineEffectType.Default, new CharacterBorderSpineEffect {
            spine = transform.FindChild("Character/borderEffects/spine").GetComponent<SkeletonAnimation>(),
            spineAnimaitonName = "ingame_scene_ready_eazymode_effect_01",
            useParticle = true
        }
        );
        characterBorderSpineEffects.Add(CharacterBorderSpineEffectType.BlockDestroyEffect, new CharacterBorderSpineEffect {
            spine = transform.FindChild("Character/borderEffects/spineClearBlock").GetComponent<SkeletonAnimation>(),
            spineAnimaitonName = "skilleffect_clearblock",
            useParticle = false
        }
        );


        isInitialized = true;
    }

    /// <summary>
    /// CleartInfo 초기화
    /// </summary>
    protected virtual void InitializeClearInfo() {
        GameObject go = null;

        // Mission stages get MissionClearInfo, which UpdateRemainMissionBlocks relies on; every
        // other type gets NormalClearInfo.
        if(MapData.instance.StageDetailType == StageDetailType.MISSION_BLOCK || MapData.instance.StageDetailType == StageDetailType.MISSION_MONSTER) {
            go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "MissionClearInfo", gameObject);
        }
        else {
            go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "NormalClearInfo", gameObject);
        }

        if (go) {
            ingameHeaderClearInfo = go.GetComponent<IngameHeaderClearInfo>();
            if (!ingameHeaderClearInfo) {
                Zentazo.Logger.LogWarning("-_-");
                return;
            }

            ingameHeaderClearInfo.Initialize();
        }
    }

    /// <summary>
    /// 사용한 아이템의 아이콘 활성화
    /// </summary>
    protected virtual void InitializeIcons() {
        if (SharedData.instance.gameStart_Plus3SecItemEquipped) {
            // Icons are added in a fixed order, 3 sec, easy, then auto hint, and that order sets
            // their slot positions.
            itemIcons.Add(Ingame3SecItemIcon.GetInstance(iconPlaceholder).Initialize(GoodsType.PLUS_3_SEC_ITEM));
        }

        if (SharedData.instance.gameStart_EasyItemEquipped) {
            itemIcons.Add(IngameEasyModeItemIcon.GetInstance(iconPlaceholder).Initialize(GoodsType.EASY_ITEM, () => { HighlightChracterBorder(CharacterBorderSpineEffectType.Default); }));
        }

        if (SharedData.instance.gameStart_AutoHintItemEquipped) {
            itemIcons.Add(IngameAutoHintItemIcon.GetInstance(iconPlaceholder).Initialize(GoodsType.AUTO_HINT_ITEM, () => { HighlightChracterBorder(CharacterBorderSpineEffectType.Default); }));
        }

        for (int i = 0; i < itemIcons.Count; i++) {
            // Each icon gets its index and the total, so it can lay out the row; an icon added
            // later is not repositioned here.
            itemIcons[i].Reposition(i, itemIcons.Count);
        }
    }

    /// <summary>
    /// 아이템 중 사용하는 시간에 대해 추가 시간 리소스 표시
    /// </summary>
    protected virtual void InitializeAdditionalTimeItem() {
        User user = LineGameManager.instance.GetUser(); // 유저 정보 가져오기

        if (user == null) {
            return;
        }

        if (user.gameFreezerPurchased) {
            additionalTimeItems.Add(IngameTimeFreezeItem.GetInstance(timerObject).Initialize());
        }

        if (SharedData.instance.gameStart_Plus3SecItemEquipped) {
            additionalTimeItems.Add(Ingame3SecItem.GetInstance(timerObject).Initialize());
        }
    }

    /// <summary>
    /// 부활 후 시간 추가 아이템 사용 처리
    /// </summary>
    /// <param name="item"></param>
    public virtual void AddAdditionalTimeItem(IAdditionalTimeItem item) {
        // The caller-created item is appended, so the next PrepareToGo readies it.
        additionalTimeItems.Add(item);

        if (item is IngameTimeExtendItem) {
            itemIcons.Add(IngameTimeExtendItemIcon.GetInstance(iconPlaceholder).Initialize(item.ItemType));
        }
    }

    /// <summary>
    /// 남은 시간 txt 처리 + TimeBar의 SetValue 처리
    /// </summary>
    /// <param name="name">특정 시간 이벤트 발생 조건(지뢰제거 등)</param>
    /// <param name="remains">남은 시간</param>
    public virtual void SetRemainTime(string name, int remains) {
        // Negative times are shown as 0 and clamp the bar at empty.
        remains = Mathf.Max(0, remains);

        if (!string.IsNullOrEmpty(name)) {
            // A named time goes to its own item and skips the main label, bar and stars. If no
            // item matches, the value falls through and updates the main timer.
            var item = additionalTimeItems.Find(a => a != null && a.TimeName == name);
            if (item != null) {
                item.Tick(remains);
                if (remains <= 0) {
                    // An item whose time reaches 0 is removed, so later ticks with that name fall
                    // through to the main timer.
                    additionalTimeItems.Remove(item);
                }

                return;
            }
        }

        SetTimeLabel(remains.ToString());

        // MarkTimerGradation forces the limit to at least 1; before that call it is 0, and the bar
        // is shown empty.
        if (stageTimeLimit > 0) {
            SetTimeProgressbarValue(Mathf.Clamp01(((float)remains / (float)stageTimeLimit)));
        }
        else {
            SetTimeProgressbarValue(0f);
        }

        CheckLastGrade(remains);
    }

    protected virtual void CheckLastGrade(int remain) {
        for (int i = 0; i < stageGradationSprites.Length; i++) {
            // A star is lit while the remaining time is at or above its threshold. For example,
            // with grades {60,30,10} and remain 35, stars 0 and 1 are lit.
            if (stageGradationSprites[i] && stageTimeGrade != null && stageTimeGrade.Length >= (i + 1)) {
                stageGradationSprites[i].spriteName = remain >= stageTimeGrade[i]
                                                    ? "ingame_gauge_star1"
                                                    : "ingame_gauge_star_01_dis";
            }
        }
    }

    /// <summary>
    /// TimeBar의 SetValue 처리
    /// </summary>
    public virtual void SetTimeProgressbarValue(float t) {
        timeProgressbar.value = t;
    }

    /// <summary>
    /// TimeBar 텍스트 표시
    /// </summary>
    public virtual void SetTimeLabel(string t) {
        labelTimeLeft.text = t;
    }

    /// <summary>
    /// 인게임 좌상단에 프렌드 등록
    /// </summary>
    protected virtual void SetFriend() {
        UserPet equipPet = null; // user가 가진 프리엔드 정보
        User user = LineGameManager.instance.GetUser(); // 유저 정보 가져오기
        if (user != null) {
            equipPet = user.GetEquipPet();
        }

        // 프렌드 등급 스프라이트 가져옴
        friendGradeStar = transform.FindChild("Character/Grade").GetComponent<UISprite>();

        if (equipPet != null && equipPet.IsPet) {
            GameObject pivot = transform.FindChild("Character/FriendPivot").gameObject;

            Renderer quad = pivot.transform.FindChild("quad").GetComponent<Renderer>();
            quad.sortingLayerName = "Selected";
            quad.sortingOrder = 10;
            // Hidden until OnGo. Sorting layer and order put the friend quad above the other
            // header sprites.
            quad.gameObject.SetActive(false);

            friend = Friend.Create(equipPet.friendId, pivot);
            if (friend) {
                friend.ChangePivotPoint(false);
                friend.Scale = 1f;
                friend.SetLayer("IngameLayer_UI");
            }

            // 프렌드 등급 표시
            friendGradeStar.spriteName = PetInspector.instance.GetGradeSpriteName(equipPet.friendId, false);
            friendGradeStar.MakePixelPerfect();
            friendGradeStar.transform.localScale = new Vector3(0.7f, 0.7f, 1); // 0.7배
        }
    }

    /// <summary>
    /// 인게임 기본 시간설정과 시간 등급 표시
    /// </summary>
    public virtual void MarkTimerGradation() {
        // The floor of 1 keeps the division in SetGradation and SetRemainTime from dividing by
        // zero.
        stageTimeLimit = Mathf.Max(MapData.instance.GetTime(), 1);
        stageTimeGrade = MapData.instance.GetTimeGrade();
        lastGradeIndex = stageTimeGrade.Length - 1;

        if (stageGradationObjects.Length != stageTimeGrade.Length) {
            Zentazo.Logger.Log("wtf");
            return;
        }

        for (int i = 0; i < stageTimeGrade.Length; i++) {
            SetGradation(i);
        }

        // The full time is drawn at once so label, bar and stars match the limit before the first
        // tick.
        SetRemainTime(null, stageTimeLimit);
    }

    /// <summary>
    /// 별 이미지 X좌표 처리
    /// </summary>
    /// <param name="i"></param>
    protected virtual void SetGradation(int i) {
        // Maps the grade time onto a bar centred at 0. For example, with grade 30, limit 60 and
        // width 200, x = 0.5*200-100 = 0.
        float positionX = (Mathf.Max((float)stageTimeGrade[i], 0f) / stageTimeLimit) * timeProgressbarWidth - timeProgressbarWidth * 0.5f;
        stageGradationObjects[i].transform.SetLocalpositionX(positionX);
    }

    public void ChangeBackgroundImage(string spriteName) {
        UISprite backgroundSprite = transform.FindChild("BG").GetComponent<UISprite>();
        if (backgroundSprite) {
            backgroundSprite.spriteName = spriteName;
            backgroundSprite.MakePixelPerfect();
        }
    }

    // ================================= PHASE INDICATOR ====================================

    // ======================================================================================
    // UI 초기화
    // ======================================================================================
    private void InitializePhaseIndicator() {
        // Flag
        int maxPhase = MapData.instance.TotalPhaseCount;
        // Starts at 1 because the prefab itself serves as the first flag, so maxPhase flags exist
        // in total. The last clone gets the final-flag sprite.
        for (int i = 1; i < maxPhase; i++) {
            GameObject flag = NGUITools.AddChild(stagePhaseFlagPrefab.transform.parent.gameObject, stagePhaseFlagPrefab);
            if (i + 1 == maxPhase)
                flag.GetComponent<UISprite>().spriteName = "ingame_stage_flag_02";
            flag.transform.FindChild("label").GetComponent<UILabel>().text = (i + 1).ToString();
        }

        UIGrid grid = stagePhaseFlagPrefab.transform.parent.GetComponent<UIGrid>();
        grid.onReposition += InitializePhaseMarker;
        grid.repositionNow = true;
    }

    private void InitializePhaseMarker() {
        UIGrid grid = stagePhaseFlagPrefab.transform.parent.GetComponent<UIGrid>();
        grid.onReposition -= InitializePhaseMarker;

        // One slot per grid child, including the prefab, so index n holds the x of phase n's flag.
        this.flagPositions = new float[grid.transform.childCount];

        for (int i = 0; i < grid.transform.childCount; ++i) {
            this.
            flagPositions[i] = grid.transform.GetChild(i).localPosition.x;
        }
        SetPhaseMarkerPosition(0, MapData.instance.GetRemovableBlocks());
    }

    // ======================================================================================
    // 페이지 지시자 처리
    // ======================================================================================
    private void SetPhaseMarkerPosition(int current, int total) {
        if (this.flagPositions == null || this.flagPositions.Length <= 0)
            return;

        current = Mathf.Clamp(current, 0, total);
        stagePhaseLabel.text = string.Format("스테이지 {0}/{1}", MapData.instance.CurrentPhase + 1, MapData.instance.TotalPhaseCount);
        if (MapData.instance.CurrentPhase < MapData.instance.TotalPhaseCount - 1 && this.flagPositions.Length > MapData.instance.CurrentPhase) {
            // The marker travels 90 units across the current phase, offset -40 from its flag. For
            // example, half progress at a flag x of 100 gives 45+100-40 = 105.
            float target = (Mathf.InverseLerp(0, total, current) * 90f) + this.flagPositions[MapData.instance.CurrentPhase] - 40f;
            if (stagePhaseMarker.transform.localPosition.x != target) {
                StartCoroutine(MovePhaseMarker(target));
            }
        }
        else {
            // On the last phase the marker jumps straight to that flag without animating.
            stagePhaseMarker.transform.SetLocalpositionX(this.flagPositions[MapData.instance.CurrentPhase] - 40f);
        }
    }

    private IEnumerator MovePhaseMarker(float target) {
        // A move already under way picks up the new target through markerTarget; only the first
        // call runs the loop.
        markerTarget = target;
        if (!isMoving) {
            isMoving = true;

            spriteAnimation.loop = true;
            spriteAnimation.ResetToBeginning();
            while (isMoving) {
                float posx = stagePhaseMarker.transform.localPosition.x;

                // Moves at 15 units per second; the exact-equality stop works because MoveTowards
                // lands exactly on the target.
                posx = Mathf.MoveTowards(posx, markerTarget, Time.deltaTime * 15f);

                stagePhaseMarker.transform.SetLocalpositionX(posx);

                if (posx == markerTarget) {
                    isMoving = false;
                }
                yield return null;
            }

            spriteAnimation.loop = false;
        }
    }

    /// <summary>
    /// 캐릭터 프레임에서 진행하는 이펙트 타입
    /// </summary>
    protected enum CharacterBorderSpineEffectType {
        Default, // 아이템 등 교체(난이도 변화)에 의한 효과
        BlockDestroyEffect, // 블록 삭제 효과
    }

    /// <summary>
    /// 캐릭터 프레임에서 진행하는 Spine 이펙트
    /// </summary>
    protected class CharacterBorderSpineEffect {
        public SkeletonAnimation spine;
        public string spineAnimaitonName;
        public bool useParticle;

        public void Play() {
        }
    }
}
