/*
 * Shows a popup of up to three day-reward slots for a returning user. Initialize reads the reward
 * list from SharedData, binds each DayReward1..3 child's sprites, label, stamp and effect into a
 * ComebackRewardItem, then orders the rewards by day and pairs them with slots by index. Each
 * slot's look depends on how its reward day compares with the user's comeback login-day count.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using I2.Loc;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Zenletia.World
{
	public class ComebackRewardLayer : WorldPopupLayer
	{
		private List<DayReward> comebackRewards;
		private readonly List<ComebackRewardItem> rewardItems = new List<ComebackRewardItem>();

		public ComebackRewardLayer()
		{
		}

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);
			comebackRewards = SharedData.instance.comeBackRewards;
			// SetRefObject must run before InitRewardItems, which only walks the slots it fills.
			SetRefObject();
			InitRewardItems();
		}

		private void SetRefObject()
		{
			for (int i = 0; i < 3; i++)
			{
				Transform rewardItemTransform = transform.Find(string.Format("DayReward{0}", i + 1));
				if (rewardItemTransform != null)
				{
					rewardItems.Add(new ComebackRewardItem());
					rewardItems[i].bgSprite = rewardItemTransform.Find("BgSprite").GetComponent<UISprite>();
					rewardItems[i].rewardSprite = rewardItemTransform.Find("RewardSprite").GetComponent<UISprite>();
					rewardItems[i].rewardDescLabel = rewardItemTransform.Find("RewardDescLabel").GetComponent<UILabel>();
					rewardItems[i].stamp = rewardItemTransform.Find("StampSprite").gameObject;
					rewardItems[i].effect = rewardItemTransform.Find("Effect").gameObject;
				}
			}
		}

		private void InitRewardItems()
		{
			int loginDays = LineGameManager.instance.GetUser().comebackUserLoginDays;
			List<DayReward> rewards = comebackRewards;
			// This sorts the SharedData list itself in place, because rewards is the same
			// reference; slot i then shows the i-th smallest day.
			rewards.Sort((x, y) => x.day > y.day ? 1 : -1);
			for (int i = 0; i < rewardItems.Count; i++)
			{
				if (i < rewards.Count)
				{
					// With loginDays 2 and days 1, 2, 3: day 1 is received only, day 2 is today
					// and received, and day 3 is neither.
					rewardItems[i].Init(rewards[i], loginDays == rewards[i].day, rewards[i].day <= loginDays);
				}
			}

			Show();
		}
        
		private void OnClose()
		{
			SharedData.instance.comeBackRewards = null;
			Close();
		}
        
		public class ComebackRewardItem
		{
			public UISprite bgSprite;
			public UISprite rewardSprite;
			public UILabel rewardDescLabel;
			public GameObject stamp;
			public GameObject effect;

			public void Init(DayReward reward, bool today, bool recieved)
			{
				bgSprite.spriteName = today ? "returnfriend_img_02" : "returnfriend_img_01";
				if (today)
				{
					foreach (UITweener stampTween in stamp.GetComponents<UITweener>())
					{
						stampTween.ResetToBeginning();
						stampTween.PlayForward();
					}

					SoundManager.instance.DelayedPlaySound("se_stamp_event", 0.7f);
				}
				
				// A stamp marks today and past days; the sparkle effect and full-color icon mark
				// today and days still ahead, while past days are dimmed to half gray.
				stamp.SetActive(today || recieved);
				effect.SetActive(today || !recieved);
				if (today || !recieved)
				{
					foreach (TweenScale effectTween in effect.GetComponentsInChildren<TweenScale>())
					{
						effectTween.ResetToBeginning();
						// Random delays between 0.5 and 3 seconds stagger the sparkle tweens.
						effectTween.delay = Random.Range(0.5f, 3);
						effectTween.PlayForward();
					}
				}

				rewardSprite.color = today || !recieved ? Color.white : new Color(0.5f, 0.5f, 0.5f);

				StringBuilder descBuilder = new StringBuilder();
				for (int i = 0; i < reward.reward.goodsList.Count; i++)
				{
					if (i != 0)
					{
						descBuilder.Append("\n");
					}

					// Each goods entry becomes a localized name keyed by its integer type, then
					// "x" and the amount, one entry per line.
					descBuilder.Append(ScriptLocalization.Get(string.Format("Text.Item.{0}.Name", (int) reward.reward.goodsList[i].goodsType)));
					descBuilder.Append(string.Format("x{0}", reward.reward.goodsList[i].amount));
				}

				rewardDescLabel.text = descBuilder.ToString();
			}
		}
	}
}
