using System;

namespace Valvador.Http
{
    public static class HttpRequestStatesExtensions
    {
        /// <summary>
        /// Done, Aborted, Error and TimedOut end a request; every other state is still on the way.
        /// </summary>
        public static Boolean IsFinal(this HttpRequestStates state)
        {
            return state == HttpRequestStates.Done || state == HttpRequestStates.Aborted
                || state == HttpRequestStates.Error || state == HttpRequestStates.TimedOut;
        }
    }
}
