/*
 * Matches outgoing requests to their callbacks by transaction number. Request stores the callback
 * under a lock and then hands the request to OnRequest. ProcessResponse turns the raw reply into a
 * result through OnResponse, removes the matching callback under the same lock and queues it on
 * the main thread. Both hooks only log a warning here, so a working pool needs a type that
 * overrides them.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal.Broker
{
    internal class RequestPool
    {
        private Dictionary<int, Action<NZRawResult>> pendingRequests;

        public RequestPool()
        {
            this.pendingRequests = new Dictionary<int, Action<NZRawResult>>();
        }

        public virtual void OnRequest(NZRawRequest request)
        {
            NZDebug.Warning("RequestPool::OnRequest : OverrideMe");
        }

        public virtual NZRawResult OnResponse(String result)
        {
            NZDebug.Warning("RequestPool::OnResponse : OverrideMe");
            return null;
        }

        public void Request(NZRawRequest request, Action<NZRawResult> callback)
        {
            NZLockGuard.Lock(this.pendingRequests, () =>
                             {
                                 if (this.pendingRequests.ContainsKey(request.txNo))
                                     NZDebug.Warning("RequestPool::Request : TxNo already exists - " + request.ToString());

                                 // A duplicate txNo is logged but still overwrites the entry, so
                                 // the earlier callback is never run.
                                 this.pendingRequests[request.txNo] = callback;
                             });
            
            // The request goes out only after the callback is registered, so a quick reply already
            // finds it.
            this.OnRequest(request);
        }

        public void ProcessResponse(String response)
        {
            var result = this.OnResponse(response);
            Action<NZRawResult> callback = null;

            NZLockGuard.Lock(this.pendingRequests, () =>
                             {
                                 if (this.pendingRequests.ContainsKey(result.txNo))
                                 {
                                     callback = this.pendingRequests[result.txNo];
                                     // Removing the entry makes each callback run at most once,
                                     // and a reply with an unknown txNo is dropped.
                                     this.pendingRequests.Remove(result.txNo);
                                 }
                             });

            if (callback != null)
            {
                NZApplication.asyncManager.QueueOnMainThread(delegate() {
                    callback(result);
                });
            }
        }

        public void Dump()
        {
            NZDebug.Verbose("pendingRequests : " + this.pendingRequests.Count);
        }
    }
}
