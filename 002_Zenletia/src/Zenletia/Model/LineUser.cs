/*
 * Represents a user profile whose picture URL is looked up through SdkManager on every read, not
 * only taken from stored data. FromMID builds an instance from an SDK friend record. The
 * pictureUrl getter tries that record first, then the current user's own image. It falls back to
 * the stored value only when showProfile is set.
 */
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Model
{
    public class LineUser
    {
        /// <summary>
        /// Gates whether the stored _pictureUrl is returned for users who are neither SDK friends
        /// nor the current user; false by default, so such users get null.
        /// </summary>
        public bool showProfile = false;

        private string _pictureUrl;
        private string _displayName;

        public LineUser() {	}

        /// <summary>
        /// MID(Member ID)
        /// </summary>
        public string mid	{ get; set; }
        
        public string statusMessage	{ get; set; }

        /// <summary>
        /// 写真のURL
        /// </summary>
        public string pictureUrl
        {
            get
            {
                // Checked first on every read, so an SDK friend's image wins over anything passed
                // to the setter.
                var sdkFriend = SdkManager.instance.GetGameSdkFriend(this.mid);
                if (sdkFriend != null)
                {
                    return sdkFriend.profileImageUrl;
                }
                else
                {
                    // Matches mid against the id SdkManager returns for VALRINOR_ID, so the
                    // player's own profile uses the SDK's image URL instead of the stored one.
                    if (this.mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID))
                    {
                        return SdkManager.instance.GetUserProfileImgUrl();
                    }
                    else if (showProfile)
                    {
                        return _pictureUrl;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            set
            {
                _pictureUrl = value;
            }
        }

        /// <summary>
        /// ディスプレイの名前
        /// </summary>
        public string displayName
		{
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
		}

        /// <summary>
        /// 新しいインスタンスを作成
        /// </summary>
        static public LineUser FromMID(string mid)
        {
            var sdkFriend = SdkManager.instance.GetGameSdkFriend(mid);
            if(null != sdkFriend)
            {
                return new LineUser { mid = sdkFriend.userid
                    , displayName = sdkFriend.nickname
                    , pictureUrl = sdkFriend.profileImageUrl
                    , statusMessage = string.Empty
                    , invited = false };
            }
            // Null when the SDK knows no friend with this mid; MatchRanking.lineFriend relies on
            // that to keep the object it was given.
            return null;
        }

        /// <summary>
        /// 招待した友達
        /// </summary>
        public bool invited { get; set; }
    }
}
