/*
 * GameFriend extended with adventure and match mode profiles, active treasures and an active
 * UserPet.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class GameFriendProfile : GameFriend
    {
        public AdventureModeProfile adventureModeProfile { get; set; }

        public MatchModeProfile matchModeProfile { get; set; }

        private UserPet _activeUserFriends;

        public UserPet activeUserFriends
        {
            get
            {
                return _activeUserFriends;
            }
            set
            {
                _activeUserFriends = value;
                // A non-null pet copies its friendId into friendId, which also saves to the shared
                // dictionary when mid is set. A null pet clears the field but leaves friendId as
                // it was.
                if (_activeUserFriends != null)
                {
                    friendId = _activeUserFriends.friendId;
                }
            }
        }

        public List<UserTreasure> activeTreasures { get; set; }
    }
}
