/*
 * Shows the daily mission window. Show requests the missions from the server, sending the
 * used-item data stored in PlayerPrefs, and splits the result into normal missions and the single
 * all-clear mission. Once data arrives, it starts the reset countdown, clones a row per mission,
 * sets up the all-clear row and lays out the list. Each row's accept button calls
 * GetDailyMissionReward. On success, that method replaces both mission sets, shows a popup and
 * refreshes the rows. Closing the popup can open the all-clear reward window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zentazo;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class DailyMissionLayer : WindowBase
	{
	    private DailyMission allClearDailyMission;
	    private DailyMissionItem allClearMissionItem;
	    private List<DailyMission> normalMissions;

	    private UILabel resetTimerLabel;
		private GameObject missionListRoot;

	    /// <summary>
	    /// Seconds until missions reset, as sent by the server; it is counted down locally 30 at a
	    /// time.
	    /// </summary>
	    private long dailyMissionResetRemainSeconds;

		public override void Initialize (params object[] param)
		{
			base.Initialize (param);

		    // Started by name, so it can also be stopped by name.
		    StartCoroutine("Show");
		}

		protected override void GetRefObject ()
		{
			if (this.resetTimerLabel == null)
			{
				this.resetTimerLabel = this.transform.Find("ResetTimeLabel").GetComponent<UILabel>();
			}
			if (this.missionListRoot == null)
			{
				this.missionListRoot = this.transform.Find("DailyMissionList").gameObject;
			}

			if (this.allClearMissionItem == null)
			{
				// The all-clear row's DailyMissionItem is added here rather than found on the
				// prefab.
				this.allClearMissionItem = this.transform.Find("AllClearMission").gameObject.AddComponent<DailyMissionItem>();
			}
		}

	    private IEnumerator Show()
	    {
            // The pending used-item data ("usedItems" string, "usedItemStage" int, defaulting to
            // empty and 0) is deleted only in the success handler.
            var ht = new Hashtable();
            ht.Add("unattendedItemsStr", PlayerPrefs.GetString("usedItems", string.Empty));
            ht.Add("unattendedItemsStageNum", PlayerPrefs.GetInt("usedItemStage", 0));
            
            ApiRequest.DailyMissions(ht).Call((Result result) =>
			{
				this.dailyMissionResetRemainSeconds = result.dailyMissionResetRemainSeconds;

				// Setting normalMissions is what lets the wait loop below continue; the error path
				// only calls Close and leaves it null.
				this.normalMissions = result.dailyMissions.FindAll(m => m.dailyMissionType != (int)DailyMissionType.DAILY_ALL_CLEAR);
				this.allClearDailyMission = result.dailyMissions.Find(m => m.dailyMissionType == (int)DailyMissionType.DAILY_ALL_CLEAR);
				
				PlayerPrefs.DeleteKey("usedItems");
			    PlayerPrefs.DeleteKey("usedItemStage");
			    PlayerPrefs.Save();
			}, (apiErrorType) =>
			{
				Close();
			});

	        while (normalMissions == null) yield return null;

			StartCoroutine ("UpdateResetRemainTime");

            this.AttachDailyMissionItem();
         
            // The all-clear row gets no accept callback and index 0, so it shows the background;
            // Init skips it if the server sent no all-clear mission.
            this.allClearMissionItem.Init(this.allClearDailyMission, null, 0);

            // The scroll view is reset and the grid repositioned only after all rows have been
            // added.
            this.missionListRoot.GetComponent<UIScrollView>().ResetPosition();
            this.missionListRoot.GetComponent<UIGrid>().Reposition();

            Show(null, true);
		}

		private IEnumerator UpdateResetRemainTime()
		{
			while(true)
			{
				// Minutes round up. For 3725 s: hours 1, 3725 % 3600 = 125, 125 / 60 = 2 and 125 %
				// 60 = 5 > 0, so the label shows 1 h 3 min.
				var hours = this.dailyMissionResetRemainSeconds / 3600;
				var minutes = (this.dailyMissionResetRemainSeconds % 3600) / 60;
				var seconds = (this.dailyMissionResetRemainSeconds % 3600) % 60;

				if (seconds > 0)
				{
					minutes += 1;
				}
				this.resetTimerLabel.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.DailyMission.Desc"), hours, minutes);
				if (this.dailyMissionResetRemainSeconds > 0)
				{
					// The value can dip below zero for one tick. For example, 10 becomes -20,
					// which displays as 0 h 0 min because the negative remainder is not above
					// zero; it is set to 0 on the next tick.
					this.dailyMissionResetRemainSeconds -= 30;	
				}
				else
				{
					this.dailyMissionResetRemainSeconds = 0;
				}

				yield return new WaitForSeconds(30);
			}
		}

		private void AttachDailyMissionItem()
		{
			// The template row is found by name, cloned under the list root for each mission, and
			// then hidden.
			GameObject originalMissionObject = this.missionListRoot.transform.Find("DailyMissionItem").gameObject;
			

			for (int i = 0; i < normalMissions.Count; i++)
			{
				DailyMission eachMission = normalMissions[i];
				
				// Type 0 and all-clear entries are skipped. Index i still counts skipped entries,
				// so striping follows the position in normalMissions.
				if (eachMission.dailyMissionType == 0)
				{
					continue;
				}
				else if (eachMission.dailyMissionType == (int)DailyMissionType.DAILY_ALL_CLEAR) continue;
                
				GameObject dailyMissionObject = NGUITools.AddChild(this.missionListRoot, originalMissionObject);
				// Adds the row component when the template lacks one.
				if (dailyMissionObject.GetComponent<DailyMissionItem>() == null)
				{
					dailyMissionObject.AddComponent<DailyMissionItem>();
				}
				
				dailyMissionObject.GetComponent<DailyMissionItem>().Init(eachMission, GetDailyMissionReward, i);
			}

			originalMissionObject.SetActive(false);
		}
		
		public void GetDailyMissionReward(DailyMission dailyMission, Action<DailyMission> succeedCallbackFunc, Action failedCallbackFunc)
		{
			var ht = new Hashtable();
			// The claim request carries only the mission type.
			ht.Add("dailyMissionType", dailyMission.dailyMissionType);

            ApiRequest.DailyMissionReward(ht).Call((Result result) =>
			{

				// Touch is re-enabled on both the success and the error path.
				SceneManager.instance.EnableTouchScreen ();

				if (result.dailyMissions != null)
				{
					this.dailyMissionResetRemainSeconds = result.dailyMissionResetRemainSeconds;

					this.normalMissions = result.dailyMissions.FindAll(m => m.dailyMissionType != (int)DailyMissionType.DAILY_ALL_CLEAR);
					this.allClearDailyMission = result.dailyMissions.Find(m => m.dailyMissionType == (int)DailyMissionType.DAILY_ALL_CLEAR);
					
					// Claims of normal missions show a popup with the item name and amount, and
					// closing it runs ShowAllClearReward. All-clear claims skip the popup.
					if (dailyMission.dailyMissionType != (int)DailyMissionType.DAILY_ALL_CLEAR)
					{

						SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, 
							string.Format(I2.Loc.ScriptLocalization.Get("Text.DailyMission.Reward.Complete"), I2.Loc.ScriptLocalization.Get("Text.Item." + (int)dailyMission.rewardGoodsType + ".Name"), dailyMission.rewardAmount),
							UIWidget.Pivot.Center, ShowAllClearReward);

						if (succeedCallbackFunc != null)
						{
							// The matching mission is looked up by type in the new list, and that
							// row is redrawn with it.
							succeedCallbackFunc(this.normalMissions.Find(m => m.dailyMissionType == dailyMission.dailyMissionType));
						}

                    }

					// The all-clear row is refreshed after every successful claim, because any
					// claim can change its progress.
					this.allClearMissionItem.Restore(this.allClearDailyMission);
				}
			}, (ApiErrorType apiErrorType) =>
			{
				SceneManager.instance.EnableTouchScreen ();

				if (failedCallbackFunc != null)
				{
					failedCallbackFunc();
				}
			});
		}

		private void ShowAllClearReward()
		{
			// Fires only when all-clear progress has reached its maximum and no reward is pending
			// any longer. The arguments after the hide type follow CommonRewardLayer's order:
			// title, description, Item type and a one-entry goods list.
			if (this.allClearDailyMission.progress >= this.allClearDailyMission.maxProgress && !this.allClearDailyMission.rewardExists)
			{
				AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("result_global_ranking", false);

				Zentazo.Logger.LogWarning("Success Get All Clear Reward");
				SceneManager.instance.ShowLayer("CommonRewardLayer", SceneManager.HidePrevLayerType.NONE, I2.Loc.ScriptLocalization.Get("Text.DailyMission.AllClear"),
					string.Format(I2.Loc.ScriptLocalization.Get("Text.DailyMission.Reward.AllComplete.2"), I2.Loc.ScriptLocalization.Get("Text.Item." + (int)this.allClearDailyMission.rewardGoodsType + ".Name"), this.allClearDailyMission.rewardAmount)
					, CommonRewardLayer.RewardType.Item, new List<Goods>{ new Goods{ amount = this.allClearDailyMission.rewardAmount, goodsType = this.allClearDailyMission.rewardGoodsType } });
				// Raises the new top layer's panel depth to 400.
				SceneManager.instance.GetToppestLayer().GetComponent<UIPanel>().depth = 400;
			}
		}

		private void Close()
		{
			SceneManager.instance.HideLayer ();	
		}

		public override bool Closeable {get {return true;} }
		/// <summary>
		/// The close button hides the top layer through Close.
		/// </summary>
		public override void CloseByButton ()
		{
			Close ();
		}

	}
}
