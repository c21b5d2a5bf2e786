/*
 * Fills a friend profile panel. Awake collects child references. Init clones a skill-row template
 * into four FriendSkillInfo rows and applies a layout chosen by the parent panel's name.
 * SetActiveFriends then fills the name, grade, level, a Friend Spine figure and the skill rows, so
 * it needs the rows and parentPanel that Init sets. OnChangeFriends opens PetShopLayer and, when
 * it returns, reloads the current user's equipped pet.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using System;

namespace Zenletia.World
{
    public class FriendsInfo : MonoBehaviour
    {
        UIPanel parentPanel;
        UISprite bg;
        UILabel nameLabel;
        UISprite friendBg;
        GameObject friendObj;
        UISprite gradeSprite;
        UIPanel spineTop;
        GameObject levelObj;
        UILabel levelLabel;
        GameObject skillTotalObj;
        GameObject skillObj;
        GameObject btnChange;
        Friend friend;
        /// <summary>
        /// The array length fixes the number of skill rows that Init creates and SetFriendsInfo
        /// fills.
        /// </summary>
        FriendSkillInfo[] skillInfoList = new FriendSkillInfo[4];

        void Awake()
        {
            bg = transform.Find("Bg").GetComponent<UISprite>();
            nameLabel = transform.Find("Name").GetComponent<UILabel>();
            friendBg = transform.Find("FriendIcon").GetComponent<UISprite>();
            friendObj = transform.Find("FriendIcon/FriendObj").gameObject;
            spineTop = transform.Find("FriendIcon/SpineTop").GetComponent<UIPanel>();
            levelObj = transform.Find("FriendIcon/SpineTop/LevelObj").gameObject;
            levelLabel = transform.Find("FriendIcon/SpineTop/LevelObj/Level").GetComponent<UILabel>();
            gradeSprite = transform.Find("FriendIcon/SpineTop/Grade").GetComponent<UISprite>();
            btnChange = transform.Find("FriendIcon/SpineTop/BtnChange").gameObject;
            skillTotalObj = transform.Find("FriendSkill").gameObject;
            skillObj = transform.Find("FriendSkill/SkillObj").gameObject;
        }

        public void Init(UIPanel parentPanel)
        {
            this.parentPanel = parentPanel;
            var windowBase = GetComponentInParent<WindowBase>();
            if (windowBase)
            {
                spineTop.sortingLayerName = windowBase.SortingLayerName;
                // The overlay panel sits 35 above the window's highest order and the Friend figure
                // 30 above it, so level, grade and change button draw over the figure.
                spineTop.sortingOrder = windowBase.SortingOrderMax + 35;
            }
            // Row spacing is 34 in StageReady_Layer and 40 elsewhere, giving rows at y 60, 26, -8,
            // -42 or 60, 20, -20, -60.
            float diff = this.parentPanel.gameObject.name.Contains("StageReady_Layer") ? 34 : 40;

            for (int i = 0; i < this.skillInfoList.Length; ++i)
            {
                // Each clone gets a FriendSkillInfo, which finds its own children in Awake; the
                // clones are reparented beside the template, which is destroyed afterwards.
                var skillInfo = GameObject.Instantiate(skillObj).AddComponent<FriendSkillInfo>();
                skillInfo.gameObject.name = "Skill" + i;
                skillInfo.gameObject.transform.parent = skillObj.transform.parent;
                skillInfo.gameObject.transform.localScale = Vector3.one;
                skillInfo.gameObject.transform.localPosition = new Vector3(0, 60 - i * diff, 0);
                this.skillInfoList[i] = skillInfo;
            }
            GameObject.Destroy(skillObj);
            UpdateUI();
        }

        private void UpdateUI()
        {
            // Parents are matched by name with Contains; any other parent keeps the prefab layout.
            if (this.parentPanel.gameObject.name.Contains("WorldMapProfileLayer"))
            {
                this.nameLabel.transform.localPosition = new Vector3(0f, 142f, 0f);
                this.skillTotalObj.transform.localPosition = new Vector3(86f, 0f, 0f);
                this.gradeSprite.transform.localPosition = new Vector3(-74f, 64, 0f);
                this.levelObj.transform.localPosition = new Vector3(70f, 66f, 0f);
                this.friendBg.width = 164;
                this.friendBg.height = 184;
                this.bg.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.bg.width = 560;
                this.bg.height = 224;
                this.btnChange.transform.localPosition = new Vector3(57f, -68f, 0f);
            }
            else if (this.parentPanel.gameObject.name.Contains("StageReady_Layer"))
            {
                nameLabel.transform.localPosition = new Vector3(90f, 90f, 0f);
                skillTotalObj.transform.localPosition = new Vector3(108f, -30f, 0f);
                gradeSprite.transform.localPosition = new Vector3(-84f, 82f, 0f);
                levelObj.transform.localPosition = new Vector3(80f, 80f, 0f);
                friendBg.width = 191;
                friendBg.height = 213;
                bg.transform.localPosition = new Vector3(102f, -21f, 0f);
                bg.width = 350;
                bg.height = 166;
                btnChange.transform.localPosition = new Vector3(70f, -81f, 0f);
            }
        }

        public void SetActiveFriends(string mid, UserPet activeFriends, bool isMe, ExploreFriend exploreInfo = null)
        {
            levelLabel.text = activeFriends.level.ToString();
            // The change button appears only on the user's own profile.
            btnChange.SetActive(isMe);
            SetFriendsInfo(mid, activeFriends.friendId, activeFriends.level, exploreInfo);
        }

        private void SetFriendsInfo(string mid, string friendId, int level, ExploreFriend exploreInfo = null)
        {
            var pet = PetInspector.instance.GetPetInfo(friendId);
            // An unknown friend id returns early and leaves the previous display in place.
            if (pet == null) return;

            this.nameLabel.text = pet.name;
            this.gradeSprite.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
            this.gradeSprite.MakePixelPerfect();

            // An existing figure is reused for the same friend and destroyed only when the friend
            // changes.
            if (this.friend != null && (this.friend.FriendCode != pet.friendId))
            {
                GameObject.Destroy(this.friend.gameObject);
                this.friend = null;
            }

            if (this.friend == null) this.friend = Friend.Create(pet.friendId, this.friendObj, mid);
            if (this.friend != null)
            {
                this.friend.Scale = 0.6f;
                var windowBase = GetComponentInParent<WindowBase>();
                if (windowBase)
                {
                    this.friend.SetSortingLayer(windowBase.SortingLayerName);
                    this.friend.SetSortingOrder(windowBase.SortingOrderMax + 30);
                }                
                this.friend.ChangePivotPoint(false);
            }
            
            // Each index holding a real skill gets a normal row, the first index without one gets
            // the product skill, and later ones are hidden. Example: with two skills, rows 0 and 1
            // are normal, row 2 is the product row and row 3 is hidden.
            bool isExist = false;
            for (int i = 0; i < this.skillInfoList.Length; ++i)
            {
                if (i < pet.petSkills.Length && pet.petSkills[i].skillType != FRIEND_SKILL_TYPE.NONE)
                    this.skillInfoList[i].InitNormalSkill(pet.friendId, i, pet.petSkills[i], level);
                else
                {
                    if (!isExist)
                    {
                        this.skillInfoList[i].InitProductSkill(pet.friendId, exploreInfo);
                        isExist = true;
                    }
                    else
                        this.skillInfoList[i].gameObject.SetActive(false);
                }
            }
        }

        private void OnChangeFriends()
        {
            var window = SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.NONE, false);
            window.OnActivatedFromBack = OnCallbackChangeFriends;
        }

        private void OnCallbackChangeFriends()
        {
            var myActiveFriends = LineGameManager.instance.GetUser().GetEquipPet();
            // Reloads with the user's own id and isMe true; no explore info is passed, so the
            // product row shows its text rather than a progress bar.
            SetActiveFriends(SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID), myActiveFriends, true);
        }
    }

}
