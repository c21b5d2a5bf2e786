/*
 * Presents a friend obtained as a reward inside a RewardWindow, either as a new acquisition or as
 * a level-up of one already owned. Initialize resolves the friend id, builds the characters,
 * labels and skill lists through ShowFriend, and sets sorting orders. Show then runs as a
 * coroutine that starts a Spine animation. Spine_Event reacts to that animation's named events: it
 * reveals UI pieces, loops a section, and sets characterMoving, the flag Show polls to pace each
 * step of the upgrade sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenletia.World;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Event;

public class Reward_Friend : MonoBehaviour, IRewardObject
{
    UISprite friendsGrade;
    UILabel friendsName;

    GameObject friendMain;
    UILabel friendsLevel;

    GameObject friendUpgrade;
    UILabel friendLevelUpgrade;

    GameObject skillTotalObj, skillObj;
    GameObject skillTotalObj2, skillObj2;

    /// <summary>
    /// There are four slots per list. skillInfoList is initialized with level - 1 and shown first.
    /// skillInfoList2 uses InitNormalSkill without a level and replaces the first list on the
    /// level-up event.
    /// </summary>
    FriendSkillInfo[] skillInfoList = new FriendSkillInfo[4];
    FriendSkillInfo[] skillInfoList2 = new FriendSkillInfo[4];

    Friend friendObject;
    string friendsId;
    Pet petInfo;
    RewardWindow rewardWindow;

    /// <summary>
    /// Set true only by the "character_moving" Spine event. Show resets it to false before every
    /// wait, so each wait needs a fresh event.
    /// </summary>
    bool characterMoving = false;
    /// <summary>
    /// Time of the "loop_start" event; "loop_end" rewinds the track to it so the segment between
    /// them repeats.
    /// </summary>
    float loopStart;

    /// <summary>
    /// Accepts a FriendModel or a string id. Any other type, or an empty id, destroys this object
    /// and returns null. Must run before Show, which relies on friendsId, petInfo and the
    /// references found here.
    /// </summary>
    public IRewardObject Initialize(RewardWindow rewardWindow, object reward)
    {
        this.rewardWindow = rewardWindow;

        if (reward is FriendModel)
        {
            FriendModel tempModel = reward as FriendModel;

            if (tempModel != null && !string.IsNullOrEmpty(tempModel.id))
            {
                friendsId = tempModel.id;
            }
        }
        else if (reward is string)
        {
            string tempId = (string)reward;

            if (!string.IsNullOrEmpty(tempId))
                friendsId = tempId;
        }

        if (string.IsNullOrEmpty(friendsId))
        {
            UnityEngine.Object.Destroy(gameObject);
            return null;
        }

        ShowFriend();

        // Fetched after ShowFriend; Show reads its grade to pick the acquisition sound.
        petInfo = PetInspector.instance.GetPetInfo(friendsId);

        PopupManager.SetSortingLayer(gameObject, rewardWindow.SortingLayerName, rewardWindow.SortingOrderMax, rewardWindow.DepthMax);
        // The body spine is drawn at the window's lowest order, and the combine effect 100 above
        // its highest, so the merge effect covers everything else.
        transform.FindChild("mainFriend/spine").GetComponent<Renderer>().sortingOrder = rewardWindow.SortingOrderMin;
        transform.FindChild("mainFriend/spine_combine").GetComponent<Renderer>().sortingOrder = rewardWindow.SortingOrderMax + 100;

        return this;
    }

    /// <summary>
    /// Hide and Destroy both remove the object at once; the check skips objects Unity has already
    /// destroyed.
    /// </summary>
    public void Hide()
    {
        if (gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public void Destroy()
    {
        if (gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Must follow a successful Initialize. The buttons stay hidden until the whole sequence ends.
    /// </summary>
    public IEnumerator Show()
    {
        gameObject.SetActive(true);

        rewardWindow.ShowButtons(RewardWindow.RewardWindowButton.None);

        // The friend counts as new when it isn't owned or its level is 1 or lower. At level 3 it
        // takes the upgrade path, which shows GetLevel - 1 as the old level and GetLevel as the
        // new one.
        bool isNew = !PetInspector.instance.HasPet(friendsId) || !(PetInspector.instance.GetLevel(friendsId) > 1);

        if (petInfo.grade == FRIEND_GRADE.FOUR || petInfo.grade == FRIEND_GRADE.FIVE)
            SoundManager.instance.PlaySound("se_gacha_acquire2");
        else
            SoundManager.instance.PlaySound("se_gacha_acquire1");

        Spine.Unity.SkeletonAnimation spine = transform.FindChild("mainFriend/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
        // The animation state can be null until the SkeletonAnimation initializes, so this waits
        // frame by frame.
        while (spine.state == null)
        {
            yield return null;
        }

        // Subscribing before SetAnimation ensures events from the start of the animation reach
        // Spine_Event.
        spine.state.Event += Spine_Event;
        spine.state.SetAnimation(0, isNew ? "new" : "upgrade", false);

        friendMain.SetActive(true);
        friendMain.GetComponent<TweenScale>().Play(true);

        yield return null;

        // The upgrade path waits three times for "character_moving". The first wait brings in the
        // second copy, the second releases the springs to the tweens, and the third starts the
        // merge.
        if (!isNew)
        {
            SoundManager.instance.PlaySound("se_friends_upgrade");
            characterMoving = false;
            while (!characterMoving)
            {
                yield return null;
            }

            GameObject left = friendMain.transform.parent.gameObject;
            GameObject right = friendUpgrade.transform.parent.gameObject;

            friendUpgrade.SetActive(true);
            friendLevelUpgrade.gameObject.SetActive(true);

            // Springs pull the two parents to x = -140 and x = 140 at y = 143. They are destroyed
            // after the next event so the TweenPosition components can take over.
            SpringPosition s1 = SpringPosition.Begin(left, new Vector3(-140, 143), 18f);
            SpringPosition s2 = SpringPosition.Begin(right, new Vector3(140, 143), 18f);

            characterMoving = false;
            while (!characterMoving)
            {
                yield return null;
            }

            UnityEngine.Object.Destroy(s1);
            UnityEngine.Object.Destroy(s2);

            left.GetComponent<TweenPosition>().Play(true);
            right.GetComponent<TweenPosition>().Play(true);

            yield return new WaitForSeconds(0.4f);

            characterMoving = false;
            while (!characterMoving)
            {
                yield return null;
            }

            Spine.Unity.SkeletonAnimation spineCombine = transform.FindChild("mainFriend/spine_combine").GetComponent<Spine.Unity.SkeletonAnimation>();
            spineCombine.state.SetAnimation(0, "upgrade_combine", false);

            // The old-level copy is removed as the two merge. The level label is hidden and
            // updated to the new level; the level-up event shows it again.
            UnityEngine.Object.Destroy(right);

            friendsLevel.gameObject.SetActive(false);
            friendsLevel.text = "LV." + PetInspector.instance.GetLevel(friendsId);

            yield return new WaitForSeconds(0.2f);

            transform.FindChild("particle_upgrade").gameObject.SetActive(true);
            friendMain.GetComponent<TweenPosition>().Play(true);
        }

        // Both paths end with the buttons at -494 offering Ok and RetryPetSpin.
        rewardWindow.SetButtonPosition(-494);
        rewardWindow.ShowButtons(RewardWindow.RewardWindowButton.Ok | RewardWindow.RewardWindowButton.RetryPetSpin);


    }

    void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            case "loop_start":
                transform.FindChild("particle_new").gameObject.SetActive(true);
                loopStart = e.Time;
                break;
            case "loop_end":
                // Rewinds the current track to loopStart, so the section between the two events
                // repeats for as long as this track keeps playing.
                state.GetCurrent(trackIndex).Time = loopStart;
                break;
            case "sfx_new_badge":
                SoundManager.instance.PlaySound("se_friends_label");
                if (friendObject) friendObject.DoAction();
                break;
            case "friends_ expand":
                friendsName.gameObject.SetActive(true);
                friendsGrade.gameObject.SetActive(true);
                transform.FindChild("info").gameObject.SetActive(true);
                friendsLevel.gameObject.SetActive(true);
                skillTotalObj.SetActive(true);
                break;
            case "character_moving":
                characterMoving = true;
                break;
            case "sfx_upgrade_badge/levelup":
                SoundManager.instance.PlaySound("se_friends_label");
                transform.FindChild("particle").GetComponent<ParticleSystem>().Play();

                friendMain.transform.parent.FindChild("spine_level").gameObject.SetActive(true);

                friendsLevel.gameObject.SetActive(true);

                skillTotalObj.SetActive(false);
                skillTotalObj2.SetActive(true);

                if (friendObject) friendObject.DoAction();
                break;
            default:
                // Event names with no case are only logged.
                Zentazo.Logger.LogWarning(e.Data.Name);
                break;
        }
    }

    /// <summary>
    /// Calls GetObjectReference first because everything below uses those fields. Main and
    /// old-level characters are created under their placeholders, which stay hidden until Show. The
    /// main character sits at sorting order Min + 2 and the copy at Min + 1, so the main one is
    /// drawn in front.
    /// </summary>
    void ShowFriend()
    {
        GetObjectReference();

        bool isNew = !PetInspector.instance.HasPet(friendsId) || !(PetInspector.instance.GetLevel(friendsId) > 1);

        friendObject = Friend.Create(friendsId, friendMain);
        if (friendObject)
        {
            friendObject.Scale = 1.15f;
            friendObject.SetSortingLayer(rewardWindow.SortingLayerName);
            friendObject.SetSortingOrder(rewardWindow.SortingOrderMin + 2);
            friendMain.SetActive(false);
        }

        SetFriendSkill();

        Pet petInfo = PetInspector.instance.GetPetInfo(friendsId);

        // Starts at LV.1. The upgrade path in Show rewrites it to the current level.
        friendsLevel.text = ("LV.1");
        friendsName.text = (petInfo.name);
        friendsGrade.spriteName = PetInspector.instance.GetGradeSpriteName(friendsId);
        friendsGrade.MakePixelPerfect();

        // A missing "info" child or CenterAlign component is swallowed, leaving the layout as it
        // is.
        try
        {
            transform.FindChild("info").GetComponent<CenterAlign>().RecenterOnUpdate = true;
        }
        catch
        {
        }

        if (!isNew)
        {
            Friend friendObject2 = Friend.Create(friendsId, friendUpgrade);
            if (friendObject2)
            {
                friendObject2.Scale = 1.15f;
                friendObject2.SetSortingLayer(rewardWindow.SortingLayerName);
                friendObject2.SetSortingOrder(rewardWindow.SortingOrderMin + 1);
                friendUpgrade.SetActive(false);

                // The copy shows the level before the reward; at level 4 it reads "LV.3".
                friendLevelUpgrade.text = ("LV." + (PetInspector.instance.GetLevel(friendsId) - 1));
            }
        }
    }

    /// <summary>
    /// Clones each template row four times, then destroys the template. The first slot without a
    /// usable skill shows the product skill, and any later empty slots are hidden.
    /// </summary>
    void SetFriendSkill()
    {
        Pet petInfo = PetInspector.instance.GetPetInfo(friendsId);
        // Returns before the skill containers are looked up, so those fields stay unset when there
        // is no pet info.
        if (petInfo == null) return;

        skillTotalObj = transform.Find("FriendSkill").gameObject;
        skillObj = transform.Find("FriendSkill/SkillObj").gameObject;
        skillTotalObj2 = transform.Find("FriendSkill2").gameObject;
        skillObj2 = transform.Find("FriendSkill2/SkillObj").gameObject;

        for (int i = 0; i < skillInfoList.Length; ++i)
        {
            GameObject obj = (GameObject)UnityEngine.Object.Instantiate(skillObj);
            FriendSkillInfo info = obj.AddComponent<FriendSkillInfo>();
            obj.name = "Skill" + i;
            obj.transform.parent = skillObj.transform.parent;
            obj.transform.localScale = Vector3.one;
            // Rows are spaced 40 apart going down: i = 0 sits at y = 60 and i = 3 at y = -60.
            obj.transform.localPosition = new Vector3(0, 60 - (i * 40), 0);
            skillInfoList[i] = info;
        }
        UnityEngine.Object.Destroy(skillObj);

        for (int i = 0; i < skillInfoList2.Length; ++i)
        {
            GameObject obj = (GameObject)UnityEngine.Object.Instantiate(skillObj2);
            FriendSkillInfo info = obj.AddComponent<FriendSkillInfo>();
            obj.name = "Skill" + i;
            obj.transform.parent = skillObj2.transform.parent;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 60 - (i * 40), 0);
            skillInfoList2[i] = info;
        }
        UnityEngine.Object.Destroy(skillObj2);

        bool productSkill = false;
        int level = PetInspector.instance.GetLevel(friendsId);
        // A NONE skill also takes a slot. With petSkills [A, NONE, B], slot 0 is A, slot 1 is the
        // product skill, slot 2 is B, and slot 3 is hidden.
        for (int i = 0; i < skillInfoList.Length; ++i)
        {
            if (i < petInfo.petSkills.Length && petInfo.petSkills[i].skillType != FRIEND_SKILL_TYPE.NONE)
            {
                skillInfoList[i].InitNormalSkill(petInfo.friendId, i, petInfo.petSkills[i], level - 1);
            }
            else
            {
                if (productSkill == false)
                {
                    skillInfoList[i].InitProductSkill(petInfo.friendId);
                    productSkill = true;
                }
                else
                {
                    skillInfoList[i].gameObject.SetActive(false);
                }
            }
        }

        // The flag is reset so the second list places its own product skill.
        productSkill = false;
        for (int i = 0; i < skillInfoList2.Length; ++i)
        {
            if (i < petInfo.petSkills.Length && petInfo.petSkills[i].skillType != FRIEND_SKILL_TYPE.NONE)
            {
                skillInfoList2[i].InitNormalSkill(petInfo.friendId, i, petInfo.petSkills[i]);
            }
            else
            {
                if (productSkill == false)
                {
                    skillInfoList2[i].InitProductSkill(petInfo.friendId);
                    productSkill = true;
                }
                else
                {
                    skillInfoList2[i].gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Looks up children by fixed path. A renamed child makes Find return null and the GetComponent
    /// call throw.
    /// </summary>
    void GetObjectReference()
    {
        friendsGrade = transform.Find("info/Grade").GetComponent<UISprite>();
        friendsName = transform.Find("info/Name").GetComponent<UILabel>();

        friendMain = transform.Find("mainFriend/p").gameObject;
        friendsLevel = transform.Find("mainFriend/Level").GetComponent<UILabel>();

        friendUpgrade = transform.Find("upgradeFriend/p").gameObject;
        friendLevelUpgrade = transform.Find("upgradeFriend/Level").GetComponent<UILabel>();
    }
}
