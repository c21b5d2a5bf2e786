/*
 * Drives one row of the daily mission list, including the all-clear row. Init caches child
 * references, stores the mission and the accept callback, and calls InitializeData. InitializeData
 * fills the description and progress bar, picks one of four statuses and sets up a looping spine
 * effect when one exists. SetStatus shows the matching state object and the reward icon and label.
 * An accept click hands Restore and RewardFail to the parent's callback. Restore redraws the row
 * from the server's mission, and RewardFail re-arms the click.
 */
using System;
using UnityEngine;
using Zentazo;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class DailyMissionItem : MonoBehaviour
	{

		/// <summary>
		/// The mission currently shown; Restore replaces it.
		/// </summary>
		private DailyMission mission;

		private UISprite bgSprite;
		private UILabel descLabel;
		private UILabel progressLabel;
		private UISlider progressSlider;
		private UISprite progressForegroundSprite;
		private UISprite rewardIconSprite;
		private UILabel rewardAmountLabel;
		private GameObject normalStatusObject;
		private GameObject progressStatusObject;
		private GameObject acceptStatusObject;
		private GameObject completeStatusObject;

		Spine.Unity.SkeletonAnimation spine;
		UIPanel countPanel;
		UIPanel stampPanel;
		/// <summary>
		/// Supplied by the list layer; it receives the mission, a success callback (Restore) and a
		/// failure callback (RewardFail).
		/// </summary>
		private Action<DailyMission, Action<DailyMission>, Action> AcceptRewardCallBack;
		/// <summary>
		/// Blocks further accept clicks once one is sent. Only RewardFail clears it; a successful
		/// claim leaves it set.
		/// </summary>
		bool isRewardAcceptClicked;

		public void Init(DailyMission dailyMission, Action<DailyMission, Action<DailyMission>, Action> acceptRewardCallback, int index)
		{
			// A null mission leaves the row untouched and inactive.
			if (dailyMission == null) {
				return;
			}

			GetRefObject();

			this.mission = dailyMission;

			this.AcceptRewardCallBack = acceptRewardCallback;

			InitializeData();

			this.gameObject.SetActive(true);
			// Only even indexes (0, 2, 4…) show the background, which gives alternating stripes.
			bgSprite.gameObject.SetActive (index % 2 == 0);
		}

		private void GetRefObject()
		{
			// Each lookup runs only while its field is null, so calling Init again on the same
			// object reuses the cached references.
			if (this.bgSprite == null)
			{
				this.bgSprite = this.transform.Find("BgSprite").GetComponent<UISprite>();
			}
			if (this.descLabel == null)
			{
				this.descLabel = this.transform.Find("DescLabel").GetComponent<UILabel>();
			}
			if (this.progressLabel == null)
			{
				this.progressLabel = this.transform.Find("ProgressSlider/ProgressLabel").GetComponent<UILabel>();
			}
			if (this.progressSlider == null)
			{
				this.progressSlider = this.transform.Find("ProgressSlider").GetComponent<UISlider>();
			}
			if (this.progressForegroundSprite == null)
			{
				this.progressForegroundSprite = this.transform.Find("ProgressSlider/ForegroundSprite").GetComponent<UISprite>();
			}
			if (this.rewardIconSprite == null)
			{
				this.rewardIconSprite = this.transform.Find("RewardIconSprite").GetComponent<UISprite>();
			}
			if (this.rewardAmountLabel == null)
			{
				this.rewardAmountLabel = this.transform.Find("RewardAmountLabel/Label").GetComponent<UILabel>();
			}
			if (this.normalStatusObject == null)
			{
				this.normalStatusObject = this.transform.Find("Normal").gameObject;
			}
			if (this.progressStatusObject == null)
			{
				this.progressStatusObject = this.transform.Find("Progress").gameObject;
			}
			if (this.acceptStatusObject == null)
			{
				this.acceptStatusObject = this.transform.Find("Accept").gameObject;
			}
			if (this.completeStatusObject == null)
			{
				this.completeStatusObject = this.transform.Find("Complete").gameObject;
			}

			// The spine effect is optional and is cached only when "Effect/Spine" exists. The
			// count and stamp panels are cached when their objects carry a UIPanel.
			if (this.spine == null && this.transform.Find("Effect/Spine")!=null)				this.spine = this.transform.Find ("Effect/Spine").GetComponent<Spine.Unity.SkeletonAnimation> ();
			if (this.countPanel == null && this.transform.Find ("RewardAmountLabel").GetComponent<UIPanel>() != null)			this.countPanel = this.transform.Find ("RewardAmountLabel").GetComponent<UIPanel> ();
			if (this.stampPanel == null && this.transform.Find ("Complete/StampSprite").GetComponent<UIPanel>() != null)			this.stampPanel = this.transform.Find ("Complete/StampSprite").GetComponent<UIPanel> ();
		}

		private void PlaySpine()
		{
			// Plays the one-shot gem animation and schedules itself again after 3 s, so the effect
			// repeats every 3 seconds while the invocation keeps running.
			this.spine.gameObject.SetActive (true);
			this.spine.state.SetAnimation (0, "ui_btn_gem_01", false);		
			this.Invoke ("PlaySpine", 3.0f);
		}

		private void InitializeData()
		{
			// NOTE 값 보정. 만약 value가 0이면 바가 아예 안 보이게 되면서 지저분해지므로 임시로 약간 붙여줌.
			const float MinimumBarValue = 0.101f;

			// The localization key uses the numeric mission type; for example, type 3 reads
			// "Text.DailyMission.Type.3.Desc".
			this.descLabel.text = I2.Loc.ScriptLocalization.Get("Text.DailyMission.Type." + this.mission.dailyMissionType + ".Desc");
			if (this.mission.progress == 0)
			{
				// At zero progress the foreground sprite is hidden outright rather than drawn at
				// the minimum width.
				this.progressSlider.value = 0;
				this.progressForegroundSprite.gameObject.SetActive(false);				
				this.progressLabel.text = string.Format("{0}/[FFF900]{1}[-]", this.mission.progress, this.mission.maxProgress);
			}
			else
			{
				// Negative progress is displayed as finished: progress -1 with max 5 shows "5/5"
				// and a full bar.
				int progress = (this.mission.progress > 0 ? this.mission.progress : this.mission.maxProgress);

				// For example, 1/20 = 0.05 is raised to 0.101, while 3/10 = 0.3 is kept as it is.
				float fValue = (float)progress / (float)this.mission.maxProgress;
				if (fValue < MinimumBarValue)
				{
					fValue = MinimumBarValue;
				}
				this.progressSlider.value = fValue;

				this.progressForegroundSprite.gameObject.SetActive(true);
				// The NGUI color tags draw the maximum value in yellow.
				this.progressLabel.text = string.Format("{0}/[FFF900]{1}[-]", progress, this.mission.maxProgress);
			}

			// With 0 the status is NORMAL, and with 0 < progress < max it is PROGRESS. Progress at
			// or above max, or negative, gives ACCEPT while a reward is still pending, and
			// COMPLETE otherwise.
			if (this.mission.progress == 0)
			{
				this.SetStatus(DailyMissionStatus.NORMAL);
			}
			else if (this.mission.progress > 0 && this.mission.progress < this.mission.maxProgress)
			{
				this.SetStatus(DailyMissionStatus.PROGRESS);
			}
			else if (this.mission.rewardExists)
			{
				this.SetStatus(DailyMissionStatus.ACCEPT);
			}
			else
			{
				this.SetStatus(DailyMissionStatus.COMPLETE);
			}

			if (spine != null) {

				var window = this.GetComponentInParent<WindowBase> ();
				if (window) {
					// The effect sorts 30 above the window's highest order, and the count and
					// stamp panels sort 35 above, so they draw over it. This is skipped if no
					// WindowBase parent exists.
					spine.GetComponent<MeshRenderer> ().sortingLayerName = window.SortingLayerName;
					spine.GetComponent<MeshRenderer> ().sortingOrder = window.SortingOrderMax + 30;

					countPanel.sortingLayerName = window.SortingLayerName;
					countPanel.sortingOrder = window.SortingOrderMax + 35;

					stampPanel.sortingLayerName = window.SortingLayerName;
					stampPanel.sortingOrder = window.SortingOrderMax + 35;
				}

				// The first play comes 1 s after setup; PlaySpine then keeps rescheduling itself.
				Invoke ("PlaySpine", 1.0f);
			}
		}

		private void SetStatus(DailyMissionStatus status)
		{
			if (this.normalStatusObject != null)
			{
				this.normalStatusObject.SetActive(status == DailyMissionStatus.NORMAL);
			}
			if (this.progressStatusObject != null)
			{
				this.progressStatusObject.SetActive(status == DailyMissionStatus.PROGRESS);
			}
			if (this.acceptStatusObject != null)
			{
				this.acceptStatusObject.SetActive(status == DailyMissionStatus.ACCEPT);
			}
			if (this.completeStatusObject != null)
			{
				this.completeStatusObject.SetActive(status == DailyMissionStatus.COMPLETE);
			}

			// The all-clear row keeps the reward icon its prefab already has; other rows get an
			// ItemIcon for the reward goods, scaled to 0.3.
			if (mission.dailyMissionType != (int)DailyMissionType.DAILY_ALL_CLEAR) {

				rewardIconSprite.transform.localScale = new Vector3 (0.3f, 0.3f, 1);

				ItemIcon itemIcon = rewardIconSprite.GetComponent<ItemIcon> ();
				if (!itemIcon) {
					itemIcon = rewardIconSprite.gameObject.AddComponent<ItemIcon> ();
				}
				if (itemIcon) {
					itemIcon.goodsType = mission.rewardGoodsType;
					itemIcon.withShadow = true;
					itemIcon.UpdateIcon ();
				}
			}
			this.rewardAmountLabel.text = string.Format("x{0}", this.mission.rewardAmount);
			// The amount label hides in ACCEPT and COMPLETE and the icon only in COMPLETE, except
			// on the all-clear row, which always shows both.
			this.rewardAmountLabel.gameObject.SetActive(!(status == DailyMissionStatus.ACCEPT || status == DailyMissionStatus.COMPLETE) || mission.dailyMissionType == (int)DailyMissionType.DAILY_ALL_CLEAR);
			this.rewardIconSprite.gameObject.SetActive(status != DailyMissionStatus.COMPLETE || mission.dailyMissionType == (int)DailyMissionType.DAILY_ALL_CLEAR);
			// The all-clear row and completed rows use the purple bar; every other row uses the
			// yellow one.
			this.progressForegroundSprite.spriteName = (this.mission.dailyMissionType == (int)DailyMissionType.DAILY_ALL_CLEAR || (status == DailyMissionStatus.COMPLETE) ? "mission_gaugebar_purple" : "mission_gaugebar_yellow");
			if (status == DailyMissionStatus.ACCEPT)
			{
				// The accept button shows the same "xN" amount text as the hidden amount label.
				this.acceptStatusObject.transform.Find("RewardAcceptLabel").GetComponent<UILabel>().text = this.rewardAmountLabel.text;
			}

		}

		private void OnClickAcceptReward()
		{
			// NOTE 중복 클릭 방지
			if (this.isRewardAcceptClicked)
			{
				return;
			}
			this.isRewardAcceptClicked = true;

			// Restore and RewardFail are passed so the layer can report the request's outcome back
			// to this row.
			this.AcceptRewardCallBack(this.mission, this.Restore, this.RewardFail);
		}

		public void Restore(DailyMission refreshedMission)
		{
			mission = refreshedMission;

			// Negative progress with no pending reward means the reward was just claimed, so the
			// Menu plays its receive animation for that goods type if the Menu exists.
			if (mission.progress < 0 && !mission.rewardExists) {
				var menu = SceneManager.instance.FindGameObject ("Menu");
				if (menu != null) {
					menu.GetComponent<Menu> ().PlayReceiveAnim (mission.rewardGoodsType);
				}

			}

			// The row is redrawn whether or not the Menu was found.
			this.InitializeData();
		}

		private void RewardFail()
		{
			// Lets the player press accept again after a failed request.
			this.isRewardAcceptClicked = false;
		}

		private enum DailyMissionStatus
		{
			NORMAL,
			PROGRESS,
			ACCEPT,
			COMPLETE
		}
	}
}
