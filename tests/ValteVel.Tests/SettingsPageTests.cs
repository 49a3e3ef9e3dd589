/*
 * Posts the settings page's forms to /TaxAgent, /Printers, /POS and /OPOS, then checks the cfg
 * files written, the HTML the page renders next, and the answers to commands sent through App.Send
 * that use those files. Every accepted post answers 302 Found with Location "./". SecretKey and
 * SecretID are stored as App.Encrypt of the entered value and shown on the page in plain text.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using Xunit;

namespace ValteVel.Tests
{
    [Collection("App")]
    public class SettingsPageTests
    {
        public SettingsPageTests()
        {
            App.Reset();
        }

        private static void AssertRedirectedHome(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("./", response.Headers.Location.OriginalString);
        }

        [Fact]
        public void PageShowsTheSavedSettingsAndTheInstalledDevices()
        {
            // opos-devices lists one device per line and may repeat a key, here two Scale entries.
            // The page offers each entry and marks as selected the one named in Scale.cfg or
            // Drawer.cfg.
            App.Save("opos-devices", "Scale=Scale1", "Scale=Scale2", "CashDrawer=Drawer1");
            App.Save("SignB.cfg", "Type=1", "IpAddress=10.0.0.7", "SecretKey=" + App.Encrypt("k3y"));
            App.Save("Printer.cfg", "PrinterName=PDF");
            App.Save("POS.cfg", "Type=1", "ClientID=client", "SecretID=" + App.Encrypt("s3cret"), "TypeMachine=5", "TerminalID=T1");
            App.Save("Scale.cfg", "Scale=Scale2");
            App.Save("Drawer.cfg", "CashDrawer=Drawer1");

            string page = App.Page();

            Assert.Contains("<select class=\"form-select mb-3\" name=\"device\"", page);
            Assert.Contains("name=\"IpAddress\" value=\"10.0.0.7\">", page);
            Assert.Contains("name=\"SecretKey\" value=\"k3y\">", page);
            Assert.Contains("<option value=\"PDF\" selected>PDF</option>", page);
            Assert.Contains("<option value=\"5\" selected>Viva</option>", page);
            Assert.Contains("name=\"ClientID\" value=\"client\">", page);
            Assert.Contains("name=\"SecretID\" value=\"s3cret\">", page);
            // Unselected options carry a space where "selected" would stand, and the assertions
            // match that exact text.
            Assert.Contains("<option value=\"Scale1\" >Scale1</option>", page);
            Assert.Contains("<option value=\"Scale2\" selected>Scale2</option>", page);
            Assert.Contains("<option value=\"Drawer1\" selected>Drawer1</option>", page);
        }

        [Fact]
        public void TaxAgentIsSavedWithItsSecretKeyEncrypted()
        {
            AssertRedirectedHome(App.Post("/TaxAgent", "Type=0&Port=3&IpAddress=&DevSn=SN1&Registration=R1&SServer=tax.example&SPort=443&SPassword=aes&RegNumber=99&SecretKey=k3y&ClientInfo=shop"));

            // The file keeps the form's field order and empty values such as "IpAddress="; only
            // SecretKey changes, to its encrypted form.
            Assert.Equal(new[] { "Type=0", "Port=3", "IpAddress=", "DevSn=SN1", "Registration=R1", "SServer=tax.example", "SPort=443", "SPassword=aes", "RegNumber=99", "SecretKey=" + App.Encrypt("k3y"), "ClientInfo=shop" },
                App.Read("SignB.cfg"));
            Assert.Contains("name=\"SecretKey\" value=\"k3y\">", App.Page());
        }

        [Fact]
        public void ValuesWithSpacesMarkupAmpersandsAndEqualSignsAreSavedAndShownWhole()
        {
            // In the form body, %26 is '&', %3D is '=', '+' is a space, %3C and %3E are '<' and
            // '>', and %22 is '"'. The file stores each decoded value whole, so "a&b=c" survives
            // its own '='. The page HTML-encodes & < > and " when it renders.
            AssertRedirectedHome(App.Post("/TaxAgent", "Type=1&SPassword=a%26b%3Dc&SecretKey=x%26y&ClientInfo=Shop+%3Cb%3ENorth%3C%2Fb%3E+%22A%22"));

            Assert.Equal(new[] { "Type=1", "SPassword=a&b=c", "SecretKey=" + App.Encrypt("x&y"), "ClientInfo=Shop <b>North</b> \"A\"" }, App.Read("SignB.cfg"));
            string page = App.Page();
            Assert.Contains("name=\"SPassword\" value=\"a&amp;b=c\">", page);
            Assert.Contains("name=\"SecretKey\" value=\"x&amp;y\">", page);
            Assert.Contains("name=\"ClientInfo\" value=\"Shop &lt;b&gt;North&lt;/b&gt; &quot;A&quot;\">", page);
        }

        [Fact]
        public void OnlyThePageItselfSavesSettings()
        {
            // A post naming a foreign site as its origin gets 403 and writes no SignB.cfg; one
            // naming the page's own local origin is saved.
            Assert.Equal(HttpStatusCode.Forbidden, App.Post("/TaxAgent", "Type=1&IpAddress=10.0.0.66", "http://shop.example").StatusCode);
            Assert.False(File.Exists(Path.Combine(App.Dir, "SignB.cfg")));

            AssertRedirectedHome(App.Post("/TaxAgent", "Type=1&IpAddress=10.0.0.7", "http://localhost:5000"));
            Assert.Equal(new[] { "Type=1", "IpAddress=10.0.0.7" }, App.Read("SignB.cfg"));
        }

        [Fact]
        public void PrinterIsSavedAndPrintedOn()
        {
            AssertRedirectedHome(App.Post("/Printers", "PrinterName=PDF"));

            Assert.Equal(new[] { "PrinterName=PDF" }, App.Read("Printer.cfg"));
            Assert.Contains("<option value=\"PDF\" selected>PDF</option>", App.Page());
            // Once Printer.cfg names a printer, printtext succeeds.
            Assert.Equal("{\"success\":true}", App.Send("printtext#@$1#x#@$1#Receipt"));
        }

        [Fact]
        public void EpayTerminalIsSavedWithItsEuronetIni()
        {
            // TypeMachine 2 writes every posted field to POS.cfg, including an encrypted empty
            // SecretID, and also writes the ini file.
            AssertRedirectedHome(App.Post("/POS", "TypeMachine=2&Type=1&IpAddress=10.0.0.9&Port=4100&Com=1&Baud=1&Timeout=&ClientID=&SecretID=&TerminalID="));

            Assert.Equal(new[] { "TypeMachine=2", "Type=1", "IpAddress=10.0.0.9", "Port=4100", "Com=1", "Baud=1", "Timeout=", "ClientID=", "SecretID=" + App.Encrypt(""), "TerminalID=" },
                App.Read("POS.cfg"));
            // The ini takes its values from the post: Com=1 becomes COM1, Baud=1 becomes 9600, and
            // IpAddress and Port go under [TCP]. Its paths use the app folder with the trailing
            // '/' trimmed.
            Assert.Equal(new[] { "[Timers]", "TimerA=6", "TimerC=120", "[Serial]", "ComPort=COM1", "BaudRate=9600", "[TCP]", "TCPconnect=True", "LocalIP=10.0.0.9", "Port=4100",
                "[system]", "ExtendedInfo=True", "ExtraErrorCodes=False", "DLLver=True", "ReceiptOnECR=False", "ECRReceiptFile=" + App.Dir.TrimEnd('/'), "CharsPerLine=38",
                "ReceiptLang=Greek", "SignSpace=2", "ActiveLog=0", "ECRLogDir=" + App.Dir.TrimEnd('/') + "\\\\posLog" },
                App.Read("euronet.ini"));
            Assert.Equal("{\"success\":true,\"cmd\":5,\"input\":\"1#12.50\"}", App.Send("postrans#1#12.50"));
        }

        [Fact]
        public void OtherTerminalIsSavedWithItsSecretEncryptedAndNoEuronetIni()
        {
            // An ini file is planted first, so the later check shows that the TypeMachine 5 post
            // removes it rather than just not writing one.
            App.Save("euronet.ini", "[TCP]");

            AssertRedirectedHome(App.Post("/POS", "TypeMachine=5&Type=1&IpAddress=&Port=&ClientID=client&SecretID=s3cret&TerminalID=T1"));

            Assert.Equal(new[] { "TypeMachine=5", "Type=1", "IpAddress=", "Port=", "ClientID=client", "SecretID=" + App.Encrypt("s3cret"), "TerminalID=T1" }, App.Read("POS.cfg"));
            Assert.False(File.Exists(Path.Combine(App.Dir, "euronet.ini")));
            Assert.Equal("{\"success\":true,\"input\":\"vivatrans#client#s3cret#T1#sale#12.50\"}", App.Send("postrans#1#12.50"));
        }

        [Fact]
        public void OposDevicesAreSavedAndUsed()
        {
            // One post writes both keys to both Scale.cfg and Drawer.cfg. oposcall#scale and
            // oposcall#drawer each pick their own key, giving Scale1 and Drawer1.
            AssertRedirectedHome(App.Post("/OPOS", "Scale=Scale1&CashDrawer=Drawer1"));

            Assert.Equal(new[] { "Scale=Scale1", "CashDrawer=Drawer1" }, App.Read("Scale.cfg"));
            Assert.Equal(new[] { "Scale=Scale1", "CashDrawer=Drawer1" }, App.Read("Drawer.cfg"));
            Assert.Equal("{\"success\":true,\"cmd\":7,\"input\":\"Scale#Scale1#weight\"}", App.Send("oposcall#scale#weight"));
            Assert.Equal("{\"success\":true,\"cmd\":7,\"input\":\"CashDrawer#Drawer1#weight\"}", App.Send("oposcall#drawer#weight"));
        }
    }
}
