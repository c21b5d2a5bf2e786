using System;
using System.Collections.Generic;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// KakaoTalk game calls: the player's talk profile, friend lists and game messages.
    /// </summary>
    public class NZKakaoGameAPI
    {
        public static void RequestTalkProfile(Action<NZResult<NZKakaoTalkProfile>> callback)
        {
            InterfaceBroker.Request(
                uri: "Valrinor://KakaoGameAPI.requestTalkProfile",
                request: () => null,
                parser: (int code, string description, Dictionary<string, object> contents) =>
                {
                    var profile = InterfaceBroker.Content<Dictionary<string, object>>(contents, "talkProfile");
                    return (code == NZResult.NZResultCode.Success && profile != null) ? new NZKakaoTalkProfile(profile) : null;
                },
                callback: callback);
        }

        /// <summary>
        /// Friends who play the game, from offset, at most limit of them.
        /// </summary>
        public static void RequestRegisteredFriends(int offset, int limit, Action<NZResult, NZKakaoFriendsResponse> callback)
        {
            RequestFriends("Valrinor://KakaoGameAPI.requestRegisteredFriends", offset, limit, callback);
        }

        /// <summary>
        /// Friends the player may invite, from offset, at most limit of them.
        /// </summary>
        public static void RequestRecommendedInvitableFriends(int offset, int limit, Action<NZResult, NZKakaoFriendsResponse> callback)
        {
            RequestFriends("Valrinor://KakaoGameAPI.requestRecommendedInvitableFriends", offset, limit, callback);
        }

        /// <summary>
        /// Sends a game message of template templateId to a friend who plays the game; the
        /// callback's bool tells whether it was sent.
        /// </summary>
        public static void RequestSendGameMessage(NZKakaoFriendInfo friendInfo, string templateId, Dictionary<string, string> args, Action<NZResult, bool> callback)
        {
            SendMessage("Valrinor://KakaoGameAPI.requestSendGameMessage", friendInfo, templateId, args, callback);
        }

        /// <summary>
        /// Sends an invitation of template templateId to a recommended friend; the callback's bool
        /// tells whether it was sent.
        /// </summary>
        public static void RequestSendRecommendedInviteMessage(NZKakaoFriendInfo friendInfo, string templateId, Dictionary<string, string> args, Action<NZResult, bool> callback)
        {
            SendMessage("Valrinor://KakaoGameAPI.requestSendRecommendedInviteMessage", friendInfo, templateId, args, callback);
        }

        /// <summary>
        /// Shows the dialog where the player blocks or allows game messages; the content is the
        /// player's blocked state after it.
        /// </summary>
        public static void ShowMessageBlockDialog(Action<NZResult<bool>> callback)
        {
            InterfaceBroker.Request(
                uri: "Valrinor://KakaoGameAPI.showMessageBlockDialog",
                request: () => null,
                parser: (int code, string description, Dictionary<string, object> contents) =>
                    InterfaceBroker.Content<bool>(contents, "msgBlocked"),
                callback: callback);
        }

        private static void RequestFriends(string uri, int offset, int limit, Action<NZResult, NZKakaoFriendsResponse> callback)
        {
            InterfaceBroker.Request(
                uri: uri,
                request: () => new Dictionary<string, object> { { "offset", offset }, { "limit", limit } },
                parser: (int code, string description, Dictionary<string, object> contents) =>
                    code == NZResult.NZResultCode.Success ? new NZKakaoFriendsResponse(contents) : null,
                callback: result => callback(result, result.content));
        }

        private static void SendMessage(string uri, NZKakaoFriendInfo friendInfo, string templateId, Dictionary<string, string> args, Action<NZResult, bool> callback)
        {
            InterfaceBroker.Request(
                uri: uri,
                request: () => new Dictionary<string, object> {
                    { "friendInfo", friendInfo.dictionary },
                    { "templateId", templateId },
                    { "args", args }
                },
                parser: (int code, string description, Dictionary<string, object> contents) =>
                    code == NZResult.NZResultCode.Success,
                callback: result => callback(result, result.content));
        }
    }
}
