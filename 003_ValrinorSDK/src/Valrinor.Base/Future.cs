using System.Threading;
using Valrinor.SDK;

namespace Valrinor.Base
{
    /// <summary>
    /// A value that one side produces and another waits for. A worker thread waits by blocking;
    /// the main thread waits by running the queued main-thread actions itself, since the answer it
    /// waits for comes through that queue.
    /// </summary>
    public class Future<T>
    {
        private readonly object sync = new object();
        private bool produced;
        private T value;

        public void Produce(T value)
        {
            lock (this.sync)
            {
                this.value = value;
                this.produced = true;
                Monitor.PulseAll(this.sync);
            }
        }

        public T Acquire()
        {
            return this.Acquire(false);
        }

        /// <param name="warnOnMainThread">Log a warning when called on the main thread.</param>
        public T Acquire(bool warnOnMainThread)
        {
            var manager = NZApplication.asyncManager;
            if (manager != null && NZAsyncManager.isMainThread)
            {
                if (warnOnMainThread)
                    NZDebug.Warning("Future::Acquire on the main thread");
                while (true)
                {
                    lock (this.sync)
                        if (this.produced) return this.value;
                    if (!manager.RunQueuedAction())
                        Thread.Sleep(1);
                }
            }

            lock (this.sync)
            {
                while (!this.produced)
                    Monitor.Wait(this.sync);
                return this.value;
            }
        }
    }
}
