/*
 * CreateEuronetIni rebuilds an ini file from the POS.cfg settings. EncryptPassword and
 * DecryptPassword convert passwords to and from Base64 AES text using one fixed key. The remaining
 * methods install, remove, start or stop the EDPOSSVR service through ServiceInstaller, and each
 * reports failure by printing the exception message and returning false instead of throwing.
 */
using ValteVel.Configs;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace ValteVel.Services
{
    class POS
    {
        private static string iniPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\\\euronet.ini";
        /// <summary>
        /// The UTF-8 bytes of this string are used directly as the AES key, so their count must be
        /// 16, 24 or 32, or setting Aes.Key throws.
        /// </summary>
        private static string LanrivoCustomPassPhase = "PLACEHOLDER_KEY!";

        public POS()
        { }

        /// <summary>
        /// The old file is deleted first because the profile API merges keys into an existing file.
        /// When TypeMachine is not "2", nothing is rewritten and the file stays absent.
        /// </summary>
        public static void CreateEuronetIni()
        {
            ValteVel.Configs.POS posConfig = new ValteVel.Configs.POS();
            if (File.Exists(iniPath))
                File.Delete(iniPath);
            if (posConfig.TypeMachine == "2")
            {
                POS.IniFile iniFile = new POS.IniFile(iniPath);
                iniFile.Write("TimerA", "6", "Timers");
                iniFile.Write("TimerC", "120", "Timers");
                iniFile.Write("ComPort", "COM1", "Serial");
                iniFile.Write("BaudRate", "9600", "Serial");
                iniFile.Write("TCPconnect", "True", "TCP");
                // A null value makes the profile API delete the key instead of writing it, so an
                // IpAddress or Port missing from POS.cfg leaves no entry.
                iniFile.Write("LocalIP", posConfig.IpAddress, "TCP");
                iniFile.Write("Port", posConfig.Port, "TCP");
                iniFile.Write("ExtendedInfo", "True", "system");
                iniFile.Write("ExtraErrorCodes", "False", "system");
                iniFile.Write("DLLver", "True", "system");
                iniFile.Write("ReceiptOnECR", "False", "system");
                // Each backslash is doubled, so a folder C:\App is stored as C:\\App.
                iniFile.Write("ECRReceiptFile", Path.GetDirectoryName(Application.ExecutablePath).Replace("\\", "\\\\"), "system");
                iniFile.Write("CharsPerLine", "38", "system");
                iniFile.Write("ReceiptLang", "Greek", "system");
                iniFile.Write("SignSpace", "2", "system");
                iniFile.Write("ActiveLog", "0", "system");
                iniFile.Write("ECRLogDir", (Path.GetDirectoryName(Application.ExecutablePath) + "\\posLog").Replace("\\", "\\\\"), "system");
            }
        }

        /// <summary>
        /// Reverses EncryptPassword by decoding the Base64, decrypting with the same key and IV,
        /// and reading the result as text. Null or empty input returns null, and input that is not
        /// Base64 or was not produced with this key throws.
        /// </summary>
        public static string DecryptPassword(string encryptedPassword)
        {
            if (!string.IsNullOrEmpty(encryptedPassword))
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(POS.LanrivoCustomPassPhase);
                    aes.IV = new byte[16];
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                    using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(encryptedPassword)))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                                return streamReader.ReadToEnd();
                        }
                    }
                }
            }
            else
                return null;
        }

        /// <summary>
        /// With the default CBC mode and PKCS7 padding, the UTF-8 text is rounded up to whole
        /// 16-byte blocks. For example, an empty or null password still yields one 16-byte block,
        /// which is 24 Base64 characters.
        /// </summary>
        public static string EncryptPassword(string password)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(POS.LanrivoCustomPassPhase);
                aes.IV = new byte[16];
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(password);
                        }
                    }
                    // The array is read only after the inner usings end, because disposing the
                    // CryptoStream writes the final padded block; ToArray still works even though
                    // that disposal closed the MemoryStream.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        /// <summary>
        /// EditXML runs before installation so the service's first start already logs to the
        /// application folder. If it throws, for instance because the config file is missing,
        /// nothing is installed and false is returned.
        /// </summary>
        public static bool InstallAndStart()
        {
            string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
            try
            {
                POS.EditXML();
                ServiceInstaller.InstallAndStart("EDPOSSVR", "EDPOSSVR", directoryName + "\\EDPS.Terminal.Service\\EDPS.Terminal.Service.exe");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true also when the user declines or the service is not installed; only an
        /// exception yields false. ServiceIsInstalled is checked only after a Yes answer.
        /// </summary>
        public static bool UnInstallSrv()
        {
            try
            {
                if (MessageBox.Show("Confirm uninstall?", "Uninstall service", MessageBoxButtons.YesNo) == DialogResult.Yes && ServiceInstaller.ServiceIsInstalled("EDPOSSVR"))
                    ServiceInstaller.Uninstall("EDPOSSVR");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// AStart chooses between starting and stopping EDPOSSVR; a true result only means that no
        /// exception was thrown.
        /// </summary>
        public static bool StartStopService(bool AStart)
        {
            try
            {
                if (AStart)
                    ServiceInstaller.StartService("EDPOSSVR");
                else
                    ServiceInstaller.StopService("EDPOSSVR");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the value attribute of every appSettings add element whose key is LogFile to
        /// edps.log in the application folder, then saves the file over itself; all other settings
        /// are kept as loaded.
        /// </summary>
        private static void EditXML()
        {
            string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(directoryName + "\\EDPS.Terminal.Service\\EDPS.Terminal.Service.exe.config");
            foreach (XmlNode selectNode in xmlDocument.SelectNodes("configuration/appSettings/add"))
            {
                if (selectNode.Attributes["key"].Value == "LogFile")
                    selectNode.Attributes["value"].Value = directoryName + "\\edps.log";
            }
            xmlDocument.Save(directoryName + "\\EDPS.Terminal.Service\\EDPS.Terminal.Service.exe.config");
        }

        /// <summary>
        /// Thin wrapper over the kernel32 profile functions; when no section is given, the assembly
        /// name held in EXE is used as the section.
        /// </summary>
        private class IniFile
        {
            private string EXE = Assembly.GetExecutingAssembly().GetName().Name;
            private string Path;

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            private static extern long WritePrivateProfileString(
              string Section,
              string Key,
              string Value,
              string FilePath);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            private static extern int GetPrivateProfileString(
              string Section,
              string Key,
              string Default,
              StringBuilder RetVal,
              int Size,
              string FilePath);

            /// <summary>
            /// A null path falls back to the assembly name plus .ini, and FileInfo resolves any
            /// relative path against the current directory.
            /// </summary>
            public IniFile(string IniPath = null) => this.Path = new FileInfo(IniPath ?? this.EXE + ".ini").FullName;

            public string Read(string Key, string Section = null)
            {
                StringBuilder RetVal = new StringBuilder(255);
                // The 255-character buffer holds at most 254 characters plus the terminator, so
                // longer values come back shortened; a missing key yields the empty default.
                POS.IniFile.GetPrivateProfileString(Section ?? this.EXE, Key, "", RetVal, 255, this.Path);
                return RetVal.ToString();
            }

            public void Write(string Key, string Value, string Section = null) => POS.IniFile.WritePrivateProfileString(Section ?? this.EXE, Key, Value, this.Path);

            /// <summary>
            /// A null value makes WritePrivateProfileString remove the key, and a null key, as
            /// DeleteSection passes, removes the whole section.
            /// </summary>
            public void DeleteKey(string Key, string Section = null) => this.Write(Key, null, Section ?? this.EXE);

            public void DeleteSection(string Section = null) => this.Write(null, null, Section ?? this.EXE);

            /// <summary>
            /// A key stored with an empty value also reports false, since only the length of the
            /// text read is checked.
            /// </summary>
            public bool KeyExists(string Key, string Section = null) => this.Read(Key, Section).Length > 0;
        }
    }
}
