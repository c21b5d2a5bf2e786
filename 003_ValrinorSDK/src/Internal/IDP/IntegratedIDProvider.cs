using System;
using System.Collections.Generic;
using Valrinor.SDK.IDP;

namespace Valrinor.SDK.Internal.IDP
{
    /// <summary>
    /// An identity provider that signs in inside Unity rather than in the native plugin, by IdP
    /// code. None is built in (the sign-in services are not here), so no code is integrated and
    /// sign-in goes through the broker.
    /// </summary>
    internal sealed class IntegratedIDProvider
    {
        private static Dictionary<string, IDProvider> providers;

        private readonly IDProvider provider;

        private IntegratedIDProvider(string idpCode, IDProvider provider)
        {
            this.idpCode = idpCode;
            this.provider = provider;
        }

        public static void Initialize()
        {
            providers = new Dictionary<string, IDProvider>();
        }

        public static bool IsIntegrated(string idpCode)
        {
            return providers.ContainsKey(idpCode);
        }

        public static IntegratedIDProvider Create(string idpCode)
        {
            return IsIntegrated(idpCode) ? new IntegratedIDProvider(idpCode, providers[idpCode]) : null;
        }

        public string idpCode { get; private set; }
        public string accessToken { get { return this.provider.accessToken; } }
        public string userId { get { return this.provider.userId; } }
        public bool isAuthorized { get { return this.provider.isAuthorized; } }

        public void Refresh(Action<bool> callback)
        {
            this.provider.Refresh(callback);
        }
    }
}
