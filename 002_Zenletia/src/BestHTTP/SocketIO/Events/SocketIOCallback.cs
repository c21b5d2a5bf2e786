using BestHTTP.SocketIO;

namespace BestHTTP.SocketIO.Events
{
    /// <summary>
    /// Delegate for a simple event callback.
    /// </summary>
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
