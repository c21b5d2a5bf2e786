/*
 * A contract for objects that get a periodic update with the elapsed TimeSpan.
 */
using System;

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
