/*
 * Builds and refreshes one world's map section: two background textures, a row of stage gates with
 * their overlays, the world gate, a cloud cover and a final-world panel. Init or UpdateInfo supply
 * the world data and per-stage lookups; each stage gate is then initialised and passed through a
 * fixed series of Show methods that lazily instantiate overlay prefabs and toggle them on or off.
 * Prefabs come from asset bundles once and are cached in private fields. Updates run in one call,
 * or through a coroutine that spreads the work over several frames. Most decisions read the
 * current user and the shared SharedData singleton, so both must be ready before any update.
 */
namespace Zenletia.World{
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Model;
using Support;
    public class WorldItem : MonoBehaviour{
        // image button
	    public UITexture bgTexture1;
	    public UITexture bgTexture2;
	    public WorldGate gate;
        public GameObject cloudObj;
        //stage data
        public GameObject stageObj;
        /// <summary>
        /// Matched by index to worldInfo.stages, so the array must hold at least as many gates as
        /// the world has stages; extra gates are hidden on each update.
        /// </summary>
        public StageGate[] stageGates;
        public WorldInfo worldInfo;
        public WorldInitializer worldInitializer;
        public WorldFallingEffect worldFallingEffect;
        /// <summary>
        /// Selects which cached prefab GetStagePrefab returns; STAGE_MASTER and STAGE_NPC resolve
        /// to the same prefab.
        /// </summary>
        private enum STAGE_PREFAB_TYPE {
            FRIEND_PROFILE, MYPROFILE, STAGE_GRADE, STAGE_MASTER, STAGE_NPC, STAGE_GIFT, LAST_WORLD, LAST_WORLD_BG
        }
        /// <summary>
        /// Lazily created last-world panel, kept and reused across updates and only deactivated
        /// when it does not apply.
        /// </summary>
        private GameObject lastWorld;
        /// <summary>
        /// Prefab cache: each field is loaded from its asset bundle on first request and reused for
        /// every later gate.
        /// </summary>
        private GameObject friendsPrefab;
        private GameObject myProfilePrefab;
        private GameObject specialGiftPrefab;
        private GameObject stageGradePrefab;
        private GameObject stageMasterPrefab;
        private GameObject stageNpcPrefab;
        private GameObject lastWorldPrefab;
        private GameObject lastWorldBgPrefab;
        private GameObject lastWorldBg;

        /// <summary>
        /// Entry point for a fresh world: takes the isInit path, so stage overlays are built in
        /// this same call, and always starts the background load.
        /// </summary>
        public void Init(WorldInfo worldInfo, WorldInitializer worldInitializer, int masterGiftStageNum, Dictionary<int, int> clearGradeDic, Dictionary<string, List<GameFriend>> friendLocationDic, int npcStageNum){
            this.worldInfo = worldInfo;
            this.worldInitializer = worldInitializer;
            stageObj.SetActive(true);
            UpdateInfo(worldInfo, masterGiftStageNum, clearGradeDic, friendLocationDic, npcStageNum, true, true);
        }

