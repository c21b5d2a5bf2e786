/*
 * Presents one invitation or referral record, kept in a string-keyed dictionary, through read-only
 * properties. Every getter passes one static key to the GetValueOrDefault lookup on the NZObject
 * base. The fallback is null for strings and -1 for userId. Reward states and timestamps come back
 * as the raw strings in the dictionary, with no parsing.
 */
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// 초대/피추천 상태
    /// </summary>
    public sealed class NZKakaoInvitationState : NZObject<string, object>
    {
        private static readonly string keyPlayerId = "playerId";
        private static readonly string keyUserId = "userId";
        private static readonly string keySenderReward = "senderReward";
        private static readonly string keySenderRewardState = "senderRewardState";
        private static readonly string keyReceiverReward = "receiverReward";
        /// <summary>
        /// Holds the receiverRewardState key. The field name stands as written, and only the
        /// receiverRewardState getter below reads it.
        /// </summary>
        private static readonly string keyReceiverRewareState = "receiverRewardState";
        private static readonly string keyCreatedAt = "createdAt";

        /// <summary>
        /// Internal constructor. The dictionary is passed straight to the base without checking
        /// which keys it holds.
        /// </summary>
        internal NZKakaoInvitationState(Dictionary<string, object> dic) : base(dic)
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
                return this.GetValueOrDefault(keyUserId, (long)-1);
            }
        }

        public string senderReward
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keySenderReward, null);
            }
        }
        /// <summary>
        /// 
        /// NOTREADY
        /// RESERVED
        /// FULFILLED
        /// FAILED
        /// EXPIRED
        /// </summary>
        public string senderRewardState
        {
            get
            {
                // The states listed above are not checked here, and any other string passes
                // through unchanged. Compare against those names rather than assume an enum.
                return this.GetValueOrDefault<string, string>(keySenderRewardState, null);
            }
        }

        public string receiverReward
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyReceiverReward, null);
            }
        }

        /// <summary>
        /// 
        /// NOTREADY
        /// RESERVED
        /// FULFILLED
        /// FAILED
        /// EXPIRED
        /// </summary>
        public string receiverRewardState
        {
            get
            {
                return this.GetValueOrDefault<string, string>(keyReceiverRewareState, null);
            }
        }

        /// <summary>
        /// 피추천 시각
        /// </summary>
        public string createdAt
        {
            get
            {
                // Returned as the stored string, with no date parsing or time zone handling in
                // this getter.
                return this.GetValueOrDefault<string, string>(keyCreatedAt, null);
            }
        }
    }
}
