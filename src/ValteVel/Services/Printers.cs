using ValteVel.Configs;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace ValteVel.Services
{
    class Printers
    {
        public static Dictionary<string, string> GetPrinters()
        {
            PrinterSettings.StringCollection installedPrinters = PrinterSettings.InstalledPrinters;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (string printer in installedPrinters)
                dictionary.Add(printer, printer);
            return dictionary;
        }
    }
}
