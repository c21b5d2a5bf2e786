/*
 * Fills one limited-sale card from a LimitedSale's product and links it to a page indicator and
 * the SpecialShopLayer. Init stores the references and sets the localized name and description. It
 * then calls ShowSpecialShop, which picks a bundle or single-item layout and takes icons from the
 * items asset bundle. PageOn, PageOff and UpdatePrice use references set in Init, so Init must
 * come first.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class SpecialShopItem : MonoBehaviour
    {
        public UILabel itemName;
        public UILabel itemDescription;
        public GameObject itemInfo;
        public GameObject boxInfo;

        public UISprite itemIcon;
        public UISprite bundleIcon;
        public UISprite effect;

        public GameObject amount;
        public UILabel amountCount;

        public GameObject bundleItemList;

        LimitedSale limitedSale;
        SpecialShopLayer specialShopLayer;
        UISprite pageOn;

        public void Init(LimitedSale limitedSale, SpecialShopLayer specialShopLayer, GameObject page)
        {
            this.limitedSale = limitedSale;
            this.specialShopLayer = specialShopLayer;
            // The page object must have a child named "On" with a UISprite. PageOn and PageOff
            // toggle that sprite.
            this.pageOn = page.transform.FindChild("On").GetComponent<UISprite>();

            var goodsType = this.limitedSale.product.goodsType;
            
            // Keys use the goods type's integer value, so a type with value 5 reads
            // "Text.Item.5.Name" and "Text.Item.5.Desc".
            this.itemName.text = I2.Loc.ScriptLocalization.Get("Text.Item." + (int)goodsType + ".Name");
            this.itemDescription.text = I2.Loc.ScriptLocalization.Get("Text.Item." + (int)goodsType + ".Desc");

            this.amountCount.text = this.limitedSale.product.totalGoodsAmount.ToString();
            ShowSpecialShop();
        }

        void ShowSpecialShop()
        {
            // The atlas for the product's goods type is loaded once here, and every icon on the
            // card uses it. If the load returns null, the icons get a null atlas.
            GameObject itemIconAsset = AssetBundleManager.instance.LoadFrom<GameObject>(
                AssetBundleManager.ASSET_BUNDLES.ITEMS,
                ZenleTiaUtils.GetGoodsAtlasName(limitedSale.product.goodsType));

            if(limitedSale.product.goodsType == GoodsType.BUNDLE)
            {
                this.itemIcon.gameObject.SetActive(false);
                this.bundleIcon.gameObject.SetActive(true);
                this.amount.SetActive(false);
                this.bundleItemList.SetActive(true);
                this.itemInfo.SetActive(false);
                this.boxInfo.SetActive(true);
                this.itemDescription.gameObject.SetActive(false);//박스타입은 표시 안함
                
                //번들 상품.
                if(limitedSale.product.bundleGoods != null && limitedSale.product.bundleGoods.Count > 0)
                {
                    // The child group is chosen by the number of bundle goods, so three goods use
                    // "Item3". If the prefab has no group for that count, Find returns null and
                    // the next line throws.
                    var bundleGoodsItems = bundleItemList.transform.Find("Item"+limitedSale.product.bundleGoods.Count).gameObject;
                    bundleGoodsItems.SetActive(true);
                    int goodsCount = limitedSale.product.bundleGoods.Count;
                    // The loop index is 1-based because the child slots are named "1", "2" and so
                    // on. Slot i shows bundleGoods[i-1].
                    for(int i = 1; i <= goodsCount; ++i)
                    {
                        var icon = bundleGoodsItems.transform.Find(i.ToString() + "/Icon").GetComponent<UISprite>();
                        if(icon != null)
                        {
                            icon.atlas = itemIconAsset != null ? itemIconAsset.GetComponent<UIAtlas>() : null;
                            icon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(limitedSale.product.bundleGoods[i-1].goodsType);
                            icon.MakePixelPerfect();
                            // Icons shrink as the count grows: one good gives 0.5, two give 0.45,
                            // and three or more give 0.36.
                            icon.transform.localScale = goodsCount == 1 ? new Vector3(0.5f, 0.5f, 1.0f)
                                : goodsCount == 2 ? new Vector3(0.45f, 0.45f, 1.0f)
                                : new Vector3(0.36f, 0.36f, 1.0f);
                        }

                        var amount = bundleGoodsItems.transform.Find(i.ToString() + "/Amount/Count").GetComponent<UILabel>();
                        if(amount != null)
                        {
                            amount.text = limitedSale.product.bundleGoods[i-1].amount.ToString();
                        }
                    }
                }
            }
            else
            {
                // In the single-item layout, the main icon shows the product's own goods type and
                // the bundle list and box info are hidden.
                this.itemIcon.atlas = itemIconAsset != null ? itemIconAsset.GetComponent<UIAtlas>() : null;
                this.itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(limitedSale.product.goodsType);
                this.itemIcon.MakePixelPerfect();
                this.itemIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                this.itemIcon.gameObject.SetActive(true);
                this.bundleIcon.gameObject.SetActive(false);
                this.amount.SetActive(true);
                this.bundleItemList.SetActive(false);
                this.itemInfo.SetActive(true);
                this.boxInfo.SetActive(false);
            }

            // Runs after either layout, so the main icon always ends pixel-perfect at 0.7 scale,
            // including when the bundle layout has hidden it.
            this.itemIcon.MakePixelPerfect();
            this.itemIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
        }

        /// <summary>
        /// Returns the sale stored by Init, or null if Init has not run.
        /// </summary>
        public LimitedSale GetLimitedSale()
        {
            return limitedSale;
        }

        /// <summary>
        /// Forwards the stored sale to the layer that set up this card.
        /// </summary>
        public void UpdatePrice()
        {
            specialShopLayer.UpdatePrice(limitedSale);
        }

        /// <summary>
        /// Hides the page marker's "On" sprite found in Init.
        /// </summary>
        public void PageOff()
        {
            this.pageOn.gameObject.SetActive(false);
        }

        public void PageOn()
        {
            this.pageOn.gameObject.SetActive(true);
        }
    }
}
