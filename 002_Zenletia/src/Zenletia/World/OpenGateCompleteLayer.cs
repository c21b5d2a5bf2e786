/*
 * Result popup shown after a gate opens. Initialize reads the world initializer, an event and the
 * reward list from param in that order. It then plays a sound, lays out the reward icons and shows
 * the popup. Close opens a market review layer when the event is a market review and a market link
 * is set. Otherwise it opens the active world and hides this layer.
 */
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.UnityUtility;
using UnityEngine;

namespace Zenletia.World
{
	public class OpenGateCompleteLayer : WindowBase
	{
        public UnityEngine.GameObject[] items;
        private Zenletia.Model.Event marketReviewEvent;
		private WorldInitializer worldInitializer;
		private List<Goods> gateOpenReward;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			transform.localPosition = new Vector3(0, -120, 0);

			worldInitializer = (WorldInitializer)param[0];
			marketReviewEvent = (Zenletia.Model.Event)param[1];
			gateOpenReward = (List<Goods>)param[2];

			Show();
		}

		private void Show()
		{
			SoundManager.instance.PlaySound("result_global_ranking", false);
			ShowItems();
			Show(null, true);
		}

		private void ShowItems()
		{
			float tempX = 0;

			if(gateOpenReward != null)
			{
				// Each reward fills items[i], so the items array needs at least as many entries as
				// there are rewards.
				for(int i = 0; i < gateOpenReward.Count; i++)
				{
					items[i].SetActive(true);
					items[i].transform.FindChild("Icon").GetComponent<UISprite>().spriteName = ZenleTiaUtils.GetGoodsNormalIconName(gateOpenReward[i].goodsType);
					items[i].transform.FindChild("Amount").GetComponent<UILabel>().text = "x" + gateOpenReward[i].amount;

					if (i == 0)
					{
						// Centers the row: the first x is -65*(count-1) and each later item adds
						// 120, so three rewards sit at -130, -10 and 110.
						tempX = (gateOpenReward.Count - 1) * -65;
						items[i].transform.localPosition = new Vector3(tempX, 0, 0);
					}
					else
					{
						tempX = tempX + 120;
						items[i].transform.localPosition = new Vector3(tempX, 0, 0);
					}
				}
			}
		}

		private void Close()
		{
			if (marketReviewEvent != null && marketReviewEvent.eventType == Zenletia.Model.EventType.MARKET_REVIEW && !string.IsNullOrEmpty(Constant.MARKET_LINK))
			{
				SceneManager.instance.ShowLayer("MarketReview_Layer", SceneManager.HidePrevLayerType.ONE, worldInitializer);
			}
			else
			{
				worldInitializer.ShowWorldOpen(LineGameManager.instance.GetUser().activeWorld);

				// The next-stage flag is set only on this path, not when the review layer is
				// shown.
				SharedData.instance.isOpenNextStage = true;
				SceneManager.instance.HideLayer();
			}
		}
	}
}
