/*
 * Manages the window stack, scene changes, fade overlay and screen-sleep lock for a Unity scene,
 * and exposes itself through the static instance set in Awake. GetLayer finds or instantiates
 * windows by name. SetCurrentLayer pushes them onto layerManagerHistories and gives each a sorting
 * index by its position, and HideLayer or the HidePrevLayerType path in _ShowLayer pops them. The
 * onPlayAnim flag turns away new show or hide requests while it is set. GoToScene clears the
 * stack, records the target in SharedData and starts a fade-out, which OnGUI finishes by loading
 * the Intro or Loading scene. Start and the screen-lock methods keep a shared counter so the
 * device stays awake in play scenes and goes back to the system sleep setting 30 seconds after the
 * last release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Zenletia.Support;
using Zenletia.Common;
using Zenletia.World;
using Zenletia.Model;

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time to wait after the last screen-lock pop before restoring the system
    /// sleep setting.
    /// </summary>
    private const int REVERT_SLEEP_TIMEOUT = 30;
    public static SceneManager instance = null;

    public WindowBase initLayer;
	public GameObject layerParent;
    public GameObject loading;
    public Menu menu;

    [HideInInspector]
	public bool onPlayAnim;

    [HideInInspector]
    public bool backButtonPressed;

    [HideInInspector]
    public bool onLineLead;

	/// <summary>
	/// How many windows at the top of the history _ShowLayer releases before showing the new one:
	/// NONE keeps them all, ONE releases one, TWO up to two, ALL the whole stack.
	/// </summary>
	public enum HidePrevLayerType
	{
		NONE,
		ONE,
		TWO,
		ALL
	}

    private bool isProcessIAP = false;
    public bool isProcessLogin = false;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    private int currentLayerDepth = -1;
    /// <summary>
    /// Window stack in show order; the last element is the top window, and its index decides the
    /// sorting order given by PopupManager.
    /// </summary>
    public List<WindowBase> layerManagerHistories;
    private WindowBase currentLayer;
    private WindowBase prevLayer;

    /// <summary>
    /// Asset bundle names GetLayer searches, in order, for a prefab not listed in friendsPopupInfo;
    /// Awake moves the current scene's name to the front.
    /// </summary>
    private List<string> scenes = new List<string>
    {
        string.Empty, "World", "Ingame", "QuestWorld", "Tutorial", "Notice", "Battle", "MoleGame"
    };

    /// <summary>
    /// Particle systems stopped by HideWorldParticles, kept so RestoreWorldParticles can restart
    /// exactly those.
    /// </summary>
    private List<ParticleSystem> pausedParticles = new List<ParticleSystem>();

    /// <summary>
    /// Static so it survives scene loads; it records whether this class currently holds one
    /// screen-lock push, so consecutive play scenes don't push twice.
    /// </summary>
    private static bool sceneScreenLockPushed = false;

    /// <summary>
    /// Layer names whose prefab lives in a specific bundle; GetLayer checks this map before the
    /// per-scene search.
    /// </summary>
    private Dictionary<string, AssetBundleManager.ASSET_BUNDLES> friendsPopupInfo = new Dictionary<string, AssetBundleManager.ASSET_BUNDLES>
    {
        {"StageReady_Layer", AssetBundleManager.ASSET_BUNDLES.WORLD_STAGEINFO},
        {"StageInfo_Layer", AssetBundleManager.ASSET_BUNDLES.WORLD_STAGEINFO},
        {"ItemBuy_Layer", AssetBundleManager.ASSET_BUNDLES.WORLD_STAGEINFO},
        {"ItemBuyConfirm_Layer", AssetBundleManager.ASSET_BUNDLES.WORLD_STAGEINFO},
        {"ResultClearLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_RESULT},
        {"ResultFailLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_RESULT},
        {"ResultStageCatchupLayer", AssetBundleManager.ASSET_BUNDLES.COMMON_RANK},
        {"ResultRankChangeLayer", AssetBundleManager.ASSET_BUNDLES.COMMON_RANK},
        {"RewardWindow", AssetBundleManager.ASSET_BUNDLES.WORLD_REWARD},
        {"BossTimeOverLayer", AssetBundleManager.ASSET_BUNDLES.BOSS},
        {"BossStageInfoLayer", AssetBundleManager.ASSET_BUNDLES.BOSS},
        {"ShopLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_SHOP},
        {"ShopTipLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_SHOP},
        {"StageRankingLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_RANK},
        {"PetShopLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_PET},
        {"PetSelectorLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_PET},
        {"PetInfoLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_PET},
        {"FriendsMachineLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_PET},
        {"CommonTextPopupLayer", AssetBundleManager.ASSET_BUNDLES.COMMON_PANELS},
        {"SettingLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_SETTING},
        {"NoMatchLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL},
        {"PauseLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL},
        {"TimeOverLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL},
        {"MoleGameInfoLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_MOLE},
        {"DailyMissionLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_DAILYMISSION},
        {"ComebackRequestLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_DAILYMISSION},
        {"ComebackRewardLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_DAILYMISSION},
        {"CommonRewardLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_REWARD},
        {"CommonRewardFullLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_REWARD},
        {"CheeringGiftLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_DAILYMISSION},
        {"StarShopLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_SHOP},
        {"StarShopFailLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_SHOP},
        {"FriendsMaxLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_PET},
        {"TreasureInfoLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI},
        {"IngameChestPieceLayer", AssetBundleManager.ASSET_BUNDLES.INGAME_RESULT},
        {"TutorialSelectionLayer", AssetBundleManager.ASSET_BUNDLES.TUTORIAL},
        {"WelcomeLayer", AssetBundleManager.ASSET_BUNDLES.TUTORIAL},
        {"SimpleTutorialLayer", AssetBundleManager.ASSET_BUNDLES.TUTORIAL},
        {"ConWorldMainLayer", AssetBundleManager.ASSET_BUNDLES.QUESTWORLD},
        {"ConWorldSlotMachineLayer", AssetBundleManager.ASSET_BUNDLES.QUESTWORLD},
        {"ItemGachaLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI},
        {"BungBungTicketLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI},
        {"EventAlphabetLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI},
        {"EventPuzzleLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI},
        {"EventSpecialLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI},
        {"CollectFriendPowerLayer", AssetBundleManager.ASSET_BUNDLES.WORLD_UI}
    };

    void Awake ()
	{
		// No fade-in on entering Ingame, Intro or Loading, or when SharedData says the next scene
		// is QuestWorld.
		if (Application.loadedLevelName != "Ingame" && Application.loadedLevelName != "Intro" && Application.loadedLevelName != "Loading"
            && ((SharedData)AlwaysOnMonoBehaviour<SharedData>.instance).nextSceneName != "QuestWorld")
        {
            StartFadeIn();
        }
        layerManagerHistories = new List<WindowBase>();

        instance = this;


		// The history is empty at this point, so ONE falls through to the branch that only creates
		// and pushes the layer.
		if ((bool)initLayer) {
			ShowLayer (initLayer.name, HidePrevLayerType.ONE, null);
		}
        // Puts the current scene first in the bundle search order, e.g. in World the list becomes
        // World, Ingame, QuestWorld and so on, because Remove drops the later World entry and
        // index 0 replaces the empty string. For a scene not in the list, such as Intro, Remove
        // does nothing and only index 0 is overwritten.
        scenes.Remove(Application.loadedLevelName);
        scenes[0] = Application.loadedLevelName;
    }


    void InitializeScreen()
    {
        var width = (float)Screen.width;
        var height = (float)Screen.height;
        
        var ratio = width / height;

        var layer = LayerMask.NameToLayer("Default");
        {
            // Wide screens off Android, e.g. 768x1024 giving exactly 0.75, get a viewport inset by
            // 6% on each side for Default-layer cameras; all others use the full screen.
            if (ratio >= 0.75f && Application.platform != RuntimePlatform.Android)
            {
                foreach (var cam in NGUITools.FindActive<Camera>())
                {
                    if (cam.gameObject.layer == layer)
                    {
                        cam.orthographicSize = 1f;
                        cam.rect = new Rect(0.06f, 0f, 0.88f, 1f);
                    }
                }
            }
            else
            {
                foreach (var cam in NGUITools.FindActive<Camera>())
                {
                    if (cam.gameObject.layer == layer)
                    {
                        cam.orthographicSize = 1f;
                        cam.rect = new Rect(0f, 0f, 1f, 1f);
                    }
                }
            }
        }

        foreach (var uic in NGUITools.FindActive<UICamera>())
        {
            // 모바일기기 해상도에 너무 의존하지 않도록
            uic.mouseClickThreshold = 40;
            // PC에서의 extension으로 마우스 입력 지원
            uic.useMouse = true;
        }
    }

    void Start()
    {
        InitializeScreen();
                
        // Play and loading scenes take one screen-lock push, and any other scene drops it. Going
        // from Ingame to Battle keeps the single push, and going from Battle to World pops it.
        if (Application.loadedLevelName == "Intro" || Application.loadedLevelName == "Loading" || Application.loadedLevelName == "Ingame"
            || Application.loadedLevelName == "MoleGame" || Application.loadedLevelName == "Battle")
        {
            if (!sceneScreenLockPushed)
            {
                sceneScreenLockPushed = true;
                this.PushScreenLockPrevent();
            }
        }
        else if (sceneScreenLockPushed)
        {
            sceneScreenLockPushed = false;
            this.PopScreenLockPrevent();
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

#region OnApplicationMethods
    /// <summary>
    /// Local push state is updated on both pause and resume. Only a resume outside a purchase while
    /// in the World scene refetches World data and repositions the Menu child with it; errors are
    /// ignored.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
#region LocalPush
        LocalPushManager.UpdateLocalPush(pause);
#endregion

        if (!pause && !IsProcessIAP && ZenleTiaUtils.CurrentSceneIsWorld)
        {
            ApiRequest.World().Call(r => {
                var obj = transform.FindChild("Menu");
                if (obj)
                {
                    Menu m = obj.GetComponent<Menu>();
                    if (m)
                        m.SetPosition(r);
                }
            }, errorType => {
            });
        }
    }
#endregion

    /// <summary>
    /// Waits half a second, then sends the CreateHeart request with no result or error handling.
    /// </summary>
    private IEnumerator WaitResumeIngame()
    {
        yield return new WaitForSeconds(0.5f);

        var api = ApiRequest.CreateHeart();
        api.Call(null, null);
    }

    /// <summary>
    /// Shows the layer above the current stack without hiding anything and returns its
    /// DialogueWindowBase component.
    /// </summary>
    public DialogueWindowBase ShowDialogue(string prefabName)
    {
        return ShowLayer(prefabName, HidePrevLayerType.NONE, null).GetComponent<DialogueWindowBase>();
    }

	public WindowBase ShowPopup(PopupLayer.PopupType popupType, HidePrevLayerType hidePrevLayerType, string msg = "", UIWidget.Pivot pivot = UIWidget.Pivot.Center, System.Action okCallback = null, System.Action cancelCallback = null  )
	{
		//super pop up layer
		return ShowLayer ("PopupLayer", hidePrevLayerType, new object[] { msg, popupType, okCallback, cancelCallback, pivot });
	}

#region ShowLayer
    /// <summary>
    /// Returns null if the shown window is not a T or if the request was turned away.
    /// </summary>
    public T ShowLayer<T>(string name, HidePrevLayerType hidePrevLayerType = HidePrevLayerType.NONE, params object[] param) where T : WindowBase
    {
        return ShowLayer(name, hidePrevLayerType, param) as T;
    }

    // 레이어 표시 요청 - 이름으로 로딩 & setcurrentlayer호출
    public WindowBase ShowLayer(string name, HidePrevLayerType hidePrevLayerType = HidePrevLayerType.NONE, params object[] param)
    {
        name = AltLayer(name);
        return _ShowLayer(name, hidePrevLayerType, param);
    }

    // preload + 다시 Load하기 꺼려지므로 이런 구조 사용
    public void LoadLayer(string name)
    {
        GetLayer(AltLayer(name));
    }

    /// <summary>
    /// While onPlayAnim is set, nothing happens and null is returned. Otherwise the flag is set and
    /// the new window is pushed either right away or from the release callback of the last window
    /// hidden.
    /// </summary>
    WindowBase _ShowLayer(string name, HidePrevLayerType hidePrevLayerType, object[] param)
    {
        WindowBase showLayerActivated = null;
        if (onPlayAnim == false)
        {
            onPlayAnim = true;
            // NONE leaves the previous top in the history and only tells it through OnDeactivated
            // that it is now covered.
            if (hidePrevLayerType == HidePrevLayerType.NONE)
            {
                //히스토리을 숨긴다
                if (0 < layerManagerHistories.Count)
                {
                    prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
                    if (null != prevLayer)
                    {
                        if (prevLayer.OnDeactivated != null)
                            prevLayer.OnDeactivated();
                    }
                    
                }
                //새로운 팝업을 히스토리에 넣고 보여준다
                showLayerActivated = GetLayer(name);

                SetCurrentLayer(showLayerActivated, param);
            }
            else
            {
                if (layerManagerHistories.Count > 0)
                {
                    int hideLayerCount = 0;
                    if (hidePrevLayerType == HidePrevLayerType.ONE)
                    {
                        hideLayerCount = 1;
                    }
                    else if (hidePrevLayerType == HidePrevLayerType.TWO)
                    {
                        // TWO is capped at the stack size; ONE and ALL need no cap because the
                        // count is known to be at least one here.
                        hideLayerCount = Mathf.Min(2, layerManagerHistories.Count);
                    }
                    else
                    {
                        hideLayerCount = layerManagerHistories.Count;
                    }
                    // Pops hideLayerCount windows from the top; only the last one released builds
                    // the new layer, inside its release callback, so the new window appears after
                    // that close finishes. Asking for TWO with one window in history pops only
                    // that one.
                    while (hideLayerCount > 0)
                    {
                        prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
                        
                        // The entry is removed before Release starts, so the history already
                        // excludes it while it closes.
                        layerManagerHistories.Remove(prevLayer);

                        hideLayerCount--;
                        if (hideLayerCount == 0)
                        {
                            prevLayer.Release(()=>{
                                if ((null != prevLayer) && (prevLayer.OnDeactivated != null))
                                    prevLayer.OnDeactivated();

                                //새로운 팝업을 히스토리에 넣고 보여준다
                                showLayerActivated = GetLayer(name);
                                SetCurrentLayer(showLayerActivated, param);

                            });
                        }else{
                            prevLayer.Release(()=>{});
                        }
                    }
                }else{

                    //새로운 팝업을 히스토리에 넣고 보여준다
                    showLayerActivated = GetLayer(name);
                    SetCurrentLayer(showLayerActivated, param);
                }
            }

            // If any window in the stack is a front-top one, the menu goes to the UI sorting layer
            // just under the new window, otherwise to PopupTop just above it; for a panel depth of
            // 20 that is 15 or 25.
            if (menu != null)
            {
                if (HasFrontTop())
                {
                    menu.UpdateSortingOrder("UI", showLayerActivated.GetComponent<UIPanel>().depth - 5);
                }
                else
                {
                    menu.UpdateSortingOrder("PopupTop", showLayerActivated.GetComponent<UIPanel>().depth + 5);
                }
            }
        }
        return showLayerActivated;
    }

    /// <summary>
    /// Scans the whole history, not only the top, so one front-top window anywhere keeps the menu
    /// under the newest window.
    /// </summary>
    private bool HasFrontTop()
    {
        for (int i = 0; i < layerManagerHistories.Count; i++)
        {
            if (IsFrontTop(layerManagerHistories[i].name))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Layer names that should cover the menu; matching is by GameObject name, which GetLayer sets
    /// to the requested name.
    /// </summary>
    private bool IsFrontTop(string name)
    {
        switch (name)
        {
            case "PetShopLayer":
            case "TreasureMainLayer":
            case "BossStageInfoLayer":
            case "CommonRewardFullLayer":
            case "CumulativeAttendanceRewards_Layer":
            case "MoleGameInfoLayer":
            case "InviteConfirm_Layer":
            case "EventAlphabetLayer":
            case "EventPuzzleLayer":
            case "EventSpecialLayer":
            case "ConWorldSlotMachineLayer":
            case "SimpleTutorialLayer":
            case "WelcomeLayer":
            case "RewardWindow":
            case "PopupLayer":
            case "CollectFriendPowerLayer":
                return true;
            default:
                return false;
        }
    }


    // WindowBase 의 한 인스턴스가 히스토리에 두 번이상 존재하는 버그에 대한 문제해결 시도 
    void RemoveNullHistory(WindowBase layer)
    {
        // Removes an existing entry for the same instance so SetCurrentLayer can append it again
        // at the top, leaving no duplicate.
        if (!layer)
            return;

        int index = -1;
        for(int i=0; i < layerManagerHistories.Count; ++i)
        {
            if (layer == layerManagerHistories[i])
                index = i;
        }

        if (index != -1)
            layerManagerHistories.Remove(layer);
    }

    // 새로운 레이어를 history 에 추가하고 initailize 처리도 해줌
    private void SetCurrentLayer(WindowBase layer, object[] param)
    {
        if (!layer)
            return;

        // Moving an already listed window to the top: history A, C, B with C shown again becomes
        // A, B, C.
        RemoveNullHistory(layer);

        layerManagerHistories.Add(layer);
        //모든 히스토리를 반복하면서 깊이값을 팝업 숫자 만큼 증가시킨다
        int idx = 1;
        // Windows below get sorting indices 1, 2, ... in stack order and the new one gets the next
        // value, e.g. A=1, B=2, C=3.
        layerManagerHistories.ForEach(l =>  
        {
            if (l != layer)
                SingletonGameobject<PopupManager>.instance.SetLowerLayerSorting(l, idx++);
		});
        SingletonGameobject<PopupManager>.instance.SetTopLayerSorting(layer, idx++);

        // Touch is turned back on before Initialize, except during a purchase, where
        // EnableTouchScreen leaves it off.
        EnableTouchScreen();
        layer.Initialize(param);
    }

	WindowBase GetLayer (string name)
	{
		WindowBase ret = null;
        // An instance already under Layers with this name is reused instead of loading another
        // copy.
        Transform layerTrans = transform.FindChild("Layers/" + name);
        if (layerTrans != null)
        {
            ret = layerTrans.GetComponent<WindowBase>();
		} else {
            GameObject obj = null;
            // This popup comes from Resources and is returned as is, without the factory or the
            // name assignment used below.
            if (name == "UpdatePopupLayer")
            {
                obj = NGUITools.AddChild(layerParent, Resources.Load<GameObject>("Intro/Prefab/UpdatePopupLayer"));
                return obj.GetComponent<UpdatePopupLayer>();
            } else if( friendsPopupInfo.ContainsKey(name) ) {
                
                obj = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(friendsPopupInfo[name], name);
                Zentazo.Logger.Log( obj );
            }else{
                // Tries each scene's bundle, current scene first, and stops at the first one
                // holding the prefab; if none has it, null is returned.
                foreach (string sceneName in scenes)
                {
                    obj = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(sceneName, name);

                    if (obj != null)
                    {
                        break;
                    }
                }
            }

            if (obj != null)
            {
                obj = NGUITools.AddChild(layerParent, obj);
                // The name is set on the generated window so later lookups by name, such as
                // IsFrontTop and the Layers path, match the requested name.
                ret = LayerManagerFactory.GenerateLayerManager(name, obj);
                ret.name = name;
            }
        }
        return ret;
    }
#endregion

    /// <summary>
    /// Replacements applied by AltLayer on boss stages.
    /// </summary>
    private Dictionary<string, string> bossAlterLayerNames = new Dictionary<string, string>
    {
        {"StageInfo_Layer", "BossStageInfoLayer"},
        {"TimeOverLayer", "BossTimeOverLayer"}
    };

    private string AltLayer(string layerName)
    {
        // The current stage number, as a string, is the key into bossStages; e.g. stage 10 with a
        // "10" entry turns StageInfo_Layer into BossStageInfoLayer.
        bool isBoss = SharedData.instance.bossStages != null && SharedData.instance.bossStages.ContainsKey(SharedData.instance.stage.ToString());
        if (isBoss && bossAlterLayerNames.ContainsKey(layerName))
        {
            return bossAlterLayerNames[layerName];
        }
        return layerName;
    }

    #region HideLayer

    /// <summary>
    /// Pops the top window and runs action once its release callback fires, or right away when the
    /// stack is empty; requests while onPlayAnim is set are ignored, and action does not run.
    /// </summary>
    public void HideLayer(System.Action action = null)        // Popup 닫기(X 버튼 등)
	{
        if (onPlayAnim == false)
        {
            onPlayAnim = true;
            int layerIndex = layerManagerHistories.Count - 1;
            if (layerIndex >= 0)
            {
                currentLayer = layerManagerHistories[layerIndex];   // 닫을 팝업 프리팹 갖고 있기
                
                layerManagerHistories.Remove(currentLayer);
                currentLayer.Release(() =>
                {
                    // Only this callback clears onPlayAnim, so a new show or hide is turned away
                    // until the closing window finishes its release.
                    onPlayAnim = false;
                    if (layerManagerHistories.Count > 0)
                    {
                        layerIndex = layerManagerHistories.Count - 1;
                        if (layerIndex >= 0)
                        {
                            prevLayer = layerManagerHistories[layerManagerHistories.Count - 1];
                        }
                    }

                    if (action != null)
                    {
                        action();
                    }
                });
            }
            else
            {
                onPlayAnim = false;
                if (action != null)
                {
                    action();
                }
            }

            // The rest runs right away without waiting for the release: the new top gets the
            // sorting index equal to the stack size, the same value SetCurrentLayer gave it. With
            // three windows closing to two, the new top gets 2.
            Resources.UnloadUnusedAssets();
            {
                var topy = GetToppestLayer();
                
                SingletonGameobject<PopupManager>.instance.SetTopLayerSorting(topy, layerManagerHistories.Count);

                if (menu != null)
                {
                    if (HasFrontTop())
                    {
                        // With an empty stack the menu's sorting order is set to -1.
                        menu.UpdateSortingOrder("UI", topy != null ? topy.GetComponent<UIPanel>().depth - 5 : -1);
                    }
                    else
                    {
                        menu.UpdateSortingOrder("PopupTop", topy != null ? topy.GetComponent<UIPanel>().depth + 5 : -1);
                    }
                }
                // Tells the uncovered window it is in front again.
                if (null != topy && topy.OnActivatedFromBack != null)
                    topy.OnActivatedFromBack();
            }
        }

	}

    /// <summary>
    /// Returns the match nearest the bottom of the stack, or null.
    /// </summary>
    public T GetWindowBase<T>() where T : WindowBase
    {
        if (null != layerManagerHistories)
        {
            foreach (WindowBase windowBase in layerManagerHistories)
            {
                if (windowBase is T)
                {
                    return windowBase as T;
                }
            }
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Only in World and QuestWorld: stops and deactivates every playing particle system tagged
    /// WorldParticle and records each once.
    /// </summary>
    private void HideWorldParticles()
    {
        if (Application.loadedLevelName == "World" || Application.loadedLevelName == "QuestWorld")
        {
            GameObject[] wps = GameObject.FindGameObjectsWithTag("WorldParticle");

            foreach (GameObject wp in wps)
            {
                var windPS = wp.GetComponent<ParticleSystem>();
                if (windPS != null && windPS.isPlaying)
                {
                    if (!pausedParticles.Contains(windPS))
                    {
                        pausedParticles.Add(windPS);
                    }
                    windPS.Stop();
                    windPS.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Restarts only recorded systems that still exist, then forgets all of them.
    /// </summary>
    private void RestoreWorldParticles()
    {
        foreach (var windPS in pausedParticles)
        {
            if (windPS != null)
            {
                windPS.gameObject.SetActive(true);
                windPS.Play();
            }
        }
        pausedParticles.Clear();
    }


    
    public void ShowLoading()
    {
        if (loading != null)
            loading.SetActive(true);
    }
    public void HideLoading()
    {
        if (loading != null)
            loading.SetActive(false);
    }
    public bool LoadingEnabled
    {
        // True only when a loading object is assigned and active in the hierarchy.
        get { return loading && loading.activeInHierarchy; }
    }

    public void DisableTouchScreen ()
    {
        SetTouchActivate (false);
    }
    public void EnableTouchScreen ()
    {
        // During a purchase the request is ignored, so touch stays off until the purchase flag is
        // cleared and touch is enabled again.
        if (IsProcessIAP == false)
        {
            SetTouchActivate (true);
        }
    }
    public void SetTouchActivate (bool value)
    {
        // Sets NGUI's global flag, so it affects every UICamera, not just this scene's windows.
        UICamera.ignoreAllEvents = !value;
    }

    public WindowBase GetToppestLayer ()
    {
        if (layerManagerHistories.Count <= 0) {
            return null;
        }
        return layerManagerHistories [layerManagerHistories.Count-1];
    }
    
    /// <summary>
    /// Stores the target and the preload callback in SharedData for the next scene, blocks touch
    /// and starts the fade-out that loads the next scene.
    /// </summary>
    public void GoToScene(string sceneName, System.Action<System.Action> preloadApi = null)
    {
        // clear window's history
        layerManagerHistories.Clear();
        
        SharedData sharedData = AlwaysOnMonoBehaviour<SharedData>.instance;

        sharedData.preloadApi = preloadApi;
        sharedData.currentSceneName = Application.loadedLevelName;
        sharedData.nextSceneName = sceneName;

        DisableTouchScreen();

        DimFadeOut();
    }

    public void GoToPreviousScene(System.Action<System.Action> preloadApi = null)
    {
        // Goes back to the scene SharedData recorded as beforeWorldSceneName.
        GoToScene(((SharedData)AlwaysOnMonoBehaviour<SharedData>.instance).beforeWorldSceneName, preloadApi);
    }

#region isProcess
    /// <summary>
    /// While set, touch cannot be re-enabled and the World refresh on resume is skipped.
    /// </summary>
    public bool IsProcessIAP
    {
        get { return isProcessIAP; }
    }

    public void SetIsProcessIAP()
    {
        isProcessIAP = true;
    }

    public void SetIsNotProcessIAP()
    {
        isProcessIAP = false;
    }

    public void SetIsProcessLogin()
    {
        isProcessLogin = true;
    }
    public void SetIsNotProcessLogin()
    {
        isProcessLogin = false;
    }
#endregion
    // check exist layer
    public bool IsExistLayer()
	{
		if (layerManagerHistories.Count > 0) {
            return true;
        }
        return false;
    }

    public GameObject FindGameObject(string path)
    {
        // The path is relative to this object; returns null when nothing matches.
        Transform trans = transform.Find(path);
        Transform tmp = trans;
        
        return tmp ? tmp.gameObject : null;
    }
    
    public void ShakeScreen()
    {
        StartCoroutine(Shake());
    }

    /// <summary>
    /// Ping-pongs the UI camera between x -10 and 10 in 0.05 second legs, about four legs in 0.2
    /// seconds. Then it removes the tween and puts the camera back at the origin.
    /// </summary>
    IEnumerator Shake()
    {
        var tp = GameObject.Find("UI Root/Camera").AddComponent<TweenPosition>();
        tp.from = new Vector3(-10, 0, 0);
        tp.to = new Vector3(10, 0, 0);
        tp.style = UITweener.Style.PingPong;
        tp.duration = 0.05f;
        tp.PlayForward();
        yield return new WaitForSeconds(0.2f);
        Destroy(tp);
        GameObject.Find("UI Root/Camera").transform.localPosition = Vector3.zero;
        yield break;
    }
    
    #region Screen fade in/out
    /// <summary>
    /// WAIT holds the overlay at its current opacity until SetFadeModeToIn lets the fade-in
    /// continue.
    /// </summary>
    enum FADE_MODE
    {
        IN, OUT, WAIT
    }

    public bool Fading
    {
        get { return isFading; }
    }
    
    Texture2D fadeTexture = null;
    bool isFading = false;
    FADE_MODE fadeMode = FADE_MODE.OUT;
    float alpha;

    void DimFadeOut()
    {
        fadeMode = FADE_MODE.OUT;
        alpha = 0f;
        isFading = true;
    }

    void StartFadeIn()
    {
        fadeMode = FADE_MODE.IN;
        alpha = 1f;
        isFading = true;
    }

    /// <summary>
    /// Draws a 1x1 black texture stretched over the screen, with alpha as the overlay opacity, for
    /// as long as a fade is running.
    /// </summary>
    void OnGUI()
    {
        if (isFading)
        {
            if (fadeTexture == null)
            {
                fadeTexture = new Texture2D(1, 1);
                fadeTexture.SetPixel(0, 0, Color.black);
                fadeTexture.Apply();
            }

            GUI.color = new Color(1f, 1f, 1f, alpha);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), fadeTexture, ScaleMode.StretchToFill);

            if (fadeMode == FADE_MODE.OUT)
            {
                // Alpha rises by 2 per second of deltaTime on each call, so a fade-out from 0
                // takes about half a second.
                alpha = Mathf.Clamp01(alpha + (Time.deltaTime * 2f));
                if (alpha >= 1)
                {
                    // A missing or Intro target loads Intro directly and skips its animation; any
                    // other target goes through the Loading scene, with nextSceneName left in
                    // SharedData.
                    if (((SharedData)AlwaysOnMonoBehaviour<SharedData>.instance).nextSceneName == null
                        || ((SharedData)AlwaysOnMonoBehaviour<SharedData>.instance).nextSceneName.Equals("Intro"))
                    {
                        ((SharedData)AlwaysOnMonoBehaviour<SharedData>.instance).nextSceneName = null;
                        ((SharedData)AlwaysOnMonoBehaviour<SharedData>.instance).skipIntroAnimation = true;
                        Application.LoadLevel("Intro");
                    }
                    else
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
                    }
                }
            }
            else
            {
                if (fadeMode != FADE_MODE.WAIT)
                {
                    alpha = Mathf.Clamp01(alpha - (Time.deltaTime * 2f));
                }

                if (alpha <= 0f)
                {
                    // The fade-in ends once alpha reaches 0; a fade-out keeps isFading set until
                    // the scene changes.
                    isFading = false;
                }
            }
        }
    }

    public void SetFadeModeToWait()
    {
        fadeMode = FADE_MODE.WAIT;
    }

    public void SetFadeModeToIn()
    {
        fadeMode = FADE_MODE.IN;
    }
#endregion


    #region Screen Lock Prevent
    /// <summary>
    /// The counter lives in SharedData so pushes and pops from different scenes' managers add up.
    /// Only the 0 to 1 step cancels a pending revert started on this object and keeps the screen
    /// awake.
    /// </summary>
    public void PushScreenLockPrevent() {
        var shared = AlwaysOnMonoBehaviour<SharedData>.instance;
        if (++shared.screenLockPreventCount == 1) {
            if (AlwaysOnMonoBehaviour<SharedData>.instance.revertSleepTimeoutToSystemSettingPending) {
                StopCoroutine("RevertSleepTimeoutToSystemSetting");
                AlwaysOnMonoBehaviour<SharedData>.instance.revertSleepTimeoutToSystemSettingPending = false;
            }
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    /// <summary>
    /// Only the 1 to 0 step schedules the revert; the coroutine is started by name so
    /// PushScreenLockPrevent can stop it by name.
    /// </summary>
    public void PopScreenLockPrevent() {
        var shared = AlwaysOnMonoBehaviour<SharedData>.instance;
        if (--shared.screenLockPreventCount == 0) {
            AlwaysOnMonoBehaviour<SharedData>.instance.revertSleepTimeoutToSystemSettingPending = true;
            StartCoroutine("RevertSleepTimeoutToSystemSetting");
        }
    }
    
    public IEnumerator RevertSleepTimeoutToSystemSetting() {
        // Uses real time, so the 30 second wait is not affected by timeScale.
        var waitUntil = Time.realtimeSinceStartup + REVERT_SLEEP_TIMEOUT;
        while(Time.realtimeSinceStartup < waitUntil) {
            yield return null;
        }
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        AlwaysOnMonoBehaviour<SharedData>.instance.revertSleepTimeoutToSystemSettingPending = false;
    }
    #endregion
}
