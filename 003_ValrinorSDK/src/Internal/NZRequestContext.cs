/*
 * Carries one request's target URI and arguments together with up to three consumers of its
 * result. Produce queues delivery on the main thread and feeds every consumer that is set.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal class NZRequestContext<T>
    {
        public String uri { get; set; }
        public Dictionary<String, object> args { get; set; }
        public Action<NZResult<T>> callback { get; set; }

        public Future<NZResult<T>> futureWithContent { get; set; }
        public Future<NZResult> futureWithoutContent { get; set; }

        public void Produce(NZResult<T> result)
        {
            NZDebug.Verbose("NZRequestContext<" + typeof(T).Name + ">::Produce : " + result);

            // Each consumer that is set gets the same result object, in the order callback, typed
            // future, untyped future.
            NZApplication.asyncManager.QueueOnMainThread(
                delegate() {
                    if (this.callback != null)
                        this.callback(result);

                    if (this.futureWithContent != null)
                        futureWithContent.Produce(result);

                    if (this.futureWithoutContent != null)
                        futureWithoutContent.Produce(result);
                } );
        }
    }
}
