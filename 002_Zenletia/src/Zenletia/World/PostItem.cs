/*
 * Shows one mailbox post as a reused list row and handles its receive action. UpdateInfo builds
 * the remaining-time text and then takes one of two paths. Gift-category posts show the gift view.
 * Other posts first fill in the sender from the SDK friend list and show the friend view with a
 * per-type title and message. UpdateIcon then picks icons from the attachment count. Receive
 * either shows a full-hearts notice or calls RecvPost. On success it shows a reward layer whose
 * return triggers OnCloseCallback, which either reloads the PostLayer or reports this index back
 * to it. Touch input is blocked from the start of Receive until one of these paths ends.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using Zenletia.Common;
using System;
using Zenletia.Model;
using System.Collections.Generic;
using Zenletia.World;

namespace Zenletia.World
{
	public class PostItem : ListReuseItem
	{
		private PostLayer postLayer;
		public GameObject friendInfo;
		public GameObject giftInfo;
		public UILabel message;
		public UILabel remainTimeLabel;
		public GameObject friendButton;
		public GameObject giftButton;
		public UILabel accept;
		public UILabel send;
		public UISprite presentBtnIcon;
		public UISprite heartBtnIcon;
		public UISprite emptyIcon;
		public UISprite presentIcon;
		public UISprite itemIcon;
		public UISprite itemIconShadow;
		public UILabel itemAmount;
		public UISprite bg;
		[HideInInspector]
		public int index;
		
		public Post post;
		/// <summary>
		/// Blocks a second RecvPost for a non-persistent post. It is cleared on request error and
		/// whenever UpdateInfo redraws the row.
		/// </summary>
		private bool isReceiveClicked = false;

		void Awake()
		{
			index = 99999999;
		}
		
		/// <summary>
		/// Unlike LineFriendItem.Init, this redraws immediately. The striped background shows on
		/// even rows.
		/// </summary>
		public void Init(Post post, int index, PostLayer postLayer)
		{
			this.post = post;
			this.index = index; 
			this.postLayer = postLayer;
			UpdateInfo();
			
			bg.gameObject.SetActive(index % 2 == 0);
		}
		
		public void Receive()
		{
			SceneManager.instance.SetTouchActivate(false);
			
			User user = LineGameManager.instance.GetUser();
			// A post counts as a heart receipt by its type, or, below, by having any HEART
			// attachment.
			bool isHeartReceive = post.postType == PostType.HEART || post.postType == PostType.HEART_REQUEST_REPLY_REWARD || post.postType == PostType.HEART_REQUEST_REPLY;
			// The cap is extendedHeart when the user has extended hearts and basicHeart otherwise.
			// With a cap of 5, a user holding 5 or more hearts counts as full.
			bool isHeartEnough = user != null && user.totalHeart >= (user.heartExtended ? SharedData.instance.extendedHeart : SharedData.instance.basicHeart);
			if (!isHeartReceive && post != null && post.postAttachments != null)
			{
				foreach (Goods attachment in post.postAttachments)
				{
					if (attachment != null && attachment.goodsType == GoodsType.HEART)
					{
						isHeartReceive = true;
						break;
					}
				}
			}

			// A heart receipt while the user is full never reaches the server. It shows the reward
			// layer in its Max mode with empty text, then re-enables touch.
			if (isHeartReceive && isHeartEnough)
			{
				string title = string.Empty;
				string desc = string.Empty;
				SceneManager.instance.ShowLayer("CommonRewardLayer", SceneManager.HidePrevLayerType.NONE, new object[] { title, desc, CommonRewardLayer.RewardType.Max, null });
				SceneManager.instance.SetTouchActivate(true);
				return;
			}
			else if (!this.isReceiveClicked)
			{
				// Persistent posts leave the flag clear, so they can be received again.
				if (!post.persistent)
					this.isReceiveClicked = true;

				Hashtable param = new Hashtable();
				param.Add("postId", post.postId);
				ApiRequest.RecvPost(param).Call((Result result) =>
				{
					SceneManager.instance.SetTouchActivate(true);

					string title = string.Empty;
					string desc = string.Empty;
					// These title and description rules match the ones UpdateInfo uses for the
					// row, except SYSTEM posts here use the post's own title and message.
					List<Goods> goods = new List<Goods>();

					switch (post.postType)
					{
						case PostType.SYSTEM:
						case PostType.ADMIN:
							title = string.IsNullOrEmpty(post.title) ? I2.Loc.ScriptLocalization.Get("Text.Post.System.AdminSend") : post.title;
							desc = post.message;
							break;
						case PostType.BUDDY_GIFT:
							title = ZenleTiaUtils.DisplayNickname(post.sender.displayName, 0);
							desc = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentGift");
							break;
						case PostType.HEART:
							title = ZenleTiaUtils.DisplayNickname(post.sender.displayName, 0);
							desc = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentHeart");
							break;
						case PostType.HEART_REQUEST:
							title = ZenleTiaUtils.DisplayNickname(post.sender.displayName, 0);
							desc = I2.Loc.ScriptLocalization.Get("Text.Post.Social.AskedHeart");
							break;
						case PostType.HEART_REQUEST_REPLY:
							title = ZenleTiaUtils.DisplayNickname(post.sender.displayName, 0);
							desc = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentHeart");
							break;
						case PostType.HEART_REQUEST_REPLY_REWARD:
							title = ZenleTiaUtils.DisplayNickname(post.sender.displayName, 0);
							desc = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentHeart");
							break;
					}

					// A post without attachments is shown as a reward of one heart.
					if (post.postAttachments != null && post.postAttachments.Count > 0)
					{
						for (int i = 0; i < post.postAttachments.Count; i++)
						{
							goods.Add(post.postAttachments[i]);
						}
					}
					else
					{
						goods.Add(new Goods() { goodsType = GoodsType.HEART, amount = 1 });
					}

					WindowBase commonRewardLayer = SceneManager.instance.ShowLayer("CommonRewardLayer", SceneManager.HidePrevLayerType.NONE, new object[] { title, desc, CommonRewardLayer.RewardType.Item, goods });
					// The reward layer calls OnCloseCallback when it becomes active again from
					// behind, which is when the row's post is handed back to PostLayer.
					commonRewardLayer.OnActivatedFromBack = OnCloseCallback;
					
					// For each of these goods types found among the rewards, the Menu plays its
					// receive animation once. With HEART and COIN attachments, two animations
					// play.
					GoodsType[] effectList = { GoodsType.HEART, GoodsType.DIAMOND, GoodsType.COIN };
					for (int i = 0; i < effectList.Length; i++) 
					{
						if (goods.Find(t => t.goodsType == effectList[i]) != null)
						{
							GameObject menu = SceneManager.instance.FindGameObject("Menu");
							if (menu != null)
							{
								menu.GetComponent<Menu>().PlayReceiveAnim(effectList[i]);
							}
						}
					}
				},
				(ApiErrorType apiErrorType) =>
				{
					// Clears the flag so the user can retry. NO_SUCH_POST also reports this index
					// to PostLayer.
					this.isReceiveClicked = false;
					SceneManager.instance.SetTouchActivate(true);
					if (apiErrorType == ApiErrorType.NO_SUCH_POST)
					{
						postLayer.ReceivePost(index);
					}
				});
			}
			else
			{
				SceneManager.instance.SetTouchActivate(true);
			}
		}

		public void OnCloseCallback()
		{
			// HEART_REQUEST reloads the whole list. Every other type is reported to the layer by
			// index.
			if (post.postType == PostType.HEART_REQUEST)
			{
				postLayer.Reload();
			}
			else
			{
				postLayer.ReceivePost(index);
			}
		}

		public void UpdatePost(Post post)
		{
			this.post = post;
			UpdateInfo();
		}

		public override void UpdateInfo()
		{
			isReceiveClicked = false;
			
			// Only some units are shown, for example: 90061 s gives days and hours (minutes are
			// skipped when there are days). 3700 s gives hours and minutes. Under one minute, the
			// whole seconds are shown with a fixed suffix, so 45 s becomes "45" plus that suffix.
			TimeSpan span = TimeSpan.FromSeconds(post.remainSeconds);
			string dayStr = string.Empty;
			string hourStr = string.Empty;
			string minStr = string.Empty;
			
			if(span.Days > 0)
			{
				dayStr = span.Days + I2.Loc.ScriptLocalization.Get("Text.Common.Day");
			}
			else if(span.Minutes > 0)
			{
				minStr = span.Minutes + I2.Loc.ScriptLocalization.Get("Text.Common.Min");
			}
			
			if(span.Hours > 0)
			{
				hourStr = span.Hours + I2.Loc.ScriptLocalization.Get("Text.Common.Hour");
			}
			
			if(span.TotalMinutes < 1)
			{
				minStr = span.TotalSeconds.ToString("N0") + "초";
			}
			
			remainTimeLabel.text = string.Format("{0}{1}{2}", dayStr, hourStr, minStr);
			
			// Gives a missing sender an empty LineUser, so the displayName and pictureUrl reads
			// below work on an object.
			if (post.sender == null)
				post.sender = new LineUser();

			if (post.postCategory == PostCategory.GIFT.ToString())
			{
				// A gift with an empty title leaves the name and message labels unchanged.
				if (post.title.Length > 0)
				{
					DisplayName(I2.Loc.ScriptLocalization.Get("Text.Title"));
					message.text = post.title;
				}

				ShowGiftInfo();
			}
			else
			{
				// Runs before the switch so that sender names taken from the SDK friend list are
				// the ones displayed.
				UpdateProfile();
				
				switch(post.postType)
				{
				case PostType.ADMIN:
					DisplayName(I2.Loc.ScriptLocalization.Get("Text.Title"));
					message.text = string.IsNullOrEmpty(post.title) ? I2.Loc.ScriptLocalization.Get("Text.Post.System.AdminSend") : post.title;
					break;
				case PostType.BUDDY_GIFT:
					DisplayName(post.sender.displayName);
					message.text = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentGift");
					break;
				case PostType.HEART:
					DisplayName(post.sender.displayName);
					message.text = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentHeart");
					break;
				case PostType.HEART_REQUEST:
					DisplayName(post.sender.displayName);
					message.text = I2.Loc.ScriptLocalization.Get("Text.Post.Social.AskedHeart");
					break;
				case PostType.HEART_REQUEST_REPLY:
					DisplayName(post.sender.displayName);
					message.text = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentHeart");
					break;
				case PostType.HEART_REQUEST_REPLY_REWARD:
					DisplayName(post.sender.displayName);
					message.text = I2.Loc.ScriptLocalization.Get("Text.Post.Social.SentHeart");
					break;

				case PostType.SYSTEM:
					DisplayName(I2.Loc.ScriptLocalization.Get("Text.Title"));
					message.text = I2.Loc.ScriptLocalization.Get("Text.Post.System.InviteReward");
					break;
				}
				
				ShowFriendInfo();
			}
			
			UpdateIcon();
		}
		
		public override void Reposition(int index, object post)
		{
			this.post = (Post)post;
			this.index = index; 
			UpdateInfo();
		}

		public override void ShowPicture()
		{
			if (this.gameObject.activeSelf)
			{
				Zenletia.Support.ProfilePhotoManager.instance.LoadPhoto(profileUrl, picture.GetComponent<UITexture>());
			}
		}

		public void ShowFriendInfo()
		{
			friendInfo.SetActive(true);
			friendButton.SetActive(true);
			giftInfo.SetActive(false);
			giftButton.SetActive(false);

			InitLoadPicture();
		}
		
		public void ShowGiftInfo()
		{
			friendInfo.SetActive(false);
			friendButton.SetActive(false);
			giftInfo.SetActive(true);
			giftButton.SetActive(true);

			itemIcon.gameObject.SetActive(false);
			presentIcon.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// When the sender's mid matches a friend in the SDK list, the post's sender is overwritten
		/// with that friend's photo URL and nickname before the photo is requested.
		/// </summary>
		private void UpdateProfile()
		{
			SdkFriend friend;
			if (post.sender != null && SdkManager.instance.sdkFriends != null)
			{
				friend = SdkManager.instance.GetGameSdkFriend(post.sender.mid);
				if (friend != null)
				{
					post.sender.pictureUrl = friend.profileImageUrl;
					post.sender.displayName = friend.nickname;
				}
			}

			if (post.sender != null)
			{
				profileUrl = post.sender.pictureUrl;
			}

			ShowPicture();
		}

		private void UpdateIcon()
		{
			PostType postType = post.postType;
			// Exactly one of the three flags is true: 0 attachments, 1, or more than 1. A null
			// list counts as none.
			bool noneOfAttachment = (post.postAttachments == null || post.postAttachments.Count == 0);
			bool oneOfAttachment = (post.postAttachments != null && post.postAttachments.Count == 1);
			bool moreThanOneOfAttachment = (post.postAttachments != null && post.postAttachments.Count > 1);

			emptyIcon.gameObject.SetActive(noneOfAttachment);
			presentIcon.gameObject.SetActive(moreThanOneOfAttachment);
			itemIcon.gameObject.SetActive(oneOfAttachment);
			if (oneOfAttachment)
			{
				GoodsType goodsType = post.postAttachments[0].goodsType;
				int amount = post.postAttachments[0].amount;
				itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goodsType);
				itemIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(goodsType);
				itemAmount.text = amount.ToString();
			}
			
			// Only buddy posts adjust the action button: the send label for heart requests, accept
			// for everything else.
			if (post.postCategory == PostCategory.BUDDY.ToString())
			{
				bool isRequest = postType == PostType.HEART_REQUEST;
				send.gameObject.SetActive(isRequest);
				accept.gameObject.SetActive(!isRequest);
				
				// A buddy gift with one attachment shows that item's icon on the button. Any other
				// buddy post shows a heart.
				bool isGift = postType == PostType.BUDDY_GIFT && !oneOfAttachment;
				presentBtnIcon.gameObject.SetActive(isGift);
				heartBtnIcon.gameObject.SetActive(!isGift);

				GoodsType goodsType = GoodsType.HEART;
				if (postType == PostType.BUDDY_GIFT && oneOfAttachment)
				{
					goodsType = post.postAttachments[0].goodsType;
				}
				ItemIcon iconScript = heartBtnIcon.GetComponent<ItemIcon>();
				// Adds an ItemIcon on first use, so the button always has a component to set the
				// goods type on.
				if (!iconScript) iconScript = heartBtnIcon.gameObject.AddComponent<ItemIcon>();
				if (iconScript)
				{
					iconScript.goodsType = goodsType;
					iconScript.withShadow = true;
					iconScript.UpdateIcon();
				}
			}
		}
		
		public int GetIndex()
		{
			return index;
		}
		
		/// <summary>
		/// Comparison for sorting post rows by ascending index, as in LineFriendItem.Order.
		/// </summary>
		public static int Order(PostItem item1, PostItem item2)
		{
			if (item1.index < item2.index)
				return -1;
			else if (item1.index == item2.index)
				return 0;
			else
				return 1;
		}
	}
}
