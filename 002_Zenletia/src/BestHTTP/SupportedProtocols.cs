/*
 * Two internal protocol kinds: HTTP is 0 and WebSocket is 1.
 */
namespace BestHTTP
{
    internal enum SupportedProtocols
    {
        HTTP,
        WebSocket
    }
}
