/*
 * A push message: channel name plus content with one member per event kind; invitation cancel
 * carries only a string, while arrive and deny carry a full MatchInvitation.
 */
using Zenletia.Model;

namespace Zenletia.Model
{
    public class PushNotificationContent
    {
        public string pong;
        public MatchInvitation onMatchInvitationArrive;
        public MatchInvitation onMatchInvitationDeny;
        public string onMatchInvitationCancel;
    }

    public class PushNotification
    {
        public string channel;
        public PushNotificationContent content;
    }
}
