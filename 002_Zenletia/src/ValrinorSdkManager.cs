/*
 * Adapts the game's SdkManager contract to the Valrinor SDK with Kakao as the login provider. It
 * covers start-up, server and CDN selection, session pause and resume, the user profile, push
 * settings, friend lists and link messages, promotions, coupons and leaderboard lookups. Most
 * entry points first check LineGameManager's guest flag, and for guests they return fixed local
 * values or finish at once without calling the SDK. SDK calls are asynchronous, and their outcome
 * reaches the caller through a completion callback or an error callback that takes a code string
 * and a message. The userId cached by GetUserID feeds the PlayerPrefs keys for the local push flag
 * and for per-friend cooldowns, and it also feeds the leaderboard lookups; the friend lists filled
 * by LoadInvitableFriend and LoadGameFriend are read by the invite and message checks.
 */
using System;
using System.Collections.Generic;
using Zentazo;
using UI;
using UnityEngine;
using Valrinor.SDK;
using Valrinor.SDK.Kakao;
using Zenletia.Support;
using Zenletia.Model;
using Zenletia.Common;

public class ValrinorSdkManager : SdkManager
{
    /// <summary>
    /// Guest push choices are kept only in memory on this instance and start enabled; they are
    /// never written to PlayerPrefs or the SDK, so a new instance starts with both true again.
    /// </summary>
    private bool guestEventPushEnable = true;
    private bool guestNightPushEnable = true;

    public override void InitializeSdk(Action<bool> callback, SdkManager.ErrorDelegate errorCallback)
    {
        // On success the SDK's boolean content goes to callback; on failure errorCallback receives
        // the result code's ToString form and the SDK description.
        NZApplication.Start((NZResult<bool> result) =>
        {
            if (result.isSuccess)
            {
                if (callback != null) callback(result.content);
            }
            else
            {
                if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
            }
        });
    }

    public override void InitGameInfo()
    {
        var infoskShared = NZInfodesk.currentInfodesk;

        this.marketUrl = infoskShared.marketUrl;

        // An empty market URL leaves Constant.MARKET_LINK at whatever value it already held.
        if (!string.IsNullOrEmpty(this.marketUrl))
        {
            Constant.MARKET_LINK = this.marketUrl;
        }

        var option = infoskShared.appOption;
        var reviewServer = NZReview.reviewServerAddress;

        // A non-null review server address puts the app into review mode: the game host comes from
        // that address and the CDN from the "reviewCdnAddr" option. Otherwise the host and CDN
        // come from the "gameServerAddr" and "cdnAddr1" options. appInReview is set in both
        // branches, so a later call can switch it back.
        if (reviewServer != null)
        {
            Constant.GAME_SERVER_HOST = reviewServer;
            AlwaysOnMonoBehaviour<SharedData>.instance.appInReview = true;
            this.SetCDNAddress(option, "reviewCdnAddr");
        }
        else
        {
            Constant.GAME_SERVER_HOST = option.Get("gameServerAddr");
            AlwaysOnMonoBehaviour<SharedData>.instance.appInReview = false;
            this.SetCDNAddress(option, "cdnAddr1");
        }
    }

    private void SetCDNAddress(NZInfodesk.NZInfodeskAppOption appOption, string optionKey)
    {
        // The bundle address always ends in exactly one separator before "AOS/": "cdn/root"
        // becomes "cdn/root/AOS/" and "cdn/root/" also becomes "cdn/root/AOS/". The movie address
        // keeps the raw option value with no suffix.
        this.bundleCdnAddress = appOption.Get(optionKey) + (appOption.Get(optionKey).EndsWith("/") ? "AOS/" : "/AOS/");
        this.movieCdnAddress = appOption.Get(optionKey);
    }

