/*
 * Test helper: a host window as the host stand-in joins it, on a copy of the shipped working-area
 * files, so that tests may change and write the configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Sage.UI.WorkingArea;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SageUIWorkingArea.Tests
{
    internal class TestArea : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "wa-" + Guid.NewGuid().ToString("N"));
        public Form Window;
        public ShellContainer Container;
        private readonly StringWriter _HostOutput = new StringWriter();

        /// <summary>
        /// An exception in a window's event surfaces in the test instead of a dialog that would
        /// wait for an answer. Mono's HttpUtility builds its encoder on first use and keeps the
        /// exception if that first use is aborted, as a data-set gadget aborts its load thread when
        /// a page closes: every later HtmlEncode then throws ThreadAbortException. The first use
        /// happens here, on a thread nothing aborts.
        /// </summary>
        static TestArea()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            System.Web.HttpUtility.HtmlAttributeEncode("&");
        }

        public TestArea()
        {
            string shipped = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "SageUIWorkingArea", "WorkingArea"));
            Host.Program.Copy(shipped, Path.Combine(Folder, "files"));
            File.WriteAllText(Path.Combine(Folder, "Host.settings.xml"),
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.settings.xml"))
                    .Replace("../../../../../SageUIWorkingArea/WorkingArea", "files"));
        }

        public string WorkingAreaFile(string name)
        {
            return Path.Combine(Folder, "files", "UI", "WorkingArea", name);
        }

        public WorkingAreaShell Shell
        {
            get { return (WorkingAreaShell)Container.Shell; }
        }

        /// <summary>
        /// What the host stand-in wrote of the Execute calls it received.
        /// </summary>
        public string HostOutput
        {
            get { lock (_HostOutput) return _HostOutput.ToString(); }
        }

        public static string Executed(string caption, string commandId, string commandData)
        {
            return "Execute: caption=\"" + caption + "\" commandId=\"" + commandId + "\" commandData=\"" + commandData + "\"";
        }

        /// <summary>
        /// Joins a new container as the host does, shows it in a new window and runs the theme.
        /// </summary>
        public void Run(string theme)
        {
            if (Window != null) Window.Dispose();
            Window = new Form();
            Container = new ShellContainer();
            Host.Program.Join(Container, Path.Combine(Folder, "Host.settings.xml"));
            Console.SetOut(TextWriter.Synchronized(_HostOutput));
            Container.Dock = DockStyle.Fill;
            Window.Size = new System.Drawing.Size(1000, 700);
            Window.Controls.Add(Container);
            Window.Show();
            Container.Shell.Run(theme, false);
            Pump(200);
        }

        /// <summary>
        /// Pumps the window's messages until the condition holds, thirty seconds at most (a first run on a new machine is slow).
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < end)
                Pump(20);
            return condition();
        }

        /// <summary>
        /// Once a form whose type name contains the name is open, answers it with the action. The
        /// timer also ticks inside the modal loops of dialogs opened before it fires.
        /// </summary>
        public static void WhenOpen(string typeName, Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains(typeName));
                if (form == null) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
        }

        public void Edit(string file, string from, string to)
        {
            string path = WorkingAreaFile(file);
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        /// <summary>
        /// The error shown on the title of the panel's frame.
        /// </summary>
        public string PanelError(string panel)
        {
            object frame = Shell._Page.Workspace.GetPanel(panel).Frame;
            return ((ErrorProvider)Field(frame, "PanelErrorProvider")).GetError((Control)Field(frame, "Title"));
        }

        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// The window's last queued events run before the next test starts.
        /// </summary>
        public void Dispose()
        {
            if (Window != null) Window.Dispose();
            Pump(500);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
