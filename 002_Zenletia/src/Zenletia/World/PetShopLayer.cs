/*
 * Runs the pet shop window: a paged, sortable grid of pets, a top panel showing the equipped pet
 * and its skills, buttons for three spin products, and a mode that sends pets to three explore
 * slots. Initialize registers with Observer and requests the "friendspin" shop data. That callback
 * fills the shared product table and activeExploreFriends, then sets isInit. The Show coroutine
 * polls until isInit is set and pet metadata exists, then builds the buttons, the list and the
 * equipped-pet info. Subscribe routes equip events either to an explore send or to an equip
 * change, depending on isExploreMode. Paging keeps currentPage 1-based over pageList.
 */
namespace Zenletia.World
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Zenletia;
    using Zenletia.Common;
    using Zenletia.Model;
    using Zenletia.Quest;
    using Zenletia.Support;
    using UnityEngine;

    /// <summary>
    /// Implements ISubscriber so that Observer.Call can deliver EQUIP_WORLD_PET and UPDATE_PET_LIST
    /// to this window, including the UPDATE_PET_LIST calls this class makes itself after each
    /// server change.
    /// </summary>
    public class PetShopLayer : WindowBase, ISubscriber
    {
        /// <summary>
        /// Chooses which key SortPet weights by 100: the grade or the level of each pet.
        /// </summary>
        public enum FriendSortType
        {
            Grade,
            Level
        }

        // Object
        private GameObject topGachaObj;
        private GameObject topExploreObj;
        private GameObject btnExploreProgress;
        private GameObject btnExploreDone;
        private ParticleSystem exploreParticle;
        private UIPanel exploreCover;
        private GameObject info; // 상단 친구 정보
        private GameObject exploreInfoObj;
        private UISprite grade;
        private UILabel name;
        private Friend friend;          // 상단 공통 요소. 상단 친구 붙임
        private GameObject left;
        private GameObject friendObj;           // 친구 붙이기
        private Spine.Unity.SkeletonAnimation friendChangeEffect;
        private GameObject levelObj;
        private UILabel level;
        private GameObject skillDescFold;
        private GameObject skillDescOpen;
        private Spine.Unity.SkeletonAnimation skillCon;
        private GameObject skillObj;
        private UILabel ownedPetCount;
        private GameObject btnPagePrev, btnPageNext;
        private GameObject petList;
        private GameObject petEmpty;
        private GameObject grid;        // page0
        private GameObject btnSortGrade, btnSortLevel;

        private GameObject buttonSet;
        private GameObject btnNormal;
        private GameObject btnPremium;
        private GameObject btnSuperPremium;
        private GameObject normalCoupon;
        private GameObject normalCost;
        private UILabel normalCostPrice;
        private UILabel normalCostPriceOriginal;
        private UILabel normalCostPriceSale;
        private UISprite normalCostIcon;
        private UISprite normalCostIconShadow;
        private GameObject normalEventSale;
        private UILabel normalEventSaleRate;
        private GameObject premiumCoupon;
        private GameObject premiumCost;
        private UILabel premiumCostPrice;
        private UILabel premiumCostPriceOriginal;
        private UILabel premiumCostPriceSale;
        private UISprite premiumCostIcon;
        private UISprite premiumCostIconShadow;
        private GameObject premiumEventRateUp;
        private GameObject premiumEventSale;
        private UILabel premiumEventSaleRate;
        private UILabel superPremiumCostPrice;
        private UILabel superPremiumCostPriceOriginal;
        private UILabel superPremiumCostPriceSale;
        private GameObject superPremiumEventRateUp;
        private GameObject superPremiumEventSale;
        private UILabel superPremiumEventSaleRate;
        /// <summary>
        /// The price fields below are cached by UpdateButtonInfo and compared with the user's coins
        /// or diamonds by the spin methods. The normal and premium values are only refreshed when
        /// no coupon is held, but the spin methods test the coupon flag before reading them.
        /// </summary>
        private int normalPriceValue;
        private int premiumPriceValue;
        private int superPremiumPriceValue;
        /// <summary>
        /// Each of these three arrays has one entry per explore slot position 0..2, in the same
        /// order as slotOrder. GetRefObject fills them from the children "Bg/0" to "Bg/2".
        /// </summary>
        private GameObject[] exploreSlotBgList = new GameObject[3];
        private ParticleSystem[] exploreSlotParticleList = new ParticleSystem[3];
        private UIPanel[] exploreSlotCoverList = new UIPanel[3];

        // Friend
        private List<Pet> enablePetList = new List<Pet>();
        /// <summary>
        /// One cloned UIGrid per page. Index 0 is page 1, so code that reads it subtracts 1 from
        /// currentPage.
        /// </summary>
        private UIGrid[] pageList;
        private List<GridItemPet> gridItemList;
        /// <summary>
        /// Holds four skill rows, cloned from skillObj in InitFriendsList and filled for the
        /// equipped pet in UpdateFriendsEquipInfo.
        /// </summary>
        private FriendSkillInfo[] skillInfoList = new FriendSkillInfo[4];
        /// <summary>
        /// The x position of the page container when a press starts. On release it is compared with
        /// the current x to decide whether the press was a drag and in which direction.
        /// </summary>
        private float prevGridPosX;

        /// <summary>
        /// Pets per page. For example, 13 enabled pets give 13 / 6 = 2 with remainder 1, so 3
        /// pages.
        /// </summary>
        private readonly int pageItemCount = 6;

        private int totalPage;
        /// <summary>
        /// 1-based page number, kept between 1 and totalPage by the move methods.
        /// </summary>
        private int currentPage;
        private FriendSortType currentSortType;
        /// <summary>
        /// Server time in milliseconds from the shop response. _isSaleDuration compares it with
        /// each pet's sale window.
        /// </summary>
        private long currentMillis;

        private bool hasNormalCoupon;
        private bool hasPremiumCoupon;
        /// <summary>
        /// Taken from param[0] in Initialize. Close uses it to choose between hiding this layer and
        /// showing the stage ready layer.
        /// </summary>
        private bool isCallStageReadyLayer;


        // Explore
        private readonly FriendSlot[] slotOrder = { FriendSlot.EXPLORE_BRONZE, FriendSlot.EXPLORE_SILVER, FriendSlot.EXPLORE_GOLD };

        private readonly int exploreSlotMax = 3;
        private bool isExploreMode;
        /// <summary>
        /// The explorer in each occupied slot. It is rebuilt from the shop response, overwritten on
        /// send, removed on cancel or when that pet is equipped, and reset on receive.
        /// </summary>
        private Dictionary<FriendSlot, ExploreFriend> activeExploreFriends;
        /// <summary>
        /// Stays null until OnExplore first runs InitExploreInfo.
        /// </summary>
        private ExploreSlot[] exploreSlotList;

        /// <summary>
        /// Set only in the success callback of GetPetSpinProduct. The error callback only logs, so
        /// after a failed request the Show coroutine keeps polling.
        /// </summary>
        private bool isInit;

        #region Subscriber

        /// <summary>
        /// For EQUIP_WORLD_PET, the meaning depends on the mode. In explore mode the chosen pet is
        /// sent exploring. The currently equipped pet only gets an information popup, and a pet
        /// whose tier slot is already occupied needs a confirmation first. Outside explore mode the
        /// pet is equipped, with a confirmation first if it is exploring. UPDATE_PET_LIST only
        /// refreshes the top info and the grid items.
        /// </summary>
        public void Subscribe(SubscribeType type, string nPetCode)
        {
            switch (type)
            {
                case SubscribeType.EQUIP_WORLD_PET:
                    if (isExploreMode)
                    {
                        var selectedPet = PetInspector.instance.GetPetInfo(nPetCode);
                        var equipPet = LineGameManager.instance.GetUser().GetEquipPet();

                        if (equipPet != null && equipPet.friendId == nPetCode)
                        {
                            var cancle = I2.Loc.ScriptLocalization.Get("Text.Pet.Explore.EquipCancel");
                            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, cancle, UIWidget.Pivot.Center);
                        }
                        else if (this.activeExploreFriends.ContainsKey(selectedPet.friendSlot))
                        {
                            var change = I2.Loc.ScriptLocalization.Get("Text.Pet.Explore.Change");
                            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, change, UIWidget.Pivot.Center,
                                () =>
                                {
                                    this.SendExploreFrined(nPetCode);
                                },
                                null);
                        }
                        else
                        {
                            this.SendExploreFrined(nPetCode);
                        }
                    }
                    else
                    {
                        // An exploring pet can still be equipped. Once the server accepts the
                        // change, _changeWorldPet drops its local explore entry.
                        if (this.IsActiveExplore(nPetCode))
                        {
                            var exploreCancle = I2.Loc.ScriptLocalization.Get("Text.Pet.Explore.ExploreCancel");
                            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, exploreCancle, UIWidget.Pivot.Center,
                                    () =>
                                    {
                                        this._onSelectWorldPet(nPetCode);
                                    },
                                    null);
                        }
                        else
                        {
                            this._onSelectWorldPet(nPetCode);
                        }
                    }
                    break;
                case SubscribeType.UPDATE_PET_LIST:
                    this._updateBottomPetList();
                    break;
            }
        }

        #endregion

        #region WindowBase Override

        public override bool Closeable
        {
            get { return true; }
        }

        /// <summary>
        /// Pairs with the Observer.Add in Initialize, so that events stop reaching this layer once
        /// it is destroyed.
        /// </summary>
        public void OnDestroy()
        {
            Observer.Remove(this);
        }

        #region Public

        /// <summary>
        /// param[0] must be a boxed bool, otherwise the cast throws. The dictionary is created
        /// before the shop request because the request's callback clears it and adds to it. Show is
        /// started as a coroutine because it has to wait for that callback.
        /// </summary>
        public override void Initialize(params object[] param)
        {
            Observer.Add(this);
            base.Initialize(param);
            this.isCallStageReadyLayer = (bool)param[0];

            this.activeExploreFriends = new Dictionary<FriendSlot, ExploreFriend>();
            this.GetPetSpinProduct();

            StartCoroutine(this.Show());
        }

        public override void CloseByButton()
        {
            this.Close();
        }

        #endregion

        #region Override

        /// <summary>
        /// Resolves child objects by fixed hierarchy paths. Any renamed or missing path makes Find
        /// return null, so the chained .gameObject or GetComponent call throws. For this reason the
        /// scene structure must match these strings exactly.
        /// </summary>
        protected override void GetRefObject()
        {
            this.topGachaObj = transform.Find("Background/anchor_top/Equip").gameObject;
            this.topExploreObj = transform.Find("Background/anchor_top/Explore").gameObject;
            this.exploreInfoObj = this.topExploreObj.transform.Find("ExploreInfo").gameObject;

            GameObject petInfoForWorld = this.topGachaObj.transform.Find("PetInfoForWorld/NotEmpty").gameObject;
            this.info = petInfoForWorld.transform.Find("Info").gameObject;
            this.grade = this.info.transform.Find("Grade").GetComponent<UISprite>();
            this.name = this.info.transform.Find("Name").GetComponent<UILabel>();
            this.left = petInfoForWorld.transform.Find("Left").gameObject;
            this.friendObj = this.left.transform.Find("PetIcon").gameObject;
            this.friendChangeEffect = this.left.transform.FindChild("PetIcon/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
            this.levelObj = this.left.transform.Find("Bg/LevelBg").gameObject;
            this.level = this.left.transform.Find("Bg/LevelBg/Level").GetComponent<UILabel>();
            this.btnExploreProgress = this.left.transform.Find("Explore/Progress").gameObject;
            this.btnExploreDone = this.left.transform.Find("Explore/Done").gameObject;
            this.exploreCover = this.left.transform.Find("Explore/Cover").GetComponent<UIPanel>();
            this.exploreParticle = this.left.transform.Find("Explore/Light/Particle").GetComponent<ParticleSystem>();

            GameObject right = petInfoForWorld.transform.Find("Right").gameObject;
            this.skillDescFold = right.transform.Find("101_DescFold").gameObject;
            this.skillDescOpen = right.transform.Find("102_DescOpen").gameObject;
            this.skillCon = right.transform.Find("spine").GetComponent<Spine.Unity.SkeletonAnimation>();
            this.skillObj = this.skillDescOpen.transform.Find("FriendSkill/SkillObj").gameObject;

            // Collected
            GameObject collected = transform.Find("Collected").gameObject;
            this.ownedPetCount = collected.transform.Find("OwnCount").GetComponent<UILabel>();
            this.btnPagePrev = collected.transform.Find("PrevPage").gameObject;
            this.btnPageNext = collected.transform.Find("NextPage").gameObject;
            this.petList = collected.transform.Find("PetList").gameObject;
            this.petEmpty = collected.transform.Find("PetEmpty").gameObject;
            this.grid = this.petList.transform.Find("Grid").gameObject;
            this.btnSortGrade = collected.transform.Find("Sorting/Grade/On").gameObject;
            this.btnSortLevel = collected.transform.Find("Sorting/Level/On").gameObject;

            // New or Premium BuyButton
            buttonSet = collected.transform.Find("BuyButton").gameObject;
            this.btnNormal = buttonSet.transform.Find("Normal").gameObject;
            this.normalCoupon = this.btnNormal.transform.Find("Coupon").gameObject;
            this.normalCost = this.btnNormal.transform.Find("Cost").gameObject;
            this.normalCostPrice = this.normalCost.transform.Find("Price").GetComponent<UILabel>();
            // The "PriceSale" object is the discount display. It holds the original price, and its
            // "Sale" child holds the discounted price. "Price" is the plain label used when there
            // is no discount.
            this.normalCostPriceOriginal = this.normalCost.transform.Find("PriceSale").GetComponent<UILabel>();
            this.normalCostPriceSale = this.normalCost.transform.Find("PriceSale/Sale").GetComponent<UILabel>();
            this.normalCostIcon = this.normalCost.transform.Find("Icon").GetComponent<UISprite>();
            this.normalCostIconShadow = this.normalCost.transform.Find("Icon/Shadow").GetComponent<UISprite>();
            this.normalEventSale = this.btnNormal.transform.Find("Events/Sale").gameObject;
            this.normalEventSaleRate = this.normalEventSale.transform.Find("Rate").GetComponent<UILabel>();
            this.btnPremium = buttonSet.transform.Find("Premium").gameObject;
            this.premiumCoupon = this.btnPremium.transform.Find("Coupon").gameObject;
            this.premiumCost = this.btnPremium.transform.Find("Cost").gameObject;
            this.premiumCostPrice = this.premiumCost.transform.Find("Price").GetComponent<UILabel>();
            this.premiumCostPriceOriginal = this.premiumCost.transform.Find("PriceSale").GetComponent<UILabel>();
            this.premiumCostPriceSale = this.premiumCost.transform.Find("PriceSale/Sale").GetComponent<UILabel>();
            this.premiumCostIcon = this.premiumCost.transform.Find("Icon").GetComponent<UISprite>();
            this.premiumCostIconShadow = this.premiumCost.transform.Find("Icon/Shadow").GetComponent<UISprite>();
            this.premiumEventRateUp = this.btnPremium.transform.Find("Events/RateUp").gameObject;
            this.premiumEventSale = this.btnPremium.transform.Find("Events/Sale").gameObject;
            this.premiumEventSaleRate = this.premiumEventSale.transform.Find("Rate").GetComponent<UILabel>();

            // limited or normal event BuyButton
            this.btnSuperPremium = buttonSet.transform.Find("SuperPremium").gameObject;
            this.superPremiumCostPrice = this.btnSuperPremium.transform.Find("Cost/Price").GetComponent<UILabel>();
            this.superPremiumCostPriceOriginal = this.btnSuperPremium.transform.Find("Cost/PriceSale").GetComponent<UILabel>();
            this.superPremiumCostPriceSale = this.btnSuperPremium.transform.Find("Cost/PriceSale/Sale").GetComponent<UILabel>();
            this.superPremiumEventRateUp = this.btnSuperPremium.transform.Find("Events/RateUp").gameObject;
            this.superPremiumEventSale = this.btnSuperPremium.transform.Find("Events/Sale").gameObject;
            this.superPremiumEventSaleRate = this.superPremiumEventSale.transform.Find("Rate").GetComponent<UILabel>();

            // explore
            for (int i = 0; i < this.exploreSlotMax; i++)
            {
                this.exploreSlotBgList[i] = this.topExploreObj.transform.Find("Bg/" + i).gameObject;
                this.exploreSlotParticleList[i] = this.exploreSlotBgList[i].transform.Find("Effect/Particle").GetComponent<ParticleSystem>();
                this.exploreSlotCoverList[i] = this.exploreSlotBgList[i].transform.Find("Cover").GetComponent<UIPanel>();
            }

            // Sorting
            if (this.friendChangeEffect)
            {
                Renderer renderer = this.friendChangeEffect.transform.FindChild("0").GetComponent<Renderer>();
                renderer.sortingLayerName = this.SortingLayerName;
                renderer.sortingOrder = this.SortingOrderMax + 25;

                renderer = this.friendChangeEffect.transform.FindChild("1").GetComponent<Renderer>();
                renderer.sortingLayerName = this.SortingLayerName;
                renderer.sortingOrder = this.SortingOrderMax + 35;
            }
        }

        /// <summary>
        /// Hides the page arrows and the skill animation until data arrives. _displayPageMoveBtn
        /// and the Show coroutine turn them on later.
        /// </summary>
        protected override void SetActiveStatus()
        {
            this.btnPageNext.gameObject.SetActive(false);
            this.btnPagePrev.gameObject.SetActive(false);
            this.skillCon.gameObject.SetActive(false);
        }

        #endregion

        #endregion

        #region Initialize

        /// <summary>
        /// Loads the spin products and the current explorers in one request. The products go into
        /// the shared table keyed by productId; a repeated productId in the response would make
        /// Dictionary.Add throw. Each explorer's slot arrives as a string and is converted by
        /// comparing it with the ToString of every enum value from NONE to EXPLORE_GOLD; a string
        /// that matches none stays NONE. Two explorers resolving to the same slot would also throw
        /// on Add.
        /// </summary>
        private void GetPetSpinProduct()
        {
            ApiRequest.Shop("friendspin").Call((Result result) =>
            {
                // Cleared first so that products from an earlier opening do not linger. Close
                // clears the table again when leaving.
                AlwaysOnMonoBehaviour<SharedData>.instance.products.Clear();
                for (int i = 0; i < result.products.Count; i++)
                {
                    AlwaysOnMonoBehaviour<SharedData>.instance.products.Add(result.products[i].productId, result.products[i]);
                }

                AlwaysOnMonoBehaviour<SharedData>.instance.bonusPlatinumFriendNums = result.bonusPlatinumFriendNums;

                this.currentMillis = result.currentMillis;

                this.activeExploreFriends.Clear();
                for (int i = 0; i < result.exploreFriends.Count; i++)
                {
                    FriendSlot targetSlot = FriendSlot.NONE;

                    for (int j = (int)FriendSlot.NONE; j <= (int)FriendSlot.EXPLORE_GOLD; j++)
                    {
                        if (result.exploreFriends[i].friendSlot == ((FriendSlot)j).ToString())
                        {
                            targetSlot = (FriendSlot)j;
                            break;
                        }
                    }

                    this.activeExploreFriends.Add(targetSlot, result.exploreFriends[i]);
                }

                this.isInit = true;
            }, (type) =>
            {
                Zentazo.Logger.Log(type.ToString());
            });
        }

        /// <summary>
        /// Polls every 0.1 s until the shop callback has run and PetInspector has its pet metadata,
        /// then builds the UI in a fixed order. UpdateButtonInfo needs the product table.
        /// InitFriendsList creates pageList and skillInfoList, which UpdateFriendsEquipInfo and
        /// _movePage(1) both rely on.
        /// </summary>
        private IEnumerator Show()
        {
            while (!this.isInit || PetInspector.instance.petMetas == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlayBGM("bgm_friends_2");
            this.UpdateButtonInfo();

            this.currentSortType = FriendSortType.Grade;
            this.InitFriendsList();
            this.UpdateFriendsEquipInfo();

            this.ShowExploreButton();
            this.skillCon.gameObject.SetActive(true);
            this.exploreParticle.gameObject.SetActive(true);
            // Each cover panel is drawn 5 sorting orders above its particle renderer, so the cover
            // masks the particles instead of sitting underneath them.
            this.exploreCover.sortingOrder = this.exploreParticle.GetComponent<Renderer>().sortingOrder + 5;
            for (int i = 0; i < this.exploreSlotParticleList.Length; i++)
            {
                this.exploreSlotCoverList[i].sortingOrder = this.exploreSlotParticleList[i].GetComponent<Renderer>().sortingOrder + 5;
            }

            // Starts the loop in which PlayEquipFriend reschedules itself every 6 s while an
            // equipped pet exists.
            this.Invoke("PlayEquipFriend", 1);

            // This call is the base class overload that takes a callback and a bool, not this
            // coroutine. The PET_SHOP tutorial opens from its callback when CheckTutorial says it
            // is due.
            this.Show(() =>
            {
                if (ZenleTiaUtils.CheckTutorial(TutorialType.PET_SHOP))
                {
                    SceneManager.instance.ShowLayer<SimpleTutorialLayer>("SimpleTutorialLayer", SceneManager.HidePrevLayerType.NONE).ShowTutorial(TutorialType.PET_SHOP);
                }
            }, false);

            this._movePage(1);
        }

        #endregion
        #region Ui Control

        #region CommonUi

        /// <summary>
        /// Lays out the spin buttons. When bonusPlatinumFriendNums is positive, the set is scaled
        /// to 0.9, the normal and premium buttons move to x -260 and 0, and the third button is
        /// shown. Otherwise the two buttons sit at -135 and 135. A held coupon replaces the price
        /// block. The product keys TP002, TP001 and TP005 must be in the shared table, because the
        /// indexer throws on a missing key.
        /// </summary>
        private void UpdateButtonInfo()
        {
            this.hasNormalCoupon = LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.NORMAL_FRIEND_SPIN_COUPON) > 0;
            this.hasPremiumCoupon = LineGameManager.instance.GetUser().GetOwnItemCount(ItemsType.PREMIUM_FRIEND_SPIN_COUPON) > 0;

            bool hasSuperPremiumItem = AlwaysOnMonoBehaviour<SharedData>.instance.bonusPlatinumFriendNums > 0;

            this.buttonSet.transform.localScale = new Vector3(hasSuperPremiumItem ? 0.9f : 1.0f, hasSuperPremiumItem ? 0.9f : 1.0f, 1f);
            this.btnNormal.transform.localPosition = new Vector3(hasSuperPremiumItem ? -260.0f : -135.0f, 0, 0);
            this.btnPremium.transform.localPosition = new Vector3(hasSuperPremiumItem ? 0.0f : 135.0f, 0, 0);
            this.btnSuperPremium.SetActive(hasSuperPremiumItem);

            this.normalCoupon.SetActive(this.hasNormalCoupon);
            this.normalCost.SetActive(!this.hasNormalCoupon);
            if (!this.hasNormalCoupon)
            {
                Product normalProduct = AlwaysOnMonoBehaviour<SharedData>.instance.products["TP002"];
                this.normalPriceValue = (int)normalProduct.salePrice;
                // The same value goes into the plain price label and the discounted label. Only
                // the visibility flags below decide which one is seen. For example, discountRate
                // 20 shows the original and sale pair plus a "20%" badge, and discountRate 0 shows
                // only the plain price.
                this.normalCostPriceSale.text = this.normalCostPrice.text = this.normalPriceValue.ToString();
                this.normalCostPriceOriginal.text = ((int)normalProduct.originalPrice).ToString();
                this.normalCostPrice.gameObject.SetActive(normalProduct.discountRate <= 0);
                this.normalCostPriceOriginal.gameObject.SetActive(normalProduct.discountRate > 0);
                this.normalCost.GetComponent<CenterAlign>().Recenter();

                GoodsType purchaseMethodGoodsType = ItemTypeUtil.GetPurchaseGoodsType(normalProduct.purchaseMethod);
                this.normalCostIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(purchaseMethodGoodsType);
                // MakePixelPerfect sets the sprite to its native size, so the scale that follows
                // is applied to that size: 0.31 for diamond icons, 0.33 for other currencies.
                this.normalCostIcon.MakePixelPerfect();
                this.normalCostIcon.transform.localScale = purchaseMethodGoodsType == GoodsType.DIAMOND ? new Vector3(0.31f, 0.31f, 1) : new Vector3(0.33f, 0.33f, 1);
                this.normalCostIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(purchaseMethodGoodsType);
                this.normalCostIconShadow.MakePixelPerfect();

                bool isActiveDiscount = normalProduct.discountRate > 0;
                this.normalEventSale.SetActive(isActiveDiscount);
                this.normalEventSaleRate.text = normalProduct.discountRate.ToString() + "%";
            }

            this.premiumCoupon.SetActive(this.hasPremiumCoupon);
            this.premiumCost.SetActive(!this.hasPremiumCoupon);
            if (!this.hasPremiumCoupon)
            {
                Product premiumProduct = AlwaysOnMonoBehaviour<SharedData>.instance.products["TP001"];
                this.premiumPriceValue = (int)premiumProduct.salePrice;
                this.premiumCostPriceSale.text = this.premiumCostPrice.text = this.premiumPriceValue.ToString();
                this.premiumCostPriceOriginal.text = ((int)premiumProduct.originalPrice).ToString();
                this.premiumCostPrice.gameObject.SetActive(premiumProduct.discountRate <= 0);
                this.premiumCostPriceOriginal.gameObject.SetActive(premiumProduct.discountRate > 0);
                this.premiumCost.GetComponent<CenterAlign>().Recenter();

                GoodsType purchaseMethodGoodsType = ItemTypeUtil.GetPurchaseGoodsType(premiumProduct.purchaseMethod);
                this.premiumCostIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(purchaseMethodGoodsType);
                this.premiumCostIcon.MakePixelPerfect();
                this.premiumCostIcon.transform.localScale = purchaseMethodGoodsType == GoodsType.DIAMOND ? new Vector3(0.31f, 0.31f, 1) : new Vector3(0.33f, 0.33f, 1);
                this.premiumCostIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(purchaseMethodGoodsType);
                this.premiumCostIconShadow.MakePixelPerfect();

                bool isActiveDiscount = premiumProduct.discountRate > 0;
                this.premiumEventSale.SetActive(isActiveDiscount);
                this.premiumEventSaleRate.text = premiumProduct.discountRate.ToString() + "%";

                // The rate-up badge shows only if the event object exists, still has time left, is
                // active, and reports IsOK. All four conditions must hold.
                bool isActiveEvent = AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent != null && AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent.remainSeconds > 0 && AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent.active && AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent.IsOK;
                this.premiumEventRateUp.SetActive(isActiveEvent);
                // Asks the Events grid to reposition, so that whichever badges remain active are
                // laid out again after the sale badge is toggled.
                UIGrid grid = this.premiumEventSale.transform.parent.GetComponent<UIGrid>();
                if (grid)
                {
                    grid.repositionNow = true;
                }
            }

            // The third product has no coupon branch and no currency icon setup. Its price and
            // badges are set only while the bonus count makes the button visible.
            if (hasSuperPremiumItem)
            {
                Product superPremiumProduct = AlwaysOnMonoBehaviour<SharedData>.instance.products["TP005"];
                this.superPremiumPriceValue = (int)superPremiumProduct.salePrice;
                this.superPremiumCostPriceSale.text = this.superPremiumCostPrice.text = this.superPremiumPriceValue.ToString();
                this.superPremiumCostPriceOriginal.text = ((int)superPremiumProduct.originalPrice).ToString();
                this.superPremiumCostPrice.gameObject.SetActive(superPremiumProduct.discountRate <= 0);
                this.superPremiumCostPriceOriginal.gameObject.SetActive(superPremiumProduct.discountRate > 0);


                bool isActiveDiscount = superPremiumProduct.discountRate > 0;
                this.superPremiumEventSale.SetActive(isActiveDiscount);
                this.superPremiumEventSaleRate.text = superPremiumProduct.discountRate.ToString() + "%";

                bool isActiveEvent = AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent != null && AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent.remainSeconds > 0 && AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent.active && AlwaysOnMonoBehaviour<SharedData>.instance.premiumFriendSummonEvent.IsOK;
                this.superPremiumEventRateUp.SetActive(isActiveEvent);
            }
        }

        // 탐색 버튼 display
        public void ShowExploreButton()
        {
            // Shows the "done" button when at least one explorer is marked complete or has a
            // remainTime of 0 or more. It shows the "progress" button when explorers exist but
            // none qualify, and neither button when no slot is occupied. For example, a single
            // explorer with remainTime -3600000 and complete false gives "progress".
            bool hasExploreFriend = this.activeExploreFriends.Count > 0;
            bool isComplete = false;
            for (int i = 0; i < this.activeExploreFriends.Count; i++)
            {
                FriendSlot slot = this.activeExploreFriends.Keys.ElementAt(i);
                if (this.activeExploreFriends[slot].complete || this.activeExploreFriends[slot].remainTime >= 0L)
                {
                    isComplete = true;
                    break;
                }
            }
            this.btnExploreDone.SetActive(hasExploreFriend && isComplete);
            this.btnExploreProgress.SetActive(hasExploreFriend && !isComplete);
        }

        /// <summary>
        /// Returns false for an unknown pet. A -1 in either bound means the pet is always in its
        /// sale period. Otherwise both bounds are inclusive: with start 1000, end 2000 and
        /// currentMillis 2000, the result is true.
        /// </summary>
        private bool _isSaleDuration(string nPetNum)
        {
            Pet petMeta = PetInspector.instance.GetPetInfo(nPetNum);
            if (null == petMeta)
            {
                return false;
            }

            if (-1 == petMeta.startDtm || -1 == petMeta.endDtm)
            {
                return true;
            }
            else if (petMeta.startDtm <= this.currentMillis && this.currentMillis <= petMeta.endDtm)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region FriendList

        /// <summary>
        /// Re-sorts the same enablePetList and reloads each grid item in place; it does not create
        /// or destroy items. Item i is found on page i / 6 by the child name i. For example, i = 7
        /// is looked up as child "7" on pageList[1]. Positions that InitFriendsList skipped (not on
        /// sale and not owned) have no child and are passed over, so after a re-sort an existing
        /// child shows whichever pet now sorts into its index.
        /// </summary>
        private void UpdateFriendsList()
        {
            int friendsCount = this.enablePetList.Count;
            this.totalPage = friendsCount / this.pageItemCount;
            if (friendsCount % this.pageItemCount > 0)
            {
                this.totalPage++;
            }
            this.petList.SetActive(friendsCount > 0);
            this.petEmpty.SetActive(friendsCount <= 0);
            if (friendsCount <= 0)
            {
                return;
            }

            // Shown as owned count over the number of enabled pets, for example "12/30".
            this.ownedPetCount.text = LineGameManager.instance.GetUser().ownPets.Count + "/" + friendsCount;

            this.SortPet(this.enablePetList, this.currentSortType);

            for (int i = 0; i < this.enablePetList.Count; i++)
            {
                int page = i / this.pageItemCount;
                Transform itemTransform = this.pageList[page].transform.Find(i.ToString());
                if (itemTransform == null)
                {
                    continue;
                }
                GridItemPet gridItemPet = itemTransform.GetComponent<GridItemPet>();

                if (i < friendsCount)
                {
                    Pet petMeta = this.enablePetList[i];
                    if (this._isSaleDuration(petMeta.friendId)
                        || PetInspector.instance.HasPet(petMeta.friendId))
                    {
                        gridItemPet.init(i);
                        gridItemPet.SetData(petMeta.friendId);
                        gridItemPet.UpdateData();
                        gridItemPet.ShowExplore(this.IsActiveExplore(petMeta.friendId));
                    }
                }
                else
                {
                    gridItemPet.Empty();
                }
            }

            for (int i = 0; i < this.totalPage; i++)
            {
                this.pageList[i].Reposition();
            }
        }

        /// <summary>
        /// Builds the list once. The template grid is cloned into one page per 6 pets at x = -220 +
        /// 670 * i and y 140; the 670-unit stride matches the -670 per page used by
        /// _movePageCoroutine. The template is then destroyed, so this method must not run a second
        /// time. Items are created only for pets that are in their sale period or owned, and each
        /// item is named by its sorted index.
        /// </summary>
        private void InitFriendsList()
        {
            this.petList.SetActive(true);
            this.petEmpty.SetActive(false);

            this.enablePetList = PetInspector.instance.GetEnablePetList();
            int friendsCount = this.enablePetList.Count;

            this.totalPage = friendsCount / this.pageItemCount;
            if (friendsCount % this.pageItemCount > 0)
            {
                this.totalPage++;
            }
            this.pageList = new UIGrid[this.totalPage];
            for (int i = 0; i < this.totalPage; i++)
            {
                GameObject gridGo = UnityEngine.Object.Instantiate(this.grid.gameObject);
                gridGo.transform.parent = this.grid.transform.parent;
                gridGo.transform.localPosition = new Vector3(-220 + 670 * i, 140, 0);
                gridGo.transform.localScale = Vector3.one;
                gridGo.name = "Page" + i;
                this.pageList[i] = gridGo.GetComponent<UIGrid>();
            }
            Destroy(this.grid);

            this.SortPet(this.enablePetList, this.currentSortType);
            this.gridItemList = new List<GridItemPet>();
            // The item prefab is loaded from the "World" bundle. Each clone gets its own
            // GridItemPet: press and release drive drag paging, and click opens the pet info
            // layer.
            GameObject childResource = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "PetGridItem");
            for (int i = 0; i < this.enablePetList.Count; i++)
            {
                Pet data = this.enablePetList[i];
                if (this._isSaleDuration(data.friendId) || PetInspector.instance.HasPet(data.friendId))
                {
                    int page = i / this.pageItemCount;
                    GameObject child = NGUITools.AddChild(this.pageList[page].gameObject, childResource);
                    GridItemPet item = child.AddComponent<GridItemPet>();
                    item.init(i);
                    item.name = i.ToString();
                    item.OnMouseDown += this._onPressBottomPetItem;
                    item.OnMouseRelease += this._onReleaseBottomPetItem;
                    item.OnMouseClick += this._onClickBottomPetItem;
                    item.SetData(data.friendId);
                    item.SetParent(this.GetComponent<UIPanel>());
                    item.UpdateData();
                    item.ShowExplore(this.IsActiveExplore(data.friendId));
                    this.gridItemList.Add(item);
                }
            }
            for (int i = 0; i < this.totalPage; i++)
            {
                this.pageList[i].Reposition();
            }
            // Gives prevGridPosX a starting value before the first press.
            this.prevGridPosX = this.pageList[0].transform.localPosition.x;
            this.ownedPetCount.text = LineGameManager.instance.GetUser().ownPets.Count + "/" + friendsCount;

            // Clones four skill rows 30 units apart at y 40, 10, -20 and -50, then destroys the
            // template so that only the clones remain under its parent.
            for (int i = 0; i < this.skillInfoList.Length; i++)
            {
                FriendSkillInfo skill = UnityEngine.Object.Instantiate(this.skillObj).AddComponent<FriendSkillInfo>();
                skill.name = "Skill" + i;
                skill.gameObject.transform.parent = this.skillObj.transform.parent;
                skill.gameObject.transform.localScale = Vector3.one;
                skill.gameObject.transform.localPosition = new Vector3(0f, 40 - i * (25 + 5), 0f);
                this.skillInfoList[i] = skill;
            }
            Destroy(this.skillObj);
        }
        // 드래그 시작
        private void _onPressBottomPetItem(int nPetIndex)
        {
            // Stops any page slide that is still running so it does not fight the drag. It then
            // records the x of the container that holds the pages, which the release handler
            // compares against.
            this.StopCoroutine("_movePageCoroutine");
            this.prevGridPosX = this.pageList[this.currentPage - 1].transform.parent.localPosition.x;
        }

        // 드래그 종료
        private void _onReleaseBottomPetItem(int nPetIndex)
        {
            // A move of more than 50 units counts as a drag. Moving right (x grows) turns to the
            // previous page and moving left to the next page. A shorter move slides back to the
            // current page.
            float nowPosX = this.pageList[this.currentPage - 1].transform.parent.localPosition.x;

            bool bDraged = this._isDragged(nowPosX);
            if (bDraged)
            {
                if (this.prevGridPosX < nowPosX)
                {
                    this._movePrevPage();
                }
                else if (this.prevGridPosX > nowPosX)
                {
                    this._moveNextPage();
                }
            }
            else
            {
                this._moveCurrentPage();
            }
        }

        private void _onClickBottomPetItem(int nPetIndex)
        {
            // Repeats the same sort with the same sort type, so that nPetIndex, which is the
            // item's sorted index, selects the pet the item shows. The info layer gets the pet,
            // the mode-based call type and its explore entry, which is null when the pet is not
            // exploring.
            this.SortPet(this.enablePetList, this.currentSortType);
            Pet meta = this.enablePetList[nPetIndex];
            SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.NONE, new object[] { meta, this.isExploreMode ? PET_INFO_CALL_TYPE.PET_EXPLORE : PET_INFO_CALL_TYPE.PET_SHOP, this.GetExploreInfo(meta.friendId) });
        }

        private bool _isDragged(float posX)
        {
            // Reads the container position itself and checks the 50-unit threshold against
            // prevGridPosX. For example, a 40-unit move is not a drag and a 60-unit move is.
            float nowPosX = this.pageList[this.currentPage - 1].transform.parent.localPosition.x;

            if (50.0f < Mathf.Abs(nowPosX - this.prevGridPosX))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pet list 정렬
        /// </summary>
        /// <param name="pets"></param>
        /// <param name="sortType"></param>
        private void SortPet(List<Pet> pets, FriendSortType sortType)
        {
            // A descending bubble sort. For the Grade type the key is grade * 100 + level, and for
            // the Level type it is grade + level * 100. On equal keys, the pet with the lower
            // order value comes first. For example, pet A (grade 3, level 5) and pet B (grade 2,
            // level 40) score 305 and 240 by grade, so A stays first; by level they score 503 and
            // 4002, so they swap. The weighted key wins only while the other term stays below 100.
            for (int i = 0; i < pets.Count; i++)
            {
                for (int j = 0; j < pets.Count - i - 1; j++)
                {
                    int nGradeWeight = 1;
                    int nLevelWeight = 1;

                    switch (sortType)
                    {
                        case FriendSortType.Grade:
                            nGradeWeight = 100;
                            break;
                        case FriendSortType.Level:
                            nLevelWeight = 100;
                            break;
                    }

                    int nBeforeSortValue = (PetInspector.instance.GetGradeByEnum(pets[j].grade) * nGradeWeight) + (PetInspector.instance.GetLevel(pets[j].friendId) * nLevelWeight);
                    int nAfterSortValue = (PetInspector.instance.GetGradeByEnum(pets[j + 1].grade) * nGradeWeight) + (PetInspector.instance.GetLevel(pets[j + 1].friendId) * nLevelWeight);

                    if (nBeforeSortValue < nAfterSortValue)
                    {
                        Pet p = pets[j];
                        pets[j] = pets[j + 1];
                        pets[j + 1] = p;
                    }
                    else if (nBeforeSortValue == nAfterSortValue && pets[j].order > pets[j + 1].order)
                    {
                        Pet p = pets[j];
                        pets[j] = pets[j + 1];
                        pets[j + 1] = p;
                    }
                }
            }
        }

        #endregion

        #region CurrentFriend

        /// <summary>
        /// The public entry that opens or folds the skill panel of the equipped pet.
        /// </summary>
        public void ToggleEquippedPetSkill()
        {
            this.UpdateSkillDescription();
        }

        private void UpdateSkillDescription()
        {
            // isClose is true while the folded view is visible. In that case the panel opens and
            // the left block springs to x -170; otherwise it folds and the block springs back to
            // 0, with spring strength 8.
            bool isClose = this.skillDescFold.activeSelf;
            this.skillDescFold.SetActive(!isClose);
            this.skillDescOpen.SetActive(isClose);

            SpringPosition.Begin(this.left, new Vector3(isClose ? -170 : 0, 0, 0), 8.0f);

            // Looks up the skill animation again by its full path if the cached reference is gone,
            // then plays "action" once followed by a looping "idle".
            if (null == this.skillCon)
            {
                this.skillCon = this.transform.FindChild("Background/anchor_top/Equip/PetInfoForWorld/NotEmpty/Right/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
            }

            if (null != this.skillCon)
            {
                this.skillCon.state.SetAnimation(0, "action", false);
                this.skillCon.state.AddAnimation(0, "idle", true, 0);
            }
        }

        /// <summary>
        /// Refreshes the top panel for the equipped pet. With no equipped pet (null or an empty
        /// friendId), the info, level and fold view are hidden and any shown pet is destroyed.
        /// Otherwise the labels are filled, and the pet model is recreated only when the equipped
        /// pet has changed; a change also replays the change effect from its setup pose.
        /// </summary>
        public void UpdateFriendsEquipInfo()
        {
            UserPet equipPet = LineGameManager.instance.GetUser().GetEquipPet();
            bool hasFriend = (equipPet != null) && equipPet.friendId != string.Empty;
            this.info.SetActive(hasFriend);
            this.levelObj.SetActive(hasFriend);
            this.skillDescFold.SetActive(hasFriend);
            if (!hasFriend)
            {
                if (null != this.friend)
                {
                    Destroy(this.friend.gameObject);
                    this.friend = null;
                }
                return;
            }

            Pet petMeta = PetInspector.instance.GetPetInfo(equipPet.friendId);
            this.level.text = equipPet.level.ToString();
            this.name.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + petMeta.friendId + ".Name"); ;
            this.grade.spriteName = PetInspector.instance.GetGradeSpriteName(petMeta.friendId);
            this.grade.MakePixelPerfect();
            this.grade.transform.localScale = new Vector3(1.3F, 1.3F, 1);
            this.info.GetComponent<CenterAlign>().Recenter();

            if (null != this.friend && this.friend.FriendCode != petMeta.friendId)
            {
                Destroy(this.friend.gameObject);
                this.friend = null;

                this.friendChangeEffect.Skeleton.SetToSetupPose();
                this.friendChangeEffect.state.SetAnimation(0, "animation", false);
            }

            if (null == this.friend)
            {
                this.friend = Friend.Create(petMeta.friendId, this.friendObj);
            }
            if (null != this.friend)
            {
                this.friend.SetSortingLayer(this.SortingLayerName);
                this.friend.SetSortingOrder(this.SortingOrderMax);

                // Scales the pet up from 0.3 to 1 over 0.3 s, and destroys the tween when it
                // finishes. Because of that, each call starts a fresh TweenScale.
                TweenScale ts = TweenScale.Begin(friend.gameObject, 0.3f, Vector3.one);
                ts.from = new Vector3(0.3f, 0.3f, 1f);

                ts.SetOnFinished(new EventDelegate.Callback(() =>
                {
                    Destroy(ts);
                }));

                // If this window has no AnimationCurveProperty, GetComponent returns null and
                // reading .curve throws. The empty catch keeps the tween's default curve in that
                // case.
                try
                {
                    ts.animationCurve = this.GetComponent<AnimationCurveProperty>().curve;
                }
                catch { }
            }


            // Fills the four rows in order. Slots with a real skill get a normal skill row, the
            // first slot after them gets the product skill row, and any remaining rows are hidden.
            // For example, a pet with two skills shows rows 0 and 1 as normal skills, row 2 as the
            // product skill, and hides row 3.
            bool hasProductSkill = false;
            for (int i = 0; i < this.skillInfoList.Length; i++)
            {
                if (i < petMeta.petSkills.Length && petMeta.petSkills[i].skillType != FRIEND_SKILL_TYPE.NONE)
                {
                    this.skillInfoList[i].InitNormalSkill(petMeta.friendId, i, petMeta.petSkills[i]);
                }
                else if (!hasProductSkill)
                {
                    this.skillInfoList[i].InitProductSkill(petMeta.friendId, null);
                    hasProductSkill = true;
                }
                else
                {
                    this.skillInfoList[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Plays the pet's action and schedules itself again in 6 s. The loop ends at the first
        /// call that finds no equipped pet.
        /// </summary>
        private void PlayEquipFriend()
        {
            if (null != this.friend)
            {
                this.friend.DoAction();
                this.Invoke("PlayEquipFriend", 6f);
            }
        }

        #endregion

        #region Event

        // Grid Event

        public UserPet GetUserPet(Pet pet, List<UserPet> userPets)
        {
            // A linear search by friendId that returns the first match. It returns null for a null
            // or empty list, or when no entry matches.
            if (null == userPets || userPets.Count == 0)
            {
                return null;
            }

            foreach (UserPet userPet in userPets)
            {
                if (userPet.friendId == pet.friendId)
                {
                    return userPet;
                }
            }
            return null;
        }

        #region Change

        /// <summary>
        /// Opens the selector for the normal slot, which lists every owned pet.
        /// </summary>
        private void OnEquipChange()
        {
            this.PetChange(FriendSlot.NORMAL);
        }

        /// <summary>
        /// Builds the pet list for the selector. The normal slot gets all owned pets, and an
        /// explore slot gets only the owned pets whose metadata slot matches it. The pet icon and
        /// the grid are hidden and the pet's action is stopped while the selector is open.
        /// OnActivatedFromBack shows the icon and grid again when this layer is returned to.
        /// </summary>
        private void PetChange(FriendSlot slot)
        {
            List<Pet> enablePetList = new List<Pet>();

            // 모든 펫
            if (slot == FriendSlot.NORMAL)
            {
                enablePetList = PetInspector.instance.GetOwnedPetList();
            }
            // 탐색 펫
            else
            {
                List<Pet> ownPet = PetInspector.instance.GetOwnedPetList();
                for (int i = 0; i < ownPet.Count; i++)
                {
                    if (ownPet[i].friendSlot == slot)
                    {
                        enablePetList.Add(ownPet[i]);
                    }
                }
            }

            friendObj.SetActive(false);
            petList.SetActive(false);
            if (null != this.friend)
            {
                this.friend.StopAction();
            }

            WindowBase window = SceneManager.instance.ShowLayer("PetSelectorLayer", SceneManager.HidePrevLayerType.NONE, slot, enablePetList, this.activeExploreFriends);
            window.OnActivatedFromBack = () =>
            {
                friendObj.SetActive(true);
                petList.SetActive(true);
            };
        }

        private void _onSelectWorldPet(string nPetCode)
        {
            this._changeWorldPet(nPetCode);
        }

        /// <summary>
        /// Updates the top panel and asks each existing grid item to reload its own data. It does
        /// not re-sort, re-page or create items.
        /// </summary>
        private void _updateBottomPetList()
        {
            this.UpdateFriendsEquipInfo();

            for (int i = 0; i < this.gridItemList.Count; i++)
            {
                GridItemPet item = this.gridItemList[i].GetComponent<GridItemPet>();
                item.UpdateData();
            }
        }

        /// <summary>
        /// Sends the equip request with touch input blocked. Both the success callback and the
        /// error callback enable touch again. On success the user object is replaced and the change
        /// is broadcast. The pet's local explore entry is dropped if it was exploring, the action
        /// loop restarts after 0.5 s, and the world and quest views refresh their pet if their
        /// singletons exist.
        /// </summary>
        private void _changeWorldPet(string nPetCode)
        {
            Pet selectedPet = PetInspector.instance.GetPetInfo(nPetCode);
            SceneManager.instance.DisableTouchScreen();
            Hashtable param = new Hashtable();
            param.Add("friendId", selectedPet.friendId);
            ApiRequest.PetChange(param).Call((Result result) =>
            {
                SceneManager.instance.EnableTouchScreen();
                LineGameManager.instance.SetUser(result.user);
                this.UpdateFriendsEquipInfo();
                Observer.Call(SubscribeType.UPDATE_PET_LIST);

                if (this.IsActiveExplore(nPetCode))
                {
                    this.activeExploreFriends.Remove(selectedPet.friendSlot);
                }

                if (null != this.friend)
                {
                    this.Invoke("PlayEquipFriend", 0.5f);
                }
                if (null != WorldInitializer.instance)
                {
                    WorldInitializer.instance.RefreshFriend();
                }
                if (null != QuestWorldManager.instance)
                {
                    QuestWorldManager.instance.RefreshFriend();
                }

                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_friends_slot_equip");
            }, (ApiErrorType apiErrorType) =>
            {
                SceneManager.instance.EnableTouchScreen();
            });
        }

        #endregion

        /// <summary>
        /// Coins are checked only when no normal coupon is held. A shortfall leads to a
        /// confirmation that opens the coin shop. Otherwise the spin layer opens for product TP002
        /// with the flag from IsUserOwnedAllPetMaxiumLevel, and OnGachaCallback is registered to
        /// refresh this window afterwards.
        /// </summary>
        private void NormalPetSpin()
        {
            if (!this.hasNormalCoupon && LineGameManager.instance.GetUser().totalCoin < this.normalPriceValue)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, I2.Loc.ScriptLocalization.Get("Text.CoinLack"), UIWidget.Pivot.Center,
                    () =>
                    {
                        SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.COIN);
                    },
                    null);
            }
            else
            {
                bool isOwnAllPet = ZenleTiaUtils.IsUserOwnedAllPetMaxiumLevel("normalPetNums");
                FriendsMaxLayer layer = (FriendsMaxLayer)SceneManager.instance.ShowLayer("FriendsMaxLayer", SceneManager.HidePrevLayerType.NONE, "TP002", isOwnAllPet);
                layer.onGacahCallback = OnGachaCallback;
            }
        }

        /// <summary>
        /// Refreshes the buttons first, because coupon counts and the bonus count may have changed.
        /// The list and the top panel follow.
        /// </summary>
        public void OnGachaCallback()
        {
            this.UpdateButtonInfo();
            this.UpdateFriendsList();
            this.UpdateFriendsEquipInfo();
        }

        /// <summary>
        /// Works like the normal spin, but with diamonds, the premium coupon, product TP001 and the
        /// "premiumPetNums" check.
        /// </summary>
        private void PremiumPetSpin()
        {
            if (!this.hasPremiumCoupon && LineGameManager.instance.GetUser().totalDiamond < this.premiumPriceValue)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, I2.Loc.ScriptLocalization.Get("Text.DiamondLack"), UIWidget.Pivot.Center,
                    () =>
                    {
                        SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.DIAMOND);
                    },
                    null);
            }
            else
            {
                bool isOwnAllPet = ZenleTiaUtils.IsUserOwnedAllPetMaxiumLevel("premiumPetNums");
                FriendsMaxLayer layer = (FriendsMaxLayer)SceneManager.instance.ShowLayer("FriendsMaxLayer", SceneManager.HidePrevLayerType.NONE, "TP001", isOwnAllPet);
                layer.onGacahCallback = OnGachaCallback;
            }
        }

        /// <summary>
        /// Has no coupon path: diamonds are always compared with the TP005 price. The flag passed
        /// to the spin layer comes from IsSuperPremiumPetSpinSpace.
        /// </summary>
        private void SuperPremiumPetSpin()
        {
            if (LineGameManager.instance.GetUser().totalDiamond < this.superPremiumPriceValue)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, I2.Loc.ScriptLocalization.Get("Text.DiamondLack"), UIWidget.Pivot.Center,
                    () =>
                    {
                        SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.DIAMOND);
                    },
                    null);
            }
            else
            {
                bool isOwnAllPet = ZenleTiaUtils.IsSuperPremiumPetSpinSpace();
                FriendsMaxLayer layer = (FriendsMaxLayer)SceneManager.instance.ShowLayer("FriendsMaxLayer", SceneManager.HidePrevLayerType.NONE, "TP005", isOwnAllPet);
                layer.onGacahCallback = OnGachaCallback;
            }
        }

        #endregion

        #region Explore

        /// <summary>
        /// Clones the info template once per slot at x -220, 0 and 220 (y -40), and gives each
        /// clone its FriendSlot from slotOrder. Unlike the grid template, this template is hidden
        /// rather than destroyed.
        /// </summary>
        private void InitExploreInfo()
        {
            exploreSlotList = new ExploreSlot[exploreSlotMax];
            for (int i = 0; i < this.exploreSlotList.Length; i++)
            {
                this.exploreSlotList[i] = UnityEngine.Object.Instantiate(this.exploreInfoObj).AddComponent<ExploreSlot>();
                this.exploreSlotList[i].transform.parent = this.exploreInfoObj.transform.parent;
                this.exploreSlotList[i].transform.localScale = Vector3.one;
                this.exploreSlotList[i].transform.localPosition = new Vector3(-220 + (220) * i, -40, 0);
                this.exploreSlotList[i].name = "slot" + i;
                this.exploreSlotList[i].Init(this.slotOrder[i]);
            }

            this.exploreInfoObj.SetActive(false);
        }

        /// <summary>
        /// Empties every slot widget and turns off every background effect. It uses
        /// exploreSlotList, which OnExplore creates.
        /// </summary>
        private void ClearExploreInfo()
        {
            for (int i = 0; i < this.exploreSlotMax; i++)
            {
                this.exploreSlotList[i].UpdateInfo(null);
                this.exploreSlotBgList[i].transform.Find("Effect").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows each slot's explorer, or null when the slot is empty. The background effect is
        /// turned on only for occupied slots.
        /// </summary>
        private void UpdateExploreInfo()
        {
            for (int i = 0; i < this.exploreSlotMax; i++)
            {
                FriendSlot slot = this.slotOrder[i];
                bool isActive = this.activeExploreFriends.ContainsKey(slot);
                bool isComplete = isActive && this.activeExploreFriends[slot].remainTime >= 0L;

                this.exploreSlotList[i].UpdateInfo(isActive ? this.activeExploreFriends[slot] : null);
                this.exploreSlotBgList[i].transform.Find("Effect").gameObject.SetActive(isActive);
            }
        }

        // 탐험 파견 보내기
        private void SendExploreFrined(string friendId)
        {
            // The slot is sent as the integer value of the pet's own tier slot. On success, only
            // the response entry whose slot name matches that slot replaces the local entry; if
            // none matches, the dictionary is left unchanged. Then the lists refresh, and the send
            // effect plays on the widget for that slot.
            Pet selectedPet = PetInspector.instance.GetPetInfo(friendId);

            SceneManager.instance.DisableTouchScreen();
            Hashtable param = new Hashtable();
            param.Add("slot", ((int)selectedPet.friendSlot));
            param.Add("friendId", selectedPet.friendId);
            ApiRequest.ExploreSend(param).Call((Result result) =>
            {
                LineGameManager.instance.SetUser(result.user);

                for (int i = 0; i < result.exploreFriends.Count; i++)
                {
                    if (result.exploreFriends[i].friendSlot == selectedPet.friendSlot.ToString())
                    {
                        this.activeExploreFriends[selectedPet.friendSlot] = result.exploreFriends[i];
                        break;
                    }
                }

                Observer.Call(SubscribeType.UPDATE_PET_LIST);

                this.UpdateExploreInfo();
                this.UpdateFriendsList();
                for (int i = 0; i < this.exploreSlotMax; i++)
                {
                    if (this.exploreSlotList[i].GetFriendSlot() == selectedPet.friendSlot)
                    {
                        this.exploreSlotList[i].ShowSendEffect();
                    }
                }

                SceneManager.instance.EnableTouchScreen();
            }, (ApiErrorType apiErrorType) =>
            {
                SceneManager.instance.EnableTouchScreen();
            });
        }

        /// <summary>
        /// Removes the entry locally only after the server confirms. Touch input is blocked until
        /// either callback runs.
        /// </summary>
        private void CancelExploreFrined(FriendSlot selectSlot)
        {
            SceneManager.instance.DisableTouchScreen();

            Hashtable param = new Hashtable();
            param.Add("slot", (int)selectSlot);

            ApiRequest.ExploreCancel(param).Call((Result result) =>
            {
                this.activeExploreFriends.Remove(selectSlot);
                Observer.Call(SubscribeType.UPDATE_PET_LIST);

                this.UpdateExploreInfo();
                this.UpdateFriendsList();

                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_exploration_slot");

                SceneManager.instance.EnableTouchScreen();
            }, (ApiErrorType apiErrorType) =>
            {
                SceneManager.instance.EnableTouchScreen();
            });
        }

        /// <summary>
        /// On success the explorer is kept in its slot rather than removed. Its remainTime is set
        /// to minus productHour in milliseconds, and complete is cleared. For example, productHour
        /// 2 gives -7,200,000, which ShowExploreButton treats as still in progress. Touch is
        /// enabled again before any reward window opens.
        /// </summary>
        private void RecieveExploreFrined(FriendSlot selectSlot)
        {
            SceneManager.instance.DisableTouchScreen();

            Hashtable param = new Hashtable();
            param.Add("slot", (int)selectSlot);
            ApiRequest.ExploreReceive(param).Call((Result result) =>
            {
                this.activeExploreFriends[selectSlot].remainTime = (long)-((this.activeExploreFriends[selectSlot].productHour * (60 * 60) * 1000d));
                this.activeExploreFriends[selectSlot].complete = false;
                Observer.Call(SubscribeType.UPDATE_PET_LIST);
                this.UpdateExploreInfo();

                SceneManager.instance.EnableTouchScreen();

                if (null != result.exploreReward)
                {
                    if (null != result.exploreReward.treasurePieceResult)
                    {
                        AlwaysOnMonoBehaviour<SharedData>.instance.lastObtainedTreasureID = result.exploreReward.treasurePieceResult.treasureId;
                    }

                    // The reward box type follows the slot tier. A treasure piece result is passed
                    // as the reward when present, otherwise the goods, and its treasureId is
                    // stored first as the last obtained treasure.
                    RewardWindow.BoxType boxType = RewardWindow.BoxType.None;
                    switch (selectSlot)
                    {
                        case FriendSlot.EXPLORE_BRONZE:
                            boxType = RewardWindow.BoxType.ExplorerBronze;
                            break;
                        case FriendSlot.EXPLORE_SILVER:
                            boxType = RewardWindow.BoxType.ExplorerSilver;
                            break;
                        case FriendSlot.EXPLORE_GOLD:
                            boxType = RewardWindow.BoxType.ExplorerGold;
                            break;
                    }
                    if (boxType != RewardWindow.BoxType.None)
                    {
                        var window = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.NONE);
                        window.InitializeWindow(RewardWindow.RewardFrom.Box, boxType, result.exploreReward.treasurePieceResult != null
                            ? (object)result.exploreReward.treasurePieceResult : result.exploreReward.goods);

                        window.Show();
                    }
                }
            }, (ApiErrorType apiErrorType) =>
            {
                SceneManager.instance.EnableTouchScreen();
            });
        }

        /// <summary>
        /// True when some explore slot currently holds this pet.
        /// </summary>
        private bool IsActiveExplore(string friendId)
        {
            return this.GetExploreInfo(friendId) != null;
        }

        /// <summary>
        /// Checks the bronze to gold slots in enum order and returns the first entry whose friendId
        /// matches. It returns null when the pet is in no slot.
        /// </summary>
        private ExploreFriend GetExploreInfo(string friendId)
        {
            for (int i = (int)FriendSlot.EXPLORE_BRONZE; i <= (int)FriendSlot.EXPLORE_GOLD; i++)
            {
                FriendSlot slot = (FriendSlot)i;
                if (this.activeExploreFriends.ContainsKey(slot))
                {
                    if (this.activeExploreFriends[slot].friendId == friendId)
                    {
                        return this.activeExploreFriends[slot];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts the owned pets whose metadata places them in the given slot tier. GetPetInfo must
        /// know every owned pet, because its result is dereferenced without a null check.
        /// </summary>
        private int GetEnableExploreCount(FriendSlot slot)
        {
            int count = 0;
            var ownPets = LineGameManager.instance.GetUser().ownPets;
            for (int i = 0; i < ownPets.Count; i++)
            {
                Pet petInfo = PetInspector.instance.GetPetInfo(ownPets[i].friendId);
                if (petInfo.friendSlot == slot)
                {
                    count++;
                }
            }

            return count;
        }


        /// <summary>
        /// The button's index is cast directly to FriendSlot, so each slot button's index must
        /// equal the enum value of its slot.
        /// </summary>
        private void OnExploreEmpty(GameObject obj)
        {
            Button button = obj.GetComponent<Button>();
            FriendSlot slot = (FriendSlot)button.index;
            this.PetChange(slot);
        }

        /// <summary>
        /// Only meaningful for an occupied slot, because the dictionary indexer throws for a
        /// missing key. A complete explorer is collected right away; otherwise the user must
        /// confirm before the explore is cancelled.
        /// </summary>
        private void OnExploreNotEmpty(GameObject obj)
        {
            Button button = obj.GetComponent<Button>();
            FriendSlot slot = (FriendSlot)button.index;

            if (this.activeExploreFriends[slot].complete)
            {
                this.RecieveExploreFrined(slot);
            }
            else
            {
                var confirm = I2.Loc.ScriptLocalization.Get("Text.Pet.Explore.Cancel");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, confirm, UIWidget.Pivot.Center,
                    () =>
                    {
                        this.CancelExploreFrined(slot);
                    },
                    null);
            }
        }

        /// <summary>
        /// Swaps the top panel and sets isExploreMode. That flag changes how Subscribe handles
        /// equip events and which call type the pet info layer receives. The slot widgets are built
        /// on the first entry only.
        /// </summary>
        private void OnExplore()
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_questworld_button");
            this.topGachaObj.SetActive(false);
            this.topExploreObj.SetActive(true);
            this.isExploreMode = true;

            if (this.exploreSlotList == null || this.exploreSlotList.Length <= 0)
            {
                this.InitExploreInfo();
            }
            this.UpdateExploreInfo();

            if (ZenleTiaUtils.CheckTutorial(TutorialType.PET_EXPLORER))
            {
                SceneManager.instance.ShowLayer<SimpleTutorialLayer>("SimpleTutorialLayer", SceneManager.HidePrevLayerType.NONE).ShowTutorial(TutorialType.PET_EXPLORER);
            }
        }

        /// <summary>
        /// Leaves explore mode and clears the slot widgets. OnSortGrade also resets the sort
        /// toggles and rebuilds the list, and the explore button state is recomputed.
        /// </summary>
        private void Back()
        {
            this.topGachaObj.SetActive(true);
            this.topExploreObj.SetActive(false);
            this.isExploreMode = false;
            this.ClearExploreInfo();

            this.OnSortGrade();
            this.ShowExploreButton();
        }

        /// <summary>
        /// Restores the previous background music and empties the shared product table. Then it
        /// either hides this layer or moves to the stage ready layer, hiding one layer, depending
        /// on how it was opened.
        /// </summary>
        private void Close()
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlayBgmBefore();
            AlwaysOnMonoBehaviour<SharedData>.instance.products.Clear();
            if (!this.isCallStageReadyLayer)
            {
                SceneManager.instance.HideLayer();
            }
            else
            {
                SceneManager.instance.ShowLayer("StageReady_Layer", SceneManager.HidePrevLayerType.ONE);
            }
        }

        #endregion

        #region pagging

        /// <summary>
        /// Starts the coroutine by name so that the stop call before it, and the one in the press
        /// handler, can cancel an earlier slide that is still running.
        /// </summary>
        private void _movePage(int nPage)
        {
            this.currentPage = nPage;

            this._displayPageMoveBtn();
            this.StopCoroutine("_movePageCoroutine");
            this.StartCoroutine("_movePageCoroutine");

            this.SetActiveItemPage(this.currentPage);
        }

        private IEnumerator _movePageCoroutine()
        {
            // The target is -670 per page after the first, so page 3 targets -1340. The loop runs
            // 14 times, and each step covers a third of the remaining distance. From 0 toward -670
            // the steps go to about -223 and then -372, and after 14 steps about (2/3)^14, roughly
            // 0.3%, is left. That remainder is closed by the final exact move.
            float targetX = -670 * (this.currentPage - 1);
            float uptoGoX = this.petList.transform.localPosition.x;
            uptoGoX = this.petList.transform.localPosition.x;

            int count = 15;
            while (0 < --count)
            {
                uptoGoX += (targetX - uptoGoX) / 3;
                this.petList.GetComponent<UIScrollView>().MoveRelative(new Vector3(uptoGoX - this.petList.transform.localPosition.x, 0, 0));
                yield return new WaitForEndOfFrame();
            }

            this.petList.GetComponent<UIScrollView>().MoveRelative(new Vector3(targetX - this.petList.transform.localPosition.x, 0, 0));

            yield return null;
        }

        /// <summary>
        /// With a single page both arrows are hidden. On the last page only the previous arrow is
        /// shown.
        /// </summary>
        private void _displayPageMoveBtn()
        {
            this.btnPageNext.SetActive(this.currentPage < this.totalPage);
            this.btnPagePrev.SetActive(this.currentPage > 1);
        }

        private void _moveCurrentPage()
        {
            this._movePage(this.currentPage);
        }
        private void _moveNextPage()
        {
            // Clamps to the last page. For example, with 3 pages, moving next from page 3 gives 4,
            // which becomes 3, so the slide simply re-centres that page.
            if (this.totalPage < ++this.currentPage)
            {
                this.currentPage = this.totalPage;
            }

            this._movePage(this.currentPage);
        }

        private void _movePrevPage()
        {
            if (1 > --this.currentPage)
            {
                this.currentPage = 1;
            }

            this._movePage(this.currentPage);
        }

        /// <summary>
        /// Keeps only the current page and its immediate neighbours active, clamped to the range
        /// 1..totalPage. For example, with 5 pages and page 1 current, only pages 1 and 2 are
        /// active. Every non-empty item on every page, active or not, then reloads its data.
        /// </summary>
        private void SetActiveItemPage(int currentPage)
        {
            int prev = currentPage - 1;
            int next = currentPage + 1;

            if (prev < 1)
            {
                prev = 1;
            }
            if (next > this.totalPage)
            {
                next = this.totalPage;
            }
            for (int i = 0; i < this.totalPage; i++)
            {
                bool isActive = i + 1 == prev || (i + 1) == currentPage || i + 1 == next;

                this.pageList[i].gameObject.SetActive(isActive);

                List<Transform> childList = this.pageList[i].GetChildList();
                foreach (Transform child in childList)
                {
                    if (!child.GetComponent<GridItemPet>().IsEmpty())
                    {
                        child.GetComponent<GridItemPet>().UpdateData();
                    }
                }
            }
        }
        #endregion

        #region SortingSelection

        private void OnBtnPrev()
        {
            this._movePrevPage();
        }

        private void OnBtnNext()
        {
            this._moveNextPage();
        }
        /// <summary>
        /// Switches the "On" markers and the sort type, then re-sorts and reloads the grid items.
        /// OnSortLevel does the same for the level sort.
        /// </summary>
        private void OnSortGrade()
        {
            this.btnSortGrade.SetActive(true);
            this.btnSortLevel.SetActive(false);
            this.currentSortType = FriendSortType.Grade;
            this.UpdateFriendsList();
        }

        private void OnSortLevel()
        {
            this.btnSortGrade.SetActive(false);
            this.btnSortLevel.SetActive(true);
            this.currentSortType = FriendSortType.Level;
            this.UpdateFriendsList();
        }
        #endregion

        #endregion

        private void OnHelp()
        {
            // The tutorial type depends on whether explore mode is active.
            SceneManager.instance.ShowLayer<SimpleTutorialLayer>("SimpleTutorialLayer", SceneManager.HidePrevLayerType.NONE)
                .ShowTutorial((TutorialType)(this.isExploreMode ? 100002 : 100001), true, true);
        }
    }
}
