/*
 * Presents the special sales as a horizontally paged carousel of items with a row of page dots.
 * Initialize takes the sale list from SharedData and removes the first heart-extender sale if the
 * user has extended hearts, and the first game-freezer sale if one was already bought. It then
 * creates one dot and one item per remaining sale and fills them in Show. Whichever item
 * UICenterOnChild centres, after a drag or an arrow move, becomes centerObj. centerObj drives the
 * price area, the dots and the arrow visibility, and it is what BuyItem buys. Purchases go through
 * CoinManager, with the invoked flag blocking repeat taps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;

namespace Zenletia.World
{
    public class SpecialShopLayer : WorldPopupLayer
    {
        /// <summary>
        /// Frames that ShowSaleAnim lights one at a time.
        /// </summary>
        public GameObject[] animSprite = new GameObject[4];
        /// <summary>
        /// Parallel to pages and to specialSales: entry i of each belongs to sale i.
        /// </summary>
        private List<SpecialShopItem> items = new List<SpecialShopItem>();
        private List<GameObject> pages = new List<GameObject>();
        private List<LimitedSale> specialSales;
        public UIPanel frontPanel;
        public UIPanel itemPanel;
        public UIGrid grid;

        public GameObject page;
        public GameObject particle;

        public GameObject normalBuyButton;
        public UISprite normalPayTypeIcon;
        public UISprite normalPayTypeShadow;
        public UILabel normalOriginalPrice;
        public UILabel normalSalePrice;
        public GameObject iapBuyButton;
        public UILabel iapOriginalPrice;
        public UILabel iapSalePrice;

        public GameObject saleIcon;
        public GameObject saleButtonIcon;
        public UILabel saleButtonRate;

        public UISprite characterArm;

        public GameObject lightFirst;
        public GameObject lightSecond;

        public GameObject openObj;
        public GameObject closeObj;

        public GameObject prevPage;
        public GameObject nextPage;

        public BoxCollider nextButtonBoxCollider;
        public BoxCollider prevButtonBoxCollider;

        /// <summary>
        /// Horizontal spacing between page dots.
        /// </summary>
        private int pageWidth = 30;

        UICenterOnChild centerOnChild;
        /// <summary>
        /// The item currently centred; it stays null until Show picks the first item.
        /// </summary>
        GameObject centerObj;
        /// <summary>
        /// Set on press and cleared when a drag settles on an item; BuyItem does nothing while it
        /// is set.
        /// </summary>
        bool isDragging;
        /// <summary>
        /// Keeps ShowSaleAnim to a single running loop.
        /// </summary>
        bool animPlay;
        /// <summary>
        /// True while a purchase started by BuyItem is pending; every exit path of the purchase
        /// clears it.
        /// </summary>
        bool invoked = false;

        /// <summary>
        /// The centring callbacks are hooked first, and InitSpecialShop must run before Show, which
        /// indexes the items and pages it creates.
        /// </summary>
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            specialSales = SharedData.instance.specialSales;
            centerOnChild = grid.GetComponent<UICenterOnChild>();
            centerOnChild.onCenter = DragFinished;
            centerOnChild.onFinished = OnFinished;

            InitSpecialShop();
            Show();
        }

        private void Show()
        {
            // Requires items and pages to have one entry per sale. With an empty list, no item
            // is centred.
            for (int i = 0; i < specialSales.Count; i++)
            {
                items[i].Init(specialSales[i], this, pages[i]);
            }

            itemPanel.gameObject.SetActive(true);
            particle.SetActive(true);

            // The first item starts as the centred one.
            if (items.Count > 0)
            {
                items[0].UpdatePrice();
                items[0].PageOn();
                centerObj = items[0].gameObject;
            }
            // MovePage(0) sets the arrows for the empty case, and UpdatePage then recomputes them
            // for the centred item, page 1 when items exist.
            MovePage(0);
            UpdatePage();

            StartCoroutine(PlayLightAnim());
            Transform imageText = transform.FindChild("Background/Desc");
            if (imageText != null)
            {
                // The "Background/Desc" child is hidden when the current scene is in-game.
                imageText.gameObject.SetActive(!ZenleTiaUtils.CurrentSceneIsIngame());
            }

            base.Show();
        }

        private void InitSpecialShop()
        {
            int extendHeartShopIndex = -1;
            for (int i = 0; i < specialSales.Count; i++)
            {
                if (LineGameManager.instance.GetUser().heartExtended
                    && specialSales[i].product.goodsType == GoodsType.HEART_EXTENDER)
                {
                    extendHeartShopIndex = i;
                    break;
                }
            }
            if (extendHeartShopIndex != -1)
            {
                specialSales.RemoveAt(extendHeartShopIndex);
            }

            int gameFreezerShopIndex = -1;
            for (int i = 0; i < specialSales.Count; i++)
            {
                if (LineGameManager.instance.GetUser().gameFreezerPurchased
                    && specialSales[i].product.goodsType == GoodsType.GAME_FREEZER)
                {
                    gameFreezerShopIndex = i;
                    break;
                }
            }
            if (gameFreezerShopIndex != -1)
            {
                specialSales.RemoveAt(gameFreezerShopIndex);
            }

            // Centres the dot row on x = 0. For 4 sales the start is (4/2 - 1) * -30 - 15 = -45,
            // giving dots at -45, -15, 15 and 45. For 3 sales it is 1 * -30 = -30, giving dots at
            // -30, 0 and 30.
            int startPage = 0;
            if (specialSales.Count % 2 == 0)
            {
                startPage = (specialSales.Count / 2 - 1) * -pageWidth - (pageWidth / 2);
            }
            else
            {
                startPage = (specialSales.Count / 2) * -pageWidth;
            }

            GameObject pagerPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>
                ("World", "SpecialShopPager");
            GameObject itemPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>
                ("World", "SpecialShopItem");

            for (int i = 0; i < specialSales.Count; i++)
            {
                GameObject p1 = NGUITools.AddChild(page, pagerPrefab);
                // Gives each dot's panel a sorting order 10 above this layer's panel.
                p1.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder + 10;
                p1.transform.localPosition = new Vector3(startPage + i * pageWidth, 0, 0);
                pages.Add(p1);

                GameObject p2 = NGUITools.AddChild(grid.gameObject, itemPrefab);
                items.Add(p2.GetComponent<SpecialShopItem>());
                // Routes each item's button message to this layer.
                p2.GetComponent<UIButtonMessage>().target = gameObject;
            }

            grid.Reposition();
        }

        /// <summary>
        /// A null sale or product leaves the price area unchanged. Otherwise the area shows the
        /// discount badge and rate, for example "20%" for a rate of 20, and the IAP or normal buy
        /// button according to the purchase method.
        /// </summary>
        public void UpdatePrice(LimitedSale limitedSale)
        {
            if (limitedSale == null || limitedSale.product == null)
            {
                return;
            }

            bool isDiscount = limitedSale.product.discountRate > 0;
            saleIcon.SetActive(isDiscount);
            saleButtonIcon.SetActive(isDiscount);
            saleButtonRate.text = string.Format("{0}%", limitedSale.product.discountRate);
            if (saleIcon.activeSelf)
            {
                // Started on every price update, but the animPlay guard keeps only one loop
                // running.
                StartCoroutine(ShowSaleAnim());
            }

            bool isPurchaseIap = limitedSale.product.purchaseMethod == PurchaseMethod.IAP;
            normalBuyButton.SetActive(!isPurchaseIap);
            iapBuyButton.SetActive(isPurchaseIap);

            if (isPurchaseIap)
            {
                ShowIapButton(limitedSale);
            }
            else
            {
                ShowNormalButton(limitedSale);
            }
        }

        /// <summary>
        /// Each cycle hides all frames for 0.3 s, then shows each frame alone for 0.3 s. With 4
        /// frames a cycle lasts 1.5 s. saleIcon is checked only at the start of a cycle, and
        /// animPlay is cleared once the loop ends.
        /// </summary>
        IEnumerator ShowSaleAnim()
        {
            if (!animPlay)
            {
                animPlay = true;

                while (saleIcon.activeSelf)
                {
                    for (int i = 0; i < animSprite.Length; i++)
                    {
                        animSprite[i].SetActive(false);
                    }

                    yield return new WaitForSeconds(0.3f);

                    for (int i = 0; i < animSprite.Length; i++)
                    {
                        for (int j = 0; j < animSprite.Length; j++)
                        {
                            animSprite[j].SetActive(i == j);
                        }

                        yield return new WaitForSeconds(0.3f);
                    }
                }
                animPlay = false;
            }

            yield return null;
        }

        private void ShowNormalButton(LimitedSale limitedSale)
        {
            // The currency icon and shadow come from the goods type that matches the purchase
            // method.
            GoodsType goodsType = ItemTypeUtil.GetPurchaseGoodsType(limitedSale.product.purchaseMethod);
            normalSalePrice.text = limitedSale.product.salePrice.ToString() + "  ";
            normalPayTypeIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goodsType);
            normalPayTypeShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(goodsType);
            // The original price shows only when discounted, and the sale price then moves down 16
            // units to sit below it.
            normalOriginalPrice.gameObject.SetActive(limitedSale.product.discountRate > 0);
            normalOriginalPrice.text = limitedSale.product.originalPrice.ToString() + "  ";
            normalSalePrice.transform.localPosition = new Vector3(normalSalePrice.transform.localPosition.x,
                limitedSale.product.discountRate > 0 ? -16 : 0,
                0);

            normalBuyButton.GetComponent<CenterAlign>().RecenterOnUpdate = true;
        }

        private void ShowIapButton(LimitedSale limitedSale)
        {
            iapSalePrice.text = '₩' + limitedSale.product.salePriceTwd.ToString();
            // The original price shows only when discounted, with the same 16-unit shift as the
            // normal button.
            iapOriginalPrice.gameObject.SetActive(limitedSale.product.discountRate > 0);
            iapOriginalPrice.text = limitedSale.product.originalPriceTwd.ToString();
            iapSalePrice.transform.localPosition = new Vector3(iapSalePrice.transform.localPosition.x,
                limitedSale.product.discountRate > 0 ? -16 : 0,
                0);
        }

        /// <summary>
        /// Buys the centred item. It returns at once while a purchase is pending, while dragging or
        /// with no centred item.
        /// </summary>
        private void BuyItem()
        {
            if(invoked)
            {
                return;
            }
            
            if (centerObj == null || isDragging == true)
            {
                return;
            }

            invoked = true;
            LimitedSale limitedSale = centerObj.GetComponent<SpecialShopItem>().GetLimitedSale();
            string purchaseValue = string.Empty;
            // The pay type text key uses the numeric purchase method.
            string payTypeName = ScriptLocalization.Get("Text.Buy.Price.Type." + (int)limitedSale.product.purchaseMethod);
            switch (limitedSale.product.purchaseMethod)
            {
                case PurchaseMethod.IAP:
                    {
                        // When this check returns true, the purchase is abandoned and the guard is
                        // released.
                        if (SdkManager.instance.WarningContentsInCBT())
                        {
                            invoked = false;
                            return;
                        }
                        // IAP shows originalPriceTwd, while DIAMOND and COIN show salePrice. Any
                        // other method leaves the value empty.
                        purchaseValue = limitedSale.product.originalPriceTwd.ToString();
                        break;
                    }
                case PurchaseMethod.DIAMOND:
                case PurchaseMethod.COIN:
                    {
                        purchaseValue = limitedSale.product.salePrice.ToString();
                        break;
                    }
            }

            string goodsName = ScriptLocalization.Get("Text.Item." + (int)limitedSale.product.goodsType + ".Name");
            string message = string.Format(ScriptLocalization.Get("Text.Question.BuyItem"), limitedSale.product.totalGoodsAmount, goodsName, purchaseValue, payTypeName);

            // An IAP product with bundle goods uses its own name key and the BuyItem2 text, which
            // has no amount.
            if (limitedSale.product.purchaseMethod == PurchaseMethod.IAP && limitedSale.product.bundleGoods != null && limitedSale.product.bundleGoods.Count > 0)
            {
                goodsName = ScriptLocalization.Get("Text.SpecialShop." + limitedSale.product.productId + ".Name");
                message = string.Format(ScriptLocalization.Get("Text.Question.BuyItem2"), goodsName, purchaseValue, payTypeName);
            }

            // Random boxes show the reward instead of closing; both outcomes release the guard.
            if (limitedSale.product.goodsType == GoodsType.MYSTERIOUS_RANDOMBOX)
            {
                CoinManager.instance.BuyProduct(limitedSale.product, message,
                    (List<PurchaseResult> results) =>
                    {
                        ShowRandomBoxBProduct(results);
                        invoked = false;
                    },
                    () =>
                    {
                        invoked = false;
                    }
                );
            }
            else
            {
                CoinManager.instance.BuyProduct(limitedSale.product, message,
                    (List<PurchaseResult> a) =>
                    {
                        // A discounted sale blocks touch and reloads world data, which refreshes
                        // the menu's special shop when sales come back and then closes the layer.
                        // A load error sends the game to the Intro scene with the intro animation
                        // skipped. A sale without a discount closes at once.
                        if (limitedSale.discountRate != 0)
                        {
                            SceneManager.instance.DisableTouchScreen();
                            ApiRequest.World().Call
                            (
                                (Result result) =>
                                {
                                    if (result.specialSales != null && result.specialSales.Count > 0)
                                    {
                                        GameObject.Find("UI Root/Menu")
                                        .GetComponent<Menu>().SetSpecialShop(result.specialSales);
                                    }
                                    SceneManager.instance.EnableTouchScreen();
                                    Close();
                                },
                                apiErrorType =>
                                {
                                    SharedData.instance.skipIntroAnimation = true;
                                    SceneManager.instance.GoToScene("Intro", null);
                                }
                            );
                        }
                        else
                        {
                            Close();
                        }

                        // Runs right after the request is started, without waiting for its reply,
                        // whenever purchase-time result data is present.
                        if (SharedData.instance.resultAtPurchase != null)
                        {
                            GameObject.Find("UI Root/Menu").GetComponent<Menu>().SetSpecialShop(SharedData.instance.resultAtPurchase.specialSales);
                        }
                        invoked = false;
                    },
                    () =>
                    {
                        invoked = false;
                    }
                );
            }
        }

        /// <summary>
        /// Only the first purchase result is used, so the list must hold at least one entry.
        /// </summary>
        private void ShowRandomBoxBProduct(List<PurchaseResult> purchaseResults)
        {
            SharedData.instance.randomBoxType = BOX_TYPE.MYSTERY;
            Goods goods = new Goods();
            goods.goodsType = purchaseResults[0].goodsType;
            goods.amount = purchaseResults[0].amount;
            SharedData.instance.randomBoxReward = goods;
            RewardWindow rewardWindow = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.NONE, null);
            rewardWindow.InitializeWindow(RewardWindow.RewardFrom.SpecialShop, null, goods);
            rewardWindow.Show();
        }

        /// <summary>
        /// In-game the top layer is hidden through SceneManager; elsewhere the base popup close is
        /// used.
        /// </summary>
        private void Close()
        {
            if (ZenleTiaUtils.CurrentSceneIsIngame())
            {
                SceneManager.instance.HideLayer();
            }
            else
            {
                base.Close();
            }
        }

        public override bool Closeable
        {
            get { return true; }
        }

        public override void CloseByButton()
        {
            Close();
        }

        /// <summary>
        /// Disables both arrow colliders during a drag so a page move cannot start; OnFinished
        /// enables them again.
        /// </summary>
        public void OnPress()
        {
            isDragging = true;
            nextButtonBoxCollider.enabled = false;
            prevButtonBoxCollider.enabled = false;
        }

        /// <summary>
        /// currentPage is the 1-based position of the centred item, or 0 if no item matches. For
        /// example, with 3 items and the second one centred it is 2, so both arrows show.
        /// </summary>
        private void UpdatePage()
        {
            int currentPage = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (centerObj == items[i].gameObject)
                {
                    items[i].PageOn();
                    currentPage = i + 1;
                }
                else
                {
                    items[i].PageOff();
                }
            }
            MovePage(currentPage);
        }

        public void OnFinished()
        {
            nextButtonBoxCollider.enabled = true;
            prevButtonBoxCollider.enabled = true;
        }

        /// <summary>
        /// UICenterOnChild reports the newly centred item here; its price and the dots are
        /// refreshed, and dragging ends.
        /// </summary>
        public void DragFinished(GameObject obj)
        {
            centerObj = obj;
            centerObj.GetComponent<SpecialShopItem>().UpdatePrice();
            UpdatePage();
            isDragging = false;
        }

        /// <summary>
        /// For example, with 3 items, page 3 shows only the previous arrow and page 1 only the next
        /// arrow.
        /// </summary>
        private void MovePage(int page)
        {
            prevPage.SetActive(page > 1);
            nextPage.SetActive(page < items.Count);
        }

        private void MoveNextPage()
        {
            nextButtonBoxCollider.enabled = false;
            // Direction -1 moves the content left toward the next item. The collider stays off
            // until OnFinished.
            StartCoroutine(MoveItemList(535, -1));
        }

        private void MovePrevPage()
        {
            prevButtonBoxCollider.enabled = false;
            StartCoroutine(MoveItemList(535, 1));
        }

        /// <summary>
        /// Moves the list in shrinking steps, one per frame, then snaps to the nearest item. For a
        /// length of 535 the steps are 100, 90, 80, 70 and 60, then 35 * 0.5 = 17.5, about 417.5
        /// units in total. Recenter then picks the centred item for the price area and page dots.
        /// </summary>
        IEnumerator MoveItemList(int length, int direction)
        {
            int distance = 100;
            float factor = 1.0f;

            while (length >= 0)
            {
                length -= distance;

                if (length < 0)
                {
                    distance += length;
                }

                itemPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(distance * direction * factor, 0, 0));

                yield return new WaitForEndOfFrame();
                factor -= 0.1f;
            }

            grid.GetComponent<UICenterOnChild>().Recenter();
            centerObj = centerOnChild.centeredObject;
            centerObj.GetComponent<SpecialShopItem>().UpdatePrice();
            UpdatePage();
        }

        /// <summary>
        /// Every 0.15 s the first light toggles and the second is set to the opposite state, so
        /// exactly one is lit. The loop runs until the coroutine is stopped.
        /// </summary>
        IEnumerator PlayLightAnim()
        {
            while (true)
            {
                lightFirst.SetActive(!lightFirst.activeSelf);
                lightSecond.SetActive(!lightFirst.activeSelf);
                yield return new WaitForSeconds(0.15f);
            }
        }
    }
}
