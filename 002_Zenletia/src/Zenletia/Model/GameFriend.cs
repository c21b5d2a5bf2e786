/*
 * Friend entry that keeps its pet friend id in a dictionary on SdkManager.instance, keyed by mid.
 * Every GameFriend with the same mid therefore reads the same value. Setting mid or friendId saves
 * the pair once both are non-empty; when the stored value changes, every Friend object found in
 * the scene gets SyncPetFriend. nickname and profileImgUrl fill themselves from the SDK friend
 * data, or from the signed-in user's data when mid matches the user's id, whenever they are read
 * while empty.
 */
using Zenletia.Support;

namespace Zenletia.Model
{
    /// <summary>
    /// ゲーム内で表示に使用する友だちの情報.
    /// LINEの友だち情報に単純にマージして使用している.
    /// </summary>
    public class GameFriend
    {
        public bool showProfile;
        public bool messageBlocked;

        public GameFriend() {}

        /// <summary>
        /// ID.
        /// </summary>
        private string _mid;
        /// <summary>
        /// Whichever of mid and friendId is assigned second triggers the save. The mid setter saves
        /// whenever _friendId is non-empty, whatever value mid receives.
        /// </summary>
        public string mid
        {
            get
            {
                return _mid;
            }

            set
            {
                _mid = value;
                if (string.IsNullOrEmpty(_friendId) == false)
                {
                    SaveFriendPetId();
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the active stage.
        /// </summary>
        /// <value>The index of the active stage.</value>
        public int activeStage { get; set; }

        /// <summary>
        /// Gets or sets the friend identifier.
        /// </summary>
        /// <value>The friend identifier.</value>
        private string _friendId;
        /// <summary>
        /// The shared dictionary wins over the local field. If two GameFriend objects share a mid,
        /// setting friendId on one changes what the other returns.
        /// </summary>
        public string friendId
        {
            get
            {
                // A null mid cannot be a Dictionary key, so it falls back to the local field.
                if (mid != null && SdkManager.instance.friendPetIds.ContainsKey(mid))
                {
                    return SdkManager.instance.friendPetIds[mid];
                }
                else
                {
                    return _friendId;
                }
            }

            // Saves only when mid is non-empty; in that case a null or empty friendId is written
            // to the dictionary too.
            set
            {
                _friendId = value;
                if (string.IsNullOrEmpty(mid) == false)
                {
                    SaveFriendPetId();
                }
            }
        }

        /// <summary>
        /// ペットフレンドIDを保持する.
        /// </summary>
        private void SaveFriendPetId()
        {
            // A new mid adds the pair. For a known mid with a different id, every Friend object is
            // notified first and the value is then overwritten. An equal id is rewritten without
            // any notification.
            if (SdkManager.instance.friendPetIds.ContainsKey(mid) == false)
            {
                SdkManager.instance.friendPetIds.Add(mid, _friendId);
            }
            else
            {
                if (SdkManager.instance.friendPetIds[mid] != _friendId)
                {
                    // Searches the scene every time the stored value changes.
                    Friend[] fs = UnityEngine.Object.FindObjectsOfType<Friend>();
                    if (fs != null)
                    {
                        foreach (Friend f in fs)
                        {
                            f.SyncPetFriend(mid, _friendId);
                        }
                    }
                }

                // The overwrite comes after the notifications, so code that reads friendId inside
                // SyncPetFriend still sees the old id.
                SdkManager.instance.friendPetIds[mid] = _friendId;
            }
        }

        /// <summary>
        /// ニックネーム.
        /// </summary>
        private string _nickname;
        /// <summary>
        /// While the field stays empty, each read repeats the SDK lookup; if nothing matches, the
        /// read returns the empty value.
        /// </summary>
        public string nickname
        {
            get
            {
                if (string.IsNullOrEmpty(_nickname))
                {
                    UnionSdkFriend();
                }

                return _nickname;
            }

            set
            {
                _nickname = value;
            }
        }

        /// <summary>
        /// プロフィール画像のURL.
        /// </summary>
        private string _profileImgUrl;
        public string profileImgUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_profileImgUrl))
                {
                    UnionSdkFriend();
                }

                return _profileImgUrl;
            }

            set
            {
                _profileImgUrl = value;
            }
        }

        public bool enableHeartSend { get; set; }

        public bool enableHeartRequest { get; set; }

        public bool enableItemSend { get; set; }


        public string statusMessage { get; set; }

        /// <summary>
        /// Line SDKから取得した友だち情報　と　ゲームのみのフレンド情報　を unionする.
        /// </summary>
        private void UnionSdkFriend()
        {
            // Looks the friend up by the current mid.
            SdkFriend f = SdkManager.instance.GetGameSdkFriend(mid);

            if (f != null)
            {
                // Assigning through the mid property can itself call SaveFriendPetId when a friend
                // id is already set.
                mid = f.userid;
                _nickname = f.nickname;
                _profileImgUrl = f.profileImageUrl;
                // The send and request flags are refreshed only when an SDK friend is found; the
                // self branch leaves them unchanged.
                enableHeartSend = SdkManager.instance.CanSendMessageFriend(mid, SdkManager.LinkMessageType.HEART_SEND);
                enableHeartRequest = SdkManager.instance.CanSendMessageFriend(mid, SdkManager.LinkMessageType.HEART_REQUEST);
                enableItemSend = SdkManager.instance.CanSendMessageFriend(mid, SdkManager.LinkMessageType.ITEM_SEND);
                messageBlocked = f.messageBlocked;
            }
            else if (mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID))
            {
                _nickname = SdkManager.instance.GetUserNickname();
                _profileImgUrl = SdkManager.instance.GetUserProfileImgUrl();
            }
        }
    }
}
