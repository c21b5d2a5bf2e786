/*
 * Builds an SdkFriend from a friend-info record. The constructor keeps the raw record in info and
 * then copies its profile fields, logging an error if the record is null.
 */
using Zentazo;
using Valrinor.SDK.Kakao;

/// <summary>
/// Kakao friend.
/// </summary>
public class ValrinorFriend : SdkFriend
{
    public ValrinorFriend(NZKakaoFriendInfo friendInfo, bool isGameFriend)
    {
        info = friendInfo;
        Refresh(friendInfo, isGameFriend);
    }

    private void Refresh(NZKakaoFriendInfo friendInfo, bool isGameFriend)
    {
        if (friendInfo != null)
        {
            nickname = friendInfo.profileNickname;
            if (isGameFriend)
            {
                // userid is filled only for game friends. messageBlocked inverts isAllowMsg, and
                // supportedDevice requires talkOs "android" or "ios".
                userid = friendInfo.playerId;
            }
            kakaoGameId = friendInfo.id.ToString();
            uuid = friendInfo.uuid;
            profileImageUrl = friendInfo.profileThumbnailImage;
            messageBlocked = !friendInfo.isAllowMsg;
            supportedDevice = (friendInfo.talkOs == "android") || (friendInfo.talkOs == "ios");
        }
        else
        {
            Logger.LogError("FriendInfo is NULL");
        }
    }
}
