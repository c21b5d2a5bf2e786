/*
 * Adds an IsOK helper that tests a result state for equality with OK.
 */
using System;

namespace Valvador.Http
{
    public static class HttpResultStatesExtensions
    {
        public static Boolean IsOK(this HttpResultStates state)
        {
            return state == HttpResultStates.OK;
        }
    }
}
