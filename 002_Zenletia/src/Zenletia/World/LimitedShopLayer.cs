/*
 * Shows a time-limited sale popup for the first entry of SharedData's limitedSales, with animated
 * decorations and a countdown. Initialize takes that sale, fills the price, discount, description
 * and icon widgets, starts the timer and the light and smoke coroutines, then shows the layer. The
 * timer counts the remainSeconds field down once a second, and UpdateTimer either starts it or
 * only overwrites that field. BuyItem builds a confirmation message, hands the product to
 * CoinManager and, in its callback, refreshes the menu's limited sales and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using I2.Loc;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zentazo;

namespace Zenletia.World 
{
	public class LimitedShopLayer : WorldPopupLayer
	{
		/// <summary>
		/// Static, so one value is shared by every instance of this layer for as long as the
		/// process runs.
		/// </summary>
		public static bool autoDisplayedAtStart = false;

		private LimitedSale         limitedSale;

		// Animation
		private GameObject          lightFirst;
		private GameObject          lightSecond;
		private UISprite            tableSmoke;
		private GameObject          particle;
		private UILabel             timeLeft;
		private UISprite            timeClock;
		private UISprite            timeClockShadow;

		// Item info text
		private UISprite			gemIcon;
		private UISprite			itemIcon;
		private UILabel				itemDescSingleLine;

		private GameObject			itemDescMultiLine;
		private UILabel				itemDescMultiLineName;
		private GameObject			itemDescMultiLineAmountObj;
		private UILabel				itemDescMultiLineAmount;

		private GameObject			itemEffect;
		private UILabel				itemComment;

		// Buy Button
		private GameObject			priceObj;
		private UILabel				priceOriginalText;
		private UILabel				priceSaleText;
		private UILabel				pricePercentText;
		private UISprite            priceIcon;
		private UISprite            priceIconShadow;

		// Data
		private long                remainSeconds;
		private bool                isTimerStart;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

            // 이벤트 조회 현재 1개만 있으므로 [0]
            limitedSale = AlwaysOnMonoBehaviour<SharedData>.instance.limitedSales[0];

			InitLimitedShopInfo();
			Show();
		}

		protected override void GetRefObject()
		{
			// Animation
			lightFirst = transform.Find("Front/Light0").gameObject;
			lightSecond = transform.Find("Front/Light1").gameObject;
			tableSmoke = transform.Find("Background/Smoke").GetComponent<UISprite>();
			particle = transform.Find("Background/Particle").gameObject;

			timeLeft = transform.Find("Timer/Time").GetComponent<UILabel>();
			timeClock = transform.Find("Timer/Icon").GetComponent<UISprite>();
			timeClockShadow = transform.Find("Timer/IconShadow").GetComponent<UISprite>();

			// Item Icon
			gemIcon = transform.Find("Item/Gem").GetComponent<UISprite>();
			itemIcon = transform.Find("Item/Icon").GetComponent<UISprite>();
			itemEffect = transform.Find("Item/Effect").gameObject;

			// Item Comment
			itemComment = transform.Find("Desc/Label").GetComponent<UILabel>();

			// Item Description
			itemDescSingleLine = transform.Find("Item/Desc/SingleLine").GetComponent<UILabel>();
			itemDescMultiLine = transform.Find("Item/Desc/MultiLine").gameObject;
			itemDescMultiLineName = transform.Find("Item/Desc/MultiLine/Name").GetComponent<UILabel>();
			itemDescMultiLineAmountObj = transform.Find("Item/Desc/MultiLine/Amount").gameObject;
			itemDescMultiLineAmount = transform.Find("Item/Desc/MultiLine/Amount/Amount").GetComponent<UILabel>();

			// Price
			priceObj = this.transform.Find("BuyButton/Price").gameObject;
			priceOriginalText = transform.Find("BuyButton/Price/Original/Text").GetComponent<UILabel>();
			priceSaleText = transform.Find("BuyButton/Price/Sale/Text").GetComponent<UILabel>();

			priceIcon = transform.Find("BuyButton/Icon").GetComponent<UISprite>();
			priceIconShadow = transform.Find("BuyButton/Icon/Shadow").GetComponent<UISprite>();

			// Percent
			pricePercentText = transform.Find("Front/Percent/Text").GetComponent<UILabel>();
		}

		private void InitLimitedShopInfo()
		{
			particle.SetActive(true);

            // A purchase method outside these three cases leaves both price labels as they were.
            switch (limitedSale.product.purchaseMethod)
            {
                case PurchaseMethod.IAP:
					        // KRW to TWD
                    priceSaleText.text = '₩' + limitedSale.product.salePriceTwd.ToString();
                    // The pre-discount price is derived by dividing by the remaining percentage:
                    // an original price of 1000 with a discountRate of 20 shows 1000 × 100 / 80 =
                    // 1250, truncated by the int cast.
                    priceOriginalText.text = string.Format("{0}{1}", '₩',
                        (int)(limitedSale.product.originalPriceTwd * 100f / (100 - limitedSale.discountRate)));
                    break;

                case PurchaseMethod.DIAMOND:
                    priceSaleText.text = limitedSale.product.salePrice.ToString();
                    priceOriginalText.text = ((int)(limitedSale.product.originalPrice * 100f / (100 - limitedSale.discountRate))).ToString();
                    break;

                case PurchaseMethod.COIN:
                    priceSaleText.text = limitedSale.product.salePrice.ToString();
                    priceOriginalText.text = ((int)(limitedSale.product.originalPrice * 100f / (100 - limitedSale.discountRate))).ToString();
                    break;
            }

			bool isCash = limitedSale.product.purchaseMethod == PurchaseMethod.IAP;

			// Non-cash prices shift 25 units right to leave room for the goods icon, which is
			// shown only for them; IAP prices stay centered with no icon.
			priceObj.transform.localPosition = new Vector3 (isCash ? 0 : 25, 0, 0);
			priceIcon.gameObject.SetActive (!isCash);

			if (!isCash) {
				var goodsType = ItemTypeUtil.GetPurchaseGoodsType (limitedSale.product.purchaseMethod);

				priceIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName (goodsType);
				priceIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName (goodsType);
			}

			pricePercentText.text = string.Format("{0}%", limitedSale.discountRate);

            UpdateTimer(limitedSale.remainSeconds);

			// 아이템 정보 표시
			bool isGem = limitedSale.product.goodsType == GoodsType.DIAMOND;
			// The goods name comes from a localization key built from the goods type's numeric
			// value, such as Text.Item.3.Name when that value is 3.
			var goodsName = ScriptLocalization.Get("Text.Item." + (int)limitedSale.product.goodsType + ".Name");
			var amount = limitedSale.product.totalGoodsAmount;

			// Diamonds use the single-line "name xamount" label; other goods use the separate name
			// and amount labels, and Recenter runs after the amount text is set.
			itemDescSingleLine.gameObject.SetActive (isGem);
			itemDescSingleLine.text = string.Format ("{0} x{1}", goodsName, amount);

			itemDescMultiLine.SetActive (!isGem);
			itemDescMultiLineName.text = goodsName;
			itemDescMultiLineAmount.text = amount.ToString ();
			itemDescMultiLineAmountObj.GetComponent<CenterAlign> ().Recenter ();

			itemComment.text = string.Format (ScriptLocalization.Get ("Text.LimitedShop.Comment"), goodsName);

			// 젬이 아닌 경우 아이콘 처리
			gemIcon.gameObject.SetActive (isGem);
			itemIcon.gameObject.SetActive (!isGem);

			if (!isGem) {
				// The 0.8 scale is applied after MakePixelPerfect so that call cannot undo it.
				itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName (limitedSale.product.goodsType);
				itemIcon.MakePixelPerfect ();
				itemIcon.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
			}

			// 젬이 아닌 경우 이펙트 위치 조정
			itemEffect.transform.localPosition = new Vector3 (0, isGem ? 0 : 62, 0);

			// Both decoration coroutines loop forever and end only when the object is deactivated
			// or destroyed.
			StartCoroutine(PlayLightAnim());
			StartCoroutine(PlaySmokeAnim());
        }

        private void UpdateTimer(long remainSeconds)
        {
            // With a countdown already running, only the field is replaced and the running
            // coroutine shows the new value on its next tick, so no second timer starts.
            if (!isTimerStart)
            {
                this.remainSeconds = remainSeconds;
                StartCoroutine(StartTimer());
            }
            else
            {
                this.remainSeconds = remainSeconds;
            }
        }

		/// <summary>
		/// Loops while the clock icon is active, stepping through seven poses 0.12 seconds apart,
		/// about 0.84 seconds per cycle; activity is checked only between full cycles.
		/// </summary>
		private IEnumerator PlayClockAnim()
        {
            while (timeClock.gameObject.activeSelf)
            {
                var stepList = new string[] { "Mid", "Up", "Left", "Right", "Left", "Right", "Down" };

                for (int i = 0; i < stepList.Length; ++i)
                {
                    // Shadow ON
                    if (i > 0 && i < stepList.Length - 1)
                    {
                        // For the five middle steps the shadow copies the clock's pose before the
                        // switch below moves it, so it trails one pose behind.
                        timeClockShadow.gameObject.SetActive(true);
                        timeClockShadow.transform.localPosition = timeClock.transform.localPosition;
                        timeClockShadow.transform.localScale = timeClock.transform.localScale;
                        timeClockShadow.transform.localEulerAngles = timeClock.transform.localEulerAngles;
                    }
                    // Shadow OFF
                    else
                    {
                        timeClockShadow.gameObject.SetActive(false);
                    }

					switch (stepList[i]) 
					{
						case "Mid":
							timeClock.transform.localPosition = new Vector3 (-170, -24, 0);
							timeClock.transform.localScale = new Vector3 (1, 1, 1);
							timeClock.transform.localEulerAngles = new Vector3 (0, 0, 0);
							break;
						case "Up":
							timeClock.transform.localPosition = new Vector3 (-170, -10, 0);
							timeClock.transform.localScale = new Vector3 (0.92f, 1.08f, 1);
							timeClock.transform.localEulerAngles = new Vector3 (0, 0, 0);
							break;
						case "Left":
							timeClock.transform.localPosition = new Vector3 (-170, -10, 0);
							timeClock.transform.localScale = new Vector3 (0.92f, 0.95f, 1);
							timeClock.transform.localEulerAngles = new Vector3 (0, 0, -15);
							break;
						case "Right":
							timeClock.transform.localPosition = new Vector3 (-170, -10, 0);
							timeClock.transform.localScale = new Vector3 (0.92f, 0.95f, 1);
							timeClock.transform.localEulerAngles = new Vector3 (0, 0, 15);
							break;
						case "Down":
							timeClock.transform.localPosition = new Vector3 (-170, -24, 0);
							timeClock.transform.localScale = new Vector3 (1, 0.92f, 1);
							timeClock.transform.localEulerAngles = new Vector3 (0, 0, 0);
							break;
					}

                    yield return new WaitForSeconds(0.12f);
                }
            }
            yield return null;
        }

		private IEnumerator PlayLightAnim()
        {
            while (true)
            {
                // The second light takes the opposite of the first's new state, so exactly one is
                // lit and they swap every 0.15 seconds.
                lightFirst.SetActive(!lightFirst.activeSelf);
                lightSecond.SetActive(!lightFirst.activeSelf);

                yield return new WaitForSeconds(0.15f);
            }
        }

        private IEnumerator PlaySmokeAnim()
        {
            var smokeSprite = new string[] { "limited_effect_coffee_01", "limited_effect_coffee_02", "limited_effect_coffee_03" };

            while (true)
            {
                // Cycles hidden, then three frames, then hidden: each frame lasts 0.2 seconds and
                // the hidden pause 1 second.
                if (!tableSmoke.gameObject.activeSelf)
                {
                    tableSmoke.gameObject.SetActive(true);
                    tableSmoke.spriteName = smokeSprite[0];
                }
                else if (tableSmoke.spriteName == smokeSprite[0])
                {
                    tableSmoke.spriteName = smokeSprite[1];
                }
                else if (tableSmoke.spriteName == smokeSprite[1])
                {
                    tableSmoke.spriteName = smokeSprite[2];
                }
                else if (tableSmoke.spriteName == smokeSprite[2])
                {
                    tableSmoke.gameObject.SetActive(false);
				}

                yield return new WaitForSeconds(tableSmoke.gameObject.activeSelf ? 0.2f : 1f);
            }
        }

        private IEnumerator StartTimer()
        {
            long tempRemainSecond = 0;
            isTimerStart = true;
			long hourForCompute = 0;

            // The loop runs while the value is zero or more, so 00:00:00 stays for one second
            // before the time-over text replaces it.
            while (remainSeconds >= 0)
            {
				// The uncapped hour count splits off minutes while the shown hour is capped at 99;
				// for 3725 seconds this gives 1 hour with 125 seconds left, shown as "01:02:05".
				hourForCompute = remainSeconds / 3600;

				var hour = string.Format ("{0:D2}", (int)Mathf.Min(99f, remainSeconds / 3600));
                tempRemainSecond = remainSeconds - (hourForCompute * 3600);

                var min = string.Format ("{0:D2}", (tempRemainSecond / 60));
                var sec = string.Format ("{0:D2}", remainSeconds % 60);

                timeLeft.text = hour + ":" + min + ":" + sec;

                remainSeconds--;

                yield return new WaitForSeconds(1f);
            }

            isTimerStart = false;

            string msg = ScriptLocalization.Get("Text.TimeOver");
            timeLeft.text = msg;
        }

        void BuyItem()
		{
			var priceValue = string.Empty;
			var priceType = ScriptLocalization.Get("Text.Buy.Price.Type." + (int)limitedSale.product.purchaseMethod);

            switch (limitedSale.product.purchaseMethod)
			{
				case PurchaseMethod.IAP:
					// For IAP the purchase is abandoned when WarningContentsInCBT returns true,
					// before any message or CoinManager call.
					if (SdkManager.instance.WarningContentsInCBT())
						return;

					// KRW to TWD
					priceValue = limitedSale.product.salePriceTwd.ToString();					
					break;

				case PurchaseMethod.DIAMOND:
				case PurchaseMethod.COIN:
					priceValue = limitedSale.product.salePrice.ToString();
					break;
			}

			var goodsName = ScriptLocalization.Get("Text.Item." + (int)limitedSale.product.goodsType + ".Name");
			// The localized template receives amount, goods name, price and price type as
			// arguments 0 to 3 in that order.
			var buyMessage = string.Format (ScriptLocalization.Get ("Text.Question.BuyItem"),
				limitedSale.product.totalGoodsAmount,
				goodsName,
				priceValue,
				priceType
			);

			CoinManager.instance.BuyProduct(limitedSale.product, buyMessage, result =>
				{
					// 구매 제한이 있으면, 상점 이벤트 조회해서 메뉴에 적용
					if (limitedSale.discountRate != 0)
					{
						SceneManager.instance.DisableTouchScreen();

						ApiRequest.World().Call(result1 =>
						{
							if (result1.limitedSales != null && result1.limitedSales.Count > 0)
							{
								GameObject.Find("UI Root/Menu").GetComponent<Menu>().SetLimitedShop(result1.limitedSales);
							}

							SceneManager.instance.EnableTouchScreen();

							Close();
						},
						apiErrorType =>
						{
							// A failed refresh sends the game back to the Intro scene with its
							// intro animation skipped.
							AlwaysOnMonoBehaviour<SharedData>.instance.skipIntroAnimation = true;
							SceneManager.instance.GoToScene("Intro");
						});
					}
					else
					{
						Close();
					}

					// Runs right after the World request is sent, without waiting for its
					// response, applying resultAtPurchase's limited sales when that is set.
					if (AlwaysOnMonoBehaviour<SharedData>.instance.resultAtPurchase != null)
					{
						GameObject.Find("UI Root/Menu").GetComponent<Menu>().SetLimitedShop(AlwaysOnMonoBehaviour<SharedData>.instance.resultAtPurchase.limitedSales);
					}
				}
			);
		}

		/// <summary>
		/// Forwards to the base Close; CloseByButton and the purchase callbacks call it.
		/// </summary>
		private void Close()
		{
			base.Close();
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