    /// <summary>
    /// Guests return before both the SDK resume and base.Resume, so no base resume logic runs for
    /// them.
    /// </summary>
    public override void Resume()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            return;
        }

        // On an auth or IDP auth failure, confirming the popup clears the user and returns to the
        // Intro scene. On any other failure, confirming calls Resume again, so the prompt repeats
        // until the SDK succeeds or reports an auth failure. Success needs no action.
        NZApplication.Resume((NZResult result) =>
        {
            if (result.isSuccess)
            {
            }
            else if (result.code == NZResult.NZResultCode.AuthFailure || (result.code == NZResult.NZResultCode.IdpAuthFailure))
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "세션이 만료되었어요.\n다시 로그인하세요.", UIWidget.Pivot.Center,
                    () =>
                    {
                        LineGameManager.instance.ClearUser();
                        SceneManager.instance.GoToScene("Intro");
                    }, null);
            }
            else
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "네트워크 연결을 확인해주세요.", UIWidget.Pivot.Center,
                    () =>
                    {
                        this.Resume();
                    }, null);
            }
        });

        // This runs right after the SDK call is started and does not wait for its callback.
        base.Resume();
    }

    public override void Pause()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            return;
        }

        // The pause result is ignored, and unlike Resume no base method is called.
        NZApplication.Pause((NZResult result) =>
        {
        });
    }

    public override void UpdateUserProfile(SdkManager.OnCompleteDelegate callback, SdkManager.ErrorDelegate errorCallback)
    {
        // No guest check is made here, so guests also go to the SDK.
        NZKakaoGameAPI.RequestTalkProfile((NZResult<NZKakaoTalkProfile> result) =>
            {
                // Success needs both the numeric code 200 and isSuccess; a result that has only
                // one of them falls through to the failure branches.
                if (result.code == 200 && result.isSuccess)
                {
                    this.userNickname = result.content.nickname;
                    this.userProfileImgUrl = result.content.thumbnailUrl;

                    if (callback != null) callback();
                }
                else
                {
                    // These three codes still count as completion: the nickname is masked as
                    // "****", the image URL is cleared, and callback runs instead of
                    // errorCallback.
                    if (result.code == 4010 || result.code == -501 || result.code == -777)
                    {
                        this.userNickname = "****";
                        this.userProfileImgUrl = string.Empty;

                        if (callback != null) callback();
                    }
                    else
                    {
                        Zentazo.Logger.LogError("NZKakaoGameAPI.RequestTalkProfile fail");
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
                    }
                }
            });
    }

    public override string GetUserID(SdkManager.UserIdType type)
    {
        // Guests get the device identifier for every id type, and the userId cache is not filled
        // for them.
        if (LineGameManager.instance.GetIsGuest())
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        if (type == SdkManager.UserIdType.VALRINOR_ID)
        {
            // The Valrinor player id is cached on first request. Later calls return the cached value
            // even if the SDK player changes.
            if (string.IsNullOrEmpty(this.userId))
            {
                this.userId = NZLocalPlayer.currentPlayer.playerId;
            }

            return this.userId;
        }

        // Any other id type returns the Kakao profile id converted to a string on each call, with
        // no caching.
        return NZKakaoUserProfile.userProfile.id.ToString();
    }

    public override string GetAccessToken()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            return string.Empty;
        }

        return NZAuth.valrinorAccessToken;
    }

    public override string GetUserNickname()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            return "GUEST";
        }

        // Null is turned into an empty string and stored, so non-guest callers never receive null.
        // The guest path returns "GUEST" and leaves the field unchanged.
        if (string.IsNullOrEmpty(this.userNickname))
        {
            this.userNickname = string.Empty;
        }

        return this.userNickname;
    }

    public override string GetUserProfileImgUrl()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            return string.Empty;
        }

        if (string.IsNullOrEmpty(this.userProfileImgUrl))
        {
            this.userProfileImgUrl = string.Empty;
        }

        return this.userProfileImgUrl;
    }

    public override void SetPushEnable(SdkManager.PushType type, bool enable, System.Action<bool> callback)
    {
        if (type == SdkManager.PushType.LOCAL)
        {
            // The local push flag is a local preference keyed by user id; it never reaches the
            // SDK. It defaults to true in IsPushEnable.
            PlayerPrefs.SetString("localPushEnable" + this.userId, enable.ToString());
            PlayerPrefs.Save();

            if (callback != null) callback(enable);
        }
        else
        {
            // Guests only update the in-memory flags. EVENT sets the event flag, and every other
            // non-LOCAL type sets the night flag. The callback echoes the requested value.
            if (LineGameManager.instance.GetIsGuest())
            {
                if (type == SdkManager.PushType.EVENT)
                {
                    guestEventPushEnable = enable;
                }
                else
                {
                    guestNightPushEnable = enable;
                }

                if (callback != null) callback(enable);
                return;
            }

            // EVENT maps to the SDK's player push option and every other type maps to its night
            // option, the same mapping IsPushEnable uses.
            NZPush.EnablePush((type == SdkManager.PushType.EVENT) ? NZPush.PushOptionPlayer : NZPush.PushOptionNight, enable);

            // The callback receives the state read back from the SDK, not the requested value, so
            // it reports what the SDK actually holds.
            if (callback != null) callback(
                NZPush.IsEnablePush((type == SdkManager.PushType.EVENT) ? NZPush.PushOptionPlayer : NZPush.PushOptionNight));
        }
    }

    public override bool IsPushEnable(SdkManager.PushType type)
    {
        if (type == SdkManager.PushType.LOCAL)
        {
            // With no stored key the default TrueString parses as true; otherwise this parses the
            // "True" or "False" string that SetPushEnable wrote.
            return bool.Parse(PlayerPrefs.GetString("localPushEnable" + this.userId, bool.TrueString));
        }
        else
        {
            if (LineGameManager.instance.GetIsGuest())
            {
                return type == SdkManager.PushType.EVENT ? guestEventPushEnable : guestNightPushEnable;
            }

            return NZPush.IsEnablePush((type == SdkManager.PushType.EVENT) ? NZPush.PushOptionPlayer : NZPush.PushOptionNight);
        }
    }

    public override void SetBlockMessage(bool block, System.Action<bool> callback)
    {
        // The block argument is used only here, where it is echoed for guests; for other users the
        // SDK dialog decides the state.
        if (LineGameManager.instance.GetIsGuest())
        {
            if (callback != null) callback(block);
            return;
        }

        NZKakaoGameAPI.ShowMessageBlockDialog((NZResult<bool> result) =>
            {
                // After a successful dialog the callback gets the blocked flag read fresh from the
                // Kakao profile. If the dialog fails, the callback is never invoked.
                if (result.isSuccess)
                {
                    if (callback != null) callback(this.IsMessageBlocked());
                }
            });
    }

    public override bool IsMessageBlocked()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            // Guests are always reported as message-blocked.
            return true;
        }

        return NZKakaoUserProfile.userProfile.isMsgBlocked;
    }

    public override void Login(SdkManager.OnCompleteDelegate callback, SdkManager.ErrorDelegate errorCallback)
    {
        NZAuth.Login(NZIdpAccount.NZIdpCode.Kakao2, (NZResult result) =>
            {
                // Each failure branch, including the final catch-all, passes the code's ToString
                // form as both the code and the message; the SDK description is not forwarded.
                if (result.isSuccess == false)
                {
                    if (result.code == NZResult.NZResultCode.UserCanceled)
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                    else if (result.code == NZResult.NZResultCode.NotInitialized)
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                    else if (result.code == NZResult.NZResultCode.BadRequest)
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                    else if (result.code == NZResult.NZResultCode.IdpAuthFailure)
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                    else if (result.code == NZResult.NZResultCode.AuthFailure)
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                    else if (result.code == NZResult.NZResultCode.NetworkFailure)
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                    else
                    {
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.code.ToString());
                    }
                }
                else
                {
                    // The player id is only logged here; the userId cache is filled later by
                    // GetUserID.
                    var valrinor_id = NZLocalPlayer.currentPlayer.playerId;
                    Zentazo.Logger.Log(string.Format("Sdk Login() Success => ValrinorId : {0}", valrinor_id));

                    if (callback != null) callback();
                }
            });
    }

    public override void Logout(SdkManager.OnCompleteDelegate callback, SdkManager.ErrorDelegate errorCallback)
    {
        // The SDK failure counter is reset before the guest check, so it is cleared for guests
        // too.
        IntroManager.sdkFailCount = 0;

        if (LineGameManager.instance.GetIsGuest())
        {
            if (callback != null) callback();
            return;
        }

        NZAuth.Logout((NZResult result) =>
            {
                // On failure errorCallback runs first, and then callback also runs, so callers get
                // completion whatever the result.
                if (!result.isSuccess)
                {
                    if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
                }

                if (callback != null) callback();
            });
    }

    public override void Unregist(SdkManager.OnCompleteDelegate callback, SdkManager.ErrorDelegate errorCallback)
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            if (callback != null) callback();
            return;
        }

        NZAuth.RequestUnregister((NZResult result) =>
            {
                // Every unregister result is logged as a warning before it is branched on.
                Zentazo.Logger.LogWarning(result);

                if (result.isSuccess)
                {
                    if (callback != null) callback();
                }
                else
                {
                    if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
                }
            });
    }

    public override void OpenCustomerCenter()
    {
        // Background music is paused before the web view opens and resumed in the web view's
        // callback. The page address is read from the "kakaoCSURL" app option each time.
        AlwaysOnMonoBehaviour<SoundManager>.instance.PauseBGM();

        var infoskShared = NZInfodesk.currentInfodesk;
        var option = infoskShared.appOption;
        var kakaoCSURLKey = "kakaoCSURL";
        var DEFAULT_ADDRESS = option.Get(kakaoCSURLKey);

        NZUtility.ShowInAppWebView(
            DEFAULT_ADDRESS,
            obj =>
            {
                AlwaysOnMonoBehaviour<SoundManager>.instance.ResumeBGM();
            });
    }

    public override void OpenNotice(Action closeAction)
    {
        // closeAction runs whatever the notice view result is.
        NZSupport.ShowNoticeView(
            (NZResult<string> result) =>
            {
                if (closeAction != null) closeAction();
            });
    }

    public override void OpenCoupon()
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            return;
        }

        // Touch input is disabled while the coupon popup is open and re-enabled in its callback
        // whatever the result, so input comes back only when the SDK calls back.
        SceneManager.instance.SetTouchActivate(false);

        NZCoupon.ShowCouponPopup(
            (NZResult result) =>
            {
                SceneManager.instance.SetTouchActivate(true);

                // On success the server is told to check for a new post, and a localized success
                // popup is shown. A failure shows nothing extra.
                if (result.isSuccess)
                {
                    ApiRequest.SendNoticeNewPostExist().Call();
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, I2.Loc.ScriptLocalization.Get("Text.Coupon.Success"), UIWidget.Pivot.Center);
                }

            });
    }

    public override void CheckEndingPromotion(System.Action<bool> existPromotion)
    {
        if (LineGameManager.instance.GetIsGuest())
        {
            if (existPromotion != null)
                existPromotion(false);
            return;
        }

        NZPromotion.LoadEndingPromotion(
            delegate(NZResult<NZPromotion> res)
            {
                // A promotion exists only when the load succeeds and returns non-null content; a
                // failed load counts the same as having none.
                if (res.isSuccess && res.content != null)
                {
                    if (existPromotion != null)
                        existPromotion(true);
                    
                }
                else
                {
                    if (existPromotion != null)
                        existPromotion(false);
                }
            });
    }

    public override void OpenPromotion(bool ending, Action closeAction)
    {
        // No guest check is made here, and closeAction runs whatever the popup result is.
        if (ending == true)
        {
            NZPromotionUI.ShowEndingPromotionPopups(
                (NZResult<string> result) =>
                {
                    if (closeAction != null) closeAction();
                });
        }
        else
        {
            NZPromotionUI.ShowStartingPromotionPopups(
                (NZResult<string> result) =>
                {
                    if (closeAction != null) closeAction();
                });
        }
    }

    public override void LoadInvitableFriend(SdkManager.OnCompleteDelegate callback, SdkManager.ErrorDelegate errorCallback)
    {
        // For guests the invitable list is left as it was and callback runs at once.
        if (LineGameManager.instance.GetIsGuest())
        {
            if (callback != null) callback();
            return;
        }

        NZKakaoGameAPI.RequestRecommendedInvitableFriends(
            0,
            2000,
            (NZResult result, NZKakaoFriendsResponse friendResponse) =>
            {
                // The list is cleared before the result is checked, so a failed request leaves it
                // empty rather than stale.
                invitableFriends.Clear();

                if (result.isSuccess)
                {
                    if (friendResponse != null && friendResponse.friendInfos != null)
                    {
                        for (int i = 0; i < friendResponse.friendInfos.Count; i++)
                            invitableFriends.Add(new ValrinorFriend(friendResponse.friendInfos[i], false) as SdkFriend);
                    }

                    if (callback != null) callback();
                }
                else
                {
                    Zentazo.Logger.LogError(string.Format("{0} : Enter result.isSuccess False", result.code));

                    // For -501 and -777 the only difference from other failures is the extra "Not
                    // KakaoTalk user" log line; errorCallback receives the same code and
                    // description.
                    if (result.code == -501 || result.code == -777)
                    {
                        Zentazo.Logger.LogError(string.Format("Not KakaoTalk user // Code({0}) : {1}", result.code, result.description));
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
                        return;
                    }

                    if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
                }
            });
    }

    public override void LoadGameFriend(SdkManager.OnCompleteDelegate callback, SdkManager.ErrorDelegate errorCallback)
    {
        // There is no guest check here, unlike LoadInvitableFriend.
        NZKakaoGameAPI.RequestRegisteredFriends(0, 1000, (NZResult result, NZKakaoFriendsResponse friendResponse) =>
            {
                // sdkFriends is cleared first and refilled keyed by each friend's playerId;
                // SendLinkMessage and CanSendMessageFriend look friends up by that key.
                sdkFriends.Clear();

                if (result.isSuccess)
                {
                    if (friendResponse != null && friendResponse.friendInfos != null)
                    {
                        for (int i = 0; i < friendResponse.friendInfos.Count; i++)
                            this.sdkFriends.Add(friendResponse.friendInfos[i].playerId, new ValrinorFriend(friendResponse.friendInfos[i], true) as SdkFriend);
                    }

                    if (callback != null) callback();
                }
                else
                {
                    Zentazo.Logger.LogError(string.Format("{0} : Enter result.isSuccess False", result.code));

                    if (result.code == -501 || result.code == -777)
                    {
                        Zentazo.Logger.LogError(string.Format("Not KakaoTalk user // Code({0}) : {1}", result.code, result.description));
                        if (errorCallback != null) errorCallback(result.code.ToString(), result.description);

                        return;
                    }

                    if (errorCallback != null) errorCallback(result.code.ToString(), result.description);
                }
            });
    }

    public override bool CanInviteFriend(string uuid)
    {
        // Invites are refused for friends not in the invitable list or not on a supported device.
        SdkFriend friend =  SdkManager.instance.GetInvitableFriend(uuid);

        if(friend == null || !friend.supportedDevice)
            return false;


        long lastTime = 0;
        string key = FriendPrefKey(uuid, SdkManager.LinkMessageType.INVITE);
        // A missing key yields "0", and since 0 plus the window is far below any current
        // timestamp, the invite is allowed. A stored value that fails to parse also allows it.
        string val = PlayerPrefs.GetString(key, "0");

        if (long.TryParse(val, out lastTime))
        {
            long currentTime = ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now);
            // The window is 2678400000 ms from the last recorded invite. For example, an invite
            // recorded at 1,000,000,000,000 blocks further invites until the current timestamp
            // reaches 1,002,678,400,000.
            if (lastTime + 2678400000L > currentTime)
                return false;
        }
        return true;
    }

    public override bool CanSendMessageFriend(string gameId, SdkManager.LinkMessageType type)
    {
        SdkFriend friend = SdkManager.instance.GetGameSdkFriend(gameId);

        // Unknown friends and friends whose messages are blocked are refused before any cooldown
        // check.
        if (friend == null || friend.messageBlocked)
            return false;

        long lastTime = 0;
        string key = FriendPrefKey(gameId, type);

        int millTime = 0;
        // Types not listed, INVITE among them, keep a 0 ms window, so only a stored timestamp
        // later than now blocks them.
        switch (type)
        {
            case LinkMessageType.HEART_REQUEST:
                millTime = 86400000; // 24H
                break;
            case LinkMessageType.HEART_SEND:
                millTime = 86400000; // 24H
                break;
            case LinkMessageType.ITEM_SEND:
                millTime = 86400000; // 24H
                break;
            case LinkMessageType.RANK_UP:
                millTime = 59000;
                break;
            case LinkMessageType.STAGE_CATCHUP:
                millTime = 59000;
                break;
            default:
                break;
        }

        string val = PlayerPrefs.GetString(key, "0");

        if (long.TryParse(val, out lastTime))
        {
            long currentTime = ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now);
            // Example: a HEART_SEND recorded at T and checked at T + 3,600,000 gives T +
            // 86,400,000 > T + 3,600,000, so it is refused. A RANK_UP recorded at T is allowed
            // again from T + 59,000.
            if (lastTime + millTime > currentTime)
                return false;
        }
        return true;
    }

    public override void SendLinkMessage(SdkManager.LinkMessageType requestType, string receiverId, Dictionary<string, string> metaInfo,
        SdkManager.OnCompleteDelegate complete,
        SdkManager.ErrorDelegate error)
    {
        NZKakaoFriendInfo friendInfo = null;
        // Invites look the receiver up in the invitable list, while every other type looks it up
        // in sdkFriends by game id; a miss leaves friendInfo null.
        if (requestType == SdkManager.LinkMessageType.INVITE)
        {
            SdkFriend friend = GetInvitableFriend(receiverId);
            if (friend != null)
                friendInfo = friend.GetInfo<NZKakaoFriendInfo>();
        }
        else
        {
            SdkFriend friend = null;
            if (this.sdkFriends.TryGetValue(receiverId, out friend))
                friendInfo = friend.GetInfo<NZKakaoFriendInfo>();
        }

        if (friendInfo != null)
        {
            if (requestType == SdkManager.LinkMessageType.INVITE)
            {
                // The message type is sent as its enum integer converted to a string. On failure
                // an invite reports the mapped text straight to error, with no popup.
                NZKakaoGameAPI.RequestSendRecommendedInviteMessage(friendInfo, ((int)requestType).ToString(), metaInfo, (NZResult result, bool success) =>
                    {
                        if (success)
                        {
                            if (complete != null) complete();
                        }
                        else
                        {
                            string errorMsg = string.Format("{0}\n{1}", result.code, result.description);

                            // -530 maps to a fixed linkMessageErrorCode entry; any other code with
                            // an entry uses that text, and anything else falls back to
                            // "code\ndescription".
                            if (result.code == -530)
                            {
                                if (requestType == SdkManager.LinkMessageType.HEART_SEND || requestType == SdkManager.LinkMessageType.HEART_REQUEST || requestType == SdkManager.LinkMessageType.ITEM_SEND)
                                {
                                    errorMsg = linkMessageErrorCode["-530_with_reward"];
                                }
                                else
                                {
                                    errorMsg = linkMessageErrorCode["-530_invite"];
                                }
                            }
                            else if (linkMessageErrorCode.ContainsKey(result.code.ToString()))
                            {
                                errorMsg = linkMessageErrorCode[result.code.ToString()];
                            }

                            if (error != null) error(result.code.ToString(), errorMsg);
                        }
                    });
            }
            else
            {
                // Sending a message does not record a cooldown; the timestamp is written only by
                // SendMessageComplete.
                NZKakaoGameAPI.RequestSendGameMessage(friendInfo, ((int)requestType).ToString(), metaInfo, (NZResult result, bool success) =>
                        {

                            if (success)
                            {
                                if (complete != null) complete();
                            }
                            else
                            {
                                string errorMsg = string.Format("{0}\n{1}", result.code, result.description);

                                if (result.code == -530)
                                {
                                    if (requestType == SdkManager.LinkMessageType.HEART_SEND || requestType == SdkManager.LinkMessageType.HEART_REQUEST || requestType == SdkManager.LinkMessageType.ITEM_SEND)
                                    {
                                        errorMsg = linkMessageErrorCode["-530_with_reward"];
                                    }
                                    else
                                    {
                                        errorMsg = linkMessageErrorCode["-530_default"];
                                    }
                                }
                                else if (linkMessageErrorCode.ContainsKey(result.code.ToString()))
                                {
                                    errorMsg = linkMessageErrorCode[result.code.ToString()];
                                }

                                // For game messages the mapped text goes to the popup, and error
                                // runs only when that window is activated from back, getting the
                                // raw SDK description rather than the mapped text.
                                WindowBase window = SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, errorMsg, UIWidget.Pivot.Center);
                                window.OnActivatedFromBack = () =>
                                    {
                                        if (error != null) error(result.code.ToString(), result.description);
                                    };
                            }
                        });
            }
        }
        else
        {
            // With no friend info the SDK is never called, and error gets the fixed code "-2222".
            if (error != null) error("-2222", "No friend Info");
        }

           
    }

    public override void SendMessageComplete(string gameId, SdkManager.LinkMessageType type)
    {
        string key = FriendPrefKey(gameId, type);
        // This writes the timestamp read by CanSendMessageFriend under the same key. Unlike
        // SetPushEnable, it does not call PlayerPrefs.Save.
        PlayerPrefs.SetString(key, ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now).ToString());
    }

    protected override string FriendPrefKey(string gameId, SdkManager.LinkMessageType type)
    {
        // The key is "{userId}_{gameId}" plus a per-type suffix. For example, user "p1", friend
        // "f9" and HEART_SEND give "p1_f9_HS". Because the user id comes from GetUserID, guests
        // get keys based on the device identifier.
        string key = string.Format("{0}_{1}", SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID), gameId);

        switch (type)
        {
            case SdkManager.LinkMessageType.INVITE:
                key += "_IV";
                break;
            case SdkManager.LinkMessageType.HEART_REQUEST:
                key += "_HR";
                break;
            case SdkManager.LinkMessageType.HEART_SEND:
                key += "_HS";
                break;
            case SdkManager.LinkMessageType.ITEM_SEND:
                key += "_IS";
                break;
            case SdkManager.LinkMessageType.RANK_UP:
                key += "_RU";
                break;
            case SdkManager.LinkMessageType.STAGE_CATCHUP:
                key += "_SC";
                break;
            // A type with no case gets no suffix, so all such types share one key per friend.
            default:
                break;
        }

        return key;
    }

    public override void InviteFriendComplete(string uuid)
    {
        string key = FriendPrefKey(uuid, SdkManager.LinkMessageType.INVITE);
        // This writes the same INVITE key that CanInviteFriend reads, which starts that friend's
        // invite window.
        PlayerPrefs.SetString(key, ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now).ToString());
    }

    public override int GetMyLeaderboardScore(string leaderboardId)
    {
        int teamScore = 0;
        // A score of 0 is returned when userId is unset, the leaderboard is not loaded, or the
        // user has no entry matched by mid; that cannot be told apart from a real score of 0.
        if(!string.IsNullOrEmpty(this.userId) && this.leaderboards.ContainsKey(leaderboardId) 
            && this.leaderboards[leaderboardId].rankInfoes.Exists(m => m.mid == this.userId))
        {
            teamScore = this.leaderboards[leaderboardId].rankInfoes.Find(m => m.mid == this.userId).score;
        }
        return teamScore;
    }

    public override int GetMyLeaderboardRank(string leaderboardId)
    {
        int result = 0;
        // This uses the same lookup as GetMyLeaderboardScore, so 0 also stands for "no rank
        // found".
        if(!string.IsNullOrEmpty(this.userId) && this.leaderboards.ContainsKey(leaderboardId) 
            && this.leaderboards[leaderboardId].rankInfoes.Exists(m => m.mid == this.userId))
        {
            result = this.leaderboards[leaderboardId].rankInfoes.Find(m => m.mid == this.userId).rank;
        }
        return result;
    }

    public override void OpenWebView(string url, System.Action callback)
    {
        // The callback runs whatever the web view's result is.
        NZUtility.ShowInAppWebView(url,
            (NZResult<string> r) =>
            {
                if (callback != null)
                    callback();
            }
        );
    }
}
