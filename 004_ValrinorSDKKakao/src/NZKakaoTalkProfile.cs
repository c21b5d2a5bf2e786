/*
 * Offers a KakaoTalk profile, held as a string-keyed dictionary in the NZObject base, through four
 * read-only string properties. Each getter looks up its static key with null as the fallback, so
 * null is the value to expect when the lookup falls back.
 */
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// 카카오톡 프로필
    /// </summary>
    public sealed class NZKakaoTalkProfile : NZObject<string, object>
    {
        private static readonly string keyNickname = "nickname";
        private static readonly string keyProfileImageUrl = "profileImageUrl";
        private static readonly string keyThumbnailUrl = "thumbnailUrl";
        private static readonly string keyCountryISO = "countryISO";

        /// <summary>
        /// Internal, so only this assembly builds profiles. No keys are checked when the dictionary
        /// is wrapped.
        /// </summary>
        internal NZKakaoTalkProfile(Dictionary<string, object> dic) : base(dic)
        {
        }

        /// <summary>
        /// 카카오톡 닉네임
        /// </summary>
        public string nickname
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyNickname, null);
            }
        }

        /// <summary>
        /// 카카오톡 프로파일 이미지 URL
        /// </summary>
        public string profileImageUrl
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyProfileImageUrl, null);
            }
        }

        /// <summary>
        /// 카카오톡 썸네일 이미지 URL
        /// </summary>
        public string thumbnailUrl
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyThumbnailUrl, null);
            }
        }

        /// <summary>
        /// 카카오톡에 설정된 가입 국가 ISO 코드
        /// </summary>
        public string countryISO
        {
            get
            {
                // The code is returned as the stored string, with no case or format check against
                // ISO values.
                return this.GetValueOrDefault<string, string>(keyCountryISO, null);
            }
        }
    }
}
