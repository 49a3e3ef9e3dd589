/*
 * Loads the cash drawer setting from Drawer.cfg in the executable's folder when constructed, and
 * Write overwrites that file with lines the caller supplies.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ValteVel.Configs
{
    class DrawerDev
    {
        public string Drawer;
        public string FilePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\\\Drawer.cfg";

        public DrawerDev()
        {
            // A missing file is read as no lines instead of throwing.
            string[] formdata = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            Update(Helpers.CfgToDictionary(formdata));
        }

        private void Update(Dictionary<string, string> properties)
        {
            properties.TryGetValue("CashDrawer", out Drawer);
        }

        /// <summary>
        /// Write does not refresh Drawer, so a new instance is needed to see the saved value; the
        /// result is always true because a failed write throws instead.
        /// </summary>
        public bool Write(string[] formdata)
        {
            File.WriteAllLines(FilePath, formdata);
            return true;
        }
    }
}
