/*
 * Drives three friend interactions (requesting a heart, sending a heart and sending a gift)
 * through a shared confirmation popup, a server API call and a follow-up link message to the
 * friend. Each public method opens "RequestItemPopupLayer" with the friend, the message text, a
 * confirm action and a cancel action, and the real work runs only inside the confirm action. On
 * API success the per-friend message timer is marked through SdkManager, a link message is sent,
 * and a private Complete method runs the caller's success callback. The shared singleton is valid
 * only between Start and OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 하트 요청, 줌
/// </summary>
public class HeartManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned in Start rather than Awake, so callers in other objects' Awake
    /// or in the same frame before Start will see null.
    /// </summary>
    public static HeartManager instance = null;
    void Start()
    {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// 하트 요청
    /// </summary>
    /// <param name="mGameFriend"></param>
    /// <param name="msg"></param>
    /// <param name="requestCallback"></param>
    /// <param name="errorCallback"></param>
    /// <param name="cancelAction"></param>
    public void RequestHeart(Zenletia.Model.GameFriend mGameFriend, string msg, System.Action requestCallback, System.Action<Zenletia.Support.ApiErrorType> errorCallback, System.Action cancelAction)
    {
        // Checks the per-friend, per-type send limit before anything is shown; when it fails, no
        // popup or API call happens and only the notice popup below appears.
        if (SdkManager.instance.CanSendMessageFriend(mGameFriend.mid, SdkManager.LinkMessageType.HEART_REQUEST))
        {
            // The object array passes the friend, the message, the confirm action and the cancel
            // action positionally to the popup layer.
            SceneManager.instance.ShowLayer("RequestItemPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { mGameFriend, msg, new System.Action(() =>
            {
                Hashtable paramTable = new Hashtable();
                paramTable.Add("receiverMid", mGameFriend.mid);

                // The flag is added only when a CollectFriendPowerLayer is anywhere in the layer
                // history, so the server can tell this request started from that screen.
                if (SceneManager.instance.layerManagerHistories.Exists(m => m is CollectFriendPowerLayer)) // 수집력에서 왔는 지 여부
                {
                    Zentazo.Logger.LogError("@@@@@@@@@@@@@@@@@@@@@@@@@@@@    friendsPower=true");
                    paramTable.Add("friendsPower", true);
                }

                Zenletia.Support.ApiRequest.RequestHeart(paramTable).Call((Zenletia.Model.Result result) =>
                {
                    // Marks the friend's heart-request timer as used so the next
                    // CanSendMessageFriend check for this friend and type reflects this send.
                    SdkManager.instance.SendMessageComplete(mGameFriend.mid, SdkManager.LinkMessageType.HEART_REQUEST);

                    if (mGameFriend != null)
                    {
                        Dictionary<string, string> properties = new Dictionary<string, string>()
                        {
                            {"sender_nick", SdkManager.instance.GetUserNickname()},
                            {"sender_name", SdkManager.instance.GetUserNickname()}
                        };

                        // Passes null for the completion callback, so success of the link message
                        // is not awaited; the request callback below runs right away, and
                        // errorCallback may still fire later if the link message fails.
                        SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.HEART_REQUEST, mGameFriend.mid, properties, null, delegate(string status, string message) {
                            // Only statuses listed in linkMessageErrorCode are reported, always as
                            // BLOCKED_KAKAO_MESSAGE_USER; any other failure status is ignored.
                            if (SdkManager.instance.linkMessageErrorCode.ContainsKey(status))
                            {
                                if (errorCallback != null)
                                    errorCallback(Zenletia.Support.ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER);
                                return;
                            }
                        });
                    }

                    CompleteRequestHeart(requestCallback, result);
                }, (Zenletia.Support.ApiErrorType apiErrorType) =>
                {
                    // The timer is marked even when the server call fails, so a failed attempt
                    // still counts toward the send limit.
                    SdkManager.instance.SendMessageComplete(mGameFriend.mid, SdkManager.LinkMessageType.HEART_REQUEST);

                    if (errorCallback != null)
                        errorCallback(apiErrorType);
                });
            }), new System.Action(() =>
            {
                if (cancelAction != null)
                    cancelAction();
            }) });
        }
        else
        {
            // Shown when the send limit blocks the request; closing it runs cancelAction so the
            // caller still gets a completion signal.
            SceneManager.instance.ShowPopup(Zenletia.Common.PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "같은 친구에게 동일한 메시지는 1분에 한번만 가능합니다.", UIWidget.Pivot.Center, new System.Action(() =>
            {
                if (cancelAction != null)
                    cancelAction();
            }));
        }
    }

    /// <summary>
    /// 하트 보내기
    /// </summary>
    /// <param name="mGameFriend"></param>
    /// <param name="msg"></param>
    /// <param name="sendCallback"></param>
    /// <param name="errorCallback"></param>
    /// <param name="cancelAction"></param>
    public void SendHeart(Zenletia.Model.GameFriend mGameFriend, string msg, System.Action sendCallback, System.Action<Zenletia.Support.ApiErrorType> errorCallback, System.Action cancelAction)
    {
        // Unlike RequestHeart, there is no send-limit check before the popup, so the popup opens
        // every time.
        SceneManager.instance.ShowLayer("RequestItemPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { mGameFriend, msg, new System.Action(() =>
        {
            SoundManager.instance.PlaySound("se_world_heart");

            Hashtable paramTable = new Hashtable();
            paramTable.Add("receiverMid", mGameFriend.mid);

            if (SceneManager.instance.layerManagerHistories.Exists(m => m is CollectFriendPowerLayer)) // 수집력에서 왔는 지 여부
            {
                Zentazo.Logger.LogError("@@@@@@@@@@@@@@@@@@@@@@@@@@@@    friendsPower=true");
                paramTable.Add("friendsPower", true);
            }

            Zenletia.Support.ApiRequest.SendHeart(paramTable).Call((Zenletia.Model.Result result) =>
            {
                // Same sequence as RequestHeart: mark the timer, send the link message without
                // waiting for it, then run the success callback.
                SdkManager.instance.SendMessageComplete(mGameFriend.mid, SdkManager.LinkMessageType.HEART_SEND);

                if (mGameFriend != null)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>()
                    {
                        {"sender_nick", SdkManager.instance.GetUserNickname()},
                        {"sender_name", SdkManager.instance.GetUserNickname()}
                    };

                    SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.HEART_SEND, mGameFriend.mid, properties, null, delegate(string status, string message) {
                        if (SdkManager.instance.linkMessageErrorCode.ContainsKey(status))
                        {
                            if (errorCallback != null)
                                errorCallback(Zenletia.Support.ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER);
                            return;
                        }
                    });
                }
                CompleteSendHeart(sendCallback, result);
            }, (Zenletia.Support.ApiErrorType apiErrorType) =>
            {
                // Marks the heart-send timer on server failure as well.
                SdkManager.instance.SendMessageComplete(mGameFriend.mid, SdkManager.LinkMessageType.HEART_SEND);

                if (errorCallback != null)
                    errorCallback(apiErrorType);
            });
        }), new System.Action(() =>
        {
            if (cancelAction != null)
                cancelAction();
        }) });

        // NOTE 보내기버튼 비활성화
        SceneManager.instance.GetToppestLayer().GetComponent<Zenletia.World.RequestItemPopupLayer>().transform.Find("BtnOk").GetComponent<Zenletia.Common.Button>().enable = false;
    }

    /// <summary>
    /// 선물 보내기
    /// </summary>
    /// <param name="mGameFriend"></param>
    /// <param name="msg"></param>
    /// <param name="sendCallback"></param>
    /// <param name="errorCallback"></param>
    /// <param name="cancelAction"></param>
    public void SendGift(Zenletia.Model.GameFriend mGameFriend, string msg, System.Action sendCallback, System.Action<Zenletia.Support.ApiErrorType> errorCallback, System.Action cancelAction)
    {
        // No friendsPower flag is sent for gifts, and the send limit is checked only after the
        // server has accepted the gift.
        SceneManager.instance.ShowLayer("RequestItemPopupLayer", SceneManager.HidePrevLayerType.NONE, new object[] { mGameFriend, msg, new System.Action(() =>
        {
            Hashtable paramTable = new Hashtable();
            paramTable.Add("receiverMid", mGameFriend.mid);

            Zenletia.Support.ApiRequest.SendGift(paramTable).Call((Zenletia.Model.Result result) =>
            {
                // When the limit blocks the link message, the gift is still treated as delivered
                // and the success callback runs without any message.
                if (SdkManager.instance.CanSendMessageFriend(mGameFriend.mid, SdkManager.LinkMessageType.ITEM_SEND))
                {
                    SdkManager.instance.SendMessageComplete(mGameFriend.mid, SdkManager.LinkMessageType.ITEM_SEND);

                    if (mGameFriend != null)
                    {
                        Dictionary<string, string> properties = new Dictionary<string, string>()
                        {
                            {"sender_nick", SdkManager.instance.GetUserNickname()},
                            {"sender_name", SdkManager.instance.GetUserNickname()}
                        };

                        // Here, unlike the heart methods, the success callback waits for the link
                        // message outcome. It runs from the completion delegate or from the error
                        // delegate.
                        SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.ITEM_SEND, mGameFriend.mid, properties, new SdkManager.OnCompleteDelegate(() => {
                            CompleteSendItem(sendCallback, result);
                        }), new SdkManager.ErrorDelegate((string status, string message) => {
                            // A status listed in linkMessageErrorCode reports
                            // BLOCKED_KAKAO_MESSAGE_USER and returns, so sendCallback never runs
                            // for that case. Any other error status still completes the gift.
                            if (SdkManager.instance.linkMessageErrorCode.ContainsKey(status))
                            {
                                if (errorCallback != null)
                                    errorCallback(Zenletia.Support.ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER);
                                return;
                            }
                            // NOTE 실패해도 지급완료
                            CompleteSendItem(sendCallback, result);
                        }));
                    }
                }
                else
                {
                    CompleteSendItem(sendCallback, result);
                }
            }, (Zenletia.Support.ApiErrorType apiErrorType) =>
            {
                // Marks the item-send timer on server failure, even though the success path marks
                // it only when the limit check passes.
                SdkManager.instance.SendMessageComplete(mGameFriend.mid, SdkManager.LinkMessageType.ITEM_SEND);
                if (errorCallback != null)
                    errorCallback(apiErrorType);
            });
        }), new System.Action(() =>
        {
            if (cancelAction != null)
                cancelAction();
        }) });
    }

    /// <summary>
    /// 하트 요청 완료
    /// </summary>
    /// <param name="callbackMethod"></param>
    /// <param name="result"></param>
    private void CompleteRequestHeart(System.Action callbackMethod, Zenletia.Model.Result result)
    {
        // callbackMethod is invoked without a null check, so RequestHeart callers must pass a
        // non-null requestCallback. The result argument is not read.
        callbackMethod(); // 팝업 콜백
    }

    /// <summary>
    /// 하트 보내기 완료
    /// </summary>
    /// <param name="callbackMethod"></param>
    /// <param name="result"></param>
    private void CompleteSendHeart(System.Action callbackMethod, Zenletia.Model.Result result)
    {
        // Same contract as CompleteRequestHeart: sendCallback from SendHeart must be non-null.
        callbackMethod(); // 팝업 콜백
    }

    /// <summary>
    /// 아이템 보내기 완료
    /// </summary>
    /// <param name="callbackMethod"></param>
    /// <param name="result"></param>
    private void CompleteSendItem(System.Action callbackMethod, Zenletia.Model.Result result)
    {
        // Reached from up to three places in SendGift, but each run of the confirm action reaches
        // it once at most.
        callbackMethod();
    }
}
