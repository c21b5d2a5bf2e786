namespace BestHTTP.WebSocket.Frames
{
    /// <summary>
    /// This interface marks a class as an excutable frame writer.
    /// </summary>
    public interface IWebSocketFrameWriter
    {
        /// <summary>
        /// Type of the frame.
        /// </summary>
        WebSocketFrameTypes Type { get; }

        /// <summary>
        /// Get the frame as a byte array.
        /// </summary>
        byte[] Get();
    }
}
