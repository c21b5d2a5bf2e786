using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// 카카오톡 초대(친구초대, 앱초대 모두 포함) 이벤트 정보
    /// </summary>
    public class NZKakaoInvitationEvent : NZObject<string, object>
    {
        /// <summary>
        /// These key strings must match the field names the native layer writes into the
        /// dictionary; a renamed key silently yields the default below.
        /// </summary>
        private static readonly string keyId = "id";
        private static readonly string keyEnabled = "enabled";
        private static readonly string keyStartsAt = "startsAt";
        private static readonly string keyEndsAt = "endsAt";
        private static readonly string keyMaxSenderRewardsCount = "maxSenderRewardsCount";
        private static readonly string keySenderReward = "senderReward";
        private static readonly string keyReceiverReward = "receiverReward";
        private static readonly string keyInvitationUrl = "invitationUrl";
        private static readonly string keyTotalReceiversCount = "totalReceiversCount";

        /// <summary>
        /// Internal so only the SDK builds events from native response data; the dictionary is kept
        /// by the base object and read lazily by each property.
        /// </summary>
        internal NZKakaoInvitationEvent(Dictionary<string, object> dic) : base(dic)
        {
        }

        /// <summary>
        /// 이벤트 아이디
        /// </summary>
        public int id
        {
            get
            {
                // -1 marks a missing id, so callers can tell "no event" from a real id.
                return this.GetValueOrDefault(keyId, -1);
            }
        }

        /// <summary>
        /// 현재 진행 중인지 여부
        /// </summary>
        public bool enabled
        {
            get
            {
                return this.GetValueOrDefault(keyEnabled, false);
            }
        }

        /// <summary>
        /// 이벤트 시작 시간
        /// </summary>
        public string startsAt
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyStartsAt, null);
            }
        }

        /// <summary>
        /// 이벤트 종료 시간
        /// </summary>
        public string endsAt
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyEndsAt, null);
            }
        }

        /// <summary>
        /// 보낸 사람에게 보상이 지급될 수 있는 횟수
        /// </summary>
        public int maxSenderRewardsCount
        {
            get
            {
                // -1 means the field was absent; 0 is a real value and, per the doc comment, comes
                // with no invitationUrl.
                return this.GetValueOrDefault(keyMaxSenderRewardsCount, -1);
            }
        }

        /// <summary>
        /// 보낸 사람에게 지급되는 보상
        /// </summary>
        public string senderReward
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keySenderReward, null);
            }
        }

        /// <summary>
        /// 받은 사람에게 지급되는 보상 (게임에서 주는 보상이 끝나고 이 보상이 지급됨)
        /// </summary>
        public string receiverReward
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyReceiverReward, null);
            }
        }

        /// <summary>
        /// invitation URL을 만들 때 사용할 이벤트 URL (maxSenderRewardsCount가 0일 때는 URL이 없음)
        /// </summary>
        public string invitationUrl
        {
            get
            {
                // Null when the key is missing, which the doc comment ties to
                // maxSenderRewardsCount being 0; check for null before building an invitation
                // link.
                return this.GetValueOrDefault<string, string>(keyInvitationUrl, null);
            }
        }


        /// <summary>
        /// 초대받은 친구 중 이미 초대 이벤트를 플레이한 사람의 수
        /// </summary>
        public int totalReceiversCount
        {
            get
            {
                // -1 when absent, so a sum over events must skip negative values.
                return this.GetValueOrDefault(keyTotalReceiversCount, -1);
            }
        }
    }
}
