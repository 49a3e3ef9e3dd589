/*
 * Loads PrinterName from Printer.cfg in the executable's folder at construction. Write overwrites
 * the file with caller-supplied lines and returns true, since any failure throws instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ValteVel.Configs
{
    class Printers
    {
        public string PrinterName;
        public string FilePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\\\Printer.cfg";

        public Printers()
        {
            string[] formdata = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            Update(Helpers.CfgToDictionary(formdata));
        }

        private void Update(Dictionary<string, string> properties)
        {
            // PrinterName is left null when the key is absent.
            properties.TryGetValue("PrinterName", out PrinterName);
        }

        public bool Write(string[] formdata)
        {
            File.WriteAllLines(FilePath, formdata);
            return true;
        }
    }
}
