using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ValteVel.Tests
{
    // Runs ValteVel.exe as a user starts it (mono, MONO_IOMAP=all) from the tests' output folder,
    // where the build put it, its stand-ins and the .cfg files it reads.
    public sealed class App : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string ServicesFile = Path.Combine(Dir, "scm-services");
        private readonly Process process;

        public App()
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "ValteVel.exe") { WorkingDirectory = Dir, UseShellExecute = false };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["OPOS_DEVICES"] = Path.Combine(Dir, "opos-devices");
            info.EnvironmentVariables["SCM_SERVICES"] = ServicesFile;
            process = Process.Start(info);
            WaitForPort(8181);
            WaitForPort(5000);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }

        private static void WaitForPort(int port)
        {
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("localhost", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("ValteVel did not listen on port " + port);
        }

        public static string Send(string command)
        {
            using (ClientWebSocket socket = new ClientWebSocket())
            {
                socket.ConnectAsync(new Uri("ws://localhost:8181"), CancellationToken.None).Wait();
                socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(command)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                byte[] buffer = new byte[65536];
                WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(30000).Token).Result;
                socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
                return Encoding.UTF8.GetString(buffer, 0, result.Count);
            }
        }

        // Saves a settings file as the program's user would, beside ValteVel.exe.
        public static void Save(string file, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Dir, file), lines);
        }

        // Removes every saved setting, so that each test starts from none.
        public static void Reset()
        {
            foreach (string file in Directory.GetFiles(Dir, "*.cfg"))
                File.Delete(file);
            File.Delete(Path.Combine(Dir, "euronet.ini"));
            File.Delete(ServicesFile);
        }

        // Answers the message box that asking waits on with the key of a button, pressed and not
        // released: Mono hands a late key release to the next message box. Tells whether there was one.
        public static bool Answer(Task asking, string title, string key)
        {
            bool answered = false;
            while (!asking.Wait(500))
            {
                Process xdotool = Process.Start("xdotool", "search --name \"^" + title + "$\" keydown --window %1 " + key);
                xdotool.WaitForExit();
                answered |= xdotool.ExitCode == 0;
            }
            return answered;
        }

        // site is the Sec-Fetch-Site header with which a browser tells whose page sent the request.
        public static HttpResponseMessage Get(string path, string site = null)
        {
            using (HttpClient client = new HttpClient())
            {
                if (site != null)
                    client.DefaultRequestHeaders.Add("Sec-Fetch-Site", site);
                return client.GetAsync("http://localhost:5000" + path).Result;
            }
        }

        // Posts a form as a browser does, from the page at origin if one is named; the redirect is not followed.
        public static HttpResponseMessage Post(string path, string form, string origin = null)
        {
            using (HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                if (origin != null)
                    client.DefaultRequestHeaders.Add("Origin", origin);
                return client.PostAsync("http://localhost:5000" + path, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
            }
        }

        public static string[] Read(string file)
        {
            return File.ReadAllLines(Path.Combine(Dir, file));
        }

        public static string Encrypt(string secret)
        {
            return Services.POS.EncryptPassword(secret);
        }

        public static string Page()
        {
            return Get("/").Content.ReadAsStringAsync().Result;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }
}
