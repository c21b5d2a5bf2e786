/*
 * Builds a popup that offers up to three purchase options for one stage-ready item. Initialize
 * takes the item, its product list, an optional StageReadyLayer and an optional close callback,
 * then Show fills the title, description, banner and one button per product. Tapping a button
 * opens the ItemBuyConfirm_Layer with that product and a success callback. That callback closes
 * this popup and asks the StageReadyLayer to refresh its ready info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Support;
using Zenletia.Model;

using I2.Loc;

namespace Zenletia.World
{
    public class ItemBuyLayer : WindowBase
    {
        /// <summary>
        /// Matches the child buttons Buy1 through Buy3. Products beyond the third are not shown.
        /// </summary>
        const int MAX_BUY_SET = 3;

        private UILabel title;
        private UILabel desc;

        private UISprite banner;

        private GameObject[] buyButtons;

        private StageReadyItem stageReadyItem;

        private List<Product> products;

        private StageReadyLayer stageReadyLayer;

        protected override void GetRefObject()
        {
            title = transform.Find("CommonFrame/Title/Label").GetComponent<UILabel>();
            desc = transform.Find("Context/Desc").GetComponent<UILabel>();

            banner = transform.Find("Context/Banner").GetComponent<UISprite>();
        }

        private System.Action callbackClose;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            transform.localPosition = new Vector3(0, 350, 0);

            // param needs at least three elements. param[0] and param[1] are cast directly, and
            // param[2] may be null.
            stageReadyItem = (StageReadyItem)param[0];
            products = (List<Product>)param[1];

            if (param[2] != null)
            {
                stageReadyLayer = (StageReadyLayer)param[2];
            }

            // When no callback is given, a no-op callback stands in, so Close always passes a
            // non-null action to HideLayer.
            if(3<param.Length && param[3] != null){
                callbackClose = (System.Action)param[3];
            }else{
                callbackClose = ()=>{
                };
            }

            Show();
        }

        private void Show()
        {
            title.text = ScriptLocalization.Get("Text.Item." + stageReadyItem.goodsType + ".Name");
            desc.text = ScriptLocalization.Get("Text.Item." + stageReadyItem.goodsType + ".Desc");

            SetBanner();
            SetBuyInfo();

            Hashtable ht = new Hashtable();
            ht.Add("direction", Direction.NONE);
            ht.Add("duration", 0f);

            Show(null, true);
        }

        private void SetBanner()
        {
            // An empty frame name keeps whatever sprite the banner already has.
            if (!string.IsNullOrEmpty(stageReadyItem.frame))
            {
                banner.spriteName = stageReadyItem.frame;
                banner.MakePixelPerfect();
            }
        }

        private void SetBuyInfo()
        {
            // Each button is shown only when a product exists at its index, and the loop stops at
            // the first hidden button. For example, with one product, Buy1 is filled and Buy2 is
            // hidden, and the loop breaks before Buy3 is touched, so Buy3 keeps its previous
            // active state.
            buyButtons = new GameObject[MAX_BUY_SET];

            for (int i = 0; i < MAX_BUY_SET; i++)
            {
                buyButtons[i] = transform.Find("Button/Buy" + (i + 1)).gameObject;
                buyButtons[i].SetActive(i < products.Count);

                if (i >= products.Count) break;

                UISprite goodsIcon = buyButtons[i].transform.Find("Info/Icon").GetComponent<UISprite>();
                UILabel goodsAmount = buyButtons[i].transform.Find("Info/Amount").GetComponent<UILabel>();

                UISprite costIcon = buyButtons[i].transform.Find("Button/p/Icon").GetComponent<UISprite>();
                UISprite costIconShadow = buyButtons[i].transform.Find("Button/p/Icon/Shadow").GetComponent<UISprite>();
                UILabel costSalePrice = buyButtons[i].transform.Find("Button/p/Price").GetComponent<UILabel>();
                UILabel costOriginalPrice = buyButtons[i].transform.Find("Button/p/PriceSale").GetComponent<UILabel>();
                UILabel costSale = buyButtons[i].transform.Find("Button/p/PriceSale/Sale").GetComponent<UILabel>();

                Product p = products[i];

                // The atlas is chosen by the stage item's goods type, and the same atlas is also
                // assigned to the cost icon below. If the load returns null, both icons get a null
                // atlas.
                GameObject atlasPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.ITEMS, ZenleTiaUtils.GetGoodsAtlasName((GoodsType)stageReadyItem.goodsType));
                goodsIcon.atlas = atlasPrefab != null ? atlasPrefab.GetComponent<UIAtlas>() : null;
                goodsIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName((GoodsType)stageReadyItem.goodsType);
                goodsIcon.MakePixelPerfect();
                // Pixel-perfect sizing runs first and then the icon is halved, so the final size
                // is half the sprite's native size.
                goodsIcon.transform.localScale = new Vector3(0.5f, 0.5f, 0);

                goodsAmount.text = "" + p.goodsPaidAmount;

                // The COIN purchase method maps to a coin cost, and every other method maps to
                // diamonds.
                GoodsType costGoodsType = (p.purchaseMethod == PurchaseMethod.COIN) ? GoodsType.COIN : GoodsType.DIAMOND;
                costIcon.atlas = atlasPrefab != null ? atlasPrefab.GetComponent<UIAtlas>() : null;
                costIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(costGoodsType);
                costIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(costGoodsType);
                costSale.text = costSalePrice.text = p.salePrice + "  ";
                costOriginalPrice.text = p.originalPrice + "  ";

                // A discount above zero shows the original-plus-sale group; otherwise only the
                // plain price is shown.
                costOriginalPrice.gameObject.SetActive(p.discountRate > 0);
                costSalePrice.gameObject.SetActive(p.discountRate <= 0);

                // At most one badge is shown, with discount taking priority over bonus and bonus
                // over bundle. For example, a 10% discount with a bonus of 5 shows only "10%".
                if (p.discountRate > 0)
                {
                    GameObject discount = buyButtons[i].transform.Find("Event/Discount").gameObject;
                    UILabel rate = discount.transform.Find("Rate").GetComponent<UILabel>();
                    rate.text = string.Format("{0}%", p.discountRate);
                    discount.SetActive(true);
                }
                else if (p.bonusAmount > 0)
                {
                    GameObject bonus = buyButtons[i].transform.Find("Event/Bonus").gameObject;
                    UILabel bonusAmount = bonus.transform.Find("Amount").GetComponent<UILabel>();
                    bonusAmount.text = string.Format("+{0}", p.bonusAmount);
                    bonus.SetActive(true);
                }
                else if (p.bundleGoodsAmount > 0)
                {
                    GameObject bundle = buyButtons[i].transform.Find("Event/Bundle").gameObject;
                    UILabel bundleAmount = bundle.transform.Find("Amount").GetComponent<UILabel>();
                    UISprite bundleIcon = bundle.transform.Find("Icon").GetComponent<UISprite>();
                    bundleAmount.text = p.bundleGoodsAmount.ToString();
                    bundleIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(p.bundleGoodsType);
                    bundle.SetActive(true);
                }

                // The Event container is enabled whenever any badge condition holds, which matches
                // exactly the cases where a badge was activated above.
                if (p.discountRate > 0 || p.bonusAmount > 0 || p.bundleGoodsAmount > 0)
                {
                    buyButtons[i].transform.Find("Event").gameObject.SetActive(true);
                }

                // Asks the price row to re-center, since the price text width changes.
                costIcon.transform.parent.GetComponent<CenterAlign>().RecenterOnUpdate = true;
            }
        }

        private void OnBuy(GameObject button)
        {
            // The index stored on the tapped button selects the product, so it must be less than
            // products.Count.
            int idx = button.GetComponent<Zenletia.Common.Button>().index;

            // Passes the product and an Action<Product>, which are the shapes
            // ItemBuyConfirmLayer.Initialize accepts as param[0] and param[1].
            SceneManager.instance.ShowLayer("ItemBuyConfirm_Layer", SceneManager.HidePrevLayerType.NONE, products[idx],
                new System.Action<Product>((Product p) =>
                {
                    // This popup closes first, then the ready layer, if one was given, refreshes.
                    Close();
                    if (stageReadyLayer != null) stageReadyLayer.ShowReadyInfo();
                }));
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(callbackClose);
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
    }
}
