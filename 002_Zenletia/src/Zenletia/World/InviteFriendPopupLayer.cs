/*
 * A confirmation popup for inviting one friend by mid. Initialize reads the mid, the display name
 * and an optional LineFriendItem, then shows the question. Ok sends the invite message, reports
 * the invite to the server and shows a heart reward; OnCloseCallback later shows any extra invite
 * reward and hides the layers. okClicked and cancelClicked lock Ok and Close against each other.
 * The row item's close and invite buttons are disabled and re-enabled along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Common;
using Zentazo;
using Zenletia.Model;
using I2.Loc;

namespace Zenletia.World {
public class InviteFriendPopupLayer : WindowBase  {
    public UILabel				confirmMessage;

    private string				displayName;
    private string 				mid;
    private LineFriendItem		lineFriendItem;

    public BoxCollider			okBoxCollider;
    public BoxCollider			cancelBoxCollider;

    private bool				okClicked = false;
    private bool				cancelClicked = false;
    private InviteReward 		inviteReward;

    /// <summary>
    /// Optional callback, run when an invite succeeds, when the server reports the friend as
    /// already invited, or when the message send fails.
    /// </summary>
    private Action				inviteDisableAction;

    public void SetInviteDisableAction(Action action) {
        this.inviteDisableAction = action;
    }

    public override void Initialize(params object[] param) {
        base.Initialize (param);
        // Expects param[0] and param[1] to be strings. A third element is used only when it is a
        // LineFriendItem.
        this.mid = (string)param [0];
        this.displayName = (string)param [1];

        if (param.Length > 2 && param [2] is LineFriendItem) {
            this.lineFriendItem = (LineFriendItem)param [2];
        }

        // DisplayNickname is applied to the whole formatted question, not just to the name.
        this.confirmMessage.text = ZenleTiaUtils.DisplayNickname(string.Format(ScriptLocalization.Get("Text.Question.Invite"), this.displayName));
        this.Show();
    }

    private void Ok() {
        // Once either button has been taken, further Ok taps are ignored.
        if(this.cancelClicked || this.okClicked) {
            return;
        }
        this.okClicked = true;

        this.cancelBoxCollider.enabled = false;
        if(this.lineFriendItem != null) {
            this.lineFriendItem.DisableClosedButton();
        }

        string nickname = SdkManager.instance.GetUserNickname();
        nickname = ZenleTiaUtils.DisplayNickname (nickname);
        // The sender's nickname fills both template keys.
        Dictionary<string, string> templateArgs = new Dictionary<string, string>() {
            {"sender_nick", nickname},
            {"sender_name", nickname}
        };

        SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.INVITE, this.mid, templateArgs,
        delegate () {
                SdkManager.instance.InviteFriendComplete(this.mid);
                Hashtable param = new Hashtable();
                param.Add("friendMid", this.mid);
                // When a CollectFriendPowerLayer is anywhere in the layer history, the server
                // request also carries friendsPower=true.
                bool containsFriendsPowerLayer = SceneManager.instance.layerManagerHistories.Exists(m=>m is CollectFriendPowerLayer);
                if(containsFriendsPowerLayer) {
                    Zentazo.Logger.LogError("@@@@@@@@@@@@@@@@@@@@@@@@@@@@    friendsPower=true");
                    param.Add("friendsPower", true);
                }
                ApiRequest.InviteFriend(param).Call(
                    delegate(Result result) {
                        this.inviteReward = result.inviteReward;
                        string title = ScriptLocalization.Get("Text.LineFriend.Invite.Title");
                        string message = ScriptLocalization.Get("Text.LineFriend.Invite.Desc");
                        // This first reward window always lists one heart. The reward from the
                        // result is kept for OnCloseCallback.
                        var	goodsList = new List<Goods>() { new Goods() { goodsType = GoodsType.HEART, amount = 1 } };
                        WindowBase win = SceneManager.instance.ShowLayer("CommonRewardLayer", SceneManager.HidePrevLayerType.NONE ,new object[]{ title, message, CommonRewardLayer.RewardType.Item, goodsList});
                        // OnCloseCallback is registered as the reward window's OnActivatedFromBack
                        // delegate, which chains to the extra reward step.
                        win.OnActivatedFromBack = new WindowBase.DelegateActivated(this.OnCloseCallback);
                        if(this.lineFriendItem != null) {
                            this.lineFriendItem.InviteComplete(); // 버튼 비활성화
                        }

                        if(inviteDisableAction != null) {
                            this.inviteDisableAction();
                        }
                    },
                    delegate(ApiErrorType apiErrorType) {
                        Zentazo.Logger.Log("#### LineGame Invite : " + apiErrorType);
                        // Both flags are cleared before Close below; otherwise Close would return
                        // at once and leave the popup open.
                        this.okClicked = false;

                        this.cancelClicked = false;

                        // An already-invited friend is treated as invited: the row button and the
                        // disable action are updated as on success.
                        if(apiErrorType == ApiErrorType.ALREADY_INVITED_USER) {
                            
                            if(this.lineFriendItem != null) {
                                this.lineFriendItem.InviteComplete(); // 버튼 비활성화
                            }
                            if(inviteDisableAction != null) {
                                this.inviteDisableAction();
                            }
                        }
                        this.cancelBoxCollider.enabled = true;
                        if(this.lineFriendItem != null) {
                            this.lineFriendItem.EnableClosedButton();
                        }
                        this.Close();
                    }
                );
            },
            this.onErrorSendMessage
        );
    }

    private void OnCloseCallback() {
        if (this.lineFriendItem != null) {
            this.lineFriendItem.EnableClosedButton ();
        }

        // An extra reward follows only when the popup was opened from a row and the server
        // returned an invite reward. Otherwise the layer is simply hidden.
        if(this.lineFriendItem != null && this.inviteReward != null) {
            // A pet reward is shown when the reward has a friendId and that pet is not at level
            // 10. If the pet is at level 10, the code falls through and shows subGoods instead. An
            // empty friendId shows the first goods entry with the plain invite text.
            bool isPet = (this.inviteReward.reward.friendId != null) 
                        && (this.inviteReward.reward.friendId != string.Empty) 
                        && PetInspector.instance.GetLevel(this.inviteReward.reward.friendId) != 10;
            
            string title = ScriptLocalization.Get("Text.LineFriend.Invite.Title");
            string message = string.Empty;
            if (isPet) { // 펫
                message = string.Format(ScriptLocalization.Get("Text.LineFriend.InviteEvent.Reward.Pet"), LineGameManager.instance.GetUser().inviteCount, ScriptLocalization.Get("Text.Pet." + this.inviteReward.reward.friendId + ".Name"));
                WindowBase win = SceneManager.instance.ShowLayer("CommonRewardLayer", SceneManager.HidePrevLayerType.NONE ,new object[]{ title, message, CommonRewardLayer.RewardType.Friends, this.inviteReward.reward.friendId});
                win.OnActivatedFromBack = new WindowBase.DelegateActivated(
                    delegate() {
                        // When this second reward window is activated from back, one more layer is
                        // hidden.
                        SceneManager.instance.HideLayer(null);
                    }
                );
            }
            else {
                bool isSubGoods = (this.inviteReward.reward.friendId != null) && (this.inviteReward.reward.friendId != string.Empty);
                var goods = isSubGoods ? this.inviteReward.subGoods : this.inviteReward.reward.goodsList[0];
                if(isSubGoods) {
                    message = string.Format(ScriptLocalization.Get("Text.LineFriend.InviteEvent.Reward.Product"), LineGameManager.instance.GetUser().inviteCount, ScriptLocalization.Get("Text.Item." + (int)goods.goodsType + ".Name"), goods.amount);
                }
                else {
                    message = ScriptLocalization.Get("Text.LineFriend.Invite.Desc");
                }
                
                var goodsList = new List<Goods>() { goods };
                WindowBase win = SceneManager.instance.ShowLayer("CommonRewardLayer", SceneManager.HidePrevLayerType.NONE ,new object[]{ title, message, CommonRewardLayer.RewardType.Item, goodsList});
                win.OnActivatedFromBack = new WindowBase.DelegateActivated(
                    delegate() {
                        SceneManager.instance.HideLayer(null);
                    }
                );
            }
        }
        else {
            SceneManager.instance.HideLayer(null);
        }
    }

    private void onErrorSendMessage(string status, string message) {
        if(SdkManager.instance.linkMessageErrorCode.ContainsKey(status)) {
            // A status found in the SDK's error table shows its mapped text; any other status
            // shows the raw message.
            SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ONE, 
            SdkManager.instance.linkMessageErrorCode[status], UIWidget.Pivot.Center);
        } else {
            SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ONE, 
            message, UIWidget.Pivot.Center);
        }

        // Status "-531" also records the invite as complete, but only when the popup was opened
        // from a row.
        if(status == "-531") {
            if(this.lineFriendItem != null) {
                SdkManager.instance.InviteFriendComplete(this.mid);
                this.lineFriendItem.InviteComplete(); // 버튼 비활성화
            }
        }

        // Every message error marks the row as invited and runs the disable action. It then
        // re-arms Ok and Cancel while the popup stays open.
        if(this.lineFriendItem != null) {
            this.lineFriendItem.InviteComplete(); // 버튼 비활성화
        }

        if(inviteDisableAction != null) {
            this.inviteDisableAction();
        }

        this.okClicked = false;
        this.cancelBoxCollider.enabled = true;
        if(this.lineFriendItem != null) {
            this.lineFriendItem.EnableClosedButton();
        }
    }

    public override bool Closeable {
        get {
            return true;
        }
    }

    public override void CloseByButton() {
        this.Close();
    }

    private void Close()
    {
        // A running invite blocks closing, and setting cancelClicked makes any later Ok tap return
        // early.
        if(this.okClicked || this.cancelClicked) {
            return;
        }
        this.cancelClicked = true;

        this.okBoxCollider.enabled = false;

        SceneManager.instance.HideLayer(null);
    }
}
}
