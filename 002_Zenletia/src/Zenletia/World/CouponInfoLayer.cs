/*
 * Lists the coupon-type goods in a scrolling grid, showing the user's owned count for each.
 * InitializeCouponItem fills one row per entry in couponList by cloning a sample row, attaches a
 * CouponItem to each row and repositions the grid. An optional bool passed to Initialize decides
 * where Close goes. When it is true the layer is simply hidden. Otherwise the WorldMapProfileLayer
 * is shown in its place.
 */
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class CouponInfoLayer : WindowBase
    {
        private readonly List<GoodsType> couponList = new List<GoodsType>
        {
            GoodsType.PREMIUM_PET_SPIN_COUPON,
            GoodsType.NORMAL_PET_SPIN_COUPON,
            GoodsType.TIME_EXTENDER_20_COUPON,
            GoodsType.TIME_EXTENDER_10_COUPON,
            GoodsType.GACHA_COUPON
        };

        private Vector3 initPosition = new Vector3(0, 50f, 0);

        private bool isCallSetting;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // isCallSetting is only read when exactly one parameter is passed. With none it stays
            // false, so Close returns to the profile layer.
            if(param != null && param.Length == 1)
            {
                isCallSetting = (bool)param[0];
            }

            gameObject.transform.localPosition = initPosition;
            Show();
        }

        private void Show()
        {
            InitializeCouponItem();
            Show(null, true);
        }

        private void InitializeCouponItem()
        {
            var grid = transform.Find("ScrollPanel/Grid").gameObject;
            var sample = transform.Find("ScrollPanel/Grid/CouponItem").gameObject;

            for(int i = 0; i < couponList.Count; i++)
            {
                GameObject couponObject;
                // With five entries, indices 0-3 are clones and index 4 reuses the sample itself,
                // so no unused template row remains. The sample gets its CouponItem last, so the
                // clones made from it do not carry one.
                if (i == couponList.Count - 1)
                {
                    couponObject = sample;
                }
                else
                {
                    couponObject = NGUITools.AddChild(grid, sample);
                }

                var item = couponObject.AddComponent<CouponItem>();
                item.InitializeItem(i, couponList[i]);
            }

            // Repositions once, after all rows exist under the grid.
            grid.GetComponent<UIGrid>().Reposition();
        }

        private void Close()
        {
            if (isCallSetting)
            {
                SceneManager.instance.HideLayer(null);
            }
            else
            {
                SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE);
            }
        }

        /// <summary>
        /// Always true, so CloseByButton can close this layer at any time.
        /// </summary>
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

        /// <summary>
        /// A single row of the list. InitializeItem calls InitComponent first to look up the child
        /// widgets and the user before filling them.
        /// </summary>
        private class CouponItem : MonoBehaviour
        {
            private User user;

            private UISprite iconSprite;
            private UISprite bgSprite;
            private UILabel nameLabel;
            private UILabel amountLabel;

            private void InitComponent()
            {
                user = LineGameManager.instance.GetUser();

                iconSprite = transform.Find("IconSprite").GetComponent<UISprite>();
                bgSprite = transform.Find("BgSprite").GetComponent<UISprite>();
                nameLabel = transform.Find("NameLabel").GetComponent<UILabel>();
                amountLabel = transform.Find("AmountLabel").GetComponent<UILabel>();
            }

            public void InitializeItem(int index, GoodsType type)
            {
                InitComponent();

                gameObject.name = index.ToString();
                // Only odd rows show the background sprite, which gives alternating stripes.
                bgSprite.enabled = index % 2 == 1;

                iconSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(type);
                nameLabel.text = ItemTypeUtil.GetGoodsName(type);
                amountLabel.text = user.GetOwnItemCount(ItemTypeUtil.GetItemsType(type)).ToString();
                // Counts of zero or below are white, and positive counts are yellow (254, 229,
                // 37).
                amountLabel.color = user.GetOwnItemCount(ItemTypeUtil.GetItemsType(type)) <= 0 ? new Color(1f, 1f, 1f) : new Color(254f / 255f, 229f / 255f, 37f / 255f);
            }
        }
    }
}
