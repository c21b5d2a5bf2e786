/*
 * Shows a scrollable list of game friends, taken from the stage-location leaderboard, for sending
 * a gift or requesting a heart. Initialize fetches the ranking from the server and stores it as a
 * leaderboard, then starts two coroutines: GetGameFriends fills gameFriends and binds the first
 * rows, and Show waits on isFriendsListInit before revealing the layer and hooking the scroll
 * callbacks. A fixed pool of GameFriendItem rows, gathered from the grid's children in OnEnable,
 * is reused while scrolling. OnMove works out the scroll direction, and the two reposition methods
 * move rows that left the visible band to the opposite end and bind them to the next or previous
 * friend.
 */
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenletia.World
{
	public class GameFriendLayer : WorldPopupLayer
	{
		public GameObject emptyObj;
		public GameObject listObj;
		public GameObject friendsPanel;
		public GameObject heartRequest;
		public GameObject sendItem;
		public UILabel titleLabel;
		public BoxCollider closeBoxCollider;
		public UILabel bottomDescLabel;

		/// <summary>
		/// Chosen in Initialize; it decides the title and whether the send-item or heart-request
		/// panel is active.
		/// </summary>
		private GAMEFRIENDLAYER_TYPE type;
		private bool isLastPage;

		/// <summary>
		/// Set once the first list has been attached; Show waits on it, and AttachFriendList uses
		/// it to choose between first binding and appending only.
		/// </summary>
		private bool isFriendsListInit;
		/// <summary>
		/// True while the list is being attached, so OnMove ignores clip movement during that time.
		/// </summary>
		private bool isFriendUpdating;
		private List<GameFriend> gameFriends = new List<GameFriend> ();

		private int page = 1;
		private int pageSize = 100;
		
		/// <summary>
		/// Row height in grid units. With N pooled rows the pool spans frameHeight * N, and half of
		/// that is the distance from the view centre past which a row is recycled.
		/// </summary>
		private int frameHeight = 126;
		
		private BetterList<GameFriendItem> items = new BetterList<GameFriendItem>();
		public UIGrid grid;
		/// <summary>
		/// Panel y at the previous clip move, compared in OnMove to tell the scroll direction.
		/// </summary>
		private float lastPanelPositionY;

		/// <summary>
		/// Every grid child is expected to carry a GameFriendItem, because each one is added to the
		/// pool as is.
		/// </summary>
		void OnEnable ()
		{
			Transform cachedTransform = grid.transform;
			for (int i = 0; i < cachedTransform.childCount; i++)
			{
				items.Add (cachedTransform.GetChild(i).GetComponent<GameFriendItem>());
			}
		}

		/// <summary>
		/// Called after Show and at the end of each drag, so only rows that are currently active
		/// load their pictures.
		/// </summary>
		void ShowProfilePictures()
		{
			for (int i = 0; i < items.size; ++i)
			{
				if(items[i].gameObject.activeSelf)
				{
					items[i].ShowPicture ();
				}
			}
		}

		void OnMove(UIPanel panel)
		{
			if (isFriendUpdating)
			{
				return;
			}

			// A rising panel y scrolls toward later entries, so rows that slid off the top are
			// moved to the bottom.
			if (panel.transform.localPosition.y > lastPanelPositionY)
			{
				ItemRepositionByDown ();
			}
			else if (panel.transform.localPosition.y < lastPanelPositionY)
			{
				ItemRepositionByUp ();
			}

			lastPanelPositionY = friendsPanel.transform.localPosition.y;
		}

		/// <summary>
		/// Converts the panel's clip corners into grid space and uses their midpoint as the view
		/// centre. Each row more than offset above that centre drops by the full pool span (2 *
		/// offset) and takes the next index. Example: 10 rows of 126 give offset 630, so a row at
		/// 700 above the centre moves to -560.
		/// </summary>
		void ItemRepositionByDown()
		{
			float offset = frameHeight * items.size * 0.5f;
			Vector3[] corners = friendsPanel.GetComponent<UIPanel>().worldCorners;
			for (int i = 0; i < 4; i++)
			{
				Vector3 v = corners[i];
				v = grid.transform.InverseTransformPoint(v);
				corners[i] = v;
			}

			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			int index = items[items.size - 1].index;

			for (int i = 0; i < items.size; ++i)
			{
				Transform tf = items[i].gameObject.transform;
				float value = tf.localPosition.y - center.y;

				// Once index reaches gameFriends.Count, the last recycled row becomes the invite
				// entry and no further rows are moved down.
				if (value > offset && index < gameFriends.Count)
				{
					tf.localPosition -= new Vector3(0f, offset * 2f, 0f);
					++index;

					if(index < gameFriends.Count)
						items[i].Reposition(index, gameFriends[index]);
					else
						items[i].ShowLineFriendInvite(index);
				}
			}
			// Re-sorted so the next pass can read its starting index from the first or last pooled
			// row.
			items.Sort (GameFriendItem.Order);
		}
		
		/// <summary>
		/// Mirror of ItemRepositionByDown. It walks the pool backward from the first row's index,
		/// lifts rows more than offset below the centre by the pool span, and binds them to the
		/// previous friend, stopping at index 0.
		/// </summary>
		void ItemRepositionByUp()
		{
			float offset = frameHeight * items.size * 0.5f;
			Vector3[] corners = friendsPanel.GetComponent<UIPanel>().worldCorners;
			for (int i = 0; i < 4; i++)
			{
				Vector3 v = corners[i];
				v = grid.transform.InverseTransformPoint(v);
                corners[i] = v;
			}
			
			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			int index = items[0].index;

			for (int i = items.size - 1; i >= 0; --i)
			{
				Transform tf = items[i].gameObject.transform;
				float value = tf.localPosition.y - center.y;
				
				if (value < -offset && index != 0)
				{
					tf.localPosition += new Vector3(0f, offset * 2f, 0f);
					--index;				
					items[i].Reposition(index, gameFriends[index]);
				}
			}
			items.Sort (GameFriendItem.Order);
		}

		public override void Initialize (params object[] param)
		{
			base.Initialize (param);

			// A pending gift popup in SharedData forces send-gift mode; otherwise param[0] must be
			// a GAMEFRIENDLAYER_TYPE.
			type = AlwaysOnMonoBehaviour<SharedData>.instance.giftPopup != null ? GAMEFRIENDLAYER_TYPE.SEND_GIFT : (GAMEFRIENDLAYER_TYPE)param[0];
			if (bottomDescLabel != null)
			{
				bottomDescLabel.gameObject.SetActive (type == GAMEFRIENDLAYER_TYPE.SEND_GIFT);
			}

            // If the ranking request fails, the error is logged and the layer closes without ever
            // being shown.
            ApiRequest.StageLocationRank ().Call (delegate (Result result) {
                SdkManager.instance.SetLeaderboard("stage_location_rank", result.stageLocationRanking);
                StartCoroutine(GetGameFriends());
                StartCoroutine(Show());
            }, delegate(ApiErrorType obj) {
                Zentazo.Logger.LogError ("Error StageLocationRank", null);
                Close();
            });
		}

		IEnumerator GetGameFriends()
		{
			isFriendUpdating = true;
			// isFriendsListInit is set even when no leaderboard is found, so Show still stops
			// waiting.
			SdkLeaderboard leaderboard = SdkManager.instance.GetLeaderboard("stage_location_rank");

            if (leaderboard != null)
            {
                AttachFriendList(leaderboard.rankInfoes);
            }

			isFriendsListInit = true;
			isFriendUpdating = false;

			yield return null;
		}

		IEnumerator Show()
		{
			ChangeDescription();

			while (!isFriendsListInit)
			{
				yield return new WaitForSeconds (0.01f);
			}

			base.Show ();

			ShowProfilePictures();
			// The clip and drag callbacks are hooked only after the rows are bound, and one
			// downward pass at the end fills in rows for the reset scroll position.
			friendsPanel.GetComponent<UIPanel>().onClipMove = new UIPanel.OnClippingMoved(OnMove);
			lastPanelPositionY = friendsPanel.transform.localPosition.y;

			friendsPanel.GetComponent<UIScrollView> ().onDragFinished = new UIScrollView.OnDragNotification (ShowProfilePictures);
			friendsPanel.GetComponent<UIScrollView> ().ResetPosition();

			ItemRepositionByDown ();
		}

        /// <summary>
        /// On the first call, the empty view is shown when there are no entries or the only entry
        /// is the user's own. Otherwise the current user is filtered out by id, up to items.size
        /// friends are bound, the first spare row becomes the invite row, and the rest are hidden.
        /// Example: 3 friends and 8 rows give rows 0–2 bound, row 3 invite, and rows 4–7 inactive.
        /// Later calls only append to gameFriends.
        /// </summary>
        void AttachFriendList(List<Ranking> rankInfoes) {
			if (!isFriendsListInit)
			{
                if (rankInfoes.Count == 0 || (rankInfoes.Count == 1 && rankInfoes[0].mine))
				{
					emptyObj.SetActive (true);
					listObj.SetActive (false);
				}
				else
				{
					emptyObj.SetActive (false);
					listObj.SetActive (true);

                    foreach (Ranking r in rankInfoes) {
                        if (r.gameFriend.mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)) {
                            continue;
                        }
                        gameFriends.Add (r.gameFriend);
					}

					int count = Mathf.Min (gameFriends.Count, items.size);
					for(int i = 0; i < count; ++i)
					{
						items [i].Init (gameFriends [i], this, type, i);
					}

					bool isShowed = false;
					for (int i = count; i < items.size; ++i)
					{
						if(!isShowed)
						{
							items[i].InitForIniviteLineFriend(this, type, i);
							isShowed = true;
						}
						else
						{
							items[i].gameObject.SetActive(false);
						}
					}
				}
			}
			else
			{
				foreach (Ranking r in rankInfoes) {
					if (r.gameFriend.mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)) {
						continue;
					}
					gameFriends.Add(r.gameFriend);
				}
			}

			isLastPage = true;
		}

		/// <summary>
		/// Types other than these two leave the title and panels as they were.
		/// </summary>
		void ChangeDescription ()
		{
			switch (type)
			{
			case GAMEFRIENDLAYER_TYPE.SEND_GIFT:
				titleLabel.text = ScriptLocalization.Get ("Text.Title.SendGift");
				sendItem.SetActive (true);
				heartRequest.SetActive (false);
				break;
			case GAMEFRIENDLAYER_TYPE.REQUEST_HEART:
				titleLabel.text = ScriptLocalization.Get ("Text.Title.RequestHeart");
				sendItem.SetActive (false);
				heartRequest.SetActive (true);
				break;
			}
		}

		void Close ()
		{
			// Outside the quest world, the pending gift popup is cleared so the next Initialize is
			// not forced into send-gift mode.
			if (ZenleTiaUtils.IsQuestWorld())
			{
				SceneManager.instance.HideLayer (null);
			}
			else
			{
				AlwaysOnMonoBehaviour<SharedData>.instance.giftPopup = null;
				base.Close ();
			}
		}

		/// <summary>
		/// Both Closeable and CloseByButton follow the collider, so DisableClose and EnableClose
		/// also control whether the layer can close.
		/// </summary>
		public override bool Closeable { get { return closeBoxCollider.enabled; } }
		public override void CloseByButton ()
		{
			if (closeBoxCollider.enabled)
			{
				Close ();
			}
		}

		public void DisableClose()
		{
			closeBoxCollider.enabled = false;
		}

		public void EnableClose()
		{
			closeBoxCollider.enabled = true;
		}
	}
}
