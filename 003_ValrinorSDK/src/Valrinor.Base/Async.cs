/*
 * Turns a blocking call into a callback: the worker runs on a thread-pool thread, an exception it
 * throws is logged and becomes a ClientException result with its message, and the result is queued
 * for the main thread.
 */
using System;
using System.Threading;
using Valrinor.SDK;

namespace Valrinor.Base
{
    /// <summary>
    /// Runs a blocking SDK call on a worker thread and hands its result to the callback on the
    /// main thread. A worker that throws gives a ClientException result.
    /// </summary>
    public static class Async
    {
        public static void RunAsync<T>(Func<NZResult<T>> worker, Action<NZResult<T>> callback)
        {
            Run(worker, e => new NZResult<T>(NZResult.NZResultCode.ClientException, e.Message),
                result => { if (callback != null) callback(result); });
        }

        public static void RunAsync<T>(Func<NZResult<T>> worker, Action<NZResult, T> callback)
        {
            // The content goes as a second argument; after an exception it is default(T).
            Run(worker, e => new NZResult<T>(NZResult.NZResultCode.ClientException, e.Message),
                result => { if (callback != null) callback(result, result.content); });
        }

        public static void RunAsync(Func<NZResult> worker, Action<NZResult> callback)
        {
            Run(worker, e => NZResult.Create(NZResult.NZResultCode.ClientException, e.Message),
                result => { if (callback != null) callback(result); });
        }

        /// <summary>
        /// All three overloads share this: onException builds the failure result of the overload's
        /// type, and deliver fits it to the callback's shape.
        /// </summary>
        private static void Run<TR>(Func<TR> worker, Func<Exception, TR> onException, Action<TR> deliver)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                TR result;
                try
                {
                    result = worker();
                }
                catch (Exception e)
                {
                    NZDebug.Error("Async::RunAsync : " + e);
                    result = onException(e);
                }
                // While the main-thread queue is disabled, this delivery is dropped and the
                // callback never runs.
                NZApplication.asyncManager.QueueOnMainThread(() => deliver(result));
            });
        }
    }
}
