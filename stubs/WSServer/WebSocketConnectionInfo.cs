// Stand-in for the WebSocket server library (not served by NuGet): the client's address.
using System.Net;

namespace WSServer
{
    public class WebSocketConnectionInfo
    {
        internal WebSocketConnectionInfo(IPEndPoint client)
        {
            ClientIpAddress = client.Address.ToString();
            ClientPort = client.Port;
        }

        public string ClientIpAddress { get; private set; }
        public int ClientPort { get; private set; }
    }
}
