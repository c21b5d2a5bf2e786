/*
 * Shows a list of stage-clear reward targets in a popup and lets the player claim each one from
 * the server. The outer layer holds the shared event list and a purchase flag that blocks closing.
 * Each target row is an AchieveTargetItem that a subclass adds and initializes with one event and
 * the owner layer. A row takes its state from the event's receive flag and the user's highest
 * cleared stage, requests its reward on click, and shows a reward window. When that window closes,
 * the row marks the event received in the owner's list, and once every event there is received the
 * layer clears the world menu's ticket entry and offers to close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Zentazo;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.World;

public class AchieveIAPLayerBase : WorldPopupLayer
{
	public override bool Closeable { get { return true; } }

	/// <summary>
	/// InitialzeEventInfo must run before any click, because it resolves the child objects and sets
	/// the eventInfo that every other method reads.
	/// </summary>
	protected class AchieveTargetItem : MonoBehaviour
	{
		/// <summary>
		/// COMPLETE hides the whole receivable group, while the other two values pick which button
		/// inside that group is shown.
		/// </summary>
		protected enum RewardState
		{
			RECIEVE_POSSIBLE,
			RECIEVE_IMPOSSIBLE,
			COMPLETE
		}

		public int stageNum;
		public AchieveIAPEvent eventInfo;
		protected RewardState rewardState;

		public GameObject recieveableObject;

		public GameObject recieveEnableObject;
		public GameObject recieveDisableObject;
		public GameObject recieveCompleteObject;

		public UILabel targetLabel;

		public GameObject itemRoot;
		public UISprite itemIconSprite;
		public UILabel itemAmountLabel;

		public GameObject friendRoot;
		public UILabel friendNameLabel;
		public UISprite friendGradeSprite;

		/// <summary>
		/// Layer whose achieveIAPEvents list is updated after a claim; when it is null,
		/// CheckAllClear does nothing.
		/// </summary>
		AchieveIAPLayerBase ownerLayer;
		/// <summary>
		/// Blocks a second request while one is pending; it is cleared on failure or after the
		/// reward window is handled.
		/// </summary>
		bool isRecieving;

		/// <summary>
		/// Children are found by fixed paths under this row, so the row prefab must contain all of
		/// them; friendNameLabel and friendGradeSprite are not looked up here.
		/// </summary>
		void GetRefObject()
		{
			recieveableObject = transform.Find("Recievable").gameObject;
			recieveEnableObject = transform.Find("Recievable/RecieveButton").gameObject;
			recieveDisableObject = transform.Find("Recievable/DisableButton").gameObject;
			recieveCompleteObject = transform.Find("RecieveComplete").gameObject;

			targetLabel = transform.Find("TargetLabel").GetComponent<UILabel>();

			itemRoot = transform.Find("Item").gameObject;
			itemIconSprite = transform.Find("Item/ItemSprite").GetComponent<UISprite>();
			itemAmountLabel = transform.Find("Item/AmountLabel").GetComponent<UILabel>();

			friendRoot = transform.Find("Friends").gameObject;
		}

		public void InitialzeEventInfo(AchieveIAPEvent achieveEvent, AchieveIAPLayerBase owner)
		{
			// A null event hides the row, which is how rows beyond the event count are switched
			// off; no references are resolved for such a row.
			if(achieveEvent == null)
			{
				gameObject.SetActive(false);
				return;
			}

			GetRefObject();

			eventInfo = achieveEvent;
			ownerLayer = owner;

			RefreshState();
		}

		void RefreshState()
		{
			if(eventInfo.receive)
			{
				SetState(RewardState.COMPLETE);
				return;
			}

			User user = LineGameManager.instance.GetUser();
			// For example, with maxClearedStage 12 a stage-10 reward can be claimed, while a
			// stage-15 reward shows the disabled button.
			if(user.maxClearedStage >= eventInfo.stage && eventInfo.receive == false)
			{
				SetState(RewardState.RECIEVE_POSSIBLE);
			}
			else
			{
				SetState(RewardState.RECIEVE_IMPOSSIBLE);
			}
		}

		void SetState(RewardState state)
		{
			rewardState = state;

			recieveableObject.SetActive(rewardState != RewardState.COMPLETE);

			recieveEnableObject.SetActive(rewardState == RewardState.RECIEVE_POSSIBLE);
			recieveDisableObject.SetActive(rewardState == RewardState.RECIEVE_IMPOSSIBLE);
			recieveCompleteObject.SetActive(rewardState == RewardState.COMPLETE);

			// Reward content is redrawn on every state change, so the row always reflects
			// eventInfo.
			InitializeReward();
		}

		void InitializeReward()
		{
			targetLabel.text = eventInfo.stage.ToString();

			// An empty friend id means the reward is goods, drawn from rewardGoodsType and
			// rewardAmount; otherwise only the friend root is shown and its labels are left as
			// they are.
			if(string.IsNullOrEmpty(eventInfo.rewardFriendId))
			{
				friendRoot.SetActive(false);
				itemRoot.gameObject.SetActive(true);

				itemIconSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(eventInfo.rewardGoodsType);
				itemAmountLabel.text = eventInfo.rewardAmount.ToString();
			}
			else
			{
				friendRoot.SetActive(true);
				itemRoot.gameObject.SetActive(false);
			}
		}

		public void OnClickRecieve()
		{
			if(isRecieving == false)
			{
				isRecieving = true;

				Hashtable param = new Hashtable();
				param.Add("stageNum", eventInfo.stage);

				// The server is asked by stage number; a friend reward takes precedence over
				// goods, and only the first entry of either list is shown.
				ApiRequest.GetBungBungTicketReward(param).Call(result =>
				{
					if(result.rewardResult != null)
					{
						if( result.rewardResult.friendList					!= null &&
							result.rewardResult.friendList.Count			> 0)
						{
							ShowRewardWindow(null, result.rewardResult.friendList[0].friendId);
						}
						else if(result.rewardResult.goodsList				!= null &&
								result.rewardResult.goodsList.Count			> 0)
						{
							ShowRewardWindow(result.rewardResult.goodsList[0], string.Empty);
						}
						else
						{
							FailToRecieve("보상을 받지 못했어요ㅠㅠ");
						}
					}
					else
					{
						FailToRecieve("보상을 받지 못했어요ㅠㅠ");
					}

					// This runs after the failure popup as well, so any returned result marks the
					// row complete, while the error path leaves the state unchanged.
					SetState(RewardState.COMPLETE);
				},
				err =>
				{
					FailToRecieve(err.ToString());
				});
			}
		}

		void FailToRecieve(string msg)
		{
			// Clearing the flag lets the button be tapped again after the popup.
			isRecieving = false;

			SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Center, null);
		}

		void ShowRewardWindow(Goods goods, string friendId)
		{
			// The window opens only when there is something to show, and a friend id wins over
			// goods; isRecieving is cleared either way.
			if(goods				!= null ||
				string.IsNullOrEmpty(friendId)	== false)
			{
				RewardWindow rewardWindow = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow");

				if(string.IsNullOrEmpty(friendId) == false)
				{
					rewardWindow.InitializeWindow(RewardWindow.RewardFrom.None, null, friendId);
				}
				else
				{
					rewardWindow.InitializeWindow(RewardWindow.RewardFrom.None, null, goods);
				}

				// The all-clear check waits until the player closes the reward window.
				rewardWindow.onClose = CheckAllClear;
				rewardWindow.Show();
			}

			isRecieving = false;
		}

		void CheckAllClear()
		{
			if(ownerLayer != null)
			{
				// The first event in the owner's list with this stage number is marked received,
				// and this is the only place in this file where that list changes.
				AchieveIAPEvent targetEvent = ownerLayer.achieveIAPEvents.Find(m => m.stage == eventInfo.stage);
				if(targetEvent != null)
				{
					targetEvent.receive = true;

					int recieveCount = ownerLayer.achieveIAPEvents.FindAll(m => 
					{
						bool recieve = true;
						return m.receive == recieve;
					}).Count;
					// For example, with three events all received, the count 3 reaches the list
					// size, so the completion popup shows and closing it runs the owner's
					// CloseByButton.
					if(recieveCount >= ownerLayer.achieveIAPEvents.Count)
					{
						//완료하면 이벤트 정보 갱신
						if(Application.loadedLevelName == "World" && SceneManager.instance.menu != null)
						{
							SceneManager.instance.menu.SetBungBungTicket(null);
						}

						SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "모든 보상을 획득했어요!", UIWidget.Pivot.Center, ownerLayer.CloseByButton);
					}
				}
			}
		}
	}

	/// <summary>
	/// Set during a purchase; while it is true, CloseByButton ignores the close request.
	/// </summary>
	protected bool isPurchasing;
	/// <summary>
	/// Shared with the rows, which read it and mark entries received; a subclass assigns it.
	/// </summary>
	public List<AchieveIAPEvent> achieveIAPEvents;

	public override void CloseByButton()
	{
		if(isPurchasing == false)
		{
			SceneManager.instance.HideLayer();
		}
	}
}
