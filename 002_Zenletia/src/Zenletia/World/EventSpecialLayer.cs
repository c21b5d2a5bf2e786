/*
 * Opens the special-event popup. Like the puzzle layer, it requests the event result, waits for it
 * in Show, and shows an alert when there is none. Otherwise it attaches an EventSpecialRewardInfo
 * to the Reward object to build the gauge, fills in the dates and tip, adds a snow particle
 * effect, and runs the piece-collection tutorial check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class EventSpecialLayer : WorldPopupLayer
	{
		UILabel eventTime;
		UILabel eventTip;
		GameObject rewardInfoObj;
		EventSpecialRewardInfo rewardInfo;

		PuzzleEvent puzzleEvent;
		PuzzleEventResult puzzleEventResult;
		bool isInit = false;

		public override void Initialize(params object[] param)
		{
			base.Initialize (param);

			puzzleEvent = SharedData.instance.puzzleEvent;

			// The response sets isInit, which the Show coroutine polls every 0.01 s.
			CallEventInfo();
			StartCoroutine(Show());
		}

		protected override void GetRefObject()
		{
			eventTime = transform.Find("Top/TimeBg/Time").GetComponent<UILabel>();
			eventTip = transform.Find("Top/Tip").GetComponent<UILabel>();

			rewardInfoObj = transform.Find ("Reward").gameObject;
		}

		void CallEventInfo()
		{
			ApiRequest.PuzzleEvent().Call(result => {
				puzzleEventResult = result.puzzleEventResult;
				isInit = true;
			}, errorType => {
				// On error the layer is hidden and Show keeps waiting, since isInit stays false.
				SceneManager.instance.HideLayer(null);
			});
		}

		IEnumerator Show()
		{
			while(!isInit)
				yield return new WaitForSeconds(0.01f);
			
			// 이벤트 결과가 없다면...
			if(puzzleEventResult == null) {
				Show(() => {
					this.gameObject.SetActive(false);	// PUZZLE TIP 안보이도록
					string message = I2.Loc.ScriptLocalization.Get("Text.Event.Alert");
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center, () => {
						Close();
					});
				}, true);

			} else {
				// The gauge component is added at runtime, and Init builds all of its units and
				// bars from the result.
				rewardInfo = rewardInfoObj.AddComponent<EventSpecialRewardInfo>();
				rewardInfo.Init(puzzleEventResult);

				// 시간 표시
				System.DateTime startTime = ZenleTiaUtils.JavaTimeStampToDateTime(puzzleEvent.socialPowerEnd);
				System.DateTime endTime = ZenleTiaUtils.JavaTimeStampToDateTime(puzzleEvent.end);
				// The start date comes from socialPowerEnd and the end date from event end,
				// formatted as month and day, then month, day, hour and minute.
				eventTime.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Event.Time"), startTime.Month, startTime.Day, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
				// 도움말
				eventTip.text = I2.Loc.ScriptLocalization.Get("Text.Event.Special.Desc");

				// 눈 이펙트
				GameObject go = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_BACKGROUND, "snow");
				// The snow prefab is optional; if the asset bundle gives nothing, the effect is
				// skipped.
				if(go != null)
				{
					GameObject particle = NGUITools.AddChild(gameObject, go);

					List<ParticleSystemRenderer> particleRenderers = new List<ParticleSystemRenderer>();
					// The true argument includes inactive children, so renderers that start
					// disabled also get the sorting values.
					particle.GetComponentsInChildren(true, particleRenderers);
					if (particleRenderers != null && particleRenderers.Count > 0)
					{
						for (int i = 0; i < particleRenderers.Count; ++i)
						{
							particleRenderers[i].sortingLayerName = SortingLayerName;
							// One order above the layer's highest, so the particles draw over its
							// widgets.
							particleRenderers[i].sortingOrder = SortingOrderMax + 1;
						}
					}
				}

				Show(() => {
					// 튜토리얼 체크
					if(ZenleTiaUtils.CheckTutorial(TutorialType.COLLECT_BLOCK_PIECE))
						SimpleTutorialLayer.ShowTutorial(false, TutorialType.COLLECT_BLOCK_PIECE);
				}, false);	// 팝업 사이즈가 다른경우에 false
			}
		}

		/// <summary>
		/// Shows the tutorial without the CheckTutorial gate used on open, passing true.
		/// </summary>
		void OnTip()
		{
			SimpleTutorialLayer.ShowTutorial(true, TutorialType.COLLECT_BLOCK_PIECE);
		}

		void Close()
		{
			base.Close();
		}

		public override bool Closeable
		{
			get { return true; }
		}

		public override void CloseByButton()
		{
			Close();
		}
	}
}
