/*
 * Opens the puzzle-event popup. Initialize requests the player's event state from the server and
 * starts Show, which polls a flag until the reply arrives. Without a result it shows an alert
 * popup and closes the layer. With a result it fills in the reward friend, the event dates, the
 * tip text and a progress bar that counts distinct collected puzzle pieces, then reveals the
 * jigsaw. While rewards remain, it also starts a repeating friend animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class EventPuzzleLayer : WorldPopupLayer
	{
		Texture2D progressMaskLarge;
		Texture2D progressMaskSmall;

		UILabel eventTime;
		UILabel eventTip;
		UIPanel progressPanel;
		UISprite progressBarDeco;
		UISprite progressBar;
		UILabel progressText;
		UISprite friendGrade;

		GameObject friendObj;
		Friend friend;

		GameObject rewardInfoObj;
		GameObject rewardClearObj;

		PuzzleEvent puzzleEvent;
		PuzzleEventResult puzzleEventResult;
		int progressBarWidthMax = 0;
		bool isInit = false;

		public override void Initialize(params object[] param)
		{
			base.Initialize (param);

			puzzleEvent = SharedData.instance.puzzleEvent;

			// The request callback stores the result and sets isInit; Show waits on that flag, so
			// the order of these two calls does not matter.
			CallEventInfo();
			StartCoroutine(Show());
		}

		protected override void GetRefObject()
		{
			eventTime = transform.Find("Top/TimeBg/Time").GetComponent<UILabel>();
			eventTip = transform.Find("Top/TipBg/Tip").GetComponent<UILabel>();

			progressPanel = transform.Find("Reward/ProgressBar/Slider").GetComponent<UIPanel>();
			progressBarDeco = transform.Find("Reward/ProgressBar/Slider/Deco").GetComponent<UISprite>();
			progressBar = transform.Find("Reward/ProgressBar/Bar").GetComponent<UISprite>();
			progressText = transform.Find("Reward/ProgressBar/SliderTop/Text").GetComponent<UILabel>();

			friendObj = transform.Find("Reward/RewardInfo/FriendObj").gameObject;
			friendGrade = transform.Find("Reward/RewardInfo/Grade").GetComponent<UISprite>();

			rewardInfoObj = transform.Find("Reward/RewardInfo").gameObject;
			rewardClearObj = transform.Find("Reward/RewardClear").gameObject;
		}

		void CallEventInfo()
		{
			ApiRequest.PuzzleEvent().Call(result => {
				puzzleEventResult = result.puzzleEventResult;
				isInit = true;
			}, errorType => {
				// On an API error the layer is hidden and isInit is not set, so Show keeps polling
				// and never draws.
				SceneManager.instance.HideLayer(null);
			});
		}

		/// <summary>
		/// Polls isInit every 0.01 s, then branches on whether the server returned an event result.
		/// </summary>
		IEnumerator Show()
		{
			while(!isInit)
				yield return new WaitForSeconds(0.01f);

			// 이벤트 결과가 없다면...
			if(puzzleEventResult == null) {
				// The alert's close callback closes this layer.
				Show(() => {
					this.gameObject.SetActive(false);	// PUZZLE TIP 안보이도록
					string message = I2.Loc.ScriptLocalization.Get("Text.Event.Alert");
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center, () => {
						Close();
					});
				}, true);

			} else {

				progressMaskLarge = Resources.Load<Texture2D> ("Images/login_gauge_mask");
				progressMaskSmall = Resources.Load<Texture2D> ("Images/login_gauge_mask_s");
				// The authored width of the bar is taken as the full width before it is resized
				// below.
				progressBarWidthMax = progressBar.width;

				// Once every reward is gained, the clear panel replaces the reward info and the bar
				// shows full.
				bool isCleared = puzzleEventResult.gainRewardCount >= puzzleEvent.rewardCount;
				rewardInfoObj.SetActive(!isCleared);
				rewardClearObj.SetActive(isCleared);

				// 친구
				string friendId = string.Empty;
				if(puzzleEvent != null && puzzleEvent.puzzleRewards != null && puzzleEvent.puzzleRewards.Count > 0)
				{
					// The friend shown is the reward of the first puzzle reward entry; if there
					// are no rewards, friendId stays empty.
					friendId = puzzleEvent.puzzleRewards[0].reward.friendId;
					// An existing friend is kept if it matches the reward's friend code; otherwise
					// it is destroyed and created again under friendObj.
					if(friend != null && friend.FriendCode != friendId)
					{
						Destroy(friend.gameObject);
						friend = null;
					}
					if(friend == null)
						friend = Friend.Create(friendId, friendObj);
					
					if(friend != null)
					{
						var windowBase = GetComponentInParent<WindowBase>();
						if(windowBase)
						{
							friend.SetSortingLayer(windowBase.SortingLayerName);
							// Drawn 30 orders above the window so it sits over the popup's
							// widgets.
							friend.SetSortingOrder(windowBase.SortingOrderMax + 30);
						}

						friend.ChangePivotPoint(true);
					}
				}
					
				friendGrade.spriteName = PetInspector.instance.GetGradeSpriteName(friendId);
				friendGrade.MakePixelPerfect();

				// 시간 표시
				System.DateTime startTime = ZenleTiaUtils.JavaTimeStampToDateTime(puzzleEvent.socialPowerEnd);
				System.DateTime endTime = ZenleTiaUtils.JavaTimeStampToDateTime(puzzleEvent.end);
				// The start date shown comes from socialPowerEnd and the end date from end; the
				// format receives start month and day, then end month, day, hour and minute.
				eventTime.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Event.Time"), startTime.Month, startTime.Day, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
				// 도움말
				eventTip.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Event.Puzzle.Desc"), 
					I2.Loc.ScriptLocalization.Get("Text.Pet." + friendId + ".Name"),
					friendId.StartsWith("R") ? I2.Loc.ScriptLocalization.Get("Text.Word.E") : I2.Loc.ScriptLocalization.Get("Text.Word.R"));

				// 진행사항
				HashSet<int> hashTable = new HashSet<int>(puzzleEventResult.gainPuzzles ?? new List<int>());

				int totalCount = puzzleEvent.puzzles.Count;
				// When the event is cleared the count is forced to the total, so the bar shows
				// full even if fewer distinct pieces were recorded.
				int rewardCount = isCleared ? totalCount : hashTable.Count;
				// The division happens first: a 500 px bar with 12 pieces gives 41 px each, so 5
				// pieces fill 205 px and all 12 fill 492 px, slightly short of the full width.
				int barCurrentWidth = (progressBarWidthMax / totalCount) * rewardCount;
				progressBar.width = barCurrentWidth > progressBarWidthMax ? progressBarWidthMax : barCurrentWidth;
				// An empty bar and its clip panel are hidden, and the decoration loop then stops
				// at once.
				progressBar.gameObject.SetActive(rewardCount > 0);
				progressPanel.gameObject.SetActive(rewardCount > 0);

				// E.g. "5/12"; the numbers come from the same counts that size the bar.
				progressText.text = string.Format("{0}/{1}", rewardCount, totalCount);
				if (progressMaskLarge != null && progressMaskSmall != null)
					progressPanel.clipTexture = (progressBar.width > 50) ? progressMaskLarge : progressMaskSmall;

				// 프로그래스바 연출
				StartCoroutine(PlayBarAnim());

				// 친구 액션 연출
				if(!isCleared)
					Invoke("PlayFriendAnim", 0.5f);

				Show(() => {
					// 퍼즐 조각 보이기
					List<int> showPuzzles = puzzleEventResult.gainPuzzles;
					// A cleared event reveals all twelve piece indices, 0 to 11, in place of the
					// pieces actually gained.
					if(puzzleEventResult.gainRewardCount >= puzzleEvent.rewardCount)
						showPuzzles = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

					CollectableEventJigsawPuzzle cejigsawPuzzle = null;

					// The jigsaw is optional; it is set up only if the child exists and has the
					// component.
					Transform jigsawTransform = transform.FindChild("Puzzle/CollectableEventJigsawPuzzle");
					if(jigsawTransform) 
					{
						cejigsawPuzzle = jigsawTransform.GetComponent<CollectableEventJigsawPuzzle>();
					}

					if(cejigsawPuzzle && puzzleEventResult != null)
					{
						cejigsawPuzzle.Initialize(showPuzzles, -1);
					}

					// 튜토리얼 체크
					if(ZenleTiaUtils.CheckTutorial(TutorialType.COLLECT_BLOCK_PUZZLE))
						SimpleTutorialLayer.ShowTutorial(false, TutorialType.COLLECT_BLOCK_PUZZLE);
				}, false);	// 팝업 사이즈가 다른경우에 false
			}

		}

		/// <summary>
		/// Moves the decoration by 10 px every 0.1 s, from the full width up to twice that and
		/// back, while the bar is shown and not full.
		/// </summary>
		IEnumerator PlayBarAnim()
		{
			while(progressBar.gameObject.activeSelf && 
				progressBarDeco.gameObject.activeSelf && 
				progressBar.width < progressBarWidthMax)
			{
				if (progressBarDeco.width >= progressBarWidthMax * 2)
				{
					progressBarDeco.width = progressBarWidthMax;
				}
				else
				{
					progressBarDeco.width += 10;
				}
				yield return new WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// Plays the friend's action, then reschedules itself every 4.5 s after the first call at
		/// 0.5 s.
		/// </summary>
		void PlayFriendAnim()
		{
			if(friend != null)
			{
				friend.DoAction();
			}
			Invoke("PlayFriendAnim", 4.5f);
		}

		/// <summary>
		/// Unlike the automatic check on open, this shows the tutorial without checking
		/// CheckTutorial and passes true.
		/// </summary>
		void OnTip()
		{
			SimpleTutorialLayer.ShowTutorial(true, TutorialType.COLLECT_BLOCK_PUZZLE);
		}

		void Close()
		{
			base.Close();
		}

		public override bool Closeable
		{
			get { return true; }
		}

		/// <summary>
		/// The close button goes through the same Close path as the alert callback.
		/// </summary>
		public override void CloseByButton()
		{
			Close();
		}
	}
}
