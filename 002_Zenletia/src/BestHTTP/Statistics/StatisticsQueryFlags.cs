/*
 * Bit flags stored in a byte; All is 255, which sets every bit, including 1, 2 and 4.
 */
using System;

namespace BestHTTP.Statistics
{
    [Flags]
    public enum StatisticsQueryFlags : byte
    {
        Connections = 1,
        Cache = 2,
        Cookies = 4,
        All = 255
    }
}
