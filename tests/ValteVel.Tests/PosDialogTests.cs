/*
 * Drives the POS settings dialog through Dialog.Run: each test names a private static scenario,
 * which runs by name in a child process, so its asserts fail there and surface as a non-zero exit
 * carrying their message. After the child exits, the test checks the files the dialog wrote and
 * sends postrans commands through App.Send to see that the saved settings take effect. Scenarios
 * must stay private, static and take one Dialog, because they are looked up with NonPublic and
 * Static binding flags and invoked with the dialog as their only argument.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ValteVel.Tests
{
    [Collection("App")]
    public class PosDialogTests
    {
        /// <summary>
        /// In these scenarios the four service buttons show only for TypeMachine 4 on Type 1 and
        /// are hidden for no machine or TypeMachine 1.
        /// </summary>
        private static readonly string[] ServiceButtons = { "InstService", "UnInstService", "StartService", "StopService" };

        public PosDialogTests()
        {
            App.Reset();
        }

        private static bool IsOpen()
        {
            // Used after Click(...).Wait(), when the click has finished, to tell whether the
            // button closed the dialog.
            return Application.OpenForms.OfType<POS>().Any();
        }

        [Fact]
        public void OpensFromTheTrayMenuWithItsDefaultsAndCancelWritesNothing()
        {
            Dialog.Run(nameof(OpensWithDefaults));

            // Cancel must not create POS.cfg.
            Assert.False(File.Exists(Path.Combine(App.Dir, "POS.cfg")));
        }

        private static void OpensWithDefaults(Dialog dialog)
        {
            dialog.Open();
            Assert.Equal(new Size(16, 16), dialog.On(() => dialog.Form.Icon.Size));
            // With no saved config: no machine is selected, Type is "1" and disabled, the IP group
            // shows an empty address, and the service buttons are hidden.
            Assert.Null(dialog.Value("TypeMachine"));
            Assert.Equal("1", dialog.Value("Type"));
            Assert.False(dialog.On(() => dialog["Type"].Enabled));
            Assert.True(dialog.Visible("groupIP"));
            Assert.Equal("", dialog.Value("IpAddress"));
            Assert.All(ServiceButtons, button => Assert.False(dialog.Visible(button)));

            // Click's task ends when the click handler returns, so waiting on it lets IsOpen see
            // the closed dialog.
            dialog.Click("cancelBtn").Wait();
            Assert.False(IsOpen());
        }

        [Fact]
        public void ShowsTheSavedVendorWithItsFields()
        {
            // Each Save rewrites POS.cfg before the next child starts, so each of the four
            // scenarios reads only the config saved just before it.
            App.Save("POS.cfg", "Type=2", "Com=3", "Baud=2", "TypeMachine=4", "Timeout=60");
            Dialog.Run(nameof(ShowsEdpsSerial));
            App.Save("POS.cfg", "Type=1", "IpAddress=10.0.0.5", "Port=4000", "TypeMachine=4");
            Dialog.Run(nameof(ShowsEdpsNetwork));
            // SecretID is saved encrypted, yet the scenario expects the dialog to show the plain
            // "s3cret".
            App.Save("POS.cfg", "Type=1", "ClientID=client", "SecretID=" + App.Encrypt("s3cret"), "TypeMachine=5", "TerminalID=T1");
            Dialog.Run(nameof(ShowsViva));
            App.Save("POS.cfg", "Type=2", "IpAddress=10.0.0.5", "Port=4000", "TypeMachine=1");
            Dialog.Run(nameof(ShowsCardlink));
        }

        private static void ShowsEdpsSerial(Dialog dialog)
        {
            dialog.Open();
            // Values come back in the order of the names, as strings from SelectedValue or Text,
            // so Com=3 in the file reads as "3".
            Assert.Equal(new object[] { "4", "2", "3", "2", "60" }, new[] { "TypeMachine", "Type", "Com", "Baud", "Timeout" }.Select(dialog.Value));
            Assert.True(dialog.On(() => dialog["Type"].Enabled));
            Assert.True(dialog.Visible("groupComm"));
            Assert.False(dialog.Visible("groupIP"));
        }

        private static void ShowsEdpsNetwork(Dialog dialog)
        {
            dialog.Open();
            Assert.Equal(new object[] { "4", "1", "localhost", "8000" }, new[] { "TypeMachine", "Type", "IpAddress", "Port" }.Select(dialog.Value));
            Assert.True(dialog.On(() => dialog["Type"].Enabled));
            Assert.All(ServiceButtons, button => Assert.True(dialog.Visible(button)));
            Assert.False(dialog.Visible("groupComm"));
        }

        private static void ShowsViva(Dialog dialog)
        {
            dialog.Open();
            Assert.Equal(new object[] { "5", "client", "s3cret", "T1" }, new[] { "TypeMachine", "ClientID", "SecretID", "TerminalID" }.Select(dialog.Value));
            Assert.True(dialog.Visible("groupSoftPos"));
            Assert.False(dialog.Visible("groupIP"));
            // With TypeMachine 5 the Type combo is disabled, as with no machine chosen, even
            // though Type=1 was saved.
            Assert.False(dialog.On(() => dialog["Type"].Enabled));
        }

        private static void ShowsCardlink(Dialog dialog)
        {
            dialog.Open();
            // Although Type=2 was saved, TypeMachine 1 shows Type "1" with the saved address and
            // port.
            Assert.Equal(new object[] { "1", "1", "10.0.0.5", "4000" }, new[] { "TypeMachine", "Type", "IpAddress", "Port" }.Select(dialog.Value));
            Assert.True(dialog.Visible("groupIP"));
            Assert.All(ServiceButtons, button => Assert.False(dialog.Visible(button)));
        }

        [Fact]
        public void ApplyAndOkSaveTheNetworkLinkAndEpayItsIni()
        {
            Dialog.Run(nameof(AppliesCardlinkThenOksEpay));

            // The file ends with TypeMachine=2 from the OK, and the ini file holds the IP entered
            // before Apply. postrans#1#12.50 then answers with cmd 5 and the input after the
            // command name.
            Assert.Equal(new[] { "Type=1", "IpAddress=10.0.0.5", "Port=4000", "TypeMachine=2" }, App.Read("POS.cfg"));
            Assert.Contains("LocalIP=10.0.0.5", App.Read("euronet.ini"));
            Assert.Equal("{\"success\":true,\"cmd\":5,\"input\":\"1#12.50\"}", App.Send("postrans#1#12.50"));
        }

        private static void AppliesCardlinkThenOksEpay(Dialog dialog)
        {
            dialog.Open();
            dialog.Set("TypeMachine", "1");
            dialog.Set("IpAddress", "10.0.0.5");
            dialog.Set("Port", "4000");
            // Apply writes POS.cfg, keeps the dialog open and greys Apply again. With TypeMachine
            // 1, no ini file is written yet.
            dialog.Click("applyBtn").Wait();
            Assert.True(IsOpen());
            Assert.False(dialog.On(() => dialog["applyBtn"].Enabled));
            Assert.Equal(new[] { "Type=1", "IpAddress=10.0.0.5", "Port=4000", "TypeMachine=1" }, App.Read("POS.cfg"));
            Assert.False(File.Exists(Path.Combine(App.Dir, "euronet.ini")));

            // Switching to TypeMachine 2 keeps the address and port already entered. OK then saves
            // and closes, and the test checks the ini file after the child exits.
            dialog.Set("TypeMachine", "2");
            dialog.Click("OKbtn").Wait();
            Assert.False(IsOpen());
        }

        [Theory]
        [InlineData(nameof(OksEdpsSerial), "{\"success\":true,\"input\":\"edpstrans#2#3#2#60#sale#12.50\"}", "Type=2", "Com=3", "Baud=2", "TypeMachine=4", "Timeout=60")]
        [InlineData(nameof(OksViva), "{\"success\":true,\"input\":\"vivatrans#client#s3cret#T1#sale#12.50\"}", "Type=1", "ClientID=client", "SecretID=s3cret", "TypeMachine=5", "TerminalID=T1")]
        public void OkSavesTheSettingsThatPostransThenUses(string scenario, string answer, params string[] saved)
        {
            Dialog.Run(scenario);

            // The scenario enters SecretID in plain text but the file holds App.Encrypt of it, so
            // only that expected line is rewritten before comparing. The answer shows postrans
            // built from the saved fields, e.g. Com 3, Baud 2 and Timeout 60 in the serial case.
            Assert.Equal(saved.Select(line => line == "SecretID=s3cret" ? "SecretID=" + App.Encrypt("s3cret") : line), App.Read("POS.cfg"));
            Assert.Equal(answer, App.Send("postrans#1#12.50"));
        }

        private static void OksEdpsSerial(Dialog dialog)
        {
            dialog.Open();
            dialog.Set("TypeMachine", "4");
            dialog.Set("Type", "2");
            dialog.Set("Com", "3");
            dialog.Set("Baud", "2");
            dialog.Set("Timeout", "60");
            dialog.Click("OKbtn").Wait();
        }

        private static void OksViva(Dialog dialog)
        {
            dialog.Open();
            dialog.Set("TypeMachine", "5");
            dialog.Set("ClientID", "client");
            dialog.Set("SecretID", "s3cret");
            dialog.Set("TerminalID", "T1");
            dialog.Click("OKbtn").Wait();
        }

        [Fact]
        public void PortAndTimeoutTakeDigitsOnly()
        {
            Dialog.Run(nameof(TypesLettersAndDigits));
        }

        private static void TypesLettersAndDigits(Dialog dialog)
        {
            dialog.Open();
            // Set assigns Text directly, so Type sends real key presses. Typing "a1b2" leaves
            // "12", because the letters are dropped, and the edit enables Apply.
            dialog.Type("Port", "a1b2");
            Assert.Equal("12", dialog.Value("Port"));
            Assert.True(dialog.On(() => dialog["applyBtn"].Enabled));

            // TypeMachine 4 with Type 2 is the serial setup that shows Timeout in the saved-serial
            // scenario, so it is chosen before typing there.
            dialog.Set("TypeMachine", "4");
            dialog.Set("Type", "2");
            dialog.Type("Timeout", "x3y4");
            Assert.Equal("34", dialog.Value("Timeout"));
        }

        [Fact]
        public void ServiceButtonsDriveTheEdpsServiceAndReportFailures()
        {
            Dialog.Run(nameof(DrivesTheService));
        }

        private static void DrivesTheService(Dialog dialog)
        {
            dialog.Open();
            dialog.Set("TypeMachine", "4");

            // Start before Install fails with a message box. Its Click task ends only after
            // App.Answer presses Return on that box.
            Assert.True(App.Answer(dialog.Click("StartService"), "Caltatra Device Connector", "Return"));
            dialog.Click("InstService").Wait();
            // Each button writes the same services line as the matching /POS route in
            // EdpsServiceTests: state 4 after install and start, 1 after stop.
            Assert.Equal(string.Format(EdpsServiceTests.Installed, 4), File.ReadAllText(App.ServicesFile));
            dialog.Click("StopService").Wait();
            Assert.Equal(string.Format(EdpsServiceTests.Installed, 1), File.ReadAllText(App.ServicesFile));
            dialog.Click("StartService").Wait();
            Assert.Equal(string.Format(EdpsServiceTests.Installed, 4), File.ReadAllText(App.ServicesFile));
            // Uninstall asks for confirmation; answering "y" empties the services file.
            Assert.True(App.Answer(dialog.Click("UnInstService"), "Uninstall service", "y"));
            Assert.Equal("", File.ReadAllText(App.ServicesFile));
        }
    }
}
