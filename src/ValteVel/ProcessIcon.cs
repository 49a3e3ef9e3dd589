/*
 * Shows the program's notification-area icon with a menu that opens the POS dialog or exits.
 * Tooltip and balloon changes requested from any thread are posted to the context made with the
 * icon, which runs them where the message loop runs.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ValteVel.Properties;

namespace ValteVel
{
    class ProcessIcon : IDisposable
    {
        private NotifyIcon ni;
        // Server calls SetTip and Alert from its connection threads; the icon is changed on the thread that made it.
        private SynchronizationContext ui = new WindowsFormsSynchronizationContext();

        public ProcessIcon()
        {
            ni = new NotifyIcon();
            ni.Icon = Resources.app_icon;
            ni.Text = "ValteVel";
            ni.ContextMenuStrip = new ContextMenuStrip();
            ni.ContextMenuStrip.Items.Add("POS", Resources.Register, POS_Click);
            ni.ContextMenuStrip.Items.Add("Exit", Resources.Exit, Exit_Click);
        }

        public void Display()
        {
            ni.Visible = true;
        }

        public void SetTip(int clients)
        {
            // The client count is captured by the lambda, so the text shows the value at the
            // moment of the call even though it is set later.
            ui.Post(state => ni.Text = string.Format("ValteVel - clients: {0}", clients), null);
        }

        public void Alert(int timeout, string title, string text)
        {
            ui.Post(state => ni.ShowBalloonTip(timeout, title, text, ToolTipIcon.Info), null);
        }

        private void POS_Click(object sender, EventArgs e)
        {
            using (POS pos = new POS())
            {
                // ShowDialog blocks this menu handler until the form closes, and the using block
                // then disposes the form.
                pos.ShowDialog();
            }
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            // Ends the message loop that Main runs, after which Main disposes this icon.
            Application.Exit();
        }

        public void Dispose()
        {
            // Disposing the NotifyIcon takes the icon out of the notification area.
            ni.Dispose();
        }
    }
}
