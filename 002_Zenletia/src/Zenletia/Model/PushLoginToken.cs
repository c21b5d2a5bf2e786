using Zenletia.Model;

namespace Zenletia.Model
{
    /// <summary>
    /// Received after login and used to open the push connection.
    /// </summary>
    public class PushLoginToken
    {
        // ログインして、SignalR 初期する URI
        public string uri;

        // ログイン用トークン
        public string token;
    }
}
