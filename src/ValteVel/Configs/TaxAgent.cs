/*
 * Loads settings from SignB.cfg in the executable's folder into eleven string fields when
 * constructed. Write overwrites the file with the given lines, returns true unless it throws, and
 * does not reload the fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ValteVel.Configs
{
    class TaxAgent
    {
        public string Registration;
        public string Type;
        public string Port;
        public string IpAddress;
        public string DevSn;
        public string SServer;
        public string SPort;
        public string SPassword;
        public string RegNumber;
        public string SecretKey;
        public string ClientInfo;

        public TaxAgent()
        {
            string[] formdata = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            Update(Helpers.CfgToDictionary(formdata));
        }

        /// <summary>
        /// This initializer runs before the constructor body even though it is declared after it,
        /// so the path is ready when the constructor checks for the file.
        /// </summary>
        public string FilePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\\\SignB.cfg";

        /// <summary>
        /// Each key is copied into the field of the same name as a raw string. Any key that is not
        /// present leaves its field null.
        /// </summary>
        private void Update(Dictionary<string, string> properties)
        {
            properties.TryGetValue("Registration", out Registration);
            properties.TryGetValue("Type", out Type);
            properties.TryGetValue("Port", out Port);
            properties.TryGetValue("IpAddress", out IpAddress);
            properties.TryGetValue("DevSn", out DevSn);
            properties.TryGetValue("SServer", out SServer);
            properties.TryGetValue("SPort", out SPort);
            properties.TryGetValue("SPassword", out SPassword);
            properties.TryGetValue("RegNumber", out RegNumber);
            properties.TryGetValue("SecretKey", out SecretKey);
            properties.TryGetValue("ClientInfo", out ClientInfo);
        }

        public bool Write(string[] formdata)
        {
            File.WriteAllLines(FilePath, formdata);
            return true;
        }
    }
}
