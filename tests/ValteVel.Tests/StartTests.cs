using System.Linq;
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
    }
}
