/*
 * Close status codes carried in a WebSocket close frame, backed by ushort.
 */
using UnityEngine;

namespace Valvador.WebSocket
{
    /// <summary>
    /// WebSocket statuscodes.
    /// </summary>
    public enum WebSocketStatusCodes : ushort
    {
        Normal = 1000,
        GoingAway = 1001,
        ProtocolError = 1002,
        Unsupported = 1003,
        NoStatus = 1005,
        Abnormal = 1006,
        InconsistentData = 1007,
        ViolatePolicy = 1008,
        TooLarge = 1009,
        /// <summary>
        /// Codes 4000 and up lie in the range left for application use.
        /// </summary>
        ClientError = 4000,
        UncleanClose = 4001,
    }
}
