/*
 * Shows a tabbed store window with one product list each for hearts, gems and coins. The first
 * Initialize call takes a ProductGroup as param[0] and an optional close callback as param[1],
 * asks CoinManager to check incomplete receipts, then starts a coroutine that requests the
 * "normal" shop and polls every 0.1 s until the reply fills productsMap. InitShow then builds the
 * item rows for every group and selects the requested tab. Later Initialize calls reuse the built
 * lists and only switch tabs. SelectTab keeps the visible panel, banner art, banner text and tip
 * widgets in step with the chosen tab, and purchases are handed to CoinManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// 상점.
    /// </summary>
    public class ShopLayer : WindowBase
    {
        /// <summary>
        /// The values double as indexes into tabButtons and listPanels and match the numbered child
        /// names under "Tab/" and "Body/List/"; Max is the tab count, 3.
        /// </summary>
        private enum ShopTabType
        {
            Heart = 0,
            Gem,
            Coin,
            Max
        }

        private enum MSG_TYPE
        {
            NONE = 0,
            BONUS,
            PAYBACK,
            DISCOUNT,
            BOUNS_ITEM
        }

        /// <summary>
        /// One radio button per tab, indexed by ShopTabType.
        /// </summary>
        private RadioButton[] tabButtons;
        private GameObject[] listPanels;
        private GameObject tipButton;
        private UILabel tipDesc;

        private UISprite bannerCharacter;
        private UILabel bannerDescNormal;
        private GameObject bannerDescSpecial;
        private ProductGroup productGroup;
        /// <summary>
        /// Keyed by ProductGroup.ToString(), for example "HEART". It stays null until the shop
        /// request succeeds, and Show polls on exactly that.
        /// </summary>
        private Dictionary<string, List<Product>> productsMap;

        private readonly int frameHeight = 126;

        private GameObject heartButtons;
        private GameObject hasMoreContentObject;
        private UIScrollView selectedScrollView;
        private System.Action closeAction;
        /// <summary>
        /// Separates the first Initialize, which builds everything, from later calls that only
        /// change the selected tab.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Resolves child objects by path. Transform.Find returns null for a missing path, so the
        /// .gameObject and GetComponent calls on the result throw if the prefab lacks any of these
        /// children.
        /// </summary>
        protected override void GetRefObject()
        {
            tabButtons = new RadioButton[(int)ShopTabType.Max];

            for (int i = 0; i < tabButtons.Length; i++)
            {
                // Each tab child "Tab/0" to "Tab/2" gets a RadioButton added at runtime, which is
                // registered under the "shop" key.
                tabButtons[i] = transform.Find("Tab/" + i).gameObject.AddComponent<RadioButton>();
                MGRRadioButtons.Add("shop", tabButtons[i]);
            }

            listPanels = new GameObject[(int)ShopTabType.Max];

            for (int i = 0; i < listPanels.Length; i++)
            {
                listPanels[i] = transform.Find("Body/List/" + i).gameObject;
            }

            heartButtons = transform.Find("Body/List/Button").gameObject;
            bannerCharacter = transform.Find("Banner/Character").GetComponent<UISprite>();
            bannerDescNormal = transform.Find("Banner/DescNormal").GetComponent<UILabel>();
            bannerDescSpecial = transform.Find("Banner/DescSpecial").gameObject;

            tipDesc = transform.Find("Body/List/TipDesc").GetComponent<UILabel>();
            tipButton = transform.Find("Body/List/Tip").gameObject;
        }

        private void OnTab(GameObject btn)
        {
            // The Button index is cast straight to the tab, so button indexes 0, 1 and 2 must mean
            // Heart, Gem and Coin.
            ShopTabType type = (ShopTabType)btn.GetComponent<global::Zenletia.Common.Button>().index;
            SelectTab(type);
        }

        public override void Initialize(params object[] param)
        {
            // Re-entry path: the lists already exist, so only the tab button states and the
            // visible panel are updated, and SceneManager's onPlayAnim flag is cleared.
            if (initialized)
            {
                // param[0] is a boxed int cast to ProductGroup; for example DIAMOND selects the
                // Gem tab.
                productGroup = (ProductGroup)((int)param[0]);

                ShopTabType tabType = GetTabType(productGroup);
                for (int i = 0; i < tabButtons.Length; i++)
                {
                    if (i == (int)tabType)
                    {
                        tabButtons[i].On();
                    }
                    else
                    {
                        tabButtons[i].Off();
                    }
                }
                SelectTab(tabType);
                SceneManager.instance.onPlayAnim = false;
            }
            else
            {
                base.Initialize(param);

                initialized = true;

                productGroup = (ProductGroup)((int)param[0]);

                // The optional second parameter is the close callback; SetCloseAction can replace
                // it later.
                if (param.Length >= 2)
                {
                    closeAction = (System.Action)param[1];
                }

                if (CoinManager.instance != null)
                {
                    CoinManager.instance.CheckIncompletedReceipt();
                }

                // Building the lists waits in the coroutine until shop data has arrived.
                StartCoroutine(Show());
            }
        }

        private IEnumerator Show()
        {
            // On success the reply's map is stored for the polling loop below; on an API error the
            // window closes.
            ApiRequest.Shop("normal").Call(
                result =>
                {
                    this.productsMap = result.productsMap;
                },
                apiErrorType =>
                {
                    Close();
                }
            );

            // Checks every 0.1 s and moves on only once the success callback has set productsMap.
            while (productsMap == null)
            {
                yield return new WaitForSeconds(0.1f);
            }

            InitShow();
        }

        private void InitShow()
        {
            // Each group's products go to the panel of its own tab via GetTabType, so the order of
            // this array does not decide placement.
            ProductGroup[] groups = new ProductGroup[3] { ProductGroup.HEART, ProductGroup.DIAMOND, ProductGroup.COIN };
            for (int i = 0; i < groups.Length; i++)
            {
                ShopTabType tabType = GetTabType(groups[i]);
                AttachProduct(groups[i], listPanels[(int)tabType]);
            }

            // The group passed to Initialize picks the starting tab, and the radio buttons are set
            // to match it.
            ShopTabType selectedTabType2 = GetTabType(productGroup);
            SelectTab(selectedTabType2);

            for (int i = 0; i < tabButtons.Length; i++)
            {
                if (i == (int)selectedTabType2)
                {
                    tabButtons[i].On();
                }
                else
                {
                    tabButtons[i].Off();
                }
            }

            Show(null, true);
        }

        /// <summary>
        /// Reads the group's product list, whose key must exist in the reply or the dictionary
        /// lookup throws. It then adds one ShopItem per product under the panel, passing the
        /// product, this layer and its list index.
        /// </summary>
        private void AttachProduct(ProductGroup productGroup, GameObject panel)
        {
            List<Product> products = productsMap[productGroup.ToString()];
            GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_SHOP, "ShopItem");

            for (int i = 0; i < products.Count; i++)
            {
                // Skips a product when the panel already has a child named by its productId.
                if (null != panel.transform.Find(products[i].productId)) continue;

                GameObject prefab2 = NGUITools.AddChild(panel, prefab);
                prefab2.GetComponent<ShopItem>().Init(products[i], this, i);
            }

            // Lays out the newly added children in the panel's grid.
            panel.GetComponent<UIGrid>().Reposition();
        }

        private void ScrollViewDragFinished()
        {
            if (!selectedScrollView || !hasMoreContentObject)
            {
                return;
            }
        }

        /// <summary>
        /// Index 1 is the Gem tab; clicking it also updates that tab's radio state.
        /// </summary>
        public void ShowGemShop()
        {
            SelectTab(ShopTabType.Gem);
            tabButtons[1].OnClick();
        }

        /// <summary>
        /// Shows only the chosen list and retargets the scroll view. It then updates the banner
        /// sprite, position, text and tween, the promotion text and the tip widgets for that tab.
        /// </summary>
        private void SelectTab(ShopTabType tabType)
        {
            for (int i = 0; i < (int)ShopTabType.Max; i++)
            {
                listPanels[i].SetActive(i == (int)tabType);
            }

            selectedScrollView = listPanels[(int)tabType].GetComponent<UIScrollView>();
            // Assigning replaces any earlier callback, so only the selected list's scroll view
            // reports to this layer.
            selectedScrollView.onDragFinished = new UIScrollView.OnDragNotification(ScrollViewDragFinished);
            ScrollViewDragFinished();
            // Scrolls the newly shown list back to its start on every tab switch.
            listPanels[(int)tabType].GetComponent<UIScrollView>().ResetPosition();

            // Uses the 1-based tab index: Heart gives "shop_title_char_01", Gem "_02" and Coin
            // "_03".
            bannerCharacter.spriteName = "shop_title_char_0" + ((int)tabType + 1);
            bannerCharacter.MakePixelPerfect();

            // The key is built from the enum name, for example "Text.Shop.Desc.Gem".
            bannerDescNormal.text = ScriptLocalization.Get("Text.Shop.Desc." + tabType.ToString());
            // The y offset is -100 for Heart, -120 for Gem and -135 for Coin.
            bannerCharacter.transform.localPosition = new Vector3(
                -174,
                tabType == ShopTabType.Heart ? -100 : (tabType == ShopTabType.Gem ? -120 : -135),
                0
            );

            // Set after MakePixelPerfect so the tween runs from the new sprite's native height to
            // 10 units taller.
            TweenHeight tweenHight = bannerCharacter.transform.GetComponent<TweenHeight>();
            tweenHight.from = bannerCharacter.height;
            tweenHight.to = bannerCharacter.height + 10;

            // A BONUS or DISCOUNT promotion for the tab's group swaps the normal description for
            // the special one.
            bool isPromotion = IsPromotion(GetProductType(tabType));
            bannerDescNormal.gameObject.SetActive(!isPromotion);
            bannerDescSpecial.gameObject.SetActive(isPromotion);

            // The heart buttons show only on the Heart tab, and the tip button only on the Gem
            // tab.
            heartButtons.SetActive(tabType == ShopTabType.Heart);
            tipButton.SetActive(tabType == ShopTabType.Gem);
            tipDesc.text = ScriptLocalization.Get("Text.Shop.Tip." + tabType.ToString());
        }

        /// <summary>
        /// Scans SharedData's promotion list and returns true at the first entry for this group
        /// whose type is BONUS or DISCOUNT. Other types are ignored, and an empty list gives false.
        /// </summary>
        private bool IsPromotion(ProductGroup productGroup)
        {
            List<WorldPromotionInfo> infos = SharedData.instance.promotionInfos;
            for (int i = 0; i < infos.Count; i++)
            {
                WorldPromotionInfo info = infos[i];
                if (info.productGroup != productGroup) continue;
                
                if (info.promotionType == PromotionType.BONUS || info.promotionType == PromotionType.DISCOUNT)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For a diamond product bought by a user whose iapCount is zero or less, the success
        /// callback refreshes the world menu when the loaded scene is "World" and then closes the
        /// shop. Any other purchase is passed on with callbacks that do nothing here.
        /// </summary>
        public void Buy(Product product, string message)
        {
            if (product.goodsType == GoodsType.DIAMOND && LineGameManager.instance.GetUser().iapCount <= 0)
            {
                CoinManager.instance.BuyProduct
                (
                    product,
                    message,
                    (List<PurchaseResult> a) =>
                    {
                        if (Application.loadedLevelName == "World")
                        {
                            ApiRequest.World().Call
                            (
                                (Result result) =>
                                {
                                    SceneManager.instance.FindGameObject("Menu")
                                            .GetComponent<Menu>().SetPosition(result);
                                },
                                (ApiErrorType apiErrorType) =>
                                {
                                }
                            );
                        }

                        // Runs right after the world request is started, not after its reply, and
                        // it runs in any scene.
                        Close();
                    },
                    () =>
                    {

                    }
                );
            }
            else
            {
                CoinManager.instance.BuyProduct
                (
                    product,
                    message,
                    (List<PurchaseResult> a) =>
                    {
                    },
                    () =>
                    {
                    }
                );
            }
        }

        /// <summary>
        /// Destroys each child named by a product's id; products without a matching child are
        /// skipped.
        /// </summary>
        private void DestoryOldProduct(List<Product> products, GameObject panel)
        {
            foreach (Product p in products)
            {
                Transform t = panel.transform.FindChild(p.productId);
                if (t != null)
                {
                    NGUITools.Destroy(t.gameObject);
                }   
            }
        }

        /// <summary>
        /// The friend layer opens, in heart-request mode, from the callback given to
        /// SwitchLineUserIfGuest, without hiding the shop.
        /// </summary>
        private void RequestHeart()
        {
            LineGameManager.instance.SwitchLineUserIfGuest(
                () =>
                {
                    SceneManager.instance.ShowLayer(
                        "GameFriend_Layer",
                        SceneManager.HidePrevLayerType.NONE,
                        GAMEFRIENDLAYER_TYPE.REQUEST_HEART
                    );
                }
            );
        }

        private void InviteFriends()
        {
            LineGameManager.instance.SwitchLineUserIfGuest(
                () =>
                {
                    SceneManager.instance.ShowLayer(
                        "LineFriendLayer",
                        SceneManager.HidePrevLayerType.NONE,
                        null
                    );
                }
            );
        }

        private void OnPost()
        {
            SceneManager.instance.ShowLayer("PostLayer", SceneManager.HidePrevLayerType.NONE, true);
        }

        /// <summary>
        /// The stored close action runs from HideLayer's completion callback, and only if one is
        /// set.
        /// </summary>
        private void Close()
        {
            SceneManager.instance.HideLayer(
                () =>
                {
                    if (closeAction != null)
                    {
                        closeAction();
                    }
                }
            ); 
        }

        public override bool Closeable
        {
            get
            {
                return true;
            }
        }

        public override void CloseByButton()
        {
            Close();
        }

        public void SetCloseAction(System.Action action)
        {
            closeAction = action;
        }

        /// <summary>
        /// Inverse of GetTabType: Max or any other value gives ProductGroup.NONE.
        /// </summary>
        private ProductGroup GetProductType(ShopTabType tabType)
        {
            switch (tabType)
            {
                case ShopTabType.Heart:
                    {
                        return ProductGroup.HEART;
                    }
                case ShopTabType.Gem:
                    {
                        return ProductGroup.DIAMOND;
                    }
                case ShopTabType.Coin:
                    {
                        return ProductGroup.COIN;
                    }
                default:
                    {
                        return ProductGroup.NONE;
                    }
            }
        }

        /// <summary>
        /// Only the three groups map to a real tab. Any other group yields Max, which is one past
        /// the last valid index of tabButtons and listPanels.
        /// </summary>
        private ShopTabType GetTabType(ProductGroup productType)
        {
            switch (productType)
            {
                case ProductGroup.DIAMOND:
                    {
                        return ShopTabType.Gem;
                    }
                case ProductGroup.COIN:
                    {
                        return ShopTabType.Coin;
                    }
                case ProductGroup.HEART:
                    {
                        return ShopTabType.Heart;
                    }
                default:
                    {
                        return ShopTabType.Max;
                    }
            }
        }

        private void OnTip()
        {
            SceneManager.instance.ShowLayer("ShopTipLayer",
                SceneManager.HidePrevLayerType.NONE, 
                null);
        }
    }
}
