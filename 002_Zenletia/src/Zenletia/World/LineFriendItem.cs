/*
 * Shows one SDK friend as a row in a reused list, with a name, a profile photo and one of three
 * buttons: invite, invited, or disabled for unsupported devices. The list hands in a friend
 * through Init or Reposition, and UpdateInfo redraws from it. The invited state comes from the
 * shared kakaoInvited set or the SDK's CanInviteFriend check. InviteComplete records the friend in
 * that set and tells the owning LineFriendLayer to refresh, and the closed-button methods pass
 * straight through to that layer.
 */
using System;
using ZenleTia.Extensions;
using Zenletia.Support;
using UnityEngine;
using Zenletia.Common;

namespace Zenletia.World
{
	public class LineFriendItem : ListReuseItem
	{
		public GameObject inviteCompleteButton;
		public GameObject inviteButton;
		public GameObject disabledButton;
        public UISprite bg;

		private SdkFriend sdkFriend;
		private LineFriendLayer lineFriendLayer;

		public int index { get; set; }

        /// <summary>
        /// Stores the friend and owning layer without redrawing; UpdateInfo or Reposition does the
        /// drawing. The striped background shows on even rows: index 0 on, 1 off, 2 on.
        /// </summary>
        public void Init(SdkFriend friend, int index, LineFriendLayer lineFriendLayer)
		{
			this.sdkFriend = friend;
			this.lineFriendLayer = lineFriendLayer;
			this.index = index;
			this.profileUrl = sdkFriend.profileImageUrl;
			bg.enabled = index % 2 == 0;
		}

		public override void UpdateInfo()
		{
			
			// A row with no friend keeps whatever it showed before.
			if (this.sdkFriend == null)
				return;

			
			// Puts the placeholder photo back before the URL is replaced, so a recycled row does
			// not show the previous friend's photo.
			base.InitLoadPicture();
			this.profileUrl = sdkFriend.profileImageUrl;
			this.name = sdkFriend.nickname;


			// Exactly one of the three buttons ends up active in each branch.
			if (!sdkFriend.supportedDevice)
			{
				disabledButton.SetActive(true);
				inviteButton.SetActive(false);
				inviteCompleteButton.SetActive(false);
			}
			else
			{
				// A friend counts as invited when recorded locally or when the SDK refuses a new
				// invite, so both cases show the invited button.
				if (SharedData.instance.kakaoInvited.Contains(sdkFriend.uuid) ||
					!SdkManager.instance.CanInviteFriend(sdkFriend.uuid))
				{
					inviteButton.SetActive(false);
					inviteCompleteButton.SetActive(true);
					disabledButton.SetActive(false);
				}
				else
				{
					inviteButton.SetActive(true);
					inviteCompleteButton.SetActive(false);
					disabledButton.SetActive(false);
				}
			}

			DisplayName(sdkFriend.nickname);
		}

		public override void Reposition(int index, object newUser)
		{
			// On reuse the striped background is not recomputed; only Init sets it.
			this.sdkFriend = (SdkFriend)newUser;
			this.index = index;
			UpdateInfo();
		}

		public override void ShowPicture()
		{
			Zenletia.Support.ProfilePhotoManager.instance.LoadPhoto(profileUrl, picture.GetComponent<UITexture>());
		}

		/// <summary>
		/// Adds the uuid only if absent, so calling this twice leaves one entry. The buttons switch
		/// even when sdkFriend is null.
		/// </summary>
		public void InviteComplete()
		{
			if (sdkFriend != null)
			{
				if (!SharedData.instance.kakaoInvited.Contains(sdkFriend.uuid))
				{
					SharedData.instance.kakaoInvited.Add(sdkFriend.uuid);
				}			
			}
			
			inviteButton.SetActive(false);
			inviteCompleteButton.SetActive(true);
			disabledButton.SetActive(false);
			
			lineFriendLayer.UpdateInvitationStatus();
		}

		private void Invite()
		{
			// When WarningContentsInCBT returns true, no invite popup is shown.
			if(SdkManager.instance.WarningContentsInCBT())
				return;
			// The popup receives the uuid, the nickname and this row.
			InviteFriendPopupLayer InviteLayer = (InviteFriendPopupLayer)SceneManager.instance.ShowLayer("InviteConfirm_Layer", SceneManager.HidePrevLayerType.NONE, new object[] { sdkFriend.uuid, sdkFriend.nickname, this });
		}

		public void DisableClosedButton()
		{
			this.lineFriendLayer.DisableClosedButton();
		}
		
		public void EnableClosedButton()
		{
			this.lineFriendLayer.EnableClosedButton();
		}
		
		/// <summary>
		/// Comparison for sorting rows by ascending index, for example with List.Sort.
		/// </summary>
		public static int Order(LineFriendItem item1, LineFriendItem item2)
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
