/*
 * Top bar showing the user's coin, diamond and spade totals, plus bonus and discount badges for
 * each currency. Start resolves child references by fixed paths and, when CoinManager exists, asks
 * it to refresh. The Update methods read current totals from the user object held by
 * LineGameManager and write capped text to the labels. The spade display may start one of two
 * countdown coroutines, each of which asks the server to create a spade when it runs out.
 * Promotion badges are switched on from a list of promotion records, and two handlers open the
 * shop on the coin or diamond group.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Common
{
    public class Header : MonoBehaviour
    {
        private UILabel lbCoin;
        private UILabel lbDiamond;
        private UILabel lbSpade;
        private UILabel lbSpadeTime;

        private GameObject spadeInfinite;
        private GameObject LayerObject;

        private GameObject coinBonusEvent;
        private GameObject coinDiscountEvent;
        private UILabel coinBonusAmount;
        private UILabel coinDiscountAmount;

        private GameObject gemBonusEvent;
        private GameObject gemDiscountEvent;
        private UILabel gemBonusAmount;
        private UILabel gemDiscountAmount;

        private GameObject spadeBonusEvent;
        private GameObject spadeDiscountEvent;
        private UILabel spadeBonusAmount;
        private UILabel spadeDiscountAmount;

        /// <summary>
        /// Display caps: a larger total shows the cap followed by a plus sign.
        /// </summary>
        private int MAX_COIN = 99999;
        private int MAX_DIAMOND = 9999;
        private int MAX_SPADE = 999;

        private void Start()
        {
            this.GetRefObject();

            if (CoinManager.instance != null)
            {
                CoinManager.instance.UpdateCoins();
            }
        }

        private void GetRefObject()
        {
            this.lbCoin = this.transform.Find("Top/Coin/Coin_Amount").GetComponent<UILabel>();
            this.lbDiamond = this.transform.Find("Top/Diamond/Gem_Amount").GetComponent<UILabel>();
            this.lbSpade = this.transform.Find("Top/Spade/Spade_Amount").GetComponent<UILabel>();
            this.lbSpadeTime = this.transform.Find("Top/Spade/Spade_Time").GetComponent<UILabel>();
            this.spadeInfinite = this.transform.Find("Top/Spade/AmountImage").gameObject;
            // Layers is looked up on the parent, so it is a sibling of this header.
            this.LayerObject = transform.parent.Find("Layers").gameObject;
            coinBonusEvent = transform.Find("Top/Coin/Event/Bonus").gameObject;
            coinDiscountEvent = transform.Find("Top/Coin/Event/Discount").gameObject;
            coinBonusAmount = transform.Find("Top/Coin/Event/Bonus/Amount").GetComponent<UILabel>();
            coinDiscountAmount = transform.Find("Top/Coin/Event/Discount/Amount").GetComponent<UILabel>();

            gemBonusEvent = transform.Find("Top/Diamond/Event/Bonus").gameObject;
            gemDiscountEvent = transform.Find("Top/Diamond/Event/Discount").gameObject;
            gemBonusAmount = transform.Find("Top/Diamond/Event/Bonus/Amount").GetComponent<UILabel>();
            gemDiscountAmount = transform.Find("Top/Diamond/Event/Discount/Amount").GetComponent<UILabel>();

            spadeBonusEvent = transform.Find("Top/Spade/Event/Bonus").gameObject;
            spadeDiscountEvent = transform.Find("Top/Spade/Event/Discount").gameObject;
            spadeBonusAmount = transform.Find("Top/Spade/Event/Bonus/Amount").GetComponent<UILabel>();
            spadeDiscountAmount = transform.Find("Top/Spade/Event/Discount/Amount").GetComponent<UILabel>();
        }

        /// <summary>
        /// For example, 123456 coins shows the 99999 cap plus a plus sign. The n0 format adds the
        /// current culture's group separators.
        /// </summary>
        public void UpdateCoin()
        {
            string coinText = "0";
            int appendixIndex = LineGameManager.instance.GetUser().totalCoin;

            if (appendixIndex > MAX_COIN)
            {
                coinText = MAX_COIN.ToString("n0") + "+";
            }
            else
            {
                coinText = appendixIndex.ToString("n0");
            }

            if (lbCoin != null)
            {
                lbCoin.text = coinText;
            }
        }

        private IEnumerator CountingNumber(int from, int to, float time)
        {
            while(from < to)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        public void UpdateDiamond()
        {
            string diamondText = "0";
            int appendixIndex = LineGameManager.instance.GetUser().totalDiamond;

            if (appendixIndex > MAX_DIAMOND)
            {
                diamondText = MAX_DIAMOND.ToString("n0") + "+";
            }
            else
            {
                diamondText = appendixIndex.ToString("n0");
            }

            if (lbDiamond != null)
            {
                lbDiamond.text = diamondText;
            }
        }

        /// <summary>
        /// Chooses the time label by priority: an active free pass, then a full count (MAX), then a
        /// count above the maximum (+excess), then a pending regeneration countdown, otherwise
        /// blank. The maximum depends on whether the user's spade capacity is extended.
        /// </summary>
        public void UpdateSpade()
        {
            int totalSpade = LineGameManager.instance.GetUser().totalSpade;
            int spadeGenRemainSeconds = LineGameManager.instance.GetUser().spadeGenRemainSeconds;
            int maxSpade = LineGameManager.instance.GetUser().spadeExtended ? SharedData.instance.extendedSpade : SharedData.instance.basicSpade;

            int currentTime = System.Convert.ToInt32(System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds);
            int freePassRemainSec = LineGameManager.instance.GetUser().spadeFreePassRemainSec;

            // Both timers are stopped first so at most one runs. Stopping by name only affects
            // coroutines started by name, which is why both starts below use strings.
            StopCoroutine("UpdateSpadeFreePassTimer");
            StopCoroutine("UpdateSpadeTimer");

            if (freePassRemainSec > 0)
            {
                StartCoroutine("UpdateSpadeFreePassTimer", freePassRemainSec);
            }
            else
            {
                if (totalSpade == maxSpade)
                {
                    if (lbSpadeTime != null) lbSpadeTime.text = "MAX";
                }
                else if (totalSpade > maxSpade)
                {
                    if (lbSpadeTime != null) lbSpadeTime.text = "+" + (totalSpade - maxSpade);
                }
                else if (spadeGenRemainSeconds > -1)
                {
                    StartCoroutine("UpdateSpadeTimer", spadeGenRemainSeconds);
                }
                else
                {
                    if (lbSpadeTime != null) lbSpadeTime.text = string.Empty;
                }
            }

            if (freePassRemainSec > 0)
            {
                if (spadeInfinite != null)
                {
                    spadeInfinite.SetActive(true);
                }
                if (lbSpadeTime != null)
                {
                    lbSpade.text = string.Empty;
                }
            }
            else
            {
                if (lbSpade != null)
                {
                    // The count never shows above the maximum. For example, 7 spades with a
                    // maximum of 5 shows 5 here and +2 in the time label.
                    if (totalSpade > maxSpade)
                    {
                        lbSpade.text = maxSpade.ToString();
                    }
                    else
                    {
                        lbSpade.text = totalSpade.ToString();
                    }
                }
                if (spadeInfinite != null)
                {
                    spadeInfinite.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Every 30 seconds, shows the whole remaining minutes plus one, capped at 60: 125 seconds
        /// shows 3m and 3700 shows 60m. Once the remaining time drops below zero, it asks the
        /// server to create a spade, with no callbacks.
        /// </summary>
        private IEnumerator UpdateSpadeFreePassTimer(int leftTime)
        {
            while (leftTime > -1)
            {
                var minute = (leftTime / 60);
                if (minute >= 60)
                {
                    minute = 60;
                }
                else
                {
                    minute += 1;
                }

                lbSpadeTime.text = minute + "m";
                leftTime -= 30;

                yield return new WaitForSeconds(30f);
            }

            ApiRequest.CreateSpade().Call(null, null);
        }

        /// <summary>
        /// Counts down once a second as mm:ss, so 125 shows 02:05. After 00:00 has been shown, it
        /// asks the server to create a spade with no callbacks.
        /// </summary>
        private IEnumerator UpdateSpadeTimer(int leftTime)
        {
            while (leftTime > -1)
            {
                var min = leftTime / 60;
                var sec = leftTime % 60;

                if (lbSpadeTime != null)
                {
                    lbSpadeTime.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
                }

                leftTime -= 1;
                yield return new WaitForSeconds(1f);
            }

            ApiRequest.CreateSpade().Call(null, null);
        }

        /// <summary>
        /// Only turns badges on, never off. Any promotion type other than BONUS is shown as a
        /// discount, the rate appears as a plain number, and other product groups are ignored.
        /// </summary>
        public void UpdatePromotionInfo(List<Model.WorldPromotionInfo> promotionInfos)
        {
            for(int i = 0; i < promotionInfos.Count; i++)
            {
                Model.WorldPromotionInfo promotionInfo = promotionInfos[i];
                switch(promotionInfo.productGroup)
                {
                    case Model.ProductGroup.DIAMOND:
                        if(promotionInfo.promotionType == Model.PromotionType.BONUS)
                        {
                            gemBonusEvent.SetActive(true);
                            gemBonusAmount.text = promotionInfo.rate.ToString();
                        }
                        else
                        {
                            gemDiscountEvent.SetActive(true);
                            gemDiscountAmount.text = promotionInfo.rate.ToString();
                        }
                        break;

                    case Model.ProductGroup.COIN:
                        if(promotionInfo.promotionType == Model.PromotionType.BONUS)
                        {
                            coinBonusEvent.SetActive(true);
                            coinBonusAmount.text = promotionInfo.rate.ToString();
                        }
                        else
                        {
                            coinDiscountEvent.SetActive(true);
                            coinDiscountAmount.text = promotionInfo.rate.ToString();
                        }
                        break;

                    case Model.ProductGroup.SPADE:
                        if(promotionInfo.promotionType == Model.PromotionType.BONUS)
                        {
                            spadeBonusEvent.SetActive(true);
                            spadeBonusAmount.text = promotionInfo.rate.ToString();
                        }
                        else
                        {
                            spadeDiscountEvent.SetActive(true);
                            spadeDiscountAmount.text = promotionInfo.rate.ToString();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the shop layer on the coin group. The diamond handler below differs only in the
        /// group it passes.
        /// </summary>
        private void ShowCoinShop()
        {
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { Model.ProductGroup.COIN });
        }

        private void ShowDiamondShop()
        {
            SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.ONE, new object[] { Model.ProductGroup.DIAMOND });
        }
    }
}
