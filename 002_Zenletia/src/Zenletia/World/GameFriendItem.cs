/*
 * A reusable list row that shows either a game friend with gift or heart actions, or an invite
 * entry. Init and Reposition bind a friend and an index, and both end in UpdateInfo, which
 * rebuilds the name, photo, stage, action buttons and pet character. InitForIniviteLineFriend and
 * ShowLineFriendInvite switch the row to invite mode instead. SendItem and RequestHeart each allow
 * one request at a time through a clicked flag and lock the owning layer's close while it runs.
 * They then update the friend's flags and buttons from the result callbacks. Order sorts rows by
 * index.
 */
using System;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using I2.Loc;

namespace Zenletia.World {
public class GameFriendItem : ListReuseItem {
    public GameObject	 		bg;
    public GameObject			bonus;

    public GameObject		inviteFriendObj;
    public GameObject		gameFriendObj;

    public UISprite				sendItemIcon;
    public UISprite				sendItemIconShadow;
    public GameObject			sendItemButton;
    public GameObject			requestHeartButton;

    public GameObject			sendItemButtonDisabled;
    public GameObject			requestHeartButtonDisabled;

    public GameObject			messageBlocked;

    public GameObject					friendRoot;
    public Friend						friendObject;

    public Camera						friendRenderCamera;
    public UITexture					friendRenderedTexture;

	public UILabel						stageNumLabel;
    private GameFriend					gameFriend;
    private	GameFriendLayer				gameFriendLayer;
    private GAMEFRIENDLAYER_TYPE		type;

    /// <summary>
    /// Set on the first tap and cleared by UpdateInfo, by the failure callback and by the last
    /// callback. It stays true after success, so later taps are ignored until the row is rebound.
    /// </summary>
    private bool		 				isSendItemClicked 		= false;
    private bool		 				isRequestHeartClicked 	= false;

    public int index {
        get;
        set;
    }

    public void Init(GameFriend gameFriend, GameFriendLayer gameFriendLayer, GAMEFRIENDLAYER_TYPE type, int index) {
        this.gameFriendObj.SetActive(true);
        this.inviteFriendObj.SetActive(false);

        this.gameFriend = gameFriend;
        this.gameFriendLayer = gameFriendLayer;
        this.type = type;
        this.index = index;

        // Even rows show the background stripe: indexes 0, 2 and 4 do, while 1 and 3 do not.
        this.bg.SetActive(index % 2 == 0);

        if(friendRenderCamera != null && friendRenderedTexture != null) {
            // A new 128 by 128 texture with a 24-bit depth buffer is made on every Init. It is
            // given to both the camera and the UITexture, so the camera's picture appears inside
            // the row.
            var renderTex = new RenderTexture(128, 128, 24);
            RenderTexture.active = renderTex;
            friendRenderCamera.targetTexture = renderTex;
            friendRenderedTexture.mainTexture = renderTex;
            friendRenderCamera.gameObject.SetActive(true);
        }
        this.UpdateInfo();
    }

