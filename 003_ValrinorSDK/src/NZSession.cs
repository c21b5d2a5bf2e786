namespace Valrinor.SDK
{
    /// <summary>
    /// The SDK's session. The game registers no online-push listeners, so there are none to
    /// remove.
    /// </summary>
    public static class NZSession
    {
        public static void UnregisterOnlinePushListeners()
        {
        }
    }
}
