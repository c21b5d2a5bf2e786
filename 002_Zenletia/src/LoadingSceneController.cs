/*
 * Runs the loading screen. It shows either a tip or, before going in-game, the player's equipped
 * pet and treasures. It then loads the next scene in the background and activates it only after a
 * minimum display time and, for world scenes, after the world request has answered. Tips come from
 * per-condition queues that RefreshTipQueue builds and saves per user. GetTipId takes one id at a
 * time from the front of a queue and saves the rest, so tips don't repeat until a queue is used
 * up. Start picks the view, sets the timer, and starts MoveScene either at once or after the
 * shared preload callback calls back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using I2.Loc;
using Zenletia.Support;
using Zenletia.Model;
using ZenleTia.Extensions;
using UnityEngine.SceneManagement;
using Zenletia.Common;
using Zentazo;


public class LoadingSceneController : MonoBehaviour {
    /// <summary>
    /// Minimum number of seconds the screen stays up. It is counted from Start and counted again
    /// once MoveScene starts loading.
    /// </summary>
    readonly float LOADING_TIME = 2;
    /// <summary>
    /// One condition-specific tip is shown after every two normal tips.
    /// </summary>
    readonly int EXPOSE_CONDITION_TIP_CYCLE = 2;
    readonly int NORMAL_TIP_COUNT = 19; // 일반 팁 갯수
    readonly int NEWBIE_TIP_COUNT = 4; // 신입 전용 팁 갯수
    readonly int VETERAN_TIP_COUNT= 2; // 고학년 전용 팁 갯수 
    readonly int BOSS_TIP_COUNT = 4; // 보스 전용 팁 갯수
    readonly int NEWBIE_CONDITION_STAGE = 30; // 이 스테이지까지 신입
    readonly int VETERAN_CONDITION_STAGE = 45; // 이 스테이지까지 고학년
    /// <summary>
    /// Ids drawn from a queue but never shown; GetTipId discards them and draws again.
    /// </summary>
    readonly List<string> exceptIdList = new List<string>() {
        "loading_n_8",
    };

    enum TipType
    {
        NORMAL,
        NEWBIE,
        VETERAN,
        BOSS
    };

    enum TipCondition
    {
        NEWBIE,
        VETERAN,
        MASTER,
        BOSS
    }

    /// <summary>
    /// Keyed by the player's condition. Each list is consumed from its front and saved after every
    /// draw.
    /// </summary>
    Dictionary<TipCondition, List<string>> tipIdQueue;

    public GameObject tip;
    public GameObject equipment;

    System.Action<System.Action> preloadApi = null;

    float waitUntilTime = 0;
    bool loadingStore = false;

    User user;
    Transform friendsInfoRoot;

    /// <summary>
    /// Builds numbered ids for each tip type, shuffles each list, fills the four condition queues
    /// from them, and saves the result under a key holding the user id.
    /// </summary>
    private void RefreshTipQueue()
    {
        Dictionary<TipType, List<string>> tipIds = new Dictionary<TipType, List<string>>();
        tipIds.Add(TipType.NORMAL, new List<string>());
        tipIds.Add(TipType.NEWBIE, new List<string>());
        tipIds.Add(TipType.VETERAN, new List<string>());
        tipIds.Add(TipType.BOSS, new List<string>());

        for (int i = 0; i < NORMAL_TIP_COUNT; ++i)
            tipIds[TipType.NORMAL].Add(string.Format("loading_n_{0}", (i + 1)));

        for (int i = 0; i < NEWBIE_TIP_COUNT; ++i)
            tipIds[TipType.NEWBIE].Add(string.Format("loading_f_{0}", (i + 1)));

        for (int i = 0; i < VETERAN_TIP_COUNT; ++i)
            tipIds[TipType.VETERAN].Add(string.Format("loading_m_{0}", (i + 1)));

        for (int i = 0; i < BOSS_TIP_COUNT; ++i)
            tipIds[TipType.BOSS].Add(string.Format("loading_b_{0}", (i + 1)));

        tipIds[TipType.NORMAL].ShuffleNotDuplicate();
        tipIds[TipType.NEWBIE].ShuffleNotDuplicate();
        tipIds[TipType.VETERAN].ShuffleNotDuplicate();
        tipIds[TipType.BOSS].ShuffleNotDuplicate();

        tipIdQueue = new Dictionary<TipCondition, List<string>>();

        tipIdQueue.Add(TipCondition.NEWBIE, new List<string>());
        int rcNewbie = NEWBIE_TIP_COUNT;
        int rcNormal = NORMAL_TIP_COUNT;
        // Runs 19 + 19/2 = 28 times. Every third slot (i = 2, 5, 8, ...) takes a newbie tip,
        // giving 9 newbie and 19 normal ids, so each normal tip appears once.
        for (int i = 0; i < NORMAL_TIP_COUNT + NORMAL_TIP_COUNT / EXPOSE_CONDITION_TIP_CYCLE; ++i)
        {
            if ((i + 1) % (EXPOSE_CONDITION_TIP_CYCLE + 1) == 0)
            {
                // Both counters walk backwards through their shuffled list and reset to the full
                // count when used up. The 9 newbie slots therefore take positions 4, 3, 2, 1, 4,
                // 3, 2, 1, 4 of the 4 newbie tips.
                if (rcNewbie <= 0) rcNewbie = NEWBIE_TIP_COUNT;
                tipIdQueue[TipCondition.NEWBIE].Add(tipIds[TipType.NEWBIE][rcNewbie-1]);
                --rcNewbie;
            }
            else
            {
                if (rcNormal <= 0) rcNormal = NORMAL_TIP_COUNT;
                tipIdQueue[TipCondition.NEWBIE].Add(tipIds[TipType.NORMAL][rcNormal-1]);
                --rcNormal;
            }
        }

        tipIdQueue.Add(TipCondition.VETERAN, new List<string>());
        int rcVeteran = VETERAN_TIP_COUNT;
        // Same interleaving for veterans. With only 2 veteran tips, those two alternate through
        // the 9 condition slots.
        rcNormal = NORMAL_TIP_COUNT;
        for (int i = 0; i < NORMAL_TIP_COUNT + NORMAL_TIP_COUNT / EXPOSE_CONDITION_TIP_CYCLE; ++i)
        {
            if ((i + 1) % (EXPOSE_CONDITION_TIP_CYCLE + 1) == 0)
            {
                if (rcVeteran <= 0) rcVeteran = VETERAN_TIP_COUNT;
                tipIdQueue[TipCondition.VETERAN].Add(tipIds[TipType.VETERAN][rcVeteran-1]);
                --rcVeteran;
            }
            else
            {
                if (rcNormal <= 0) rcNormal = NORMAL_TIP_COUNT;
                tipIdQueue[TipCondition.VETERAN].Add(tipIds[TipType.NORMAL][rcNormal-1]);
                --rcNormal;
            }
        }

        tipIdQueue.Add(TipCondition.MASTER, new List<string>());
        // The master queue holds every normal and veteran tip once, shuffled together, with no
        // newbie or boss tips.
        List<string> normalTips = new List<string>();
        normalTips.AddRange(tipIds[TipType.NORMAL]);
        normalTips.AddRange(tipIds[TipType.VETERAN]);
        normalTips.ShuffleNotDuplicate();
        for (int m = 0; m < normalTips.Count; ++m)
            tipIdQueue[TipCondition.MASTER].Add(normalTips[m]);

        tipIdQueue.Add(TipCondition.BOSS, new List<string>());
        // The boss queue is the shuffled boss tips in order.
        for (int b = 0; b < tipIds[TipType.BOSS].Count; ++b)
            tipIdQueue[TipCondition.BOSS].Add(tipIds[TipType.BOSS][b]);

        PrefsUtils.SetObject(string.Format("TipQueue_{0}", SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)), tipIdQueue);
    }

    void Start()
    {
        // A move to Ingame shows the equipment view; every other destination shows a tip.
        if(SharedData.instance.nextSceneName == "Ingame")
        {
            ShowEquipment();
            waitUntilTime = Time.time + LOADING_TIME;
        }
        else
        {
            ShowTip();
            waitUntilTime = Time.time + LOADING_TIME;
        }

        preloadApi = SharedData.instance.preloadApi;
        if (preloadApi != null)
        {
            // With a preload callback set, the scene move waits until that callback calls back.
            preloadApi(() =>
            {
                StartCoroutine("MoveScene");
            });
        }
        else
        {
            StartCoroutine("MoveScene");
        }
    }

    IEnumerator MoveScene()
    {
        // Marks the scene as reached, then waits each frame while waitLoadScene stays set.
        SharedData.instance.nextSceneLoaded = true;
        while (SharedData.instance.waitLoadScene)
            yield return null;

        // The timer restarts here, so the minimum time counts from when loading really begins,
        // after any wait above.
        waitUntilTime = Time.time + LOADING_TIME;

        // 중지된 결과 복구
        GameResultTemporaryStorage.RestoreResultData();

        SingletonGameobject<LoadData>.instance.UpdateTreasureBook(true);

        // 로컬라이징 파일 경로지정
        Localization.localizationHasBeenSet = false;
        // Localization will read its data from the "Localization" text asset in the "Data" bundle,
        // or get null if that asset can't be loaded.
        Localization.loadFunction = (string filename) =>
            {
                TextAsset locaizationJson = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "Localization");
                if (locaizationJson != null)
                    return locaizationJson.bytes;
                else
                    return null;
            };

        // World api 호출
        ApiRequest worldApi = null;
        // Clears the last result and error so the wait below ends only on this request's answer.
        SharedData.instance.worldApiErrorType = ApiErrorType.None;
        SharedData.instance.worldApiResultCache = null;
        switch(SharedData.instance.nextSceneName)
        {
            case "World":
                worldApi = ApiRequest.World();
                break;
            case "QuestWorld":
                worldApi = ApiRequest.QuestWorld();
                break;
        }

        if (worldApi != null)
        {
            worldApi.Call(result =>
            {
                SharedData.instance.worldApiResultCache = result;
            }, error =>
            {
                SharedData.instance.worldApiErrorType = error;
            });

            // With activation held back, Unity stops the async load at 0.9 progress until
            // activation is allowed.
            AsyncOperation ao = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SharedData.instance.nextSceneName);
            ao.allowSceneActivation = false;
            // Keeps waiting until all three are met: the load has reached 0.9, the minimum time
            // has passed, and the world request has produced either a result or an error.
            while (ao.progress < 0.9f || Time.time < waitUntilTime || (SharedData.instance.worldApiResultCache == null && SharedData.instance.worldApiErrorType == ApiErrorType.None))
            {
                yield return null;
            }

            SharedData.instance.nextSceneName = null;
            ao.allowSceneActivation = true;
        }
        else
        {
            // Other destinations wait only for the load progress and the timer.
            AsyncOperation op = Application.LoadLevelAsync(SharedData.instance.nextSceneName);
            op.allowSceneActivation = false;
            while (op.progress < 0.9f || Time.time < waitUntilTime)
            {
                yield return null;
            }

            SharedData.instance.nextSceneName = null;
            op.allowSceneActivation = true;
        }
    }

    void LoadCachedTipQueue()
    {
        // LitJson reads object keys as strings only: the saved queue is read by the conditions' names.
        Dictionary<string, List<string>> cached = PrefsUtils.GetObject<Dictionary<string, List<string>>>(string.Format("TipQueue_{0}", SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)));
        // Saved keys are condition names and are parsed back into TipCondition values. With no
        // saved data the queue is null and a fresh one is built.
        tipIdQueue = cached == null ? null : cached.ToDictionary(p => (TipCondition)Enum.Parse(typeof(TipCondition), p.Key), p => p.Value);
        if (tipIdQueue == null)
            RefreshTipQueue();
    }

    void ShowTip()
    {        
        LoadCachedTipQueue();

        string tipId = GetTipId();

        // The tip's picture is the prefab "Tip_<id>" in the LOADING bundle. If it is missing, an
        // error is logged and the description text is still set.
        GameObject tipPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(
            AssetBundleManager.ASSET_BUNDLES.LOADING, string.Format("Tip_{0}", tipId));

        if (tipPrefab != null)
        {
            GameObject tipObject = NGUITools.AddChild(tip, tipPrefab);
            tipObject.transform.localPosition = new Vector3(0, 380.0f, 0);
        }
        else
        {
            Zentazo.Logger.LogError("There is no tip prefab in AssetBundle");
        }

        tip.transform.Find("DescLabel").GetComponent<UILabel>().text = ScriptLocalization.Get(string.Format("Text.Loading.Tip.{0}", tipId));

        tip.SetActive(true);
        equipment.SetActive(false);
    }

    TipCondition GetTipCondition()
    {
        // Boss tips apply only when heading to World and the current stage is a key in bossStages.
        if (SharedData.instance.nextSceneName == "World" && SharedData.instance.bossStages != null)
        {
            if (SharedData.instance.bossStages.ContainsKey(SharedData.instance.stage.ToString()))
                return TipCondition.BOSS;
        }

        int stage = LineGameManager.instance.GetUser().activeStage;
        if (stage <= NEWBIE_CONDITION_STAGE) return TipCondition.NEWBIE;
        // Stages up to 30 get newbie tips, 31 to 45 get veteran tips, and higher stages get master
        // tips.
        if (stage > NEWBIE_CONDITION_STAGE && stage <= VETERAN_CONDITION_STAGE) return TipCondition.VETERAN;
        return TipCondition.MASTER;
    }

    private string GetTipId()
    {
        TipCondition tipCondition = GetTipCondition();

        // A missing or empty queue is rebuilt and the draw is retried. A rebuilt queue is never
        // empty, so the retry returns.
        if (tipIdQueue == null || !tipIdQueue.ContainsKey(tipCondition) || tipIdQueue[tipCondition].Count == 0)
        {
            RefreshTipQueue();
            return GetTipId();
        }

        string tipId = tipIdQueue[tipCondition][0];
        tipIdQueue[tipCondition].RemoveAt(0);
        // The queue is saved after each removal so the next loading screen carries on from the
        // next id.
        PrefsUtils.SetObject(string.Format("TipQueue_{0}", SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)), tipIdQueue);

        // The excepted id has already been removed and saved, so drawing again moves on past it.
        if (exceptIdList.Exists(m => m == tipId))
            return GetTipId();

        return tipId;
    }

    void ShowEquipment()
    {

        this.user = LineGameManager.instance.GetUser();

        this.friendsInfoRoot = this.transform.Find("Equipment/Friends");

        InitFriendsEquipment(this.user.GetEquipPet());
        InitTreasureEquipment(this.user.activeTreasures);

        tip.SetActive(false);
        equipment.SetActive(true);

        transform.FindChild("/UI Root/Loading/AnimateSprite").gameObject.SetActive(false);

        transform.FindChild("/UI Root/Loading").transform.SetLocalpositionY(475f);

        // A friend model is only shown when the equipped pet has a friend id; it is placed 360
        // units up inside Equipment.
        if (user != null && user.GetEquipPet() != null && !string.IsNullOrEmpty(user.GetEquipPet().friendId))
        {
            Friend friend = Friend.Create(user.GetEquipPet().friendId, transform.Find("Equipment").gameObject);
            if (friend)
            {
                friend.ChangePivotPoint(false);

                friend.transform.SetLocalpositionY(360f);
            }
        }
    }

    #region Equipment protected internal 

    protected internal class TreasureSlot : MonoBehaviour
    {
        /// <summary>
        /// A slot with a treasure id shows its texture, grade star, name and level. An empty slot
        /// shows the background for a usable slot, or the locked one when locked is true.
        /// </summary>
        public void Init(UserTreasure treasure, bool locked)
        {
            GameObject equipedTreasure = this.transform.Find("Equiped").gameObject;
            GameObject equipPossibleBgTreasure = this.transform.Find("EquipPossibleBgSprite").gameObject;
            GameObject equipImpossibleBgTreasure = this.transform.Find("EquipImpossibleBgSprite").gameObject;

            if (treasure != null && !string.IsNullOrEmpty(treasure.treasureId))
            {
                UITexture textureTreausre = equipedTreasure.transform.Find("TreasureTexture").GetComponent<UITexture>();
                UISprite spriteGradeStar = equipedTreasure.transform.Find("StarSprite").GetComponent<UISprite>();
                UILabel labelName = equipedTreasure.transform.Find("NameLabel").GetComponent<UILabel>();
                UILabel labelLevel = equipedTreasure.transform.Find("LevelLabel").GetComponent<UILabel>();

                textureTreausre.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.treasureId);
                spriteGradeStar.spriteName = TreasureInspector.instance.GetGradeSpriteName(TreasureInspector.instance.GetTreasureByID(treasure.treasureId).grade, true);
                spriteGradeStar.MakePixelPerfect();
                spriteGradeStar.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                labelName.text = TreasureInspector.instance.GetTreasureNameString(treasure.treasureId);
                labelLevel.text = treasure.level.ToString();

                equipedTreasure.SetActive(true);
                equipPossibleBgTreasure.SetActive(false);
                equipImpossibleBgTreasure.SetActive(false);
            }
            else
            {
                equipedTreasure.SetActive(false);
                equipPossibleBgTreasure.SetActive(locked == false);
                equipImpossibleBgTreasure.SetActive(locked);
            }
        }
    }

    #endregion

    #region Friends equipment

    void InitFriendsEquipment(UserPet userFriends)
    {
        if (this.friendsInfoRoot != null)
        {
            GameObject friendsTexture = this.friendsInfoRoot.Find("FriendsTexture").gameObject;
            UISprite spriteGradeStar = this.friendsInfoRoot.Find("p/StarSprite").GetComponent<UISprite>();
            UILabel nameLabel = this.friendsInfoRoot.Find("p/NameLabel").GetComponent<UILabel>();
            this.friendsInfoRoot.FindChild("p").GetComponent<CenterAlign>().RecenterOnUpdate = true;
            UILabel levelLabel = this.friendsInfoRoot.Find("LevelLabel").GetComponent<UILabel>();

            // Details are filled only for pets with known pet info. Without a pet, the texture and
            // star are hidden and both labels show "-".
            if (userFriends != null && userFriends.IsPet)
            {
                Pet pet = PetInspector.instance.GetPetInfo(userFriends.friendId, true);

                if (pet != null)
                {
                    spriteGradeStar.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
                    spriteGradeStar.MakePixelPerfect();
                    spriteGradeStar.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                    nameLabel.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
                    levelLabel.text = string.Format("LV.{0}", userFriends.level);
                }
            }
            else
            {
                //프렌즈 텍스쳐 끄기                
                friendsTexture.SetActive(false);

                //스타 끄기
                spriteGradeStar.enabled = false;

                nameLabel.text = "-";
                levelLabel.text = "-";
            }
        }
    }

    /// <summary>
    /// Fills three slots, adding a new TreasureSlot component on each call. Slot 1 is never locked;
    /// slots 2 and 3 are locked unless purchased. Slots past the end of the array, or all slots
    /// when it is null, get null.
    /// </summary>
    void InitTreasureEquipment(UserTreasure[] treasures)
    {
        for (int i = 0; i < 3; i++)
        {
            TreasureSlot treasureSlot = this.transform.Find(string.Format("Equipment/Treasure/TreasureSlot{0}", i + 1)).gameObject.AddComponent<TreasureSlot>();
            treasureSlot.Init(treasures != null && treasures.Length > i ? treasures[i] : default(UserTreasure),
                              (i == 1 && !user.secondTreasureSlotPurchased) || (i == 2 && !user.thirdTreasureSlotPurchased));
        }
    }
    #endregion
}
