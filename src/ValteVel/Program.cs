/*
 * Starts Server with the tray icon and WebServer, runs a formless message loop until Exit ends it,
 * then disposes the icon and stops WebServer.
 */
using System;
using System.Windows.Forms;

namespace ValteVel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            using (ProcessIcon pi = new ProcessIcon())
            {
                Server.Instance.Start(pi);
                WebServer.Instance.Start();
                Application.Run();
            }
            WebServer.Instance.Stop();
        }
    }
}
