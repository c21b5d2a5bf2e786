using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK
{
    /// <summary>
    /// An account of an identity provider: idpCode, accessToken and userId.
    /// </summary>
    public sealed class NZIdpAccount : NZObject<string, object>
    {
        public static class NZIdpCode
        {
            public const string Kakao2 = "kakao2";
        }

        public NZIdpAccount(Dictionary<string, object> dic) : base(dic)
        {
        }

        public Dictionary<string, object> AsDictionary()
        {
            return this.dictionary;
        }
    }
}
