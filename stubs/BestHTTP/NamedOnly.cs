// Stand-in for BestHTTP (outside library): types that the project's own BestHTTP files only name.
namespace BestHTTP.SocketIO
{
    public class Socket { }

    public class Packet { }
}

namespace BestHTTP.WebSocket
{
    public class WebSocket { }
}

namespace BestHTTP.WebSocket.Frames
{
    public class WebSocketFrameReader { }

    public enum WebSocketFrameTypes : byte { }
}

namespace BestHTTP.PlatformSupport.Memory
{
    public static class BufferPool { }
}