    public override void UpdateInfo() {
        if(this.gameFriend != null) {
            // Rebinding resets the pending flags, so a row reused for another friend starts with
            // working buttons.
            this.isSendItemClicked = false;
            this.isRequestHeartClicked = false;
            this.DisplayName (this.gameFriend.nickname);
            this.InitLoadPicture();
            this.profileUrl = this.gameFriend.profileImgUrl;

            // 메세지 차단 하지 않았다면 
            if(this.gameFriend != null && ! this.gameFriend.messageBlocked) {
                this.sendItemButton.SetActive(type == GAMEFRIENDLAYER_TYPE.SEND_GIFT && this.gameFriend.enableItemSend);
                this.sendItemButtonDisabled.SetActive(type == GAMEFRIENDLAYER_TYPE.SEND_GIFT && ! this.gameFriend.enableItemSend);

                this.requestHeartButton.SetActive(type == GAMEFRIENDLAYER_TYPE.REQUEST_HEART && this.gameFriend.enableHeartRequest);
                this.requestHeartButtonDisabled.SetActive(type == GAMEFRIENDLAYER_TYPE.REQUEST_HEART && ! this.gameFriend.enableHeartRequest);

                this.messageBlocked.SetActive(false);
            }
            else {
                this.sendItemButton.SetActive(false);
                this.sendItemButtonDisabled.SetActive(false);
                this.requestHeartButton.SetActive(false);
                this.requestHeartButtonDisabled.SetActive(false);
                this.messageBlocked.SetActive(this.gameFriend != null && this.gameFriend.messageBlocked);
            }

            if(type == GAMEFRIENDLAYER_TYPE.SEND_GIFT && SharedData.instance.giftPopup != null) {
                // The gift icon comes from the first entry of the shared gift list, so that list
                // must be non-empty whenever it is non-null.
                GoodsType goodsType = SharedData.instance.giftPopup[0].goodsType;
                this.sendItemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goodsType);
                this.sendItemIconShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(goodsType);
                bool isPet = goodsType == GoodsType.PLUS_3_SEC_ITEM || goodsType == GoodsType.HEART_EXTENDER || goodsType == GoodsType.GAME_FREEZER; // 펫.

                //펫 아이콘의 위치를 조금 더 내려준다.
                this.sendItemIconShadow.transform.localPosition = new Vector3 (0, isPet ? -5 : -1, 0);
            }

            if(this.stageNumLabel != null) {
                this.stageNumLabel.text = this.gameFriend.activeStage.ToString();
            }


            if(this.friendRoot != null) {
                // The row's previous character is destroyed before a new one is made, so reuse
                // never stacks characters under friendRoot.
                if(this.friendObject != null) {
                    GameObject.Destroy(this.friendObject.gameObject);
                    this.friendObject = null;
                }
                string friendId = this.gameFriend.friendId;
                if(string.IsNullOrEmpty(friendId)) {
                    // A friend without a character id gets a random default id.
                    friendId = Friend.GetDefaultRandomFriendId();
                }

                var friend = Friend.Create(friendId, this.friendRoot, this.gameFriend.mid);
                if(friend != null) {
                    friend.Scale = 0.4f;
                    friend.SetSortingLayer("Popup");
                    friend.SetSortingOrder(20);

                    NGUITools.SetChildLayer(friend.transform, Constant.SPINE_WITH_NGUI_LAYER);

                    this.friendObject = friend;
                }
            }
            else {
                Zentazo.Logger.LogError("FriendRoot Null!!!");
            }
        }
        else {
            Zentazo.Logger.Log(18);
        }
    }

    public override void Reposition(int index, object gameFriend) {
        this.inviteFriendObj.SetActive(false);
        this.gameFriendObj.SetActive(true);

        // The list passes its data as object. A non-null value that is not a GameFriend throws
        // here, and null sends UpdateInfo to its logging branch.
        this.gameFriend = (GameFriend)gameFriend;
        this.index = index;
        this.UpdateInfo();
    }

    public override void ShowPicture() {
        ProfilePhotoManager.instance.LoadPhoto(this.profileUrl, 
            this.picture.GetComponent<UITexture>());
    }

    /// <summary>
    /// Invite mode keeps any previously bound friend but hides its part of the row. No UpdateInfo
    /// runs.
    /// </summary>
    public void InitForIniviteLineFriend(GameFriendLayer gameFriendLayer, GAMEFRIENDLAYER_TYPE type, int index) {
        this.gameFriendObj.SetActive(false);
        this.inviteFriendObj.SetActive(true);

        this.gameFriendLayer = gameFriendLayer;
        this.type = type;
        this.index = index;
    }

    public void ShowLineFriendInvite(int index) {
        this.index = index;
        this.inviteFriendObj.SetActive(true);
        this.gameFriendObj.SetActive(false);

        this.bg.SetActive(index % 2 == 0);
    }

