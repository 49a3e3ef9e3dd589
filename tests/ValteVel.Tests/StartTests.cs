/*
 * Checks what the running app offers: a WebSocket that answers unknown commands with an error, a
 * settings page with its four forms in a fixed order, and no connection on port 8181 through a
 * non-loopback address. Unlike the other classes, these tests do not call App.Reset.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace ValteVel.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void ServesWebSocketCommandsAndTheSettingsPage()
        {
            Assert.Equal("{\"success\":false,\"error\":\"Unknown command: 'hello'\"}", App.Send("hello"));

            string page = App.Page();
            Assert.Equal(new[] { "TaxAgent", "Printers", "POS", "OPOS" },
                Regex.Matches(page, "<form action=\"./(\\w+)\" method=\"post\"").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void TakesNoCommandsFromTheNetwork()
        {
            // Takes the first IPv4 address of any interface that is not loopback; First throws if
            // the machine has none.
            IPAddress address = NetworkInterface.GetAllNetworkInterfaces().SelectMany(card => card.GetIPProperties().UnicastAddresses).Select(unicast => unicast.Address)
                .First(ip => ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip));

            Assert.Throws<SocketException>(() => new TcpClient().Connect(address, 8181));
        }
    }
}
