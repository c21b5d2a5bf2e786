/*
 * Shows a consecutive-login reward strip and highlights today's reward. Initialize positions the
 * layer, takes the user's continualLoginDays as the target day and loads the arrow prefab. It then
 * starts the Show coroutine, which lays out every slot from attendReward, a dictionary keyed by
 * day number as a string starting at "1". Days before the target are marked as collected. The
 * target day gets the arrow, the panda and a hidden marker, which Stamp reveals with a tween, a
 * shake and a sound one second later. The accept button shows the target day's amount and icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using ZenleTia.Extensions;

namespace Zenletia.World
{
    public class ContinueAttendanceRewardLayer : WorldPopupLayer
    {
        /// <summary>
        /// Cached user whose continualLoginDays seeds targetDay.
        /// </summary>
        private User user;

        // 이벤트 참조
        public UILabel[] itemAmounts;
        public UISprite[] itemIcons;
        public UISprite[] itemRewardBgs;
        public UISprite[] rewardMarkers;
        public UILabel[] rewardDays;
        public UILabel[] readyDays;
        public GameObject[] items;
        public UILabel buttonAmount;
        public UISprite buttonIcon;
        public GameObject panda;
        /// <summary>
        /// Prefab from the World asset bundle; one instance is added under today's slot.
        /// </summary>
        private GameObject arrow;

        // 해당 일자 이벤트 보상
        private AttendRewardItem rewardItem;

        // 서버에서 전달받은 유저 출석일수
        private int targetDay;

        // 전달받은 서버 데이터
        private Dictionary<string, AttendRewardItem> attendReward;

        // 출석 보상 스탬프
        private GameObject rewardStamp;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            gameObject.transform.localPosition = new Vector3(0, -130f, 0);

            user = LineGameManager.instance.GetUser();
            targetDay = user.continualLoginDays;

            arrow = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "AttendanceArrowForContinue");

            StartCoroutine(Show());
        }

        /// <summary>
        /// Waits one frame before any layout, then clamps the target day, fills the slots and shows
        /// the layer through the base Show.
        /// </summary>
        private IEnumerator Show()
        {
            yield return null;

            // Clamps the login count to the number of reward entries. For example, 9 consecutive
            // days with 7 entries highlights day 7.
            if(targetDay > attendReward.Count)
            {
                targetDay = attendReward.Count;
            }

            // Slot arrays are zero-based, so day N sits at index N-1. Only the panda's x is moved,
            // keeping its own height.
            panda.transform.localPosition = new Vector3(items[targetDay - 1].transform.localPosition.x, panda.transform.localPosition.y);

            // Slot i reads key (i + 1).ToString(), so attendReward needs an entry for every slot
            // in itemAmounts.
            for (int i = 0; i < itemAmounts.Length; i++)
            {
                AttendRewardItem itemReward = attendReward[(i + 1).ToString()];

                itemAmounts[i].text = "x" + itemReward.amount;
                itemIcons[i].spriteName = GetRewardIconName(itemReward.goodsType);
                itemIcons[i].MakePixelPerfect();
                itemIcons[i].transform.localScale = GetRewardIconScale(itemReward.goodsType);

                // Each slot takes one of three states. Today shows the background and reward
                // label, with the marker hidden until Stamp. Past days also show the marker.
                // Future days hide both and show the ready label instead.
                if (targetDay == i + 1)
                {
                    itemRewardBgs[i].gameObject.SetActive(true);
                    rewardMarkers[i].gameObject.SetActive(false);

                    // Remembers today's hidden marker so Stamp can reveal and animate it.
                    rewardStamp = rewardMarkers[i].gameObject;

                    readyDays[i].gameObject.SetActive(false);
                    rewardDays[i].gameObject.SetActive(true);

                    rewardItem = itemReward;
                    // Copies the resolved sprite name so the button icon below matches the slot
                    // icon.
                    rewardItem.iconName = itemIcons[i].spriteName;

                    NGUITools.AddChild(items[i], arrow);
                }
                else if (targetDay > i + 1)
                {
                    itemRewardBgs[i].gameObject.SetActive(true);
                    rewardMarkers[i].gameObject.SetActive(true);

                    readyDays[i].gameObject.SetActive(false);
                    rewardDays[i].gameObject.SetActive(true);
                }
                else
                {
                    itemRewardBgs[i].gameObject.SetActive(false);
                    rewardMarkers[i].gameObject.SetActive(false);

                    readyDays[i].gameObject.SetActive(true);
                    rewardDays[i].gameObject.SetActive(false);
                }
            }
            if (rewardStamp != null)
            {
                Invoke("Stamp", 1.0f);
            }
            // rewardItem is only assigned inside the loop when a slot matches targetDay.
            buttonAmount.text = rewardItem.amount.ToString();
            buttonIcon.spriteName = rewardItem.iconName;

            base.Show();
        }

        /// <summary>
        /// Adds a shake of the whole layer to the marker's TweenScale finish event. It then
        /// activates the marker and replays its tweens from the start with the stamp sound.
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

        /// <summary>
        /// 일일 출석 보상 타입에 대한 이미지 이름 반환하기
        /// </summary>
        /// <param name="goodsType">GoodsType</param>
        /// <returns>대응되는 아틀라스의 이미지 이름</returns>
        private string GetRewardIconName(GoodsType goodsType)
        {
            // Maps each reward type to its small atlas sprite. Any type not listed falls back to
            // the coin sprite.
            switch (goodsType)
            {
                case GoodsType.COIN:
                    return "coin_s";
                case GoodsType.DIAMOND:
                    return "gem_s";
                case GoodsType.HEART:
                    return "heart_s";
                case GoodsType.HAMMER_ITEM:
                    return "bs_s";
                case GoodsType.HINT_ITEM:
                    return "hc_s";
                case GoodsType.SHUFFLE_ITEM:
                    return "sh_s";
                case GoodsType.TIME_EXTENDER_10_COUPON:
                    return "10tp_s";
                case GoodsType.TIME_EXTENDER_20_COUPON:
                    return "20tp_s";
                case GoodsType.PREMIUM_PET_SPIN_COUPON:
                    return "ppc_s";
                case GoodsType.NORMAL_PET_SPIN_COUPON:
                    return "pc_s";
            }
            return "coin_s";
        }

        private Vector3 GetRewardIconScale(GoodsType goodsType)
        {
            // Currency types (coin, diamond, heart) use scale 0.6, and item and coupon types use
            // 0.47. Unlisted types fall back to 0.6.
            switch (goodsType)
            {
                case GoodsType.COIN:
                case GoodsType.DIAMOND:
                case GoodsType.HEART:
                    return new Vector3(0.6f, 0.6f, 1f);
                case GoodsType.HAMMER_ITEM:
                case GoodsType.HINT_ITEM:
                case GoodsType.SHUFFLE_ITEM:
                case GoodsType.TIME_EXTENDER_10_COUPON:
                case GoodsType.TIME_EXTENDER_20_COUPON:
                case GoodsType.PREMIUM_PET_SPIN_COUPON:
                case GoodsType.NORMAL_PET_SPIN_COUPON:
                    return new Vector3(0.47f, 0.47f, 1f);
            }
            return new Vector3(0.6f, 0.6f, 1f);
        }

        private void Close()
        {
            base.Close();
        }
    }
}
