/*
 * Builds and shows a quest world stage panel as a lazily created singleton, loaded from the
 * QUESTWORLD asset bundle and placed beside the scene's topmost layer. InitAndShow resolves the
 * child widgets, lifts every panel of this object above the caller's layer, and fills the content
 * once. The content covers remaining time, the equipped pet, the reward shown for the reward type,
 * and the cleared state, all read from SharedData. Later calls only re-show the panel. Hide
 * deactivates the content, while Close destroys the object and clears the singleton so the next
 * access loads a fresh copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestWorldStageInfo : MonoBehaviour
{
    private static QuestWorldStageInfo _instance = null;
    public static QuestWorldStageInfo instance
    {
        get
        {
            if (_instance == null)
            {
                // The prefab is loaded again each time the accessor runs with no live instance,
                // for example after Close.
                GameObject questWorldStageInfoPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.QUESTWORLD, "QuestWorldStageInfo");
                // The prefab and the topmost layer must both exist; otherwise the error is logged
                // and callers get null, so every caller must handle a null instance.
                if (questWorldStageInfoPrefab != null && SceneManager.instance.GetToppestLayer() != null)
                {
                    // Parented to the topmost layer's parent, so the panel becomes a sibling of
                    // that layer rather than its child.
                    var go = NGUITools.AddChild(SceneManager.instance.GetToppestLayer().transform.parent.gameObject, questWorldStageInfoPrefab);
                    _instance = go.GetComponent<QuestWorldStageInfo>();
                    return _instance;
                }
                else
                {
                    Zentazo.Logger.LogError("There is no QuestWorldStageInfo in bundle");
                    return null;
                }
            }
            else
            {
                return _instance;
            }
        }
    }

    /// <summary>
    /// Both Friend objects are created once and reused, because InitAndShow only creates one while
    /// its field is null.
    /// </summary>
    private Friend myFriend;
    private Friend rewardFriend;

    private UISprite bg;
    private GameObject contentObj;
    private GameObject myFriendObj;
    private GameObject myFriendTalk;
    private GameObject friendsObj;
    private GameObject friendRewardObj;
    private GameObject friendFenceObj;
    private GameObject itemObj;
    private GameObject rewardBoxObj;
    private UISprite rewardBoxIcon;
    private GameObject rewardTreasureObj;
    private UITexture rewardTreasureTexture;
    private UILabel rewardTreasureMessage;
    private GameObject rewardTreasureEffect;
    private GameObject completeObj;
    private UILabel remainTime;

    /// <summary>
    /// Once true, later InitAndShow calls skip all content setup and only refresh references,
    /// depths and visibility.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// The depth offset applied by the last RefreshPanelDepth call, kept so the next call can
    /// remove it before adding a new one.
    /// </summary>
    private int addedDepth = 0;

    /// <summary>
    /// Resolves every widget by a fixed hierarchy path. Transform.Find returns null for a missing
    /// path, so reading gameObject or calling GetComponent on it throws, and the prefab must
    /// contain all these children.
    /// </summary>
    private void InitRef()
    {
        bg = transform.Find("Bg").GetComponent<UISprite>();
        contentObj = transform.Find("Content").gameObject;
        myFriendObj = contentObj.transform.Find("MyFriends").gameObject;
        myFriendTalk = contentObj.transform.Find("MyFriends/Talk").gameObject;
        friendsObj = contentObj.transform.Find("Friends").gameObject;
        friendRewardObj = contentObj.transform.Find("Friends/RewardFriends").gameObject;
        friendFenceObj = contentObj.transform.Find("Friends/Fence").gameObject;
        itemObj = contentObj.transform.Find("Item").gameObject;
        rewardBoxObj = contentObj.transform.Find("Item/Top/RewardBox").gameObject;
        rewardBoxIcon = contentObj.transform.Find("Item/Top/RewardBox/BoxIcon").GetComponent<UISprite>();
        rewardTreasureObj = contentObj.transform.Find("Item/Top/RewardTreasure").gameObject;
        rewardTreasureTexture = contentObj.transform.Find("Item/Top/RewardTreasure/Texture").GetComponent<UITexture>();
        rewardTreasureMessage = contentObj.transform.Find("Item/Top/RewardTreasure/Info/Text").GetComponent<UILabel>();
        rewardTreasureEffect = contentObj.transform.Find("Item/TreasureEffect").gameObject;
        completeObj = contentObj.transform.Find("Completed").gameObject;
        remainTime = contentObj.transform.FindChild("RemainTime").GetComponent<UILabel>();
    }

    public void InitAndShow(UIPanel currentLayerPanel)
    {
        // References are resolved on every call, and before the depth refresh and content setup
        // that use them.
        this.InitRef();
        this.RefreshPanelDepth(currentLayerPanel);
        
        if (!initialized)
        {
            this.transform.localPosition = new Vector3(0f, -1080f, 0f);

            // 남은 일수/시간
            {
                // Integer division splits the remaining seconds: 190000 s gives 2 days, and the
                // 17200 s left give 4 hours, shown through the LeftTime1 format.
                int remainDay = AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRemainSeconds / 86400;
                if (remainDay > 0)
                {
                    int remainHour = (AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRemainSeconds - remainDay * 86400) / 3600;
                    this.remainTime.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), remainDay, remainHour);
                }
                else
                {
                    // Under one day the time is shown as hours and minutes: 5000 s gives 1 hour,
                    // and the 1400 s left give 23 minutes.
                    int remainHour = AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRemainSeconds / 3600;
                    int remainMin = (AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRemainSeconds - remainHour * 3600) / 60;
                    this.remainTime.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), remainHour, remainMin);
                }
            }

            // 펫
            Zenletia.Model.UserPet petData = Zenletia.Support.LineGameManager.instance.GetUser().GetEquipPet();
            // A pet is only shown when one is equipped and its friendId is not empty.
            bool existsPet = petData != null && petData.friendId != string.Empty;
            if (existsPet)
            {
                // The friend is only created when the field is still null, so a Friend built
                // earlier is kept.
                if (this.myFriend == null)
                {
                    this.myFriend = Friend.Create(petData.friendId, myFriendObj, null);
                }
                if (this.myFriend != null)
                {
                    this.myFriend.Scale = 0.7f;
                    this.myFriend.SetSortingLayer(currentLayerPanel.sortingLayerName);
                    // The friend is drawn two steps above the layer panel's sorting order, in the
                    // same sorting layer.
                    this.myFriend.SetSortingOrder(currentLayerPanel.sortingOrder + 2);
                    // The first action plays after 1 s, and DoMyFriend then reschedules itself
                    // every 3 s.
                    this.Invoke("DoMyFriend", 1f);
                }
            }

            // 보상 타입별 보여주기
            bool rewardTypeFriend = (AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRewardType == Zenletia.Model.QuestRewardType.FRIEND);
            bool rewardTypeTreasure = (AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRewardType == Zenletia.Model.QuestRewardType.TREASURE);
            // The FRIEND reward uses the first minimap background, and every other reward type
            // uses the second.
            this.bg.spriteName = rewardTypeFriend ? "quest_world_minimap_1" : "quest_world_minimap_2";
            this.bg.MakePixelPerfect();
            // The Friends section is shown only for a FRIEND reward, and the Item section covers
            // treasure and box rewards. The talk bubble of the player's pet is shown only when the
            // reward is not a friend.
            this.friendsObj.SetActive(rewardTypeFriend);
            this.itemObj.SetActive(!rewardTypeFriend);
            this.myFriendTalk.SetActive(!rewardTypeFriend);

            // 완료 여부
            bool clear = AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.clearQuestWorld;
            this.completeObj.SetActive(clear);
            // The player's pet is hidden once the quest world is cleared, or when no pet is
            // equipped.
            this.myFriendObj.SetActive(!clear && existsPet);

            // 보상 연출
            if (rewardTypeFriend)
            {
                // After a clear, the fence and the reward friend are hidden, so no reward friend
                // is created or drawn.
                this.friendFenceObj.SetActive(!clear);
                this.friendRewardObj.SetActive(!clear);
                if (!clear)
                {
                    if (this.rewardFriend == null)
                    {
                        this.rewardFriend = Friend.Create(AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldClearFriendsId, friendRewardObj, null);
                    }
                    if (this.rewardFriend != null)
                    {
                        this.rewardFriend.Scale = 0.7f;
                        this.rewardFriend.SetSortingLayer(currentLayerPanel.sortingLayerName);
                        this.rewardFriend.SetSortingOrder(currentLayerPanel.sortingOrder + 2);
                    }
                    // The Talk child is looked up under the reward friend's root each time this
                    // branch runs.
                    this.friendRewardObj.transform.Find("Talk").gameObject.SetActive(true);
                }
            }
            else if (rewardTypeTreasure)
            {
                string treasureCode = AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldClearTreasureId;
                this.rewardTreasureObj.SetActive(!clear);
                this.rewardTreasureEffect.SetActive(!clear);
                if (!clear)
                {
                    // After MakePixelPerfect sizes the texture to its native size, it is halved in
                    // x and y.
                    this.rewardTreasureTexture.mainTexture = TreasureInspector.instance.GetTextureLarge(treasureCode);
                    this.rewardTreasureTexture.MakePixelPerfect();
                    this.rewardTreasureTexture.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                    this.rewardTreasureMessage.text = AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldClearTreasureMessage;
                }
            }
            else
            {
                // Every reward type other than FRIEND and TREASURE is shown as a box, with an icon
                // chosen by the reward type.
                this.rewardBoxObj.SetActive(!clear);
                if (!clear)
                {
                    this.rewardBoxIcon.spriteName = Zenletia.Support.ZenleTiaUtils.GetBoxSpriteName(AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.questWorldRewardType);
                    this.rewardBoxIcon.MakePixelPerfect();
                }
            }

            // This is set only at the end, so the block above runs once per instance.
            this.initialized = true;
        }

        // These run on every call, so a panel hidden by Hide is shown again by InitAndShow even
        // after initialization.
        this.contentObj.SetActive(true);
        this.gameObject.SetActive(true);
        this.GetComponent<UIPanel>().enabled = true;
    }

    /// <summary>
    /// Makes the player's pet act, then schedules itself again 3 s later, whether or not myFriend
    /// exists.
    /// </summary>
    private void DoMyFriend()
    {
        if (myFriend != null)
        {
            myFriend.DoAction(0f);
        }
        this.Invoke("DoMyFriend", 3f);
    }

    /// <summary>
    /// Takes the highest depth among all panels under the given panel, inactive ones and the panel
    /// itself included, and shifts every panel of this object by that amount. The previous offset
    /// is removed first, so repeated calls don't stack. For example, children at 0..3 under a layer
    /// whose highest depth is 5 become 5..8. A later call where the highest depth is 10 turns them
    /// into 10..13.
    /// </summary>
    public void RefreshPanelDepth(UIPanel currentLayerBasePanel)
    {
        List<UIPanel> panels = new List<UIPanel>();
        // The running maximum starts at 0, so negative depths never produce a negative offset.
        int currentDepth = 0;
        currentLayerBasePanel.GetComponentsInChildren<UIPanel>(true, panels);
        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].depth > currentDepth)
            {
                currentDepth = panels[i].depth;
            }
        }

        // Qwso depth초기화
        UIPanel[] qsoPanels = this.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel pn in qsoPanels)
        {
            pn.depth -= addedDepth;  // 최초 QWPanel depth로부터 현재 QWPanel이 포함한 자녀수만큼 소거
            pn.depth += currentDepth;
        }
        // Stored so that the next call can subtract exactly what this one added.
        addedDepth = currentDepth;
    }

    public void Hide()
    {
        this.contentObj.SetActive(false);
    }

    /// <summary>
    /// The static reference is cleared as well as the object destroyed, so the next instance access
    /// rebuilds the panel.
    /// </summary>
    public void Close()
    {
        _instance = null;
        Object.Destroy(this.gameObject);
    }
}
