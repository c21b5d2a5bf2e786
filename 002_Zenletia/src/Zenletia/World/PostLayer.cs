/*
 * Shows a mailbox window whose posts are fetched from the server and split into a friend tab and a
 * gift tab by post category. The posts are drawn through a fixed pool of PostItem rows taken from
 * the grid's children. Show fills both lists, the tab counts and the scroll callbacks, then opens
 * the requested tab. AttachPosts binds the first posts to the pool, and as the panel scrolls
 * OnMove wraps rows from one end of the pool to the other and gives them the next or previous
 * post. ReceivePost removes one post and shifts the later ones up, Reload fetches everything
 * again, and which list is current is read from whether friendTabOn is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class PostLayer : WindowBase
	{
		#region Widgets
		GameObject friendTabOn;
		UILabel friendTabOnAmount;
		GameObject friendTabOff;
		UILabel friendTabOffAmount;
		GameObject giftTabOn;
		UILabel giftTabOnAmount;
		GameObject giftTabOff;
		UILabel giftTabOffAmount;

		UIGrid grid;
		GameObject messages;
		GameObject panel;
		GameObject empty;
		GameObject[] emptyDot;
		GameObject emptyRequestHeart;
		GameObject emptyInviteFriend;
		UILabel emptyDescription;
		UILabel limitTimeDesc;
		#endregion

		#region Params
		List<Post> friendPosts = new List<Post>();
		List<Post> giftPosts = new List<Post>();
		/// <summary>
		/// Height of one row; wrapping a row moves it by the pool's full height, which is
		/// frameHeight times the pool size.
		/// </summary>
		int frameHeight = 126;
		/// <summary>
		/// Stays false until AttachPosts first binds posts, so OnMove and ShowProfilePictures
		/// ignore calls made before that.
		/// </summary>
		bool initPanelComplete = false;
		/// <summary>
		/// Panel y seen on the last clip move, compared with the new y to tell the scroll
		/// direction.
		/// </summary>
		float lastPanelPositionY = 0f;

		/// <summary>
		/// Reusable rows, filled from the grid's children once the first reply arrives.
		/// </summary>
		BetterList<PostItem> items = new BetterList<PostItem>();
		bool isGiftTab = false;

		/// <summary>
		/// Set by PlayEmptyAnim so AttachPosts does not start the dot animation a second time.
		/// </summary>
		bool isRunning = false;
		#endregion

		public PostLayer()
		{
		}

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			// A bool first parameter chooses the gift tab; a missing or non-bool parameter keeps
			// the friend tab.
			if (param != null && param.Length > 0)
			{
				if (param[0] is bool)
				{
					isGiftTab = (bool)param[0];
				}
			}

			Show();
		}

		protected override void GetRefObject()
		{
			Transform trm = transform;

			friendTabOn = trm.Find ("Body/Tab/Friend/On").gameObject;
			friendTabOnAmount = trm.Find ("Body/Tab/Friend/On/Text").GetComponent<UILabel> ();
			friendTabOff = trm.Find ("Body/Tab/Friend/Off").gameObject;
			friendTabOffAmount = trm.Find ("Body/Tab/Friend/Off/Text").GetComponent<UILabel> ();
			giftTabOn = trm.Find ("Body/Tab/Gift/On").gameObject;
			giftTabOnAmount = trm.Find ("Body/Tab/Gift/On/Text").GetComponent<UILabel> ();
			giftTabOff = trm.Find ("Body/Tab/Gift/Off").gameObject;
			giftTabOffAmount = trm.Find ("Body/Tab/Gift/Off/Text").GetComponent<UILabel> ();

			messages = trm.Find ("Body/Messages").gameObject;
			panel = trm.Find ("Body/Messages/Panel").gameObject;
			grid = trm.Find ("Body/Messages/Panel/Grid").GetComponent<UIGrid> ();

			empty = trm.Find ("Body/Empty").gameObject;
			emptyRequestHeart = trm.Find ("Body/Empty/RequestHeart").gameObject;
			emptyInviteFriend = trm.Find ("Body/Empty/InviteFriend").gameObject;
			emptyDescription = trm.Find ("Body/Empty/Description").GetComponent<UILabel> ();

			limitTimeDesc = trm.Find ("Body/Messages/Description").GetComponent<UILabel> ();

			emptyDot = new GameObject[3];
			for (int i = 0; i < emptyDot.Length; i++)
			{
				emptyDot [i] = trm.Find ("Body/Empty/Icon/"+i).gameObject;
			}
		}

		/// <summary>
		/// Default look before data arrives: the friend tab is selected, and both the list and the
		/// empty view are hidden.
		/// </summary>
		protected override void SetActiveStatus()
		{
			friendTabOn.SetActive (true);
			friendTabOff.SetActive (false);
			giftTabOn.SetActive (false);
			giftTabOff.SetActive (true);

			messages.SetActive (false);
			empty.SetActive (false);
		}

		void Show()
		{
			ApiRequest.Posts().Call(
				(Result result) =>
				{
					if (result.posts != null)
					{
						for (int i = 0; i < result.posts.Count; i++)
						{
							// Posts whose category equals the GIFT name go to the gift tab; every
							// other category is treated as a friend post.
							if (result.posts[i].postCategory == PostCategory.GIFT.ToString())
							{
								giftPosts.Add(result.posts[i]);
							}
							else
							{
								friendPosts.Add(result.posts[i]);
							}
						}
					}

					// Fills the gift expiry notice with the server's day count.
					limitTimeDesc.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Post.Social.Save.Limit"), result.giftPostExpireDays);

					friendTabOnAmount.text = friendPosts.Count.ToString();
					friendTabOffAmount.text = friendPosts.Count.ToString();
					giftTabOnAmount.text = giftPosts.Count.ToString();
					giftTabOffAmount.text = giftPosts.Count.ToString();

					// Scrolling is hooked here, before any rows are bound; the initPanelComplete
					// check keeps these callbacks idle until then.
					panel.GetComponent<UIPanel>().onClipMove = OnMove;
					panel.GetComponent<UIScrollView>().onDragFinished = ShowProfilePictures;

					lastPanelPositionY = panel.transform.localPosition.y;

					// init items
					Transform trm = grid.transform;
					// The pool size equals the grid's child count, so at most that many rows exist
					// and longer lists are reached by recycling.
					for (int i = 0; i < trm.childCount; i++)
					{
						items.Add (trm.GetChild (i).GetComponent<PostItem>());
					}

					if (isGiftTab)
					{
						ShowGiftTab();
					}
					else
					{
						ShowFriendTab();
					}

					// The window is presented only after its content is in place; a failed request
					// closes the layer instead.
					Show(null, true);
				},
				(apiErrorType) =>
				{
					Close();
				}
			);
		}
			
		void ResetTabSize()
		{
		}

		void ShowFriendTab()
		{
			friendTabOn.SetActive (true);
			friendTabOff.SetActive (false);
			giftTabOn.SetActive (false);
			giftTabOff.SetActive (true);

			ResetTabSize ();
			AttachPosts (friendPosts);

			emptyRequestHeart.SetActive(true);
			emptyInviteFriend.SetActive(false);
			emptyDescription.text = I2.Loc.ScriptLocalization.Get ("Text.Post.Social.Friend.Desc");
		}

		void ShowGiftTab()
		{
			friendTabOn.SetActive (false);
			friendTabOff.SetActive (true);
			giftTabOn.SetActive (true);
			giftTabOff.SetActive (false);

			ResetTabSize ();
			AttachPosts (giftPosts);

			emptyRequestHeart.SetActive(false);
			emptyInviteFriend.SetActive(true);
			emptyDescription.text = I2.Loc.ScriptLocalization.Get ("Text.Post.Social.Gift.Desc");
		}

		/// <summary>
		/// Hides all three dots, waits 0.3 s, then reveals them one by one 0.3 s apart, a 1.2 s
		/// cycle repeated while the empty view stays active.
		/// </summary>
		System.Collections.IEnumerator PlayEmptyAnim()
		{
			isRunning = true;
			while (empty.activeSelf)
			{
				for (int i = 0; i < emptyDot.Length; i++)
				{
					emptyDot [i].SetActive(false);
				}
				yield return new WaitForSeconds(0.3f);
				for (int i = 0; i < emptyDot.Length; i++)
				{
					emptyDot [i].SetActive(true);
					yield return new WaitForSeconds(0.3f);
				}
			}
		}

		void AttachPosts(List<Post> posts)
		{
			// An empty list swaps the message area for the empty view and its dot animation.
			if (posts.Count == 0) {
				empty.SetActive (true);
				messages.SetActive (false);

				if (!isRunning)
				{
					StartCoroutine(PlayEmptyAnim());
				}
			}
            else {
				empty.SetActive (false);
				messages.SetActive (true);

				// Binds only as many rows as both the pool and the list allow; with 8 rows and 3
				// posts, rows 0 to 2 are bound and rows 3 to 7 are hidden.
				int count = Mathf.Min (items.size, posts.Count);
				Zentazo.Logger.LogWarning("PostsCount: " + count);
				for (int i = 0; i < count; i++)
				{
					// Rows never given a post are initialized with this layer as owner; rows
					// already used are moved to the slot and rebound.
					if (items [i].post == null)
					{
						items [i].Init (posts [i], i, this);
					}
					else
					{
						items [i].Reposition (i, posts [i]);
					}
				}

				for (int i = 0; i < items.size; i++)
				{
					items [i].gameObject.SetActive (i < count);
				}

				// Set before the pictures load, because ShowProfilePictures returns early without
				// it.
				initPanelComplete = true;
				ShowProfilePictures ();
			}
		}

		void ShowProfilePictures()
		{
			if (!initPanelComplete) return;

			for (int i = 0; i < items.size; i++)
			{
				items [i].ShowPicture ();
			}
		}

		void OnMove(UIPanel panel)
		{
			if (!initPanelComplete) return;

			// A higher panel y than last time runs the downward wrap, a lower one runs the upward
			// wrap, and no change does nothing.
			if (panel.transform.localPosition.y > lastPanelPositionY)
			{
				ItemRepositionByDown ();
			}
			else if (panel.transform.localPosition.y < lastPanelPositionY)
			{
				ItemRepositionByUp ();
			}

			lastPanelPositionY = panel.transform.localPosition.y;
		}

		void ItemRepositionByDown()
		{
			List<Post> posts;
			if (friendTabOn.activeSelf)
			{
				posts = friendPosts;
			}
			else
			{
				posts = giftPosts;
			}

			// Half the pool's height; with 8 rows of 126 that is 504, so a row more than 504 above
			// the view's center is moved down by 1008 to the bottom.
			float height = frameHeight * items.size * 0.5f;

			// The panel's corners are moved into grid space so they can be compared with row
			// positions; corners 0 and 2 are opposite, so their midpoint is the view's center.
			Vector3[] corners = panel.GetComponent<UIPanel>().worldCorners;
			for (int i = 0; i < 4; i++) {
				Vector3 v = corners [i];
				v = grid.transform.InverseTransformPoint (v);
				corners [i] = v;
			}

			Vector3 panelCenter = Vector3.Lerp (corners [0], corners [2], 0.5f);

			// Starts from the post index of the last pooled row; each wrapped row takes the next
			// post, and wrapping stops at the last post in the list.
			int index = items [items.size - 1].index;
			for (int i = 0; i < items.size; i++)
			{
				Transform currTrm = items [i].gameObject.transform;
				float off = currTrm.localPosition.y - panelCenter.y;
				if (off > height && index < posts.Count - 1)
				{
					currTrm.localPosition -= new Vector3 (0, height * 2, 0);
					index++;
					items [i].gameObject.SetActive(true);
					items [i].Reposition (index, posts [index]);
				}
			}

			// The pool is re-sorted with PostItem.Order after wrapping, because both wrap methods
			// read their starting index from its first or last row.
			items.Sort (PostItem.Order);
		}

		void ItemRepositionByUp()
		{
			List<Post> posts;
			if (friendTabOn.activeSelf)
			{
				posts = friendPosts;
			}
			else
			{
				posts = giftPosts;
			}

			float height = frameHeight * items.size * 0.5f;

			Vector3[] corners = panel.GetComponent<UIPanel>().worldCorners;
			for (int i = 0; i < 4; i++) {
				Vector3 v = corners [i];
				v = grid.transform.InverseTransformPoint (v);
				corners [i] = v;
			}

			Vector3 panelCenter = Vector3.Lerp (corners [0], corners [2], 0.5f);

			// Mirrors ItemRepositionByDown: starts from the first row's post index, walks the pool
			// from the end, and moves rows more than half the pool height below center up by the
			// full height, stopping at post 0.
			int index = items [0].index;
			for (int i = items.size - 1; i >= 0; i--)
			{
				Transform currTrm = items [i].gameObject.transform;
				float off = currTrm.localPosition.y - panelCenter.y;
				if (off < -height && index > 0)
				{
					currTrm.localPosition += new Vector3 (0, height * 2, 0);
					index--;
					items [i].gameObject.SetActive(true);
					items [i].Reposition (index, posts [index]);
				}
			}

			items.Sort (PostItem.Order);
		}

		public void Reload()
		{
			// Touch input stays off until the request ends either way; both lists are emptied
			// before sending, so the counts are rebuilt only from the reply.
			SceneManager.instance.SetTouchActivate (false);

			friendPosts.Clear();
			giftPosts.Clear();

			ApiRequest.Posts().Call(
				(Result result) =>
				{
					if (result.posts != null && result.posts.Count > 0)
					{
						for (int i = 0; i < result.posts.Count; i++)
						{
							if (result.posts[i].postCategory == PostCategory.GIFT.ToString())
							{
								giftPosts.Add(result.posts[i]);
							}
							else
							{
								friendPosts.Add(result.posts[i]);
							}
						}
					}

					friendTabOnAmount.text = friendPosts.Count.ToString();
					friendTabOffAmount.text = friendPosts.Count.ToString();
					giftTabOnAmount.text = giftPosts.Count.ToString();
					giftTabOffAmount.text = giftPosts.Count.ToString();

					// Rebinds whichever tab is currently selected.
					if (friendTabOn.activeSelf)
					{
						AttachPosts(friendPosts);
					}
					else
					{
						AttachPosts(giftPosts);
					}

					SceneManager.instance.SetTouchActivate (true);
				},
				(apiErrorType) =>
				{
					SceneManager.instance.SetTouchActivate (true);
					Close();
				}
			);
		}

		/// <summary>
		/// index is the removed post's position in the current tab's list.
		/// </summary>
		public void ReceivePost(int index)
		{
			if (friendTabOn.activeSelf)
			{
				friendPosts.RemoveAt (index);
				friendTabOnAmount.text = friendPosts.Count.ToString();
				friendTabOffAmount.text = friendPosts.Count.ToString();

				if (friendPosts.Count == 0)
				{
					empty.SetActive (true);
					messages.SetActive (false);
				}
				else
				{
					// Rows at or after the removed slot get the following posts in pool order;
					// with 5 posts and rows 0 to 4, removing post 2 gives row 2 the old post 3,
					// gives row 3 the old post 4, and hides row 4.
					int lastIndex = 0;
					for (int i = 0; i < items.size; i++)
					{
						if (items [i].index < index) continue;

						if (index + lastIndex < friendPosts.Count)
						{
							items [i].UpdatePost (friendPosts [index + lastIndex]);
							lastIndex++;
						}
						else
						{
							items [i].gameObject.SetActive (false);
						}
					}
				}
			}
			else
			{
				// Same steps as the friend branch, applied to the gift list.
				giftPosts.RemoveAt (index);
				giftTabOnAmount.text = giftPosts.Count.ToString();
				giftTabOffAmount.text = giftPosts.Count.ToString();

				if (giftPosts.Count == 0)
				{
					empty.SetActive (true);
					messages.SetActive (false);
				}
				else
				{
					int lastIndex = 0;
					for (int i = 0; i < items.size; i++)
					{
						if (items [i].index < index) continue;

						if (index + lastIndex < giftPosts.Count)
						{
							items [i].UpdatePost (giftPosts [index + lastIndex]);
							lastIndex++;
						}
						else
						{
							items [i].gameObject.SetActive (false);
						}
					}
				}
			}
		}

		void Close()
		{
			SceneManager.instance.HideLayer ();
		}

		#region NGUI Event
		public override bool Closeable
		{
			get { return true; }
		}
		public override void CloseByButton()
		{
			Close ();
		}
		#endregion

		/// <summary>
		/// LINE Friend List를 보여준다.
		/// </summary>
		private void ShowInviteLayer()
		{
			// The layer opens only from inside the callback given to SwitchLineUserIfGuest.
			LineGameManager.instance.SwitchLineUserIfGuest (() =>
			{
				SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE);
			});
		}

		/// <summary>
		/// 하트요청을 보여준다.
		/// </summary>
		private void ShowRequestHeartLayer()
		{
			LineGameManager.instance.SwitchLineUserIfGuest (() =>
			{
				SceneManager.instance.ShowLayer ("GameFriend_Layer", SceneManager.HidePrevLayerType.ONE, GAMEFRIENDLAYER_TYPE.REQUEST_HEART);
			});
		}
	}
}
