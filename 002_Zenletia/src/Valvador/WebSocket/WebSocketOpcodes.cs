/*
 * Frame opcodes of the WebSocket protocol, stored as their on-wire byte values.
 */
using UnityEngine;

namespace Valvador.WebSocket
{
    /// <summary>
    /// WebSocket opcodes.
    /// </summary>
    public enum WebSocketOpcodes : byte
    {
        Continuation = 0x0,
        Text = 0x1,
        Binary = 0x2,
        /// <summary>
        /// Opcodes 0x3 to 0x7 are unused; from 0x8 up they are control frames.
        /// </summary>
        ConnectionClose = 0x8,
        Ping = 0x9,
        Pong = 0xA,
    }
}
