// Stand-in for the WebSocket server library (not served by NuGet): one client connection.
using System;

namespace WSServer
{
    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        WebSocketConnectionInfo ConnectionInfo { get; }
        void Send(string message);
    }
}
