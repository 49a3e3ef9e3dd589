/*
 * Builds a dictionary of installed printer names from PrinterSettings.InstalledPrinters, using
 * each name as both key and value.
 */
using ValteVel.Configs;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace ValteVel.Services
{
    class Printers
    {
        public static Dictionary<string, string> GetPrinters()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (string printer in PrinterSettings.InstalledPrinters)
                dictionary.Add(printer, printer);
            return dictionary;
        }
    }
}
