// Stand-in for the WebSocket server library (not served by NuGet): listens on the location's
// address and port and hands each client, once its handshake is done, to the configured handlers.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WSServer
{
    public class WebSocketServer
    {
        private readonly IPEndPoint endPoint;
        private Action<IWebSocketConnection> config;

        public WebSocketServer(string location, bool supportDualStack)
        {
            Uri uri = new Uri(location);
            IPAddress address = IPAddress.Parse(uri.Host);
            if (supportDualStack && Socket.OSSupportsIPv6 && address.Equals(IPAddress.Any))
                address = IPAddress.IPv6Any;
            endPoint = new IPEndPoint(address, uri.Port);
            ListenerSocket = CreateSocket();
        }

        public Socket ListenerSocket { get; private set; }

        public bool RestartAfterListenError { get; set; }

        public void Start(Action<IWebSocketConnection> config)
        {
            this.config = config;
            Listen();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private Socket CreateSocket()
        {
            Socket socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            if (endPoint.AddressFamily == AddressFamily.InterNetworkV6)
                socket.DualMode = true;
            return socket;
        }

        private void Listen()
        {
            ListenerSocket.Bind(endPoint);
            ListenerSocket.Listen(100);
            WSServerLog.Write(LogLevel.Info, "Server started at " + endPoint);
        }

        private void Accept()
        {
            while (true)
            {
                Socket client;
                try
                {
                    client = ListenerSocket.Accept();
                }
                catch (Exception ex)
                {
                    WSServerLog.Write(LogLevel.Error, "Listener socket failed: " + ex.Message);
                    if (!RestartAfterListenError)
                        return;
                    bool noDelay = ListenerSocket.NoDelay;
                    ListenerSocket.Close();
                    ListenerSocket = CreateSocket();
                    ListenerSocket.NoDelay = noDelay;
                    Listen();
                    continue;
                }
                client.NoDelay = ListenerSocket.NoDelay;
                WebSocketConnection connection = new WebSocketConnection(client);
                config(connection);
                new Thread(connection.Run) { IsBackground = true }.Start();
            }
        }
    }
}
