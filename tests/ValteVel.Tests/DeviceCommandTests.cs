/*
 * Drives the running program through its socket commands and compares each JSON answer with the
 * settings files saved just before. All tests share one App process through the App collection,
 * and each starts by deleting every saved setting, so it sees only the files it saves itself. The
 * printing test counts jobs on a CUPS queue named PDF with lpstat.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ValteVel.Tests
{
    [Collection("App")]
    public class DeviceCommandTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the settings are cleared before each one.
        /// </summary>
        public DeviceCommandTests()
        {
            App.Reset();
        }

        [Fact]
        public void ZreportAsksTheTaxDeviceForCommandOne()
        {
            Assert.Equal("{\"success\":true,\"cmd\":1,\"input\":\"\"}", App.Send("zreport"));
        }

        [Fact]
        public void SignbHandsTheDocumentThroughATempFileThatIsThenDeleted()
        {
            // The command's fields are separated by "#@$1#"; the last one is the document.
            string answer = App.Send("signb#@$1#A1#B2#@$1#<doc>12345</doc>");

            // The answer keeps the parameters, puts the path of a .txt file in place of the
            // document, and the group captures that path; "\\$" matches a literal dollar sign.
            Match match = Regex.Match(answer, "^\\{\"success\":true,\"cmd\":2,\"input\":\"A1#B2#@\\$1#(.+\\.txt)\",\"document\":16\\}$");
            Assert.True(match.Success, answer);
            // The file must already be gone when the answer arrives.
            Assert.False(File.Exists(match.Groups[1].Value));
        }

        [Fact]
        public void PrinttextPrintsOnTheSavedPrinter()
        {
            Assert.Equal("{\"success\":false,\"error\":\"Please select printer at Caltatra hub settings\"}", App.Send("printtext#@$1#x#@$1#Receipt"));

            // Counting before printing lets the check hold whatever jobs the queue already has.
            int jobs = PrintJobs();
            App.Save("Printer.cfg", "PrinterName=PDF");
            // Text with a line break still has to give exactly one more job.
            Assert.Equal("{\"success\":true}", App.Send("printtext#@$1#x#@$1#Receipt\nTotal 12.50"));
            Assert.Equal(jobs + 1, PrintJobs());
        }

        private static int PrintJobs()
        {
            // "-W all" lists completed jobs as well as pending ones, so a job that has already
            // printed still counts; each job line starts with "PDF-", and Multiline lets ^ match
            // at every line.
            Process lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W all -o PDF") { UseShellExecute = false, RedirectStandardOutput = true });
            string output = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            return Regex.Matches(output, "^PDF-", RegexOptions.Multiline).Count;
        }

        /// <summary>
        /// Each terminal's saved settings shape the input. Cardlink puts the IP address and port
        /// before type and amount; EDPS serial gives "2#3#2#60" from Type, Com, Baud and Timeout;
        /// types 1, 2 and 3 become sale, refund and void for EDPS, National bank and Viva; Epay
        /// turns them into 1, 9 and 4. The Viva secret comes back as "s3cret=", trailing '='
        /// included.
        /// </summary>
        [Theory]
        [InlineData("Cardlink", "postrans#1#12.50", "{\"success\":true,\"cmd\":4,\"input\":\"10.0.0.5#4000#1#12.50\"}")]
        [InlineData("Cardlink", "postrans#2#12.50", "{\"success\":true,\"cmd\":4,\"input\":\"10.0.0.5#4000#2#12.50\"}")]
        [InlineData("Cardlink", "postrans#3#12.50#R7", "{\"success\":true,\"cmd\":4,\"input\":\"10.0.0.5#4000#3#12.50#03#R7\"}")]
        [InlineData("EDPS network", "postrans#1#12.50", "{\"success\":true,\"input\":\"edpstrans#1#localhost#8000#sale#12.50\"}")]
        [InlineData("EDPS network", "postrans#2#12.50", "{\"success\":true,\"input\":\"edpstrans#1#localhost#8000#refund#12.50\"}")]
        [InlineData("EDPS network", "postrans#3#12.50#R7", "{\"success\":true,\"input\":\"edpstrans#1#localhost#8000#void#12.50#R7\"}")]
        [InlineData("EDPS serial", "postrans#1#12.50", "{\"success\":true,\"input\":\"edpstrans#2#3#2#60#sale#12.50\"}")]
        [InlineData("EDPS serial", "postrans#2#12.50", "{\"success\":true,\"input\":\"edpstrans#2#3#2#60#refund#12.50\"}")]
        [InlineData("EDPS serial", "postrans#3#12.50#R7", "{\"success\":true,\"input\":\"edpstrans#2#3#2#60#void#12.50#R7\"}")]
        [InlineData("National bank", "postrans#1#12.50", "{\"success\":true,\"input\":\"mellontrans#1#10.0.0.5#4000#sale#12.50\"}")]
        [InlineData("Viva", "postrans#1#12.50", "{\"success\":true,\"input\":\"vivatrans#client#s3cret=#T1#sale#12.50\"}")]
        [InlineData("Viva", "postrans#2#12.50", "{\"success\":true,\"input\":\"vivatrans#client#s3cret=#T1#refund#12.50\"}")]
        [InlineData("Viva", "postrans#3#12.50#R7", "{\"success\":true,\"input\":\"vivatrans#client#s3cret=#T1#void#12.50#R7\"}")]
        [InlineData("Epay", "postrans#1#12.50", "{\"success\":true,\"cmd\":5,\"input\":\"1#12.50\"}")]
        [InlineData("Epay", "postrans#2#12.50", "{\"success\":true,\"cmd\":5,\"input\":\"9#12.50\"}")]
        [InlineData("Epay", "postrans#3#12.50#R7", "{\"success\":true,\"cmd\":5,\"input\":\"4#12.50#R7\"}")]
        public void PostransReachesTheSavedTerminal(string terminal, string command, string answer)
        {
            SaveTerminal(terminal);

            Assert.Equal(answer, App.Send(command));
        }

        /// <summary>
        /// null matches no case in SaveTerminal, so no settings file is written; the other case
        /// saves Viva with an empty TerminalID.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Viva without terminal")]
        public void PostransWithoutPosSettingsAsksForThem(string terminal)
        {
            SaveTerminal(terminal);

            Assert.Equal("{\"success\":false,\"error\":\"Please configure POS settings\"}", App.Send("postrans#1#12.50"));
        }

        [Fact]
        public void AFailedDeviceCallIsAnsweredWithAnError()
        {
            SaveTerminal("Cardlink");

            // Type 4 is used by no other case here, and its answer is an error rather than a
            // command.
            Assert.Equal("{\"success\":false,\"error\":\"Device call failed\"}", App.Send("postrans#4#12.50"));
        }

        /// <summary>
        /// The secret is stored encrypted as the program itself saves it, and the program is
        /// expected to answer with the plain value. TypeMachine picks the terminal: 1 Cardlink, 3
        /// National bank, 4 EDPS, 5 Viva. Any other name, null included, saves nothing.
        /// </summary>
        private static void SaveTerminal(string terminal)
        {
            string secret = "SecretID=" + App.Encrypt("s3cret=");
            switch (terminal)
            {
                case "Cardlink": App.Save("POS.cfg", "Type=1", "IpAddress=10.0.0.5", "Port=4000", "TypeMachine=1"); break;
                case "National bank": App.Save("POS.cfg", "Type=1", "IpAddress=10.0.0.5", "Port=4000", "TypeMachine=3"); break;
                case "EDPS network": App.Save("POS.cfg", "Type=1", "IpAddress=localhost", "Port=8000", "TypeMachine=4"); break;
                case "EDPS serial": App.Save("POS.cfg", "Type=2", "Com=3", "Baud=2", "TypeMachine=4", "Timeout=60"); break;
                case "Viva": App.Save("POS.cfg", "Type=1", "ClientID=client", secret, "TypeMachine=5", "TerminalID=T1"); break;
                case "Viva without terminal": App.Save("POS.cfg", "Type=1", "ClientID=client", secret, "TypeMachine=5", "TerminalID="); break;
                // Epay is selected by an euronet.ini with a [TCP] section, with no POS.cfg at all.
                case "Epay": App.Save("euronet.ini", "[TCP]"); break;
            }
        }

        /// <summary>
        /// The input is the key and value of the saved line followed by the command's last field:
        /// "Scale=Scale1" and "oposcall#scale#weight" give "Scale#Scale1#weight".
        /// </summary>
        [Theory]
        [InlineData("scale", "Scale.cfg", "Scale=Scale1", "{\"success\":true,\"cmd\":7,\"input\":\"Scale#Scale1#weight\"}")]
        [InlineData("drawer", "Drawer.cfg", "CashDrawer=Drawer1", "{\"success\":true,\"cmd\":7,\"input\":\"CashDrawer#Drawer1#weight\"}")]
        public void OposcallUsesTheSavedDevice(string device, string file, string saved, string answer)
        {
            // With no file saved yet, the error message names the device word taken from the
            // command.
            Assert.Equal("{\"success\":false,\"error\":\"Please select " + device + " device at Caltatra hub settings\"}", App.Send("oposcall#" + device + "#weight"));

            App.Save(file, saved);
            Assert.Equal(answer, App.Send("oposcall#" + device + "#weight"));
        }
    }
}
