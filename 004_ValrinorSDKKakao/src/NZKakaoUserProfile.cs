using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.Internal;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// 카카오톡 사용자 프로파일
    /// </summary>
    public sealed class NZKakaoUserProfile : NZObject<string, object>
    {
        /// <summary>
        /// Keys must match the fields of the native "userProfile" object.
        /// </summary>
        private static readonly string keyId = "id";
        private static readonly string keyUuid = "uuid";
        private static readonly string keyServiceUserId = "serviceUserId";
        private static readonly string keyNickname = "nickname";
        private static readonly string keyProfileImagePath = "profileImagePath";
        private static readonly string keyThumbnailImagePath = "thumbnailImagePath";
        private static readonly string keyRemainingInviteCount = "remainingInviteCount";
        private static readonly string keyRemainingGroupMsgCount = "remainingGroupMsgCount";
        private static readonly string keyProperties = "properties";
        private static readonly string keyMsgBlocked = "msgBlocked";
        private static readonly string keyAccessToken = "accessToken";

        /// <summary>
        /// Built only by the SDK, for example in the userProfile getter below.
        /// </summary>
        internal NZKakaoUserProfile(Dictionary<string, object> dic) : base(dic)
        { 
        }

        /// <summary>
        /// 카카오 회원번호
        /// </summary>
        public long id
        {
            get
            {
                // -1 when the member number is missing.
                return this.GetValueOrDefault(keyId, (long)-1);
            }
        }

        /// <summary>
        /// 카카오계정(이메일) 혹은 카카오톡으로 가입하지 않은 계정의 경우 발급되는 고유한 값
        /// </summary>
        public string uuid
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyUuid, null);
            }
        }

        /// <summary>
        /// 카카오 서비스에 할당된 고유한 친구별 유저 번호
        /// </summary>
        public long serviceUserId
        {
            get
            {
                // -1 when absent; this is separate from id.
                return this.GetValueOrDefault(keyServiceUserId, (long)-1);
            }
        }

        /// <summary>
        /// 닉네임
        /// </summary>
        public string nickname
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyNickname, null);
            }
        }

        /// <summary>
        /// 프로필 이미지 URL
        /// </summary>
        public string profileImagePath
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyProfileImagePath, null);
            }
        }

        /// <summary>
        /// 썸네일 이미지 URL
        /// </summary>
        public string thumbnailImagePath
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyThumbnailImagePath, null);
            }
        }

        /// <summary>
        /// 오늘 친구 초대를 몇 번 더 할 수 있는지를 알려줌
		/// &gt; 기준시간은 (KST, UTC+09:00) 입니다.
        /// 일반적인 경우엔 0~5 의 값을 가짐
        /// </summary>
        public int remainingInviteCount
        {
            get
            {
                // Defaults to 0, so a missing field reads as "no invites left" and cannot be told
                // apart from a real 0.
                return this.GetValueOrDefault(keyRemainingInviteCount, 0);
            }
        }

        /// <summary>
        /// 초대 메시지를 몇 번 더 보낼 수 있는지를 알려줌
        /// 일반적인 경우 0~30 의 값
        /// </summary>
        public int remainingGroupMsgCount
        {
            get
            {
                // Defaults to 0 when missing, the same as a real exhausted count.
                return this.GetValueOrDefault(keyRemainingGroupMsgCount, 0);
            }
        }

        /// <summary>
        ///  카카오톡 게임하기 API에서 user properties를 설정하거나 수정한 경우 해당 user properties 반환
        /// </summary>
        public Dictionary<string, string> properties
        {
            get
            {
                // The native value must already be a Dictionary<string, string>; null when absent.
                return this.GetValueOrDefault<string, Dictionary<string, string>>(keyProperties, null);
            }
        }

        /// <summary>
        /// 카카오톡 메시지 수신차단 여부
        /// application 이 설정한 메시지 수신 차단 설정(정책 혹은 사용자에 의한 차단 등)
        /// 메시지 수신이 차단되어 있으면 친구 초대가 불가능 함.
        /// true 일 경우 초대하기 API와 친구 API가 리턴하는 result 가 MSG_BLOCKED 을 리턴함.
        /// </summary>
        public bool isMsgBlocked
        {
            get
            {
                // Defaults to false, so a missing field is treated as not blocked.
                return this.GetValueOrDefault(keyMsgBlocked, false);
            }
        }

        /// <summary>
        /// 카카오 서버와 통신을 하기 위해 사용하는 사용자 인증 토큰
        /// </summary>
        public string accessToken
        {
            get
            {
                // Unlike the other strings, this defaults to an empty string, so check for
                // emptiness rather than null.
                return this.GetValueOrDefault(keyAccessToken, "");
            }
        }

        /// <summary>
        /// 카카오톡에 연결된 유저 프로파일 반환
        /// </summary>
        public static NZKakaoUserProfile userProfile
        {
            // Each read makes a blocking native round trip; cache the result rather than reading
            // it repeatedly.
            get
            {
                using (new Logger())
                {
                    string subScheme = "Valrinor://KakaoUserProfile.getUserProfile";
                    Func<Dictionary<string, object>> fromData = () =>
                    {
                        return new Dictionary<string, object>();
                    };
                    Func<int,string,Dictionary<string,object>,NZKakaoUserProfile> onResponse = (code, description, contents) =>
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return new NZKakaoUserProfile((Dictionary<string,object>)contents["userProfile"]);

                        return null;
                    };
                    // .content drops the result code, so failure only shows up as null.
                    return InterfaceBroker.Request(subScheme, fromData, onResponse).Acquire().content;
                }
            }
        }

        /// <summary>
        /// 성인인증 데이터 확보.
        /// </summary>
        [Obsolete("This API is deprecated since 2.8.0, use NZKakaoAgeAuthManager::CI instead.")]
        public static string CI
        {
            get
            {
                using (new Logger())
                {
                    string subScheme = "Valrinor://KakaoUserProfile.getCI";
                    Func<Dictionary<string, object>> fromData = () =>
                    {
                        return new Dictionary<string, object>();
                    };
                    Func<int,string,Dictionary<string,object>,string> onResponse = (code, description, contents) =>
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return (string)contents["ci"];

                        return null;
                    };
                    // Returns null on failure, and the error code is discarded.
                    return InterfaceBroker.Request<string>(subScheme, fromData, onResponse).Acquire().content;
                }
            }
        }

        /// <summary>
        /// 성인인증 일자 확보.
        /// </summary>
        [Obsolete("This API is deprecated since 2.8.0, use NZKakaoAgeAuthManager::authenticatedAt instead.")]
        public static string authenticatedAt
        {
            get
            {
                using (new Logger())
                {
                    string subScheme = "Valrinor://KakaoUserProfile.getAuthenticatedAt";
                    Func<Dictionary<string, object>> fromData = () =>
                    {
                        return new Dictionary<string, object>();
                    };
                    Func<int,string,Dictionary<string,object>,string> onResponse = (code, description, contents) =>
                    {
                        if (code == NZResult.NZResultCode.Success)
                            return (string)contents["authenticatedAt"];

                        return null;
                    };
                    // Blocking round trip; returns null on failure.
                    return InterfaceBroker.Request<string>(subScheme, fromData, onResponse).Acquire().content;
                }
            }
        }
    }
}
