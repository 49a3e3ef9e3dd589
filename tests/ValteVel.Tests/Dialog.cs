using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ValteVel.Tests
{
    // The POS dialog, driven as a user drives it. Under dotnet test the program's folder would be the
    // test host's, so each scenario runs in a child process started from the tests' folder, where
    // ValteVel.exe runs too: the dialog reads and writes the same .cfg files.
    public class Dialog
    {
        private readonly SynchronizationContext ui;
        private readonly ToolStripItem posItem;
        public Form Form;

        private Dialog(SynchronizationContext ui, ToolStripItem posItem)
        {
            this.ui = ui;
            this.posItem = posItem;
        }

        // In a test: runs the scenario, a static method of PosDialogTests taking a Dialog, in a child.
        public static void Run(string scenario)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "ValteVel.Tests.exe " + scenario) { WorkingDirectory = App.Dir, UseShellExecute = false, RedirectStandardError = true };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["SCM_SERVICES"] = App.ServicesFile;
            using (Process child = Process.Start(info))
            {
                string error = child.StandardError.ReadToEnd();
                child.WaitForExit();
                Assert.True(child.ExitCode == 0, error);
            }
        }

        // In the child: the tray icon as Program.Main makes it, and the scenario on another thread.
        [STAThread]
        private static int Main(string[] args)
        {
            MethodInfo scenario = typeof(PosDialogTests).GetMethod(args[0], BindingFlags.NonPublic | BindingFlags.Static);
            int exitCode = 0;
            bool done = false;
            using (ProcessIcon pi = new ProcessIcon())
            {
                NotifyIcon icon = (NotifyIcon)typeof(ProcessIcon).GetField("ni", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pi);
                Dialog dialog = new Dialog(new WindowsFormsSynchronizationContext(), icon.ContextMenuStrip.Items[0]);
                dialog.ui.Post(state => new Thread(() =>
                {
                    try
                    {
                        scenario.Invoke(null, new object[] { dialog });
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.Error.WriteLine(e.InnerException);
                        exitCode = 1;
                    }
                    dialog.ui.Send(s => Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close()), null);
                    done = true;
                }).Start(), null);
                // The message loop, left only from the top, not from the dialog's own loop.
                while (!done)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
            return exitCode;
        }

        // Clicks the tray menu's POS item and waits until the dialog has been shown: Load binds the
        // lists, which enables Apply, and Shown greys Apply again.
        public void Open()
        {
            ui.Post(state => posItem.PerformClick(), null);
            while ((Form = Application.OpenForms.OfType<POS>().FirstOrDefault()) == null || !Form.IsHandleCreated)
                Thread.Sleep(50);
            while (!On(() => ((ComboBox)this["TypeMachine"]).Items.Count > 0 && !this["applyBtn"].Enabled))
                Thread.Sleep(50);
        }

        // Returns once the dialog has handled what came before.
        public void Wait()
        {
            On(() => 0);
        }

        public Control this[string name]
        {
            get { return Form.Controls.Find(name, true).Single(); }
        }

        public T On<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        public object Value(string name)
        {
            return On(() => this[name] is ComboBox ? ((ComboBox)this[name]).SelectedValue : this[name].Text);
        }

        public bool Visible(string name)
        {
            return On(() => this[name].Visible);
        }

        public void Set(string name, object value)
        {
            On(() => this[name] is ComboBox ? ((ComboBox)this[name]).SelectedValue = value : this[name].Text = (string)value);
        }

        // Clicks without waiting, as the click may open a message box; the task ends with the click.
        public Task Click(string name)
        {
            IAsyncResult click = Form.BeginInvoke((MethodInvoker)(() => ((Button)this[name]).PerformClick()));
            return Task.Run(() => Form.EndInvoke(click));
        }

        // Types on the keyboard into the named field.
        public void Type(string name, string text)
        {
            On(() => this[name].Focus());
            Process.Start("xdotool", "search --name ^POS$ windowfocus --sync type " + text).WaitForExit();
            Wait();
        }
    }
}