    /// <summary>
    /// 선물 보내기 버튼
    /// </summary>
    private void SendItem() {
        // When WarningContentsInCBT returns true, the tap does nothing.
        if(SdkManager.instance.WarningContentsInCBT()) { return; }

        if(this.isSendItemClicked == false) {
            this.isSendItemClicked = true;
            // Locks the owning layer's close until one of the callbacks below re-enables it.
            this.gameFriendLayer.DisableClose();
            var displayName = ZenleTiaUtils.DisplayNickname(this.gameFriend.nickname, 8);
            HeartManager.instance.SendGift (this.gameFriend, 
                string.Format(ScriptLocalization.Get("Text.Question.SendGift"), displayName), 
                delegate() {
                    this.gameFriend.enableItemSend = false;

                    this.sendItemButton.SetActive(false);
                    this.sendItemButtonDisabled.SetActive(true);

                    this.gameFriendLayer.EnableClose();
                }, delegate(ApiErrorType apiErrorType) {
                    this.isSendItemClicked = false;
                    if(apiErrorType == ApiErrorType.NO_SUCH_USER) { 
                        this.gameFriend.enableItemSend = false;

                        this.sendItemButton.SetActive(false);
                        this.sendItemButtonDisabled.SetActive(true);
                        this.gameFriendLayer.EnableClose();
                    }
                    else if(apiErrorType == ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER) { 
                        this.gameFriend.enableItemSend = false;

                        this.sendItemButton.SetActive(false);
                        this.sendItemButtonDisabled.SetActive(false);
                        this.messageBlocked.SetActive(true);
                        this.gameFriendLayer.EnableClose();
                    }
                    else {
                        // Any other error reopens the friend layer with the same list type, so the
                        // list is rebuilt.
                        SceneManager.instance.ShowLayer ("GameFriend_Layer", SceneManager.HidePrevLayerType.ONE, new object[] {                         
                            this.type  
                        }); 
                    }
                }, delegate() {
                    this.isSendItemClicked = false;
                    this.gameFriendLayer.EnableClose();
                }
            );
        }
    }

    private void RequestHeart() {
        if(SdkManager.instance.WarningContentsInCBT()) { return; }

        if(this.isRequestHeartClicked == false) {
            this.isRequestHeartClicked = true;
            if(this.gameFriendLayer != null) {
                this.gameFriendLayer.DisableClose();
            }

			// Falls back to a placeholder name when no friend is bound, so the confirmation text
			// can still be formatted.
			var displayName = ZenleTiaUtils.DisplayNickname((this.gameFriend != null) ? this.gameFriend.nickname : "NoFriendData", 8);
            // Uses the same callback pattern as SendItem, acting on enableHeartRequest and the
            // heart buttons instead.
            HeartManager.instance.RequestHeart (
                this.gameFriend, 
                string.Format(ScriptLocalization.Get("Text.Question.RequestHeart"), displayName), 
                delegate() {
                    this.gameFriend.enableHeartRequest = false;

                    this.requestHeartButton.SetActive(false);
                    this.requestHeartButtonDisabled.SetActive(true);

                    this.gameFriendLayer.EnableClose();
                }, delegate(ApiErrorType apiErrorType) {
                    this.isRequestHeartClicked = false;
                    if(apiErrorType == ApiErrorType.NO_SUCH_USER) { 
                        this.gameFriend.enableHeartRequest = false;

                        this.requestHeartButton.SetActive(false);
                        this.requestHeartButtonDisabled.SetActive(true);

                        this.gameFriendLayer.EnableClose();
                    }
                    else if(apiErrorType == ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER) { 
                        Zentazo.Logger.LogError("HAPPY 1");

                        this.gameFriend.enableHeartRequest = false;

                        this.requestHeartButton.SetActive(false);
                        this.requestHeartButtonDisabled.SetActive(false);
                        this.messageBlocked.SetActive(true);

                        this.gameFriendLayer.EnableClose();
                    }
                    else {
                        SceneManager.instance.ShowLayer ("GameFriend_Layer", SceneManager.HidePrevLayerType.ONE, new object[] {                         
                            this.type  
                        }); 
                    }
                }, delegate() {
                    this.isRequestHeartClicked = false;
                    this.gameFriendLayer.EnableClose();
                }
            );
        }
    }

    private void ShowInviteFriendLayer() {
        // Opening the invite layer is passed as the action for SwitchLineUserIfGuest rather than
        // done directly here.
        LineGameManager.instance.SwitchLineUserIfGuest(new Action(
                delegate() {
                    SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE, null);
                }
            )
        );
    }

    /// <summary>
    /// Comparison for List.Sort by ascending index. Items with index 2 and 5 give -1, and equal
    /// indexes give 0.
    /// </summary>
    public static int Order(GameFriendItem item1, GameFriendItem item2) {
        if(item1.index < item2.index) {
            return -1;
        }
        else if(item1.index == item2.index) {
            return 0;
        }
        else {
            return 1;
        }
    }
}
}
