/*
 * Reward containers and goods-type helpers. EventReward and RewardResult carry goods lists, plus a
 * friend id or a UserPet list. ItemTypeUtil maps a GoodsType to the ItemsType that holds it and
 * maps a purchase method to its currency goods type. It also builds a localized goods name from
 * the numeric goods type.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

namespace Zenletia.Model
{
    /// <summary>
    /// 友だち縛りの報酬クラス.
    /// </summary>
    public class EventReward
    {
        /// <summary>
        /// 報酬の客体側.
        /// </summary>
        public List<Goods> goodsList { get; set; }

        /// <summary>
        /// 友だち縛りの文言として使用する.
        /// </summary>
        /// <value>The inviter identifier.</value>
        public string friendId { get; set; }
    }

    /// <summary>
    /// フレンド招待イベント用の報酬クラス.
    /// </summary>
    public class RewardResult
    {
        /// <summary>
        /// The goods list.
        /// </summary>
        public List<Goods> goodsList { get; set; }

        /// <summary>
        /// The friend list.
        /// </summary>
        public List<UserPet> friendList { get; set; }
    }

    public class ItemTypeUtil
    {
        /// <summary>
        /// Several goods share one item: the plain and ADHOC variants of time extenders and pet
        /// spins map to the same coupon. Goods without a case here, such as COIN or DIAMOND, return
        /// NONE.
        /// </summary>
        public static ItemsType GetItemsType(GoodsType type)
        {
            switch (type)
            {
            case GoodsType.HAMMER_ITEM:
                return ItemsType.HAMMER;
            case GoodsType.HINT_ITEM:
                return ItemsType.HINT;
            case GoodsType.SHUFFLE_ITEM:
                return ItemsType.SHUFFLE;
            // For example, ADHOC_TIME_EXTENDER_2_10 maps to TIME_EXTENDER_10_COUPON, the same item
            // as the plain coupon.
            case GoodsType.TIME_EXTENDER_10_COUPON:
            case GoodsType.ADHOC_TIME_EXTENDER_10:
            case GoodsType.ADHOC_TIME_EXTENDER_2_10:
                return ItemsType.TIME_EXTENDER_10_COUPON;
            case GoodsType.TIME_EXTENDER_20_COUPON:
            case GoodsType.ADHOC_TIME_EXTENDER_20:
            case GoodsType.ADHOC_TIME_EXTENDER_2_20:
                return ItemsType.TIME_EXTENDER_20_COUPON;
            // Pet spin goods map to the FRIEND spin coupon items.
            case GoodsType.ADHOC_NORMAL_PET_SPIN:
            case GoodsType.NORMAL_PET_SPIN_COUPON:
                return ItemsType.NORMAL_FRIEND_SPIN_COUPON;
            case GoodsType.PREMIUM_PET_SPIN_COUPON:
            case GoodsType.ADHOC_PREMIUM_PET_SPIN:
                return ItemsType.PREMIUM_FRIEND_SPIN_COUPON;
            case GoodsType.HEART_FREE_PASS:
                return ItemsType.HEART_FREE_PASS;
            case GoodsType.HEART_EXTENDER:
                return ItemsType.HEART_EXTENDER;
            case GoodsType.GAME_FREEZER:
                return ItemsType.GAME_FREEZER;
            case GoodsType.BLIND_ITEM:
                return ItemsType.BLIND;
            case GoodsType.EASY_ITEM:
                return ItemsType.EASY;
            case GoodsType.MISSILE_ITEM:
                return ItemsType.MISSILE;
            // The star goods maps to RANDOMBOX_ITEM.
            case GoodsType.RANDOMBOX_STAR:
                return ItemsType.RANDOMBOX_ITEM;
            case GoodsType.PLUS_3_SEC_ITEM:
                return ItemsType.PLUS_3_SEC;
            case GoodsType.LIGHTNING_ITEM:
                return ItemsType.LIGHTNING;
            case GoodsType.GACHA_COUPON:
                return ItemsType.GACHA_COUPON;
            case GoodsType.AUTO_HINT_ITEM:
                return ItemsType.AUTO_HINT;
            default:
                return ItemsType.NONE;
            }
        }

        /// <summary>
        /// Only COIN and DIAMOND map to a currency; IAP and every other method return NONE.
        /// </summary>
        public static GoodsType GetPurchaseGoodsType(PurchaseMethod purchaseType)
        {
            switch (purchaseType)
            {
                case PurchaseMethod.COIN:
                    return GoodsType.COIN;
                case PurchaseMethod.DIAMOND:
                    return GoodsType.DIAMOND;
                default:
                    return GoodsType.NONE;
            }
        }

        /// <summary>
        /// The key is built from the enum's integer value, so a goods type with value 5 uses
        /// "Text.Item.5.Name". Renumbering GoodsType changes which text is shown.
        /// </summary>
        public static string GetGoodsName(GoodsType type)
        {
            return ScriptLocalization.Get("Text.Item." + (int)type + ".Name");
        }
    }
}
