using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Valrinor.SDK;

namespace Valrinor.Base
{
    /// <summary>
    /// The queue of actions that must run on the main thread. NZApplication runs
    /// MainThreadActionCoroutine on the frame loop, which empties the queue every frame.
    /// </summary>
    internal class NZAsyncManager
    {
        public static int mainThreadId;

        private readonly Queue<Action> actions = new Queue<Action>();
        private bool disabled;

        public static bool isMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; }
        }

        public void QueueOnMainThread(Action action)
        {
            lock (this.actions)
                if (!this.disabled) this.actions.Enqueue(action);
        }

        /// <summary>
        /// A new SDK object (the app started again) takes actions again.
        /// </summary>
        public IEnumerator MainThreadActionCoroutine()
        {
            this.disabled = false;
            while (!this.disabled)
            {
                while (this.RunQueuedAction()) { }
                yield return null;
            }
        }

        /// <summary>
        /// Runs the oldest queued action; false when the queue was empty. An action's exception
        /// is logged and does not stop the queue.
        /// </summary>
        internal bool RunQueuedAction()
        {
            Action action;
            lock (this.actions)
            {
                if (this.actions.Count == 0) return false;
                action = this.actions.Dequeue();
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// Stops the coroutine and drops what is still queued, and what comes until it starts again.
        /// </summary>
        public void OnDisable()
        {
            this.disabled = true;
            lock (this.actions)
                this.actions.Clear();
        }
    }
}
