/*
 * Exposes a string-keyed dictionary about an invitation sender as read-only typed properties. Each
 * getter looks up one static key in the dictionary held by the NZObject base. It passes null as
 * the fallback for string fields and -1 for numeric ones, so callers should check for those
 * values.
 */
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// 초대를 보낸 사용자 정보
    /// </summary>
    public sealed class NZKakaoInvitationSender : NZObject<string, object>
    {
        private static readonly string keyPlayerId = "playerId";
        private static readonly string keyEventId = "eventId";
        private static readonly string keyInvitationUrl = "invitationUrl";
        private static readonly string keyUserId = "userId";
        private static readonly string keyProfileImageUrl = "profileImageUrl";
        private static readonly string keyNickname = "nickname";
        private static readonly string keyTotalReceiversCount = "totalReceiversCount";

        /// <summary>
        /// Internal, so only this assembly creates senders. The dictionary goes straight to the
        /// base, with no key check here.
        /// </summary>
        internal NZKakaoInvitationSender(Dictionary<string, object> dic) : base(dic)
        {
        }

        public string playerId
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyPlayerId, null);
            }
        }

        public long userId
        {
            get
            {
                // The (long) cast gives the fallback the property's type, so the generic lookup is
                // resolved for long rather than int.
                return this.GetValueOrDefault(keyUserId, (long)-1);
            }
        }

        public string invitationUrl
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyInvitationUrl, null);
            }
        }

        public long eventId
        {
            get
            {
                // Read as long here, while NZKakaoInvitationEvent.id reads its own key as int.
                return this.GetValueOrDefault(keyEventId, (long)-1);
            }
        }

        public string profileImageUrl
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyProfileImageUrl, null);
            }
        }

        public string nickname
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyNickname, null);
            }
        }

        public int totalReceiversCount
        {
            get
            {
                // Uses an int fallback of -1, unlike the long identifiers above.
                return this.GetValueOrDefault(keyTotalReceiversCount, -1);
            }
        }
    }
}
