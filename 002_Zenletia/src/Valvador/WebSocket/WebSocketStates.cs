/*
 * Lifecycle of a WebSocket connection, declared in order from Connecting to Closed.
 */
using UnityEngine;

namespace Valvador.WebSocket
{
    /// <summary>
    /// WebSocket status.
    /// </summary>
    public enum WebSocketStates : ushort
    {
        Connecting,
        Handshaking,
        Open,
        Closing,
        Closed,
    }
}
