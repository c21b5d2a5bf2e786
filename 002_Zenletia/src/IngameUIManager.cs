/*
 * Builds and drives the in-game UI under the "/UI Root" object. Initialize finds the scene
 * objects, loads header and footer prefabs from asset bundles according to the stage type, sets
 * the background and obstacle, and subscribes to timer and block events. Those events and the
 * public methods forward to the header or footer. Each forward is skipped when that part failed to
 * load, so it has no effect. Effect objects live in a dictionary keyed by UIEffectTypes and are
 * toggled at once or through a delay/duration coroutine. A tweened dim panel can be shown at
 * several sorting levels and pressed to end a wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Zentazo;
using ZenleTia.Extensions;
using Zenletia.Model;
using Zenletia.Support;

public class IngameUIManager : SingletonGameobject<IngameUIManager> {

    /// <summary>
    /// BLOCK fades to alpha 0.7 on layer "Top" order 600, BOARD to 1 on "Selected" order 20,
    /// WORLD_PANEL to 1 on "Popup" order 0; NONE fades out and then hides the panel.
    /// </summary>
    public enum DimmingLevel
    {
        NONE,
        BLOCK,
        BOARD,
        WORLD_PANEL,
    }

    private IngameFooter ingameFooter;
    private IngameHeader ingameHeader;

    private Transform UIRoot;

    private GameObject parent;
    private Canvas _UICanvas;

    /// <summary>
    /// Filled once in GetObjectReference. NextPhase is added only for stages with more than one
    /// phase, and NextPhase and Octopus only when their prefabs load, so every lookup checks
    /// ContainsKey first. A second fill would throw on Dictionary.Add's duplicate key.
    /// </summary>
    private Dictionary<UIEffectTypes, GameObject> UIEffectObjects = new Dictionary<UIEffectTypes, GameObject>();

    public enum UIEffectTypes {
        StageInformation, Hammer, NextPhase, Octopus, HurryUp, GameClear, TimeOver, HintForTimeOver
    }
    
    UIPanel dimmingPanel;
    GameObject obstacleObject;
    StageDetailType stageDetailType;
    /// <summary>
    /// Set to true when a CWaitForPressDim wait starts; cleared when the dim panel is pressed down,
    /// which ends that wait.
    /// </summary>
    private bool _dimTrigger;

    #region Mono

    /// <summary>
    /// GetObjectReference must run first, because AttachHeader, SetBackground and SetObstacle use
    /// UIRoot, parent and obstacleObject. The event handlers also rely on the header being attached
    /// first.
    /// </summary>
    public void Initialize(StageDetailType stageDetailType)
	{
        this.stageDetailType = stageDetailType;
		GetObjectReference();

        // HEADER & FOOTER
        AttachHeader();
        SetBackground();
        SetObstacle();

        IngameTimeManager.instance.OnTickTimeEvent += OnTickTimer;

        BlockManager.instance.OnRecalculatedBlocksEvent += OnRecalculatedBlocksEvent;
        BlockManager.instance.OnRecalculatedMissionBlocksEvent += OnRecalculatedMissionBlocksEvent;
	}

    /// <summary>
    /// These stage-flow calls forward to the header only; they do nothing when no header was
    /// attached.
    /// </summary>
    public void OnReady() {
        if (ingameHeader) ingameHeader.OnReady();
    }

    public void OnResume() {
        if (ingameHeader) ingameHeader.OnResume();
    }

    public void OnGo() {
        if (ingameHeader) ingameHeader.OnGo();
    }

    public void OnPause() {
        if (ingameHeader) ingameHeader.OnPause();
    }

    public void OnTimeOut() {
        if (ingameHeader) ingameHeader.OnTimeOut();
    }

    /// <summary>
    /// The obstacle state is re-read from MapData so that each phase shows or hides its own wall
    /// and leaf.
    /// </summary>
    public void NextPhase() {
        SetObstacle();
        if (ingameHeader) ingameHeader.NextPhase();
    }

    private void GetObjectReference()
	{
        // A path starting with "/" makes Transform.Find search from the scene root instead of
        // below this object.
        UIRoot = base.transform.Find("/UI Root");
        parent = this.UIRoot.FindChild("UI").gameObject;
        _UICanvas = parent.transform.FindChild("Canvas").GetComponent<Canvas>();

        dimmingPanel = parent.transform.FindChild("DimPanel").GetComponent<UIPanel>();
        // Pressing the dim panel is how a CWaitForPressDim wait is ended early.
        UIEventListener.Get(dimmingPanel.gameObject).onPress += OnPressDimObject;
        
        obstacleObject = parent.transform.FindChild("Obstacle").gameObject;
        
        UIEffectObjects.Add(UIEffectTypes.Hammer, parent.transform.FindChild("Effect/Hammer").gameObject);

        if (MapData.instance.TotalPhaseCount > 1)
        {
            GameObject nextPhasePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameNextPhaseEffect");
            if (nextPhasePrefab)
                UIEffectObjects.Add(UIEffectTypes.NextPhase, NGUITools.AddChild(parent, nextPhasePrefab));
        }

        GameObject octopusPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameOctopusEffect");
        if (octopusPrefab)
            UIEffectObjects.Add(UIEffectTypes.Octopus, NGUITools.AddChild(parent, octopusPrefab));

        UIEffectObjects.Add(UIEffectTypes.StageInformation, parent.transform.FindChild("Effect/IngameInfomationPopup").gameObject);
        UIEffectObjects.Add(UIEffectTypes.HurryUp, parent.transform.FindChild("Effect/Hurry").gameObject);
        UIEffectObjects.Add(UIEffectTypes.GameClear, parent.transform.FindChild("Effect/ClearEffect/clear").gameObject);
        UIEffectObjects.Add(UIEffectTypes.TimeOver, parent.transform.FindChild("Effect/ClearEffect/timeover").gameObject);
        UIEffectObjects.Add(UIEffectTypes.HintForTimeOver, parent.transform.FindChild("Effect/HintCon").gameObject);

        // initialize state
        foreach (var effect in UIEffectObjects)
        {
            effect.Value.SetActive(false);
        }
    }
    #endregion
    #region HEADER
    #region evnet

    void OnTickTimer(string name, int remainTime)
    {
        if (ingameHeader)
            ingameHeader.SetRemainTime(name, remainTime);
    }

    void OnRecalculatedBlocksEvent(int remains, int matchables)
    {
        if (ingameHeader)
        {
            ingameHeader.UpdateNumberOfRemainBlocks(remains);
            ingameHeader.UpdateNumberOfMatchesPairs(matchables);
        }
    }

    void OnRecalculatedMissionBlocksEvent(Dictionary<int, int> amountOfMissionBlocks)
    {
        if (ingameHeader)
            ingameHeader.UpdateRemainMissionBlocks(amountOfMissionBlocks);
    }
    #endregion
    #region Uble
    /// <summary>
    /// Header and footer prefabs come in pairs per stage type; BOSS reuses the normal footer. The
    /// footer is created first. A missing footer returns before any header is built, and a missing
    /// header leaves only the footer. In both cases the header field stays null and all header
    /// forwards are skipped.
    /// </summary>
    private void AttachHeader()
	{
		GameObject footerPrefab = null;
        GameObject headerPrefab = null;

        switch (stageDetailType)
		{
		case StageDetailType.BOSS:
			headerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "FriendsBossHeader");
            footerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "FriendsNormalFooter");
			break;
                
		case StageDetailType.COIN:
                headerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "FriendsConHeader");
                footerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "FriendsConFooter");
			break;

		default:
            headerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "FriendsNormalHeader");
            footerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "FriendsNormalFooter");
			break;
		}

		if (!footerPrefab)
        {    
            Zentazo.Logger.LogError("no footer prefab.");
            return;
		}

		// FOOTER
		ingameFooter = NGUITools.AddChild(parent, footerPrefab).AddComponent<IngameFooter>().Initialize(this.UIRoot.gameObject);

		// HEADER
		if (!headerPrefab)
		{
            Zentazo.Logger.LogError("no hedaer prefab.");
            return;
		}
            
		// The header component class is chosen to match the prefab loaded in the first switch.
		switch(stageDetailType)
		{
            case StageDetailType.BOSS:
                ingameHeader = IngameHeader.Attach<IngameBossHeader>(NGUITools.AddChild(parent, headerPrefab)).Initialize(this.UIRoot.gameObject);
                    break;
            case StageDetailType.COIN:
                ingameHeader =  IngameHeader.Attach<IngameConHeader>(NGUITools.AddChild(parent, headerPrefab)).Initialize(this.UIRoot.gameObject);
                    break;
            default:
                ingameHeader = IngameHeader.Attach(NGUITools.AddChild(parent, headerPrefab)).Initialize(this.UIRoot.gameObject);
                    break;
		}

        ingameHeader.MarkTimerGradation();
	}

    /// <summary>
    /// Swaps the background sprite and atlas by stage type. spriteName2 is set only for mission and
    /// default stages, so BOSS and COIN leave the sibling sprites unchanged.
    /// </summary>
    void SetBackground()
    {
        UISprite backgroundImage = UIRoot.FindChild("Background/bgImage").GetComponent<UISprite>();
        if (!backgroundImage)
        {    
            Zentazo.Logger.Log("wtf");
            return;
        }

        GameObject prefab = null;

        string spriteName = null;
        string spriteName2 = null;

        BossStageInfo bossInfo = MapData.instance.BossStageInfo;

        // A BOSS stage without BossStageInfo falls through to the else branch and gets the default
        // normal background.
        if (stageDetailType == StageDetailType.BOSS && bossInfo != null)
        {
            prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "ScaleUI");

            // A background value other than FOREST or NIGHT leaves spriteName null, so only the
            // atlas is replaced below.
            switch (bossInfo.bossBackGround)
            {
                case BossBackGround.FOREST:
                    spriteName = "ingame_boss_back_01";
                    break;
                case BossBackGround.NIGHT:
                    spriteName = "ingame_boss_back_02";

                    break;
            }

            backgroundImage.color = Color.white;
            backgroundImage.transform.SetLocalpositionY(-70);
        }
        else
        {
            prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "ScaleUI");

            switch (stageDetailType)
            {
                case StageDetailType.MISSION_BLOCK:
                case StageDetailType.MISSION_MONSTER:
                    spriteName = "ingame_back_img_02";
                    spriteName2 = "ingame_back_02";
                    break;
                case StageDetailType.COIN:
                    backgroundImage.color = Color.white;
                    backgroundImage.transform.SetLocalpositionY(-70);
                    spriteName = "conworld_ingame_back";
                    break;
                default:
                    spriteName = "ingame_back_img_01";
                    spriteName2 = "ingame_back_01";
                    break;
            }
        }

        if (prefab != null)
        {
            UIAtlas atlas = prefab.GetComponent<UIAtlas>();
            backgroundImage.atlas = atlas;
            if (!string.IsNullOrEmpty(spriteName))
            {   
                backgroundImage.spriteName = spriteName;
                backgroundImage.MakePixelPerfect();
            }

            if (!string.IsNullOrEmpty(spriteName2))
            {
                // GetComponentsInChildren on the parent also returns backgroundImage itself, which
                // is skipped. By default it returns only active sprites.
                UISprite[] sprites = backgroundImage.transform.parent.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in sprites)
                {
                    if (sprite == backgroundImage)
                    {
                        continue;
                    }

                    sprite.atlas = atlas;
                    sprite.spriteName = spriteName2;
                    sprite.MakePixelPerfect();
                }
            }
        }
        else
        {
            Zentazo.Logger.Log("No background prefab");
        }
    }
    #endregion
    #endregion

    #region obstacle

    /// <summary>
    /// MapData.GetObstacle decides both the obstacle object's visibility and the header leaf; the
    /// stone wall sound plays only when an obstacle remains.
    /// </summary>
    void SetObstacle()
    {
        bool remainObstacle = MapData.instance.GetObstacle();

        obstacleObject.SetActive(remainObstacle);  // apply to UI
        if (ingameHeader)
            ingameHeader.HideLeaf(!remainObstacle);

        if (remainObstacle)
            AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_stone_wall");
    }
    #endregion

    #region footer

    /// <summary>
    /// These let callers push counts directly, besides the updates that arrive through the
    /// BlockManager events.
    /// </summary>
    public void UpdateRemainBlocks(int remains)
    {
        if (ingameHeader)
            ingameHeader.UpdateNumberOfRemainBlocks(remains);
    }

    public void UpdateMatchablePairs(int remains)
    {
        if (ingameHeader)
            ingameHeader.UpdateNumberOfMatchesPairs(remains);
    }

    #endregion

    #region Items & Adjustments

    public void AddTimeExtendItem(IAdditionalTimeItem item)
    {
        if (ingameHeader)
            ingameHeader.AddAdditionalTimeItem(item);
    }

    public GameObject GetItemButton(GoodsType type)
    {
        // Returns null when no footer was attached.
        return ingameFooter ? ingameFooter.GetItemButton(type) : null;
    }

    public void UpdateItemAmount(GoodsType itemType, int remains)
    {
        if (ingameFooter)
            ingameFooter.UpdateItemAmount(itemType, remains);
    }
    #endregion

    public void DoFriendAction()
    {
        if (ingameHeader)
            ingameHeader.DoFriendAction();
    }

    public GameObject UIObject
	{
		get 
		{
			return parent;
		}
    }
    

	/// <summary>
	/// Waits while the panel has not been pressed and the delay has not run out. With maxDelay 0 or
	/// less, the loop condition is false at once and action runs in the same frame. With maxDelay
	/// 3, action runs on the first press or after about 3 seconds.
	/// </summary>
	public IEnumerator CWaitForPressDim(float maxDelay = 0, System.Action action = null)
	{
		this._dimTrigger = true;
		
		float until = Time.time + maxDelay;

		while (_dimTrigger && (maxDelay > 0 && Time.time <= until))
		{
			yield return null;
		}
		
		if (action != null) action();
	}

	public void WaitForPressDim(float maxDelay, System.Action action)
	{
		StartCoroutine(CWaitForPressDim(maxDelay, action));
	}

	/// <summary>
	/// Only the press-down (state true) ends the wait; the release is ignored.
	/// </summary>
	void OnPressDimObject(GameObject go, bool state)
	{
		if (state)
			_dimTrigger = false;
	}
	
	public void SetDimmed(DimmingLevel level)
	{
        var tween = dimmingPanel.GetComponent<TweenAlpha>();
        if (!tween) return;
		
		// Every level except BLOCK fades to full alpha, including NONE, where the value is unused
		// because the tween plays backward.
		tween.to = level == DimmingLevel.BLOCK ? 0.7f : 1f;

        switch(level)
		{
		case DimmingLevel.WORLD_PANEL:
            dimmingPanel.sortingLayerName = "Popup";
            dimmingPanel.sortingOrder = 0;

            // Clearing onFinished removes the hide callback left by an earlier fade-out, so it
            // cannot deactivate the panel after this fade-in.
            tween.onFinished.Clear();
			tween.Play(true);
			dimmingPanel.gameObject.SetActive(true);
			break;
		case DimmingLevel.BLOCK:
		case DimmingLevel.BOARD:
            dimmingPanel.sortingLayerName = level == DimmingLevel.BOARD ? "Selected" : "Top";
            dimmingPanel.sortingOrder = level == DimmingLevel.BOARD ? 20 : 600;

            tween.onFinished.Clear();
			tween.Play(true);
			dimmingPanel.gameObject.SetActive(true);
            break;
		default:
            // Plays the tween backward and hides the panel once the fade-out finishes.
            tween.SetOnFinished(() => dimmingPanel.gameObject.SetActive(false));
			tween.Play(false);
			break;
		}
	}
 
	#region WORLD
	/// <summary>
	/// Called each tick with the remaining time. With alertTime 10: at remains 10 HurryUp is shown,
	/// both sounds play and the spine "timealarm" animation restarts; at 9 to 1 only the sound
	/// effect plays; at 0 or above 10 the effect is hidden.
	/// </summary>
	public void TimeOverAlert(int remains, int alertTime)
	{
        // boss CANCEL
        if (MapData.instance.IsBossStage)
            return;

        // The effect is null when HurryUp is not registered, which skips the spine block below.
        var effect = this.SetActiveEffect(UIEffectTypes.HurryUp, (remains > 0) && !(remains > alertTime));
        
        if (remains > 0 && remains <= alertTime)
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_hurryup");
            if (remains == alertTime)
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("voice_hurryup");
        }

        if (remains > 0 && remains == alertTime  && effect)
        {
            var spine = effect.transform.FindChild("spine").gameObject;

            if (spine)
            {
                spine.SetActive(true);
                spine.GetComponent<SkeletonAnimation>().skeleton.SetToSetupPose();
                spine.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "timealarm", false);
            }
        }
	}

	/// <summary>
	/// Picks the collect animation by puzzle type; any other type shows nothing, and result is used
	/// only for SPECIAL_DAY.
	/// </summary>
	public void ShowCollectEventAnimation(List<int> puzzles, PuzzleType type, int piece, PuzzleEventResult result)
	{
		if (type == PuzzleType.ALPHABET)
		{
            CollectBlockABCAnimation.Create(parent, puzzles, piece).Show();
        }
        else if (type == PuzzleType.JIGSAW)
		{
            CollectBlockEventAnimation.Create(parent, puzzles, piece).Show();
        }
        else if (type == PuzzleType.SPECIAL_DAY)
        {
            CollectBlockSpecialAnimation.Create(parent, puzzles, piece, result).Show();
        }
    }
    
    public void ShowSpecialBlockAnimation()
	{
        IngameSpecialBlocks.Create(parent).Show(null);
    }

	public void ShowReadyGo(System.Action onComplete)
	{
        IngameReadyGo.Create(parent).Show(onComplete);
    }
    public void ShowReadyGoForExtendTime(GoodsType itemType, System.Action onComplete)
    {
        IngameReadyForExtendTime.Create(parent).Show(itemType, onComplete);
    }
    /// <summary>
    /// Applies active after delay. When duration is positive, it reverts to !active after that
    /// time. onComplete runs last. For example, ShowEffectForSeconds(HurryUp, 2, 0.5) shows the
    /// effect at 0.5 s, hides it at 2.5 s and then calls onComplete.
    /// </summary>
    IEnumerator SetActiveEffectForSeconds(GameObject go, bool active, float duration, float delay, System.Action onComplete = null)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		go.SetActive(active);

		if (duration > 0)
		{
			yield return new WaitForSeconds(duration);

			go.SetActive(!active);
		}

		if (onComplete != null)
			onComplete();
    }

	/// <summary>
	/// Returns the effect object at once even when the change is delayed. An unregistered type
	/// returns null and never calls onComplete.
	/// </summary>
	public GameObject SetActiveEffect(UIEffectTypes type, bool active, float duration, float delay, System.Action onComplete = null)
    {
        if (UIEffectObjects.ContainsKey(type))
        {
            // With no delay and no duration the change is immediate, and onComplete is called
            // right after it.
            if (delay <= 0 && duration <= 0)
            {
                UIEffectObjects[type].SetActive(active);
                if (onComplete != null)
                    onComplete();
            }
            else
            {
                StartCoroutine(SetActiveEffectForSeconds(UIEffectObjects[type], active, duration, delay, onComplete));
            }
            return UIEffectObjects[type];
        }
        return null;
    }

	public GameObject SetActiveEffect(UIEffectTypes type, bool active, System.Action onComplete = null)
	{
		return SetActiveEffect(type, active, 0, 0, onComplete);
	}

    public GameObject ShowEffectForSeconds(UIEffectTypes type, float duration, float delay, System.Action onComplete = null)
    {
        return SetActiveEffect(type, true, duration, delay, onComplete);
    }
    
    /// <summary>
    /// Shows the clear effect and picks one of its two spine variants. The "spine_base" variant is
    /// used outside ConWorld, or in ConWorld once PouchTaken reaches PouchLimit; otherwise
    /// "spine_base_conworld" is used. For example, PouchTaken 3 with PouchLimit 5 in ConWorld shows
    /// the conworld variant.
    /// </summary>
    public void SetClearEffect(bool active, int clearGrade)
	{   
        if (!UIEffectObjects.ContainsKey(UIEffectTypes.GameClear))
            return;

        var effect = UIEffectObjects[UIEffectTypes.GameClear];

        var isManager = !ZenleTiaUtils.IsConWorld() || !(SingletonGameobject<ConworldController>.instance.PouchTaken < SingletonGameobject<ConworldController>.instance.PouchLimit);

        var effect1 = effect.transform.FindChild("spine_base");
        if (effect1) effect1.gameObject.SetActive(isManager);

        var effect2 = effect.transform.FindChild("spine_base_conworld");
        if (effect2) effect2.gameObject.SetActive(!isManager);

        effect.SetActive(active);

        if (active)
        {
            // When the user has an equipped pet with a friendId, the texture "success_<friendId>"
            // from the FRIENDS bundle replaces the sprite. It is centred, at one pixel per unit,
            // and scaled to 1.25.
            var friend = effect.transform.FindChild("texture").GetComponent<SpriteRenderer>();
            
            Zenletia.Model.User user = LineGameManager.instance.GetUser();
            if (user != null && user.GetEquipPet() != null && string.IsNullOrEmpty(user.GetEquipPet().friendId) == false)
            {
                string assetName = string.Format("success_{0}", user.GetEquipPet().friendId);
                Texture2D texture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>(AssetBundleManager.ASSET_BUNDLES.FRIENDS, assetName);
                
                if (friend && texture)
                {   
                    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1.0f);
                    friend.sprite = sprite;
                    friend.transform.localScale = new Vector3(1.25f, 1.25f);
                }
            }
        }
    }

    /// <summary>
    /// Activates the object and waits frame by frame until its animation state exists. It then
    /// resets the skeleton to the setup pose and plays the named animation on track 0.
    /// </summary>
    IEnumerator SetSpineAnimation(SkeletonAnimation spine, string animationName, bool loop)
    {
        spine.gameObject.SetActive(true);

        if (spine != null && !string.IsNullOrEmpty(animationName))
        {
            while (spine.state == null)
            {
                yield return null;
            }

            spine.Skeleton.SetToSetupPose();

            spine.state.SetAnimation(0, animationName, loop);
        }
    }
	#endregion

}
