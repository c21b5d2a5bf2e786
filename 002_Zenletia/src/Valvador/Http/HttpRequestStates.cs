/*
 * Request lifecycle states stored as a ushort, from Unsent at 0 through TimedOut at 10.
 */
namespace Valvador.Http {

    public enum HttpRequestStates : ushort {

        Unsent,
        Opened,
        Sending,
        Sent,
        HeaderReceived,
        Loading,
        Retrying,
        Done,
        Aborted,
        Error,
        TimedOut
    }
}
