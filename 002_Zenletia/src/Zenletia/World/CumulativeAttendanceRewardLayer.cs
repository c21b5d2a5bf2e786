/*
 * Shows a monthly cumulative-login calendar with up to 31 day slots. GetRefObject caches each
 * slot's Amount, Icon, Shadow and Attend widgets from the Item1..Item31 paths. Initialize builds
 * attendRewards from the first goods of each day in the shared cumulative login event. It derives
 * the last visible day from the data and clamps the user's monthlyLoginDays to a target day. Show
 * hides unused slots and backgrounds and fills icons and coupon comment bubbles. It marks attended
 * days, points the arrow at today and fills the accept button. Stamp then reveals today's mark.
 * Closing is only allowed once that mark is active, and Close clears the shared event.
 */
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using ZenleTia.Extensions;
using UnityEngine;

namespace Zenletia.World
{
    public class CumulativeAttendanceRewardLayer : WorldPopupLayer
    {
        // 이벤트 참조
        private GameObject bg29;
        private GameObject bg30;
        private GameObject bg31;
        private GameObject goal;
        private GameObject commentFriends;
        private GameObject commentPremiumFriends;

        /// <summary>
        /// Every slot array holds dayMax (31) entries, which is the fixed number of slots in the
        /// prefab.
        /// </summary>
        private GameObject[] items = new GameObject[31];
        private UILabel[] itemAmounts = new UILabel[31];
        private UISprite[] itemIcons = new UISprite[31];
        private UISprite[] itemShadows = new UISprite[31];
        private UISprite[] itemAttends = new UISprite[31];

        private GameObject buttonInfo;
        private UISprite buttonIcon;
        private UISprite buttonIconShadow;
        private UILabel buttonAmount;

        // 해당 일자 이벤트 보상
        private Goods rewardItem = new Goods();
        // 서버에서 전달받은 유저 출석일수
        private int targetDay;
        // 전달받은 서버 데이터
        private Dictionary<int, Goods> attendRewards = new Dictionary<int, Goods>();
        // 출석 보상 스탬프
        private GameObject rewardStamp;
        private GameObject arrow;

        /// <summary>
        /// dayMax is the fixed slot count used for lookups. maxDay is the number of days actually
        /// shown, defaulting to 31 and lowered from the reward data.
        /// </summary>
        private readonly int dayMax = 31;

        private int maxDay = 31;

        protected override void GetRefObject()
        {
            for (int i = 0; i < dayMax; ++i)
            {
                items[i] = transform.Find($"Body/ItemObj/Item{i + 1}").gameObject;

                itemAmounts[i] = items[i].transform.Find("Amount").GetComponent<UILabel>();
                itemIcons[i] = items[i].transform.Find("Icon").GetComponent<UISprite>();
                itemShadows[i] = items[i].transform.Find("Shadow").GetComponent<UISprite>();
                itemAttends[i] = items[i].transform.Find("Attend").GetComponent<UISprite>();
            }
            bg29 = transform.Find("Background/Day29").gameObject;
            bg30 = transform.Find("Background/Day30").gameObject;
            bg31 = transform.Find("Background/Day31").gameObject;
            goal = transform.Find("Body/Goal").gameObject;
            commentFriends = transform.Find("Body/CouponComment/Friends").gameObject;
            commentPremiumFriends = transform.Find("Body/CouponComment/PremiumFriends").gameObject;
            buttonIcon = transform.Find("Body/Button/Icon").GetComponent<UISprite>();
            buttonIconShadow = transform.Find("Body/Button/Icon/Shadow").GetComponent<UISprite>();
            buttonInfo = transform.Find("Body/Button/Accept").gameObject;
            buttonAmount = transform.Find("Body/Button/Accept/Amount").GetComponent<UILabel>();
        }
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            var rewards = AlwaysOnMonoBehaviour<SharedData>.instance.cumulativeLoginEvent.cumulativeLoginRewards;

            // Days whose goodsList is empty are skipped, and a repeated day makes Dictionary.Add
            // throw. Show later reads attendRewards[i + 1] for every slot below maxDay.
            for (int i = 0; i < rewards.Count; ++i)
            {
                if(rewards[i].reward.goodsList.Count > 0)
                {
                    attendRewards.Add(rewards[i].day, rewards[i].reward.goodsList[0]);
                    // Each qualifying day of 28 or more overwrites maxDay, so the last one in list
                    // order wins. For example, days 28-30 with goods followed by day 31 with NONE
                    // leave maxDay at 30.
                    if(rewards[i].day >= 28 && rewards[i].reward.goodsList[0].goodsType != GoodsType.NONE)
                    {
                        maxDay = rewards[i].day;
                    }
                }

            }

            arrow = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "AttendanceArrowForCumulative");
            targetDay = LineGameManager.instance.GetUser().monthlyLoginDays;

            // Clamps the target day into [1, number of reward days]. For example, 35 login days
            // with 30 entries gives 30, and 0 gives 1.
            if (targetDay > attendRewards.Count)
            {
                targetDay = attendRewards.Count;
            }

            if (targetDay < 1)
            {
                targetDay = 1;
            }

