// Stand-in for the WebSocket server library (not served by NuGet): the RFC 6455 opening handshake
// by hand, then the framing by System.Net.WebSockets.WebSocketProtocol.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace WSServer
{
    public class WebSocketConnection : IWebSocketConnection
    {
        private const string AcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private readonly Socket socket;
        private readonly object sendLock = new object();
        private WebSocket webSocket;

        internal WebSocketConnection(Socket socket)
        {
            this.socket = socket;
            ConnectionInfo = new WebSocketConnectionInfo((IPEndPoint)socket.RemoteEndPoint);
            OnOpen = () => { };
            OnClose = () => { };
            OnMessage = message => { };
        }

        public Action OnOpen { get; set; }
        public Action OnClose { get; set; }
        public Action<string> OnMessage { get; set; }
        public WebSocketConnectionInfo ConnectionInfo { get; private set; }

        public void Send(string message)
        {
            lock (sendLock)
            {
                webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
        }

        internal void Run()
        {
            using (NetworkStream stream = new NetworkStream(socket, true))
            {
                try
                {
                    if (!Handshake(stream))
                        return;
                    webSocket = WebSocketProtocol.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30));
                }
                catch (Exception ex)
                {
                    WSServerLog.Write(LogLevel.Error, "Handshake failed: " + ex.Message);
                    return;
                }
                OnOpen();
                try
                {
                    Receive();
                }
                catch (Exception ex)
                {
                    WSServerLog.Write(LogLevel.Debug, "Connection ended: " + ex.Message);
                }
                OnClose();
            }
        }

        private bool Handshake(NetworkStream stream)
        {
            StringBuilder request = new StringBuilder();
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return false;
                request.Append((char)b);
            }
            WSServerLog.Write(LogLevel.Debug, request.ToString());
            string key = null;
            foreach (string line in request.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                    key = line.Substring(line.IndexOf(':') + 1).Trim();
            }
            string response;
            if (key == null)
            {
                response = "HTTP/1.1 400 Bad Request\r\nConnection: close\r\n\r\n";
            }
            else
            {
                using (SHA1 sha1 = SHA1.Create())
                {
                    string accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + AcceptGuid)));
                    response = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n";
                }
            }
            byte[] bytes = Encoding.ASCII.GetBytes(response);
            stream.Write(bytes, 0, bytes.Length);
            return key != null;
        }

        private void Receive()
        {
            byte[] buffer = new byte[4096];
            MemoryStream message = new MemoryStream();
            while (webSocket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    try
                    {
                        OnMessage(Encoding.UTF8.GetString(message.ToArray()));
                    }
                    catch (Exception ex)
                    {
                        WSServerLog.Write(LogLevel.Error, "Message handler failed: " + ex.Message);
                    }
                }
                message.SetLength(0);
            }
        }
    }
}
