/*
 * Shows a detail window for one pet in one of three modes picked by the call type: a default view
 * that looks up ownership and offers equip buttons, a view for a line friend, or a purchase view
 * built from a star product. Initialize reads positional parameters, runs the mode method, then
 * rebuilds cloned skill rows from a hidden template row. When Show completes, it reveals the
 * creature figure and schedules ShowSpine to lift its sorting above the parent window. The spawned
 * Friend figure and the buy text template persist while the window is reused, and each mode method
 * sets userPet, which Equip and the buttons rely on afterwards.
 */
using System;
using I2.Loc;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class PetInfoLayer : WindowBase
    {
        // 컴포넌트
        UILabel title;


        GameObject btnActive;
        GameObject btnDeactive;
        GameObject btnBuy;
        UILabel btnBuyPrice;
        GameObject limit;
     

        GameObject detailStoryObj;
        GameObject detailBuyObj;

        UILabel storyLabel;
        UILabel buyDesc;
        UILabel buyOwnCount;
        UILabel buyRemainCount;
        UILabel buyTotalCount;

        GameObject infoObj;
        GameObject friendObj;

        GameObject equipIcon;
        GameObject exploreIcon;
        UISprite gradeSprite;
        UILabel nameLabel;
        UIPanel spineTop;
        GameObject levelObj;
        UILabel levelLabel;

        GameObject skillObj;

        /// <summary>
        /// Vertical positions of the info block; the buy view sits 20 units lower than the story
        /// views.
        /// </summary>
        readonly float infoYForBuy = 160;
        readonly float infoYForDefault = 180;

        /// <summary>
        /// pet is the static definition passed in; userPet is the player's owned record, or a
        /// level-1 record built locally when the pet is not owned or owning does not apply.
        /// </summary>
        Pet pet;
        UserPet userPet;
        PET_INFO_CALL_TYPE callType;

        /// <summary>
        /// exploreInfo is cleared on every Initialize and on Close, while productInfo and
        /// onBuyFriends are only overwritten when a matching parameter arrives, so they keep the
        /// last value otherwise.
        /// </summary>
        ExploreFriend exploreInfo;
        StarProduct productInfo;
        Friend friend;

        System.Action onBuyFriends;

        /// <summary>
        /// Captured once from the buy label's original text, because that same label is overwritten
        /// with the formatted result.
        /// </summary>
        string buyDescFormat;

        /// <summary>
        /// Clearing userPet on enable makes ShowForDefault search the owned list afresh instead of
        /// reusing the previous pet's record.
        /// </summary>
        void OnEnable()
        {
            userPet = null;
        }

        /// <summary>
        /// Transform.Find returns null for a missing path, so any renamed child in the prefab makes
        /// these lookups throw here.
        /// </summary>
        protected override void GetRefObject()
        {
            title = transform.Find("Frame/Title/Text").GetComponent<UILabel>();


            btnActive = transform.Find("Button/Active").gameObject;
            btnDeactive = transform.Find("Button/Deactive").gameObject;
            btnBuy = transform.Find("Button/Buy").gameObject;
            btnBuyPrice = transform.Find("Button/Buy/Ok/p/Price").GetComponent<UILabel>();

            detailStoryObj = transform.Find("Detail/Story").gameObject;
            detailBuyObj = transform.Find("Detail/Buy").gameObject;

            storyLabel = transform.Find("Detail/Story/Desc").GetComponent<UILabel>();
            buyDesc = transform.Find("Detail/Buy/Desc/Label").GetComponent<UILabel>();
            buyOwnCount = transform.Find("Detail/Buy/Desc/UseInfo/Count").GetComponent<UILabel>();
            buyRemainCount = transform.Find("Detail/Buy/BuyCount/RemainCount").GetComponent<UILabel>();
            buyTotalCount = transform.Find("Detail/Buy/BuyCount/TotalCount").GetComponent<UILabel>();

            infoObj = transform.Find("Info").gameObject;
            nameLabel = infoObj.transform.Find("Name").GetComponent<UILabel>();
            equipIcon = infoObj.transform.Find("Equip").gameObject;
            exploreIcon = infoObj.transform.Find("Explore").gameObject;
            friendObj = infoObj.transform.Find("FriendIcon/FriendObj").gameObject;
            spineTop = infoObj.transform.Find("FriendIcon/SpineTop").GetComponent<UIPanel>();
            levelObj = infoObj.transform.Find("FriendIcon/SpineTop/LevelObj").gameObject;
            levelLabel = infoObj.transform.Find("FriendIcon/SpineTop/LevelObj/Level").GetComponent<UILabel>();
            gradeSprite = infoObj.transform.Find("FriendIcon/SpineTop/Grade").GetComponent<UISprite>();
            limit = infoObj.transform.Find("FriendIcon/SpineTop/Limit").gameObject;

            skillObj = infoObj.transform.Find("FriendSkill/SkillObj").gameObject;
        }

        protected override void SetActiveStatus()
        {
            btnDeactive.SetActive(false);
            // The figure holder stays hidden until the Show callback turns it on, so the figure is
            // not seen before the window finishes opening.
            friendObj.SetActive(false);
        }


        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // At least two parameters are required: the Pet and the call type; wrong types throw
            // on these casts.
            pet = (Pet)param[0];
            callType = (PET_INFO_CALL_TYPE)param[1];
            // A reused window drops the figure of the companion it showed before.
            if (friend != null && friend.FriendCode != pet.friendId)
            {
                Destroy(friend.gameObject);
                friend = null;
            }
            exploreInfo = null;
            // The third parameter is read as a StarProduct only for BUY_FRIEND; any other call
            // type, or a buy call passing an ExploreFriend, lands in exploreInfo.
            if (param.Length > 2)
            {
                if (callType == PET_INFO_CALL_TYPE.BUY_FRIEND && param[2] is Model.StarProduct)
                {
                    productInfo = (StarProduct)param[2];
                }
                else if (param[2] is Model.ExploreFriend)
                {
                    exploreInfo = (ExploreFriend)param[2];
                }
            }
            if(param.Length > 3)
            {
                if (param[3] is System.Action)
                {
                    onBuyFriends = (Action)param[3];
                }
            }

            // PET_EXPLORE, PET_SELECT and any other type not listed fall through to
            // ShowForDefault.
            switch (callType)
            {
                case PET_INFO_CALL_TYPE.LINE_FRIEND:
                    ShowForLineFriend();
                    break;
                case PET_INFO_CALL_TYPE.BUY_FRIEND:
                    ShowForBuyFriend();
                    break;
                default:
                    ShowForDefault();
                    break;
            }

            int num = 0;
            // Removes rows from the previous showing by name, Skill0, Skill1 and onward, stopping
            // at the first index with no child.
            for (int n = 0; ; n++)
            {
                Transform oldRow = skillObj.transform.parent.Find("Skill" + n);
                if (oldRow == null) break;
                Destroy(oldRow.gameObject);
            }
            // The template is activated before cloning so every clone starts active.
            skillObj.SetActive(true);
            // Runs one extra pass past the skill array; that final pass adds the product skill
            // row. Example: three skills with index 1 set to NONE yield rows for index 0, index 2
            // and the product, named Skill0 to Skill2 at y 60, 20 and -20.
            for (int i = 0; i < pet.petSkills.Length + 1; i++)
            {
                if (i < pet.petSkills.Length && pet.petSkills[i].skillType == FRIEND_SKILL_TYPE.NONE) continue;

                FriendSkillInfo skillInfo = Instantiate(skillObj).AddComponent<FriendSkillInfo>();
                skillInfo.gameObject.name = "Skill"+num;
                // Reparenting keeps world transform, so scale and local position are reset right
                // after; rows step 40 units down from y 60.
                skillInfo.gameObject.transform.parent = skillObj.transform.parent;
                skillInfo.gameObject.transform.localScale = Vector3.one;
                skillInfo.gameObject.transform.localPosition = new Vector3(0, 60 - num * 40, 0);
                if (i < pet.petSkills.Length)
                {
                    skillInfo.InitNormalSkill(pet.friendId, i, pet.petSkills[i], -1); // 수정 #누적탐색스킬탐색보상_코드리뷰_9. 나머지 변수 기본 -1로 초기화.
                }
                else
                {
                    skillInfo.InitProductSkill(pet.friendId, exploreInfo);
                }
                ++num;
            }

            // The template row is hidden after cloning and shown again before the next cloning.
            skillObj.SetActive(false);

            // The equip marker reflects whether the pet is in a world slot, whichever mode was
            // shown.
            equipIcon.SetActive(PetInspector.instance.IsWorldSlotPet(pet.friendId));
            exploreIcon.SetActive(false);
            Show(delegate
            {
                friendObj.SetActive(true);
                // Invoke looks the method up by name, so renaming ShowSpine silently stops the
                // sorting update.
                Invoke("ShowSpine", 0.1f);
            });
        }

        void ShowSpine()
        {
            if (friend != null)
            {
                // GetComponentInParent also checks this object, so it can resolve to this layer
                // itself since it derives from WindowBase.
                WindowBase parentWindow = GetComponentInParent<WindowBase>();
                if (parentWindow)
                {
                    friend.SetSortingLayer(parentWindow.SortingLayerName);
                    // The figure draws 30 above the window's highest order and the overlay panel
                    // with level, grade and limit at 35, keeping those marks in front of the
                    // figure.
                    friend.SetSortingOrder(parentWindow.SortingOrderMax + 30);
                    spineTop.sortingLayerName = parentWindow.SortingLayerName;
                    spineTop.sortingOrder = parentWindow.SortingOrderMax + 35;
                }
            }
        }

        public void ShowForDefault()
        {
            // Takes the first owned entry whose friendId matches; no match leaves userPet null and
            // the pet counts as not owned.
            if (LineGameManager.instance.GetUser().ownPets != null)
            {
                foreach (UserPet uPet in LineGameManager.instance.GetUser().ownPets)
                {
                    if (uPet.friendId == pet.friendId)
                    {
                        userPet = uPet;
                        break;
                    }
                }
            }

            bool isOwnPet = userPet != null;

            // Info UI
            levelLabel.text = isOwnPet ? userPet.level.ToString() : "1";
            // Keys are built from the id, e.g. friendId 12 reads "Text.Pet.12.Name".
            nameLabel.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
            storyLabel.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Description");
            gradeSprite.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId);
            gradeSprite.MakePixelPerfect();

            // 프랜드 스파인(소켓) 
            if (friend == null)
                friend = Friend.Create(pet.friendId, friendObj);

            // Friend.Create may yield null, so styling is applied only when a figure exists.
            if (friend != null)
            {
                friend.Scale = 0.6f;
                friend.ChangePivotPoint();
                friend.SetNoiseColor(ZenleTiaUtils.ColorFromRGB(227, 215, 147)); // 수정 #누적탐색스킬탐색보상_기획_22. 스킬 강화 전(비활성화) 상태로 보여주기.
                // Unowned pets are drawn with the noise tint set just above.
                friend.Noise = isOwnPet == false;
            }

            // 버튼 세팅
            if (!isOwnPet)
            {
                // Every mode method leaves userPet non-null, which the equipped-pet comparison
                // below and Equip depend on.
                userPet = new UserPet();
                userPet.friendId = pet.friendId;
                userPet.level = 1;
            }

            limit.SetActive(false);
            btnBuy.SetActive(false);

            if (callType == PET_INFO_CALL_TYPE.PET_EXPLORE)
            {
                // In explore mode activation needs ownership, one of the three explore slots, and
                // no ExploreFriend passed in; otherwise the disabled button shows.
                bool isExploreSlotPet = pet.friendSlot == FriendSlot.EXPLORE_BRONZE
                                        || pet.friendSlot == FriendSlot.EXPLORE_SILVER
                                        || pet.friendSlot == FriendSlot.EXPLORE_GOLD;
                bool canActivation = isOwnPet && isExploreSlotPet && exploreInfo == null;
                btnActive.SetActive(canActivation);
                btnDeactive.SetActive(!canActivation);
            }
            else
            {
                // Outside explore mode an owned pet can be activated unless it is already the
                // equipped world pet.
                bool isWorldPet = LineGameManager.instance.GetUser().GetEquipPet() != null &&
                                  LineGameManager.instance.GetUser().GetEquipPet().friendId == userPet.friendId;
                bool canActivation = isOwnPet && !isWorldPet;
                btnActive.SetActive(canActivation);
                btnDeactive.SetActive(!canActivation);
            }

            // 스토리, 타이틀
            title.text = ScriptLocalization.Get("Text.FriendInfo.Title.Friends");
            detailStoryObj.SetActive(true);
            detailBuyObj.SetActive(false);
            // Only the y is changed; the block's x is kept.
            infoObj.transform.localPosition = new Vector3(infoObj.transform.localPosition.x, infoYForDefault, 0);
        }

        /// <summary>
        /// Shows a pet without any ownership lookup: level hidden, only the disabled button
        /// visible, story text shown.
        /// </summary>
        void ShowForLineFriend()
        {
            // 프랜드 스파인(소켓)
            if (friend == null)
                friend = Friend.Create(pet.friendId, friendObj);

            if (friend != null)
            {
                friend.Scale = 0.6f;
                friend.ChangePivotPoint();
            }

            // Info UI
            storyLabel.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Description");
            nameLabel.text = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
            gradeSprite.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
            gradeSprite.MakePixelPerfect();
            userPet = new UserPet();
            userPet.friendId = pet.friendId;
            userPet.level = 1;

            // 버튼 세팅
            btnActive.SetActive(false);
            btnDeactive.SetActive(true);
            btnBuy.SetActive(false);
            limit.SetActive(false);
            levelObj.SetActive(false);

            // 스토리, 타이틀
            title.text = ScriptLocalization.Get("Text.FriendInfo.Title.Friends");
            detailStoryObj.SetActive(true);
            detailBuyObj.SetActive(false);
            infoObj.transform.localPosition = new Vector3(infoObj.transform.localPosition.x, infoYForDefault, 0);
        }

        /// <summary>
        /// Builds the purchase view; productInfo must already be set from a StarProduct parameter,
        /// since its price and counts are read here.
        /// </summary>
        void ShowForBuyFriend()
        {
            // 정보 세팅
            userPet = new UserPet();
            userPet.friendId = pet.friendId;
            userPet.level = 1;

            string friendName = ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
            // The item name comes from the fixed key "Text.Item.6.Name".
            string itemName = ScriptLocalization.Get("Text.Item." + 6 + ".Name");
            // Hangul syllables start at code 44032 and each group has 28 final-consonant slots,
            // slot 0 meaning none. Example: '가' gives 0, no final, so "를"; '각' gives 1, so "을".
            bool hasFinalConsonant = !string.IsNullOrEmpty(friendName) && (friendName[friendName.Length - 1] - 44032) % 28 != 0;
            // The format template is kept from the first buy view, since buyDesc.text holds the output.
            if (buyDescFormat == null)
                buyDescFormat = buyDesc.text;
            // Fills the template with the name, the chosen particle, the item name and the price,
            // in that argument order.
            buyDesc.text = string.Format(buyDescFormat, friendName,
                hasFinalConsonant ? "을" : "를", itemName, productInfo.price);
            buyOwnCount.text = LineGameManager.instance.GetUser().star.ToString();
            btnBuyPrice.text = productInfo.price.ToString();
            // Flags the price's parent CenterAlign to recenter, since the price text width
            // changes.
            btnBuyPrice.transform.parent.GetComponent<CenterAlign>().RecenterOnUpdate = true;
            buyTotalCount.text = "/" + productInfo.sellLimitCount;
            // Remaining purchases are limit minus bought, e.g. limit 5 with 2 bought shows "3"
            // beside "/5".
            buyRemainCount.text = (productInfo.sellLimitCount - productInfo.buyCount).ToString();

            // 프랜드 스파인(소켓)
            if (friend == null)
                friend = Friend.Create(pet.friendId, friendObj);

            if (friend != null)
            {
                friend.Scale = 0.6f;
                friend.ChangePivotPoint();
            }

            // Info UI
            nameLabel.text = friendName;
            gradeSprite.spriteName = PetInspector.instance.GetGradeSpriteName(pet.friendId, false);
            gradeSprite.MakePixelPerfect();

            // 버튼 세팅
            btnActive.SetActive(false);
            btnDeactive.SetActive(false);
            btnBuy.SetActive(true);
            limit.SetActive(true);
            levelObj.SetActive(false);

            // 스토리, 타이틀
            title.text = ScriptLocalization.Get("Text.FriendInfo.Title.Buy");
            detailStoryObj.SetActive(false);
            detailBuyObj.SetActive(true);
            infoObj.transform.localPosition = new Vector3(infoObj.transform.localPosition.x, infoYForBuy, 0);
        }

        void Close()
        {
            exploreInfo = null;
            // From the pet selector the view returns to PetSelectorLayer; every other call type
            // just hides the top layer.
            switch (callType)
            {
                case PET_INFO_CALL_TYPE.PET_SELECT:
                    SceneManager.instance.ShowLayer("PetSelectorLayer", SceneManager.HidePrevLayerType.ONE);
                    break;
                default:
                    SceneManager.instance.HideLayer();
                    break;
            }
        }

        /// <summary>
        /// 이전 상태로 되돌아가거나 화면을 벗어날 수 있는지 알린다.
        /// </summary>
        public override bool Closeable { get { return true; } }

        /// <summary>
        /// 이전 상태로 되돌아가거나 화면을 벗어난다.
        /// </summary>
        public override void CloseByButton()
        {
            Close();
        }

        /// <summary>
        /// Ownership is not checked here; the broadcast goes out only after the layer has finished
        /// hiding, carrying the pet's id.
        /// </summary>
        public void Equip()
        {
            // Guards a press before any mode method has run after enabling.
            if (userPet == null) return;
            SceneManager.instance.HideLayer(delegate
            {
                Observer.Call(SubscribeType.EQUIP_WORLD_PET,pet.friendId);
            });
        }

        /// <summary>
        /// Does nothing when no callback came in the fourth parameter; otherwise it runs whichever
        /// callback was last passed.
        /// </summary>
        public void OnBuyOk()
        {
            if (onBuyFriends != null)
                onBuyFriends();
        }
    }
}
