using System;
using System.Collections.Generic;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Internal.IDP;

namespace Valrinor.SDK
{
    /// <summary>
    /// Sign-in: the player's identity-provider account and the SDK's own access token.
    /// </summary>
    public sealed class NZAuth
    {
        /// <summary>
        /// The account of an identity provider integrated in Unity, when the player signed in with
        /// one.
        /// </summary>
        internal static IntegratedIDProvider unityAccount { get; set; }

        internal static void ResetUnityAccount()
        {
            unityAccount = null;
        }

        /// <summary>
        /// The signed-in identity-provider account; null when none. Blocks until answered.
        /// </summary>
        public static NZIdpAccount idpAccount
        {
            get
            {
                return InterfaceBroker.Request(
                    uri: "Valrinor://Auth.getIdpAccount",
                    request: () => null,
                    parser: (int code, string description, Dictionary<string, object> contents) =>
                    {
                        var account = InterfaceBroker.Content<Dictionary<string, object>>(contents, "idpAccount");
                        return (code == NZResult.NZResultCode.Success && account != null) ? new NZIdpAccount(account) : null;
                    })
                    .Acquire(false).content;
            }
        }

        /// <summary>
        /// The SDK's access token for the signed-in player (null when none). Blocks until answered.
        /// </summary>
        public static string valrinorAccessToken
        {
            get
            {
                return InterfaceBroker.Request(
                    uri: "Valrinor://Auth.getValrinorAccessToken",
                    request: () => null,
                    parser: (int code, string description, Dictionary<string, object> contents) =>
                        code == NZResult.NZResultCode.Success ? InterfaceBroker.Content<string>(contents, "valrinorAccessToken") : null)
                    .Acquire(false).content;
            }
        }

        /// <summary>
        /// Signs in with an account the identity provider already authorized. Blocks until answered.
        /// </summary>
        public static NZResult Authorize(NZIdpAccount account)
        {
            return InterfaceBroker.Request(
                uri: "Valrinor://Auth.authorize",
                request: () => new Dictionary<string, object> { { "account", account.AsDictionary() } })
                .Acquire(false);
        }

        public static void Unauthorize(Action<NZResult> callback)
        {
            InterfaceBroker.RequestAsync(uri: "Valrinor://Auth.unauthorize", request: () => null, callback: callback);
        }

        /// <summary>
        /// Signs in through the identity provider idpCode (an NZIdpAccount.NZIdpCode).
        /// </summary>
        public static void Login(string idpCode, Action<NZResult> callback)
        {
            InterfaceBroker.RequestAsync(
                uri: "Valrinor://Auth.login",
                request: () => new Dictionary<string, object> { { "idpCode", idpCode } },
                callback: callback);
        }

        public static void Logout(Action<NZResult> callback)
        {
            InterfaceBroker.RequestAsync(uri: "Valrinor://Auth.logout", request: () => null, callback: callback);
        }

        public static void RequestUnregister(Action<NZResult> callback)
        {
            InterfaceBroker.RequestAsync(uri: "Valrinor://Auth.requestUnregister", request: () => null, callback: callback);
        }
    }
}
