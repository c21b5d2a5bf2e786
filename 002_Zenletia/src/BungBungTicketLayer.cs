/*
 * Fills the ticket version of the reward-target layer from the server and sells its single
 * product. Initialize calls Show, which fetches the event list and the products. The callback
 * stores the events, switches between the buy and complete buttons depending on whether a product
 * exists, and attaches an AchieveTargetItem to each target object; only then is the layer shown. A
 * fetch error or a null event list closes the layer instead. OnClickBuy sets isPurchasing, which
 * blocks closing until the purchase succeeds, fails or is cancelled.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using System.Collections.Generic;
using Zentazo;
using Zenletia.World;

public class BungBungTicketLayer : AchieveIAPLayerBase 
{
	public static bool autoDisplayedAtStart = false;

	GameObject buyButton;
	UILabel originPriceLabel;
	UILabel salesPriceLabel;
	GameObject completeButton;

	FlashingObject lampFlash;

	UILabel apeachCommentLabel;

	public List<GameObject> achieveTargets;

	Product product;

	/// <summary>
	/// Fixed original-price strings, chosen by platform; the verbatim literal keeps the backslash
	/// as a plain character.
	/// </summary>
	readonly string originPriceAOS = @"\13,000";
	readonly string originPriceIOS = @"$13.19";


	protected override void GetRefObject()
	{
		buyButton			= transform.Find("BuyButton").gameObject;
		originPriceLabel	= transform.Find("BuyButton/OriginPriceLabel").GetComponent<UILabel>();
		salesPriceLabel		= transform.Find("BuyButton/PriceLabel").GetComponent<UILabel>();
		completeButton		= transform.Find("CompleteButton").gameObject;
		lampFlash			= transform.Find("TicketTexture").GetComponent<FlashingObject>();

		apeachCommentLabel	= transform.Find("DecoyApeach/TalkLabel").GetComponent<UILabel>();
	}


	public override void Initialize(params object[] param)
	{
		base.Initialize(param);

		Show();
	}

	void Show()
	{	
		ApiRequest.BungBungTicketInfo().Call(result =>
		{
			InitializeTicketInfo(result.levelItemEvent, result.products);
			// The layer appears only after the data has been applied, so targets are never shown
			// empty.
			base.Show();
		}, err =>
		{
			CloseByButton();	//에러 나면 창 닫기
		});
	}

	void InitializeTicketInfo(List<AchieveIAPEvent> infoes, List<Product> products)
	{
		if(infoes != null)
		{
			achieveIAPEvents = infoes;
			
			//상품정보는 하나만 출력
			if(products == null || products.Count <= 0)
			{
				//상품 정보 없으면 구매/완료 버튼 뒤바뀜
				product = null;
				SetBuyButton(false);
			}
			else
			{
				product = products[0];
				SetBuyButton(true);
			}

			//타겟정보
			for(int i=0; i<achieveTargets.Count;++i)
			{
				AchieveTargetItem targetItem = achieveTargets[i].AddComponent<AchieveTargetItem>();
				if(i < infoes.Count)
				{
					targetItem.InitialzeEventInfo(infoes[i], this);
				}
				else
				{
					targetItem.InitialzeEventInfo(null, this);
				}
			}
		}
		else
		{
			Logger.LogError("AchieveIAPEvent null");

			CloseByButton();
		}
	}

	void SetBuyButton(bool canBuy)
	{
		buyButton.SetActive(canBuy);
		completeButton.SetActive(canBuy == false);

		if(canBuy)
		{
			// Android shows salePriceTwd with no decimals after a backslash, and other platforms
			// show salePriceDollar with two decimals after a dollar sign.
			originPriceLabel.text = Application.platform == RuntimePlatform.Android ? originPriceAOS : originPriceIOS;

			if(product != null)
			{
				if(Application.platform == RuntimePlatform.Android)
				{
					salesPriceLabel.text = "\\" + product.salePriceTwd.ToString("N0");
				}
				else
				{
					salesPriceLabel.text = "$" + product.salePriceDollar.ToString("N2");
				}
			}

			apeachCommentLabel.text = "어머,\n이건 꼭 사야해!";
		}
		else
		{
			apeachCommentLabel.text = "선물\n꼭 받으세요!";
			// The lamp stops flashing once nothing is left to buy.
			lampFlash.StopFlash();
		}
	}

	public void OnClickBuy()
	{
		// A product must exist and no purchase may be in progress, so repeated taps start only one
		// purchase.
		if(product != null && isPurchasing == false)
		{
			isPurchasing = true;

			string priceString = Application.platform == RuntimePlatform.Android ? string.Format(@"\{0:N0} 으로", product.salePriceTwd) : string.Format(@"${0:N2} 로", product.salePriceDollar);

			CoinManager.instance.BuyProduct(product, string.Format("신나는 붕붕 티켓을\n{0} 구입할까요?", priceString),
											purchaseResult =>
											{
												isPurchasing = false;

												// A successful purchase switches to the complete
												// button.
												SetBuyButton(false);
											},
											() =>
											{
												Logger.LogError("Fail to purchase BungBungTicket");
												isPurchasing = false;
											},
											()=>
											{
												isPurchasing = false;
											});
		}
	}
}
