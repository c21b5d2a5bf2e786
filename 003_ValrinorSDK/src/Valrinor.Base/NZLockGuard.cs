using System;

namespace Valrinor.Base
{
    /// <summary>
    /// Runs an action while holding the lock of the given object.
    /// </summary>
    public static class NZLockGuard
    {
        public static void Lock(object target, Action action)
        {
            lock (target)
            {
                action();
            }
        }
    }
}
