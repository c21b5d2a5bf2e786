/*
 * Six Socket.IO error kinds, from UnknownTransport at 0 through User at 5.
 */
namespace BestHTTP.SocketIO
{
    public enum SocketIOErrors
    {
        UnknownTransport,
        UnknownSid,
        BadHandshakeMethod,
        BadRequest,
        Internal,
        User
    }
}
