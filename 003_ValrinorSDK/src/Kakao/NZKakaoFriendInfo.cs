using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// A KakaoTalk friend of the player, as the friend lists give it.
    /// </summary>
    public sealed class NZKakaoFriendInfo : NZObject<string, object>
    {
        internal NZKakaoFriendInfo(Dictionary<string, object> dic) : base(dic)
        {
        }

        /// <summary>
        /// Kakao member number; -1 when missing.
        /// </summary>
        public long id
        {
            get { return this.GetValueOrDefault("id", (long)-1); }
        }

        public string uuid
        {
            get { return this.GetValueOrDefault<string, string>("uuid", null); }
        }

        /// <summary>
        /// The friend's player id in the game; null for a friend who does not play it.
        /// </summary>
        public string playerId
        {
            get { return this.GetValueOrDefault<string, string>("playerId", null); }
        }

        public string profileNickname
        {
            get { return this.GetValueOrDefault<string, string>("profileNickname", null); }
        }

        public string profileThumbnailImage
        {
            get { return this.GetValueOrDefault<string, string>("profileThumbnailImage", null); }
        }

        /// <summary>
        /// Whether the friend accepts game messages; false when missing.
        /// </summary>
        public bool isAllowMsg
        {
            get { return this.GetValueOrDefault("isAllowMsg", false); }
        }

        /// <summary>
        /// The OS the friend runs KakaoTalk on ("android", "ios", …).
        /// </summary>
        public string talkOs
        {
            get { return this.GetValueOrDefault<string, string>("talkOs", null); }
        }
    }
}