        /// <summary>
        /// Attaches a friend-profile overlay to every gate in advance; ShowFriendPorfile reuses it
        /// because it only instantiates when the gate's friendProfiles is still null.
        /// </summary>
        public void InitPrefab () {
            foreach (StageGate stageGate in stageGates){
                var friendProfiles = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.FRIEND_PROFILE));
                stageGate.friendProfiles = friendProfiles;
            }
        }

        /// <summary>
        /// isInit picks a synchronous rebuild, while false hands the same work to
        /// UpdateDetailInfoByCoroutine, which finishes over later frames, so callers must not
        /// expect overlays to be current on return.
        /// </summary>
        public void UpdateInfo(WorldInfo worldInfo, int masterGiftStageNum, Dictionary<int, int> clearGradeDic, Dictionary<string, List<GameFriend>> friendLocationDic, int npcStageNum, bool isInit, bool isLoadBgImage){
            this.worldInfo = worldInfo;
            if(isLoadBgImage){
                StartCoroutine(LoadBgImage());
            }
            if(isInit){
                UpdateDetailInfo(masterGiftStageNum, clearGradeDic, friendLocationDic, npcStageNum);        
            }else{
                StartCoroutine(UpdateDetailInfoByCoroutine(masterGiftStageNum, clearGradeDic, friendLocationDic, npcStageNum));
            }
        }

        /// <summary>
        /// Each world owns a pair of background images named "&lt;world num&gt;_&lt;order&gt;". For
        /// orderInSameWorld 1 the pair is 1 and 2; for orderInSameWorld 2 it is 3 and 4.
        /// </summary>
        public IEnumerator LoadBgImage(){
            var textureOrder = ((worldInfo.orderInSameWorld - 1) * 2) + 1;
            bgTexture1.mainTexture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>(AssetBundleManager.ASSET_BUNDLES.WORLD_BACKGROUND, worldInfo.num.ToString() + "_" + textureOrder.ToString());
            bgTexture1.MakePixelPerfect();
            // Depth falls by two per positionOrder, giving each world two slots: positionOrder 3
            // puts bgTexture1 at -6 and bgTexture2 at -7, so the first texture sits above the
            // second and worlds with higher positionOrder sit further back.
            bgTexture1.depth =  -2 * worldInfo.positionOrder;
			bgTexture1.transform.localPosition = new Vector3(0f, 5f, 0f);
			bgTexture1.transform.localScale = new Vector3(1.40625f, 1.40625f, 0f);
            // Waiting a frame splits the two bundle loads across frames instead of doing both at
            // once.
            yield return new WaitForEndOfFrame();
            bgTexture2.mainTexture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture>(AssetBundleManager.ASSET_BUNDLES.WORLD_BACKGROUND, worldInfo.num.ToString() + "_" + (textureOrder+1).ToString());
            bgTexture2.MakePixelPerfect();
			bgTexture2.depth = -2 * worldInfo.positionOrder - 1;
			bgTexture2.transform.localPosition = new Vector3(0f, 0f, 0f);
			bgTexture2.transform.localScale = new Vector3(1.40625f, 1.40625f, 0f);
        }

        /// <summary>
        /// The last-world panel is refreshed first, then each stage in order, then the unused
        /// gates, the world gate and the cloud.
        /// </summary>
        public void UpdateDetailInfo(int masterGiftStageNum, Dictionary<int, int> clearGradeDic, Dictionary<string, List<GameFriend>> friendLocationDic, int npcStageNum){
            ShowLastWorld();
            for(int i = 0; i < worldInfo.stages.Count ; i++){
                var stage = worldInfo.stages[i];
                // Throws if the world has more stages than the stageGates array holds.
                var stageGate = stageGates[i];
                var isMoveNext = !ZenleTiaUtils.IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage && !LineGameManager.instance.GetUser().lastStageInWorld; //이동중일때는 다음 스테이지의 gate를 보여주지 않는다.
                // A gate is hidden only when the player is moving to the next stage and this gate
                // is the user's active stage; every other gate is made visible.
                stageGate.gameObject.SetActive(!(isMoveNext && stage.num == LineGameManager.instance.GetUser().activeStage));
                // Init runs before the Show calls because each of them reads stageGate.stageNum.
                stageGate.Init(stage);
                ShowFriendPorfile(stageGate, friendLocationDic, false);
                ShowClearedGrade(stageGate, clearGradeDic);
                ShowMyProfile(stageGate);
                ShowSpecialGift(stageGate);
                // ShowMasterGift and ShowNpc must run before ShowFriend, which checks whether the
                // master or NPC overlays are active to decide if a friend pet may appear here.
                ShowMasterGift(stageGate, masterGiftStageNum);
                ShowNpc(stageGate, npcStageNum);
                ShowFriend(stageGate, friendLocationDic);
            }
            // Gates beyond the stage count are given stage number -999 and hidden, so leftovers
            // from a world with more stages do not stay on screen.
            for(int i = worldInfo.stages.Count; i < stageGates.Length ; i++){
                stageGates[i].stageNum = -999;
                stageGates[i].gameObject.SetActive(false);
            }
            // The world gate is shown and set up only when the world data reports one.
            if(worldInfo.HasGate()){
                gate.gameObject.SetActive(true);
                gate.Init(worldInitializer, worldInfo);
            }else{
                gate.gameObject.SetActive(false);
            }
            ShowCloud();
        }

        /// <summary>
        /// Same steps and order as UpdateDetailInfo, with frame waits in between; until it
        /// finishes, some gates still show their previous state.
        /// </summary>
        public IEnumerator UpdateDetailInfoByCoroutine(int masterGiftStageNum, Dictionary<int, int> clearGradeDic, Dictionary<string, List<GameFriend>> friendLocationDic, int npcStageNum){
            ShowLastWorld();
            yield return new WaitForEndOfFrame();
            var drawCount = 0; 
            for(int i = 0; i < worldInfo.stages.Count ; i++){
                var stage = worldInfo.stages[i];
                var stageGate = stageGates[i];
                var isMoveNext = !ZenleTiaUtils.IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage && !LineGameManager.instance.GetUser().lastStageInWorld;
                stageGate.gameObject.SetActive(!(isMoveNext && stage.num == LineGameManager.instance.GetUser().activeStage));
                stageGate.Init(stage);
                ShowFriendPorfile(stageGate, friendLocationDic, false);
                ShowClearedGrade(stageGate, clearGradeDic);
                ShowMyProfile(stageGate);
                ShowSpecialGift(stageGate);
                ShowMasterGift(stageGate, masterGiftStageNum);
                ShowNpc(stageGate, npcStageNum);
                ShowFriend(stageGate, friendLocationDic);
                // drawCount counts up to 3 before a wait, so the coroutine yields after the 4th,
                // 8th, 12th stage and so on, handling four gates per frame.
                if(drawCount > 2) {
                    yield return new WaitForEndOfFrame();
                    drawCount = 0;
                }else{
                    drawCount += 1;
                }
            }
            yield return new WaitForEndOfFrame();
            for(int i = worldInfo.stages.Count; i < stageGates.Length ; i++){
                stageGates[i].stageNum = -999;
                stageGates[i].gameObject.SetActive(false);
            }
            yield return new WaitForEndOfFrame();
            if(worldInfo.HasGate()){
                gate.gameObject.SetActive(true);
                gate.Init(worldInitializer, worldInfo);
            }else{
                gate.gameObject.SetActive(false);
            }
            yield return new WaitForEndOfFrame();
            ShowCloud();
        }

        /// <summary>
        /// Applies only when this is the final world and also the user's active world; otherwise an
        /// existing panel is just hidden.
        /// </summary>
        private void ShowLastWorld(){
            if(worldInfo.IsLastWorld() && LineGameManager.instance.GetUser().activeWorld == worldInfo.num) {
                if(lastWorld == null){
                    lastWorld = NGUITools.AddChild(gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.LAST_WORLD));
                    // Clicks on the panel's button are sent to the world initializer object, which
                    // must therefore exist when the panel is first created.
                    lastWorld.transform.FindChild("LastStage/Button").GetComponent<UIButtonMessage>().target = worldInitializer.gameObject;
                }
                if(lastWorld != null){
                    var clearLastWorld = false;
                    // clearLastWorld becomes true if any recorded grade differs from 3. For grades
                    // {10:3, 11:2} the button is shown; with all grades 3, or a null or empty
                    // dictionary, the description is shown instead.
                    if(AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic != null && AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic.Count > 0){
                        foreach(KeyValuePair<int, int> kv in AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic){
                            if (kv.Value != 3){
                                clearLastWorld = true;
                            }
                        }
                    }
                    lastWorld.transform.FindChild("LastStage/Button").gameObject.SetActive(clearLastWorld);
                    lastWorld.transform.FindChild("LastStage/Desc").gameObject.SetActive(!clearLastWorld);
                    // Placed 270 units above the world gate's y position.
                    lastWorld.transform.localPosition = new Vector3(0, (float)worldInfo.gatePosition.y + 270, 0);
                    lastWorld.SetActive(true);
                }
            }else{
                if(lastWorld != null){
                    lastWorld.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The cloud covers worlds past the user's progress: with activeWorld 2, world 3 is covered
        /// and worlds 1 and 2 are not.
        /// </summary>
        private void ShowCloud(){
            cloudObj.SetActive(LineGameManager.instance.GetUser().activeWorld < worldInfo.num);
        }

        /// <summary>
        /// masterLocation is a stage number; at most the gate with that number shows the master
        /// overlay and all others hide theirs.
        /// </summary>
        private void ShowMasterGift(StageGate stageGate, int masterLocation){
            if(stageGate.stageNum == masterLocation){
                if(stageGate.stageMaster == null){
                    stageGate.stageMaster = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.STAGE_MASTER));
                }
                stageGate.stageMaster.SetActive(true);
                // The balloon depth is raised to 420 only in the active world; it is not reset
                // when the world stops being active.
                if(worldInfo.num == LineGameManager.instance.GetUser().activeWorld){
                    stageGate.stageMaster.transform.FindChild("GiftBalloon").GetComponent<UISprite>().depth = 420;
                }
            }else{
                if(stageGate.stageMaster != null){
                    stageGate.stageMaster.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Created from the same StageMaster prefab as the master overlay, since GetStagePrefab
        /// maps STAGE_NPC there too.
        /// </summary>
        private void ShowNpc(StageGate stageGate, int npcLocation){
            if(stageGate.stageNum == npcLocation){
                if(stageGate.stageNpc == null){
                    stageGate.stageNpc = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.STAGE_NPC));
                }
                if(stageGate.stageNpc != null){
                    stageGate.stageNpc.SetActive(true);
                }
            }else{
                if(stageGate.stageNpc != null){
                    stageGate.stageNpc.SetActive(false);
                }
            }
        }

        private void ShowSpecialGift(StageGate stageGate){
            // Boss stages are looked up with a string key, while the clear, star-event and
            // special-gift dictionaries use the int stage number.
            var isBossStage = AlwaysOnMonoBehaviour<SharedData>.instance.bossStages != null
                && AlwaysOnMonoBehaviour<SharedData>.instance.bossStages.ContainsKey("" + stageGate.stageNum);
            var alreadCleared = AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic != null
                && AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic.ContainsKey(stageGate.stageNum);
            var isStarEvent = AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic != null
                && AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic.ContainsKey(stageGate.stageNum);
            var isSpecialGift = AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic != null
                && AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic.ContainsKey(stageGate.stageNum);
            // With none of the three conditions the overlay is hidden and nothing else changes.
            if(!isBossStage && !isStarEvent && !isSpecialGift){
                if(stageGate.specialGift != null){
                    stageGate.specialGift.SetActive(false);
                }
                return;
            }
            if(stageGate.specialGift == null){
                stageGate.specialGift = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.STAGE_GIFT));
            }
            stageGate.specialGift.SetActive(true);
            var user = LineGameManager.instance.GetUser();
			var isMoveNext = !ZenleTiaUtils.IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage && !LineGameManager.instance.GetUser().lastStageInWorld; //이동중일때는 다음 스테이지의 gift를 보여주지 않는다.
			// A boss stage always wins, even on the active stage, and is told whether it is
			// already cleared.
			if (isBossStage){ 
				stageGate.specialGift.GetComponent<StageSpecialGiftItem>().InitBoss(alreadCleared);
			} else if (!isMoveNext || stageGate.stageNum != user.activeStage - 1) {
				if (stageGate.stageNum != user.activeStage) {
					// A star event takes priority over a special gift when a stage has both.
					if (isStarEvent) {
						stageGate.specialGift.GetComponent<StageSpecialGiftItem>().InitStarEvent(stageGate.gameObject);
					} else if (isSpecialGift) {
						stageGate.specialGift.GetComponent<StageSpecialGiftItem>().InitSpecial(AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic[stageGate.stageNum], stageGate.GetOpenType(), worldInfo.num);
					}
				}
			}
        }

        /// <summary>
        /// friendLocationDic is keyed by the stage number as a string; isShowDefaultImage picks the
        /// default image over the friends' profiles, and UpdateDetailInfo always passes false.
        /// </summary>
        private void ShowFriendPorfile(StageGate stageGate, Dictionary<string, List<GameFriend>> friendLocationDic, bool isShowDefaultImage){
            // friend profile
            if(friendLocationDic.ContainsKey("" + stageGate.stageNum)){
                if(stageGate.friendProfiles == null){
                    stageGate.friendProfiles = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.FRIEND_PROFILE));
                }
                // Existing friend list entries on the gate are hidden before the overlay is filled
                // again.
                stageGate.HideFriendList();
                stageGate.friendProfiles.SetActive(true);
                stageGate.friendProfiles.GetComponent<FriendProfileItem>().Init(friendLocationDic["" + stageGate.stageNum], stageGate.stageNum);
                if(isShowDefaultImage){
                    stageGate.friendProfiles.GetComponent<FriendProfileItem>().ShowDefaultImage();
                }else{
                    stageGate.friendProfiles.GetComponent<FriendProfileItem>().ShowFriendProfile();
                }
            }else{
                if(stageGate.friendProfiles != null){
                    stageGate.friendProfiles.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The user's own profile marks the active stage, except in the finished state below.
        /// </summary>
        private void ShowMyProfile(StageGate stageGate){
            var user = LineGameManager.instance.GetUser();
			bool isLastWorld = worldInfo.num == user.activeWorld && worldInfo.IsLastWorld();
			// fin holds when the user is on the last stage of a world that is not the active final
			// world, the world gate is not yet open and that stage already has a clear grade; the
			// profile is then hidden even on the active stage.
			var fin = !isLastWorld && user.lastStageInWorld && !AlwaysOnMonoBehaviour<SharedData>.instance.isOpenGate && AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic != null && AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic.ContainsKey(user.activeStage);
			if (!fin && user.activeStage == stageGate.stageNum) {
                if(stageGate.myProfile == null){
                    stageGate.myProfile = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.MYPROFILE));
                }
                stageGate.myProfile.SetActive(true);
                stageGate.myProfile.GetComponent<MyProfileItem>().Init();
            }else{
                if(stageGate.myProfile != null){
                    stageGate.myProfile.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Chooses at most one pet per gate: the user's equipped pet on the active stage, or a
        /// random friend's pet on another stage with friends; with no pet id the attached pet is
        /// removed.
        /// </summary>
        private void ShowFriend(StageGate gate, Dictionary<string, List<GameFriend>> friendLocationDic){
            string friendId = null;
			string mid = null;
            var user = LineGameManager.instance.GetUser();

            if(user != null && gate.stageNum == user.activeStage){
                bool isLastWorld = worldInfo.num == user.activeWorld && worldInfo.IsLastWorld();
                var fin = !isLastWorld && user.lastStageInWorld && !AlwaysOnMonoBehaviour<SharedData>.instance.isOpenGate && AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic != null && AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic.ContainsKey(user.activeStage);
                if(!fin){
                    // Uses the same fin test as ShowMyProfile, so the own pet and profile
                    // disappear together.
                    var pet = user.GetEquipPet();
                    if(pet != null){
                        friendId = pet.friendId;
                    }
                }
            } else if(friendLocationDic.ContainsKey("" + gate.stageNum)) {
                var isMoveNext = !ZenleTiaUtils.IsConWorld() && AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage && !user.lastStageInWorld; //이동중일때는 다음 스테이지의 친구 펫을 보여주지 않는다.
                var isSpecialStage = (gate.stageNpc != null && gate.stageNpc.activeSelf)
                                        || (gate.stageMaster != null && gate.stageMaster.activeSelf)
                                        || (AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic != null && AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic.ContainsKey(gate.stageNum))
                                        || (AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic != null && AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialGiftDic.ContainsKey(gate.stageNum));
                // Friend pets are skipped on the stage just before the active one while moving,
                // and on any stage already showing an NPC, master, star event or special gift.
                if(!isMoveNext || gate.stageNum != user.activeStage - 1){
                    if(!isSpecialStage){
                        var friendLocation = friendLocationDic["" + gate.stageNum];
                        // Range with int arguments excludes the upper bound, so the index is from
                        // 0 to Count - 1; a new friend may be picked on every refresh.
                        var gameFriend = friendLocation[UnityEngine.Random.Range(0, friendLocation.Count)];
                        var petInfo = PetInspector.instance.GetPetInfo(gameFriend.friendId, false);
                        if(petInfo != null) friendId = petInfo.friendId;
						// mid is taken from the chosen friend even when no pet info is found, in
						// which case friendId stays null and the pet is removed below.
						mid = gameFriend.mid;
                    }
                }
            }

            // A pet id equal to the name of FRIEND_TYPE.NONE counts the same as no pet.
            if(!string.IsNullOrEmpty(friendId) && friendId != FRIEND_TYPE.NONE.ToString()){
                // The pet object is loaded and attached once per gate, then reused by later calls.
                if (!gate.attachedObject) {
                    GameObject friendsPet = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageFriendsPet");
                    if(friendsPet) {
                        gate.attachedObject = NGUITools.AddChild(gate.gameObject, friendsPet);
                        gate.attachedObject.AddComponent<StageFriendsPet>();
                    }
                }

                var friendsPetScript = gate.attachedObject.GetComponent<StageFriendsPet>();
                if (friendsPetScript) {
					friendsPetScript.SetFriend(friendId, mid);
                    // Clicking the pet sends ShowStage to the gate with this world's game object
                    // as argument; a gate without that method ignores it.
                    friendsPetScript.SetOnClick(() => {
                        gate.SendMessage("ShowStage", gameObject, SendMessageOptions.DontRequireReceiver);
                    });
                }
            }else{
                if(gate.attachedObject) {
                    var friendsPetScript = gate.attachedObject.GetComponent<StageFriendsPet>();
                    if(friendsPetScript) {
                        friendsPetScript.RemoveFriend();
                    }
                }
            }
        }

        /// <summary>
        /// Grades are looked up by int stage number; the value is passed to SetGrade before the
        /// overlay is made visible.
        /// </summary>
        private void ShowClearedGrade(StageGate stageGate, Dictionary<int, int> clearGradeDic){
            if(clearGradeDic.ContainsKey(stageGate.stageNum)){
                if(stageGate.grades == null){
                    stageGate.grades = NGUITools.AddChild(stageGate.gameObject, GetStagePrefab(STAGE_PREFAB_TYPE.STAGE_GRADE));
                }
                stageGate.SetGrade(clearGradeDic[stageGate.stageNum]);
                stageGate.grades.SetActive(true);
            }else{
                if(stageGate.grades != null){
                    stageGate.grades.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each type loads its prefab on first use and returns the cached instance after that; a
        /// type with no branch returns null.
        /// </summary>
        private GameObject GetStagePrefab(STAGE_PREFAB_TYPE type){
            if(type == STAGE_PREFAB_TYPE.FRIEND_PROFILE){
                if(friendsPrefab == null){
                    friendsPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "FriendProfile");
                }
                return friendsPrefab;
            }else if(type == STAGE_PREFAB_TYPE.MYPROFILE){
                if(myProfilePrefab == null){
                    myProfilePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "MyProfile");
                }
                return myProfilePrefab;
            }else if(type == STAGE_PREFAB_TYPE.STAGE_GIFT){
                if(specialGiftPrefab == null){
                    specialGiftPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageSpecialGift");
                }
                return specialGiftPrefab;
            }else if(type == STAGE_PREFAB_TYPE.STAGE_GRADE){
                if(stageGradePrefab == null){
                    stageGradePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageGrade");
                }
                return stageGradePrefab;
            }else if(type == STAGE_PREFAB_TYPE.STAGE_MASTER || type == STAGE_PREFAB_TYPE.STAGE_NPC){
                if(stageMasterPrefab == null){
                    stageMasterPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageMaster");
                }
                return stageMasterPrefab;
            }else if(type == STAGE_PREFAB_TYPE.LAST_WORLD){
                if(lastWorldPrefab == null){
                    // Unlike the other overlays, these come from the "World" bundle by name rather
                    // than the WORLD_UI enum entry.
                    lastWorldPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "LastWorld");
                }
                return lastWorldPrefab;
            }else if(type == STAGE_PREFAB_TYPE.LAST_WORLD_BG){
                if(lastWorldBgPrefab == null){
                    lastWorldBgPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "LastWorldBg");
                }
                return lastWorldBgPrefab;
            }
            return null;
        }

        /// <summary>
        /// Comparison for sorting worlds by descending positionOrder: item1 at 5 and item2 at 3
        /// gives -1, so item1 comes first; equal orders give 0.
        /// </summary>
        public static int Order(WorldItem item1, WorldItem item2) {
			if (item1.worldInfo.positionOrder > item2.worldInfo.positionOrder) {
				return -1;
			} else if (item1.worldInfo.positionOrder == item2.worldInfo.positionOrder) {
				return 0;
			}
			return 1;
		}

        /// <summary>
        /// Must be started as a coroutine; touch input stays disabled until the gate's open
        /// animation finishes.
        /// </summary>
        public IEnumerator OpenWorld(){
            SceneManager.instance.DisableTouchScreen();
            yield return StartCoroutine(gate.ChangeGateMode(GATE_MODE.OPEN, gate.gameObject));
            // Marks the world's last stage gate as cleared after the gate opens; requires at least
            // one stage.
            stageGates[worldInfo.stages.Count - 1].Init(STAGE_OPEN_TYPE.CLEARED, worldInfo.stages[worldInfo.stages.Count - 1].num);
            // Clearing the move-next flag lets the gates, gifts and pets it was hiding show on the
            // next update.
            AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage = false;
            SceneManager.instance.EnableTouchScreen();
        }

        public IEnumerator EnableGate(){
            yield return StartCoroutine(gate.ChangeGateMode(GATE_MODE.LOCK_ENABLE, gate.gameObject));
        }

        /// <summary>
        /// Only hides for now; the next ShowCloud, run on every detail update, sets the cloud again
        /// from the user's progress.
        /// </summary>
        public void HideCloud(){
            cloudObj.SetActive(false);
        }

        /// <summary>
        /// The falling effect is optional; when set, it takes the type currently stored in
        /// SharedData.
        /// </summary>
        public void SetWorldFallingEffect () {
            if(worldFallingEffect != null) {
                worldFallingEffect.SetFallingEffect(AlwaysOnMonoBehaviour<SharedData>.instance.globalWorldFallingEffectType);
            }
        }

    }
}
