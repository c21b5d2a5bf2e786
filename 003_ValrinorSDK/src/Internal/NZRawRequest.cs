/*
 * Holds one outgoing call, made of a scheme, a transaction number and arguments, and serialises it
 * to a JSON array in either of two layouts.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal class NZRawRequest
    {
        private static readonly Random random = new Random();
        private static readonly Object syncLock = new Object();

        public NZRawRequest()
        {
            // System.Random is not thread-safe, so the shared generator is locked, and Next gives
            // a value from 0 to int.MaxValue minus one.
            lock (NZRawRequest.syncLock)
                this.txNo = random.Next();
        }
        
        public String scheme { get; set; }
        public int txNo { get; set; }
        public Dictionary<String, object> content { get; set; }

        public String BuildForProtocolV1()
        {
            var encoded = new List<object> {
                this.scheme, content
            };
            
            return NZJson.ObjectToJson(encoded);
        }

        public String BuildForProtocolV2()
        {
            // Yields [scheme, {"txNo": n}, content], and null content is sent as {}.
            var encoded = new List<object> {
                this.scheme,
                new Dictionary<String, object> { {"txNo", this.txNo} },
                (this.content)==null ? new Dictionary<String, object>() : this.content
            };
            
            return NZJson.ObjectToJson(encoded);
        }
    }
}
