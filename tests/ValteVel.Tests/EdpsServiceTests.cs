/*
 * Exercises the /POS service routes over HTTP and checks their effect through two files. The first
 * is the services file, whose whole text is one tab-separated line per installed service, or empty
 * when none is. The second is the service's exe.config, whose LogFile setting Install rewrites.
 * Each test first calls App.Reset. The class shares the "App" xUnit collection with the other test
 * classes, so none of them runs in parallel against the same folder.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace ValteVel.Tests
{
    [Collection("App")]
    public class EdpsServiceTests
    {
        private static readonly string Config = Path.Combine(App.Dir, "EDPS.Terminal.Service", "EDPS.Terminal.Service.exe.config");
        /// <summary>
        /// Template for the services file line: {0} takes the state number, which these tests
        /// expect to be 4 after Install or Start and 1 after Stop. The path joins the app folder,
        /// with its trailing '/' trimmed, to a backslash-separated tail.
        /// </summary>
        internal static readonly string Installed = "EDPOSSVR\t{0}\t" + App.Dir.TrimEnd('/') + "\\EDPS.Terminal.Service\\EDPS.Terminal.Service.exe\n";

        public EdpsServiceTests()
        {
            App.Reset();
        }

        private static int Call(string route)
        {
            return (int)App.Get("/POS/" + route).StatusCode;
        }

        private static string Services()
        {
            // A missing services file reads as "", the same as a file holding no service.
            return File.Exists(App.ServicesFile) ? File.ReadAllText(App.ServicesFile) : "";
        }

        private static XAttribute LogFile(XDocument config)
        {
            return config.Descendants("add").Single(add => (string)add.Attribute("key") == "LogFile").Attribute("value");
        }

        [Fact]
        public void InstallPointsTheLogAtEdpsLogAndStartsTheService()
        {
            XDocument config = XDocument.Load(Config);
            // A relative log name is set first so the later assertion shows that Install replaced
            // it with an absolute path under the app folder.
            LogFile(config).Value = "edps.log";
            config.Save(Config);

            Assert.Equal(200, Call("Install"));

            Assert.Equal(string.Format(Installed, 4), Services());
            Assert.Equal(App.Dir.TrimEnd('/') + "\\edps.log", LogFile(XDocument.Load(Config)).Value);
        }

        [Fact]
        public void AnotherSitesPageCannotInstallTheService()
        {
            // A cross-site request gets 403 and installs nothing; the same route with same-origin
            // then succeeds and writes the line with state 4.
            Assert.Equal(403, (int)App.Get("/POS/Install", "cross-site").StatusCode);
            Assert.Equal("", Services());

            Assert.Equal(200, (int)App.Get("/POS/Install", "same-origin").StatusCode);
            Assert.Equal(string.Format(Installed, 4), Services());
        }

        [Fact]
        public void StopAndStartChangeTheServiceState()
        {
            Call("Install");

            Assert.Equal(200, Call("Stop"));
            Assert.Equal(string.Format(Installed, 1), Services());
            Assert.Equal(200, Call("Start"));
            Assert.Equal(string.Format(Installed, 4), Services());
        }

        [Fact]
        public async Task UninstallRemovesTheServiceOnlyWhenConfirmed()
        {
            Call("Install");

            // Uninstall waits on a confirmation prompt, so the request runs on its own task while
            // App.Answer replies to the prompt titled "Uninstall service". Answering "n" keeps the
            // line at state 4, "y" empties the file, and both requests return 200.
            Task<int> declined = Task.Run(() => Call("Uninstall"));
            Assert.True(App.Answer(declined, "Uninstall service", "n"));
            Assert.Equal(200, await declined);
            Assert.Equal(string.Format(Installed, 4), Services());

            Task<int> confirmed = Task.Run(() => Call("Uninstall"));
            Assert.True(App.Answer(confirmed, "Uninstall service", "y"));
            Assert.Equal(200, await confirmed);
            Assert.Equal("", Services());
        }

        [Fact]
        public void StartWithoutTheServiceAndInstallWithoutItsConfigFail()
        {
            Assert.Equal(500, Call("Start"));

            // Start before any Install already gives 500. Moving the config aside makes Install
            // fail with 500 as well, and finally restores the file for later tests. Either way,
            // nothing is installed.
            File.Move(Config, Config + ".away");
            try
            {
                Assert.Equal(500, Call("Install"));
            }
            finally
            {
                File.Move(Config + ".away", Config);
            }
            Assert.Equal("", Services());
        }
    }
}
