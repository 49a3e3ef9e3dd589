/*
 * Reads the Scale entry of Scale.cfg in the executable's folder into Scale at construction. Write
 * replaces the file's lines without reloading that field.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ValteVel.Configs
{
    class ScaleDev
    {
        public string Scale;
        public string FilePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\\\Scale.cfg";

        public ScaleDev()
        {
            // If the file does not exist, an empty line array is passed on instead of throwing.
            string[] formdata = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            Update(Helpers.CfgToDictionary(formdata));
        }

        private void Update(Dictionary<string, string> properties)
        {
            properties.TryGetValue("Scale", out Scale);
        }

        public bool Write(string[] formdata)
        {
            File.WriteAllLines(FilePath, formdata);
            return true;
        }
    }
}