            Show();
        }
        private void Show()
        {
            // Background pieces for days 29-31 only appear when those days exist. The goal marker
            // moves lower when all 31 days are shown.
            bg29.SetActive(maxDay >= 29);
            bg30.SetActive(maxDay >= 30);
            bg31.SetActive(maxDay >= 31);
            goal.transform.localPosition = maxDay > 30 ? new Vector3(-255f, -610f, 0f) : new Vector3(-270f, -480f, 0f);

            for (int i = 0; i < itemAmounts.Length; ++i)
            {
                if (i >= maxDay)
                {
                    items[i].SetActive(false);
                    continue;
                }

                Goods itemReward = attendRewards[i + 1];

                // Pet spin coupons are drawn at scale 0.4 and all other goods at 0.35, for both
                // the icon and its shadow.
                var isCoupon = itemReward.goodsType == GoodsType.NORMAL_PET_SPIN_COUPON || itemReward.goodsType == GoodsType.PREMIUM_PET_SPIN_COUPON;

                itemAmounts[i].text = "x" + itemReward.amount;
                itemIcons[i].spriteName = ZenleTiaUtils.GetGoodsNormalIconName(itemReward.goodsType);
                itemIcons[i].MakePixelPerfect();
                itemIcons[i].transform.localScale = isCoupon ? new Vector3(0.4f, 0.4f, 1f) : new Vector3(0.35f, 0.35f, 1f);
                itemShadows[i].spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(itemReward.goodsType);
                itemShadows[i].MakePixelPerfect();
                itemShadows[i].transform.localScale = isCoupon ? new Vector3(0.4f, 0.4f, 1f) : new Vector3(0.35f, 0.35f, 1f);

                GameObject comment = null;

                // For each coupon day, a visible copy of the hidden Friends or PremiumFriends
                // comment template is cloned under the template's own parent.
                if (itemReward.goodsType == GoodsType.NORMAL_PET_SPIN_COUPON)
                {
                    comment = NGUITools.AddChild(commentFriends.transform.parent.gameObject, commentFriends);
                }
                else if(itemReward.goodsType == GoodsType.PREMIUM_PET_SPIN_COUPON)
                {
                    comment = NGUITools.AddChild(commentPremiumFriends.transform.parent.gameObject, commentPremiumFriends);
                }

                if(comment != null)
                {
                    comment.SetActive(true);
                    // Bubbles sit at the slot position plus (40, 60). For slots 6, 16 and 26 (i =
                    // 5, 15, 25) the offset is (25, 80) instead.
                    comment.transform.localPosition = items[i].transform.localPosition + new Vector3(i == 5 || i == 15 || i == 25 ? 25f : 40f, i == 5 || i == 15 || i == 25 ? 80f : 60f);
                }

                // Today's Attend mark starts hidden and is kept as rewardStamp for Stamp. Earlier
                // days show the mark, and later days hide it.
                if (targetDay == i + 1)
                {
                    itemAttends[i].gameObject.SetActive(false);

                    rewardStamp = itemAttends[i].gameObject;
                    // Depth 100 draws the arrow above the slot's own widgets.
                    NGUITools.AddChild(items[i], arrow).GetComponent<UISprite>().depth = 100;
                }
                else if (targetDay > i + 1)
                {
                    itemAttends[i].gameObject.SetActive(true);
                }
                else
                {
                    itemAttends[i].gameObject.SetActive(false);
                }

                items[i].SetActive(true);
            }

            if (rewardStamp != null)
            {
                Invoke("Stamp", 1.0f);
            }

            // targetDay is already clamped, but this lookup still needs attendRewards to hold that
            // day as a key.
            rewardItem = attendRewards[targetDay];

            var adjustOffset = rewardItem.goodsType == GoodsType.NORMAL_PET_SPIN_COUPON || rewardItem.goodsType == GoodsType.PREMIUM_PET_SPIN_COUPON;

            buttonAmount.text = rewardItem.amount.ToString();
            buttonIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(rewardItem.goodsType);
            buttonIcon.MakePixelPerfect();
            buttonIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(rewardItem.goodsType);
            buttonIconShadow.MakePixelPerfect();
            // The button icon uses a fixed scale of 0.4, and its shadow keeps its pixel-perfect
            // size.
            buttonIcon.transform.localScale = new Vector3(0.4f, 0.4f, 0f);

            // The accept label is shifted further right (22 instead of 12) when the reward is a
            // pet spin coupon.
            buttonInfo.transform.localPosition = new Vector3(adjustOffset ? 22f : 12f, -1f, 1f);

            Show(null, false);
        }

        /// <summary>
        /// Adds a shake of the whole layer to the mark's TweenScale finish event. It then shows the
        /// mark, replays its tweens and plays the stamp sound.
        /// </summary>
        void Stamp()
        {
            if (rewardStamp != null)
            {
                TweenScale t = rewardStamp.GetComponent<TweenScale>();
                if (t != null)
                {
                    t.onFinished.Add(new EventDelegate(() =>
                    {
                        SingletonGameobject<FriendsGameController>.instance.ShakeGameObject(gameObject);
                    }));
                }
                rewardStamp.SetActive(true);
                rewardStamp.ResetPlayTweeners(true);
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_stamp_event");
            }
        }

        private void Close()
        {
            // Clears the shared cumulative login event before closing.
            AlwaysOnMonoBehaviour<SharedData>.instance.cumulativeLoginEvent = null;
            base.Close();
        }

        public override bool Closeable
        {
            get
            {
                // True only once today's mark has been activated by Stamp, so the layer cannot be
                // closed before the stamp appears.
                return rewardStamp != null && rewardStamp.activeSelf;
            }
        }

        public override void CloseByButton()
        {
            Close();
        }
    }
}
