/*
 * Loads POS settings from POS.cfg in the executable's folder into public string fields when
 * constructed. Write replaces the file's lines but leaves the loaded fields unchanged, so a new
 * instance must be created to read saved values.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ValteVel.Configs
{
    class POS
    {
        public string Type;
        public string TypeMachine;
        public string Com;
        public string Port;
        public string IpAddress;
        public string Baud;
        public string Timeout;
        public string ClientID;
        public string SecretID;
        public string TerminalID;

        public POS()
        {
            string[] formdata = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            Update(Helpers.CfgToDictionary(formdata));
        }

        /// <summary>
        /// Field initializers run before any constructor body even though this one is declared
        /// after the constructor, so FilePath is already set when the constructor reads it.
        /// </summary>
        public string FilePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\\\POS.cfg";

        /// <summary>
        /// Each key fills the field of the same name, and values stay unparsed strings. A key that
        /// is not in the dictionary leaves its field null.
        /// </summary>
        private void Update(Dictionary<string, string> properties)
        {
            properties.TryGetValue("Type", out Type);
            properties.TryGetValue("Port", out Port);
            properties.TryGetValue("IpAddress", out IpAddress);
            properties.TryGetValue("TypeMachine", out TypeMachine);
            properties.TryGetValue("Com", out Com);
            properties.TryGetValue("Baud", out Baud);
            properties.TryGetValue("Timeout", out Timeout);
            properties.TryGetValue("ClientID", out ClientID);
            properties.TryGetValue("SecretID", out SecretID);
            properties.TryGetValue("TerminalID", out TerminalID);
        }

        public bool Write(string[] formdata)
        {
            File.WriteAllLines(FilePath, formdata);
            return true;
        }
    }
}
