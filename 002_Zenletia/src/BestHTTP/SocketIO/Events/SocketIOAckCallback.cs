using BestHTTP.SocketIO;

namespace BestHTTP.SocketIO.Events
{
    /// <summary>
    /// Delegate for an acknowledgement callback.
    /// </summary>
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}
