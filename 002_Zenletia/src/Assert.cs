/*
 * Logs a thirty-dash separator line through Zentazo.Logger.
 */
using UnityEngine;
using Zentazo;

public static class Assert
{
    public static void MARK()
    {
        Zentazo.Logger.Log(new string('-', 30));
    }
}
