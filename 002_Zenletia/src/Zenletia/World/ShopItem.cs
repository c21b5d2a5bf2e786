/*
 * Fills one row of the shared shop list for any product group and builds its purchase
 * confirmation. Init stores the product and layer, runs SetItemInfo, then fades the row background
 * by index parity. SetItemInfo derives flags from the product and uses them to choose the price
 * and amount widgets, the badges and a child icon picked by group and amount. The flags cover
 * discount, bonus, bundle, gem, the HP004 id, and a one-plus-one event for gem buyers without
 * purchases. Buy picks a template by purchase method and, for IAP, reads the localizedPrice that
 * DisplayGemPrice writes.
 */
using Assets.Scripts.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class ShopItem : MonoBehaviour
    {
        public UISprite bg;
        public GameObject productIconGroup;
        public UILabel amount;
        public GameObject amountBonusObj;
        public UILabel amountBonusBefore;
        public UILabel amountBonusAfter;
        public UISprite amountCancelBar;
        public UISprite amountArrow;
        public UILabel price;
        public GameObject priceDiscountObj;
        public UILabel priceDiscountBefore;
        public UILabel priceDiscountAfter;
        public UISprite priceCancelBar;
        public UISprite priceIcon;
        public UISprite priceIconShadow;
        public GameObject containerBonusRate;
        public UILabel labelBonusRate;
        public UISprite limitSprite;
        public UISprite doubleSprite;

        private Product product;
        private ShopLayer shopLayer;
        /// <summary>
        /// SetItemInfo sets isHeartFreeItem and isGem at its start, before GetIconIndex reads
        /// isHeartFreeItem.
        /// </summary>
        private bool isHeartFreeItem;
        private bool isGem;
        /// <summary>
        /// Only DisplayGemPrice assigns localizedPrice, so it holds text only after a gem row was
        /// set up. Until then it is null, and string.Format in Buy inserts an empty string for it.
        /// </summary>
        private string localizedPrice;

        public void Init(Product product, ShopLayer shopLayer, int index)
        {
            this.product = product;
            this.shopLayer = shopLayer;
            gameObject.name = this.product.productId;

            SetItemInfo();

            // Even indexes get alpha 0 and odd ones alpha 1, so rows 0, 1, 2 give 0, 1, 0 and
            // alternate.
            bg.alpha = (index % 2 == 0) ? 0f : 1f;
        }

        public void SetItemInfo()
        {
            ProductGroup productGroup = product.productGroup; //item type
            isHeartFreeItem = "HP004" == product.productId;
            isGem = productGroup == ProductGroup.DIAMOND;

            // These flags use > 0, so zero or negative rates count as none.
            bool hasDiscount = product.discountRate > 0;
            bool hasBonusAmount = product.bonusRate > 0;
            bool hasBundle = product.bundleGoodsType != GoodsType.NONE;
            // The one-plus-one badge needs all three: a gem product, the shared event flag, and a
            // user whose iapCount is 0 or less.
            bool isOnePlusOne = isGem && AlwaysOnMonoBehaviour<SharedData>.instance.onePlusOneEvent && !(LineGameManager.instance.GetUser().iapCount > 0);
            bool isLimited = hasDiscount || hasBundle;

            // price
            price.gameObject.SetActive(!hasDiscount || isGem);
            // Gem rows sit at x 0 and others at x 16. The price icon is hidden for gems further
            // down.
            price.gameObject.transform.localPosition = new Vector3(isGem ? 0 : 16, 0f, 0f);
            // This condition is the exact complement of the one above, so exactly one price widget
            // is visible. Gems ignore discounts entirely.
            priceDiscountObj.SetActive(hasDiscount && !isGem);
            if (isGem)
            {
                DisplayGemPrice();
            }
            else if (hasDiscount)
            {
                priceDiscountBefore.text = product.originalPrice.ToString();
                priceDiscountAfter.text = product.salePrice.ToString();
                priceCancelBar.width = priceDiscountBefore.width;
            }
            else
            {
                price.text = product.salePrice.ToString();
            }

            // amount
            amount.gameObject.SetActive(!hasBonusAmount || isHeartFreeItem);
            // As with price, exactly one amount widget shows. The free-heart row keeps the plain
            // label even when it has a bonus.
            amountBonusObj.SetActive(hasBonusAmount && !isHeartFreeItem);
            if (isHeartFreeItem)
            {
                // The free-heart row shows localized text in place of a number, at size 30.
                amount.fontSize = 30;
                amount.text = I2.Loc.ScriptLocalization.Get("Text.Shop.Heart.TimeFree");
            }
            else if (hasBonusAmount)
            {
                amount.fontSize = 36;
                amountBonusBefore.text = string.Format("{0:0}", product.originalGoodsAmount);
                amountBonusAfter.text = string.Format("{0:0}", product.totalGoodsAmount);
                amountCancelBar.width = amountBonusBefore.width;
                // The arrow x is -32 for coin rows and -78 for every other group.
                amountArrow.transform.localPosition = new Vector3(productGroup == ProductGroup.COIN ? -32 : -78, amountArrow.transform.localPosition.y, 0f);
                // The label's current text is used as the format template, so before this call it
                // must still contain {0} for the rate to be inserted.
                labelBonusRate.text = string.Format(labelBonusRate.text, product.bonusRate.ToString());
                // Rates of 30 or more get the first color (192, 42, 42 on a 0–255 scale), lower
                // rates the second (231, 129, 0). A rate of 30 takes the first.
                labelBonusRate.color = product.bonusRate >= 30
                    ? new Color(192f / 255f, 42f / 255f, 42f / 255f)
                    : new Color(231f / 255f, 129f / 255f, 0f);
            }
            else
            {
                amount.text = string.Format("{0:0}", product.totalGoodsAmount);
            }

            // extra badge
            limitSprite.gameObject.SetActive(isLimited);
            // Limited means discounted or bundled, independent of the one-plus-one badge.
            doubleSprite.gameObject.SetActive(isOnePlusOne);

            // icon
            priceIcon.gameObject.SetActive(!isGem);
            priceIconShadow.gameObject.SetActive(!isGem);
            // The child path is the group's integer value, a slash, then the icon index. A coin
            // row of 3000 ends in /1. Find must match a child, and this only ever activates an
            // icon, never deactivates one.
            string iconObjName = string.Format("{0}/{1}", (int)productGroup, GetIconIndex(productGroup, product.totalGoodsAmount));
            productIconGroup.transform.Find(iconObjName).gameObject.SetActive(true);
        }

        void DisplayGemPrice()
        {
            // "N0" adds group separators and no decimals, so 12000 gives 12,000 in cultures that
            // use commas. The same string is kept for Buy's IAP confirmation.
            this.localizedPrice = price.text = '₩' + " " + product.originalPriceTwd.ToString("N0");
        }

        /// <summary>
        /// Returns the tier index for an amount by scanning the group's threshold array.
        /// </summary>
        int GetIconIndex(ProductGroup productGroup, int amount)
        {
            if (isHeartFreeItem)
            {
                // The HP004 row always uses tier 2, whatever its group or amount.
                return 2;
            }
            
            int[] indexAmountHeart = new int[] { 1, 10 };
            int[] indexAmountDiamond = new int[] { 1, 50, 100, 500, 1000 };
            int[] indexAmountCoin = new int[] { 1, 1000, 5000, 10000, 20000 };
            // Groups outside the three cases keep this empty array, the loop never runs, and the
            // result is 0.
            int[] indexAmountArray = new int[0];

            switch (productGroup)
            {
                case ProductGroup.HEART:
                    indexAmountArray = indexAmountHeart;
                    break;
                case ProductGroup.DIAMOND:
                    indexAmountArray = indexAmountDiamond;
                    break;
                case ProductGroup.COIN:
                    indexAmountArray = indexAmountCoin;
                    break;
            }

            // Returns the first i whose next threshold is at least the amount, or the last index.
            // Coin 1000 gives 0, 3000 gives 1, and 50000 gives 4; hearts 5 gives 0 and 20 gives 1.
            for (int i = 0; i < indexAmountArray.Length; i++)
            {
                if (i + 1 >= indexAmountArray.Length || indexAmountArray[i + 1] >= amount)
                {
                    return i;
                }
            }

            return 0;
        }

        void Buy()
        {
            // The goods name comes from a localization key built from the goods type's integer
            // value.
            string itemType = I2.Loc.ScriptLocalization.Get("Text.Item." + (int)product.goodsType + ".Name");
            string amount = product.totalGoodsAmount.ToString();
            string price = product.salePrice.ToString();
            string content = string.Empty;
            
            if (product.purchaseMethod == PurchaseMethod.IAP)
            {
                // For IAP, a true result from this check ends Buy without calling ShopLayer.Buy.
                if (SdkManager.instance.WarningContentsInCBT())
                {
                    return;
                }
                // The IAP template gets the localized gem price instead of salePrice.
                content = string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Confirm.Payment"), itemType, amount, localizedPrice);
            }
            else if (product.purchaseMethod == PurchaseMethod.COIN)
            {
                // Coin and diamond purchases share one template. The fourth argument is the
                // currency name looked up from that goods type's integer value.
                content = string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Confirm"),
                    itemType,
                    amount, I2.Loc.ScriptLocalization.Get("Text.Item." + (int)GoodsType.COIN + ".Name"), price);
            }
            else if (product.purchaseMethod == PurchaseMethod.DIAMOND)
            {
                content = string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Confirm"),
                    itemType,
                    amount, I2.Loc.ScriptLocalization.Get("Text.Item." + (int)GoodsType.DIAMOND + ".Name"), price);
            }

            // Purchase methods other than the three above reach here with content still
            // string.Empty.
            shopLayer.Buy(product, content);
        }
    }
}
