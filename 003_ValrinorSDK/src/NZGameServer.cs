namespace Valrinor.SDK
{
    /// <summary>
    /// The SDK's game-server channel. The game registers no game-server or connection listeners,
    /// so there are none to remove.
    /// </summary>
    public static class NZGameServer
    {
        public static void UnregisterGameServerMessageListeners()
        {
        }

        public static void UnregisterConnectionListeners()
        {
        }
    }
}
