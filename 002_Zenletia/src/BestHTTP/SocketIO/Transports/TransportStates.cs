/*
 * Five transport states, Connecting, Opening, Open, Closed and Paused, numbered 0 to 4.
 */
namespace BestHTTP.SocketIO.Transports
{
    public enum TransportStates
    {
        Connecting,
        Opening,
        Open,
        Closed,
        Paused
    }
}
