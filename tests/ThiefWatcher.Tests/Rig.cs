/*
 * Sets up what the UI tests share: a CameraStandIn on a free port, a unique temporary storage
 * root, python3 scripts from the stubs folder whose output lines are collected, and Watcher forms.
 * Everything it starts is recorded, so Dispose can tear it down in order: cameras are removed from
 * the last Watcher, forms are closed, processes are killed and the camera server is stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetWaveCameraStandIn;

namespace ThiefWatcher.Tests
{
    /// <summary>
    /// The stand-ins a test needs, a storage folder, and a Watcher set up through its own panel.
    /// </summary>
    sealed class Rig : IDisposable
    {
        /// <summary>
        /// Found once, by walking up from the test binaries' folder to the first ancestor that
        /// contains a stubs folder.
        /// </summary>
        public static readonly string Stubs = Path.Combine(FindRoot(AppDomain.CurrentDomain.BaseDirectory), "stubs");
        public readonly CameraStandIn Camera;
        public readonly string CameraUrl;
        /// <summary>
        /// A new GUID-named folder per Rig keeps tests apart; the tests set TW as the container, so
        /// storage lands in Folder.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "tw-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Output = new List<string>();
        readonly List<Process> _processes = new List<Process>();
        readonly List<Form> _forms = new List<Form>();

        public Rig()
        {
            int port = NetWaveTests.FreePort();
            Camera = new CameraStandIn(port, "admin", "secret");
            CameraUrl = "http://127.0.0.1:" + port + "/";
            Directory.CreateDirectory(Folder);
        }

        static string FindRoot(string folder)
        {
            // TrimEnd drops a trailing slash so that GetDirectoryName gives the parent and not the
            // same folder: /a/b/ would give /a/b, while /a/b gives /a.
            return Directory.Exists(Path.Combine(folder, "stubs")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));
        }

        public string Folder => Path.Combine(Root, "TW");

        public Process Run(string script, params string[] args)
        {
            // The -u flag turns off Python's output buffering, so each printed line reaches
            // OutputDataReceived at once; stdin is redirected so tests can write a line to signal
            // the script.
            var process = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(Stubs, script) + " " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // The handler runs on another thread, so Output is locked here and in Printed; Data is
            // null at end of stream, and Printed skips that null.
            process.OutputDataReceived += (sender, e) => { lock (Output) Output.Add(e.Data); };
            process.BeginOutputReadLine();
            _processes.Add(process);
            // Returns only after the script has printed at least one line.
            WaitFor(() => Output.Count > 0);
            return process;
        }

        /// <summary>
        /// Pumps the window messages until the condition holds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            // A condition that is already true returns at once; a false one is retried every 50
            // ms, about 400 polls over the default 20 seconds.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                // Pumping messages lets UI work and events queued on the test thread run while the
                // test waits.
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        public bool Printed(string text)
        {
            lock (Output)
                return Output.Any(line => line != null && line.Contains(text));
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Takes the first match, and throws IndexOutOfRangeException if no control has that
            // name.
            return (T)root.Controls.Find(name, true)[0];
        }

        public static List<CameraView> Views(Watcher watcher)
        {
            return Find<FlowLayoutPanel>(watcher, "flpCameras").Controls.OfType<CameraView>().ToList();
        }

        public Watcher Watcher()
        {
            var watcher = new Watcher();
            watcher.Show();
            _forms.Add(watcher);
            return watcher;
        }

        /// <summary>
        /// Fills the control panel (protocols by name, "" for none) and saves it.
        /// </summary>
        public static string SetParameters(Watcher watcher, string trigger = "", string triggerCon = "", string alarm = "",
            string alarmCon = "", string storage = "", string storageCon = "", string photos = "0", string seconds = "1",
            DateTime? start = null, DateTime? end = null)
        {
            foreach (var (box, name) in new[] { ("cbTrigger", trigger), ("cbAlarm", alarm), ("cbStorage", storage) })
            {
                ComboBox combo = Find<ComboBox>(watcher, box);
                // Items are matched by their ToString text; for "" or an unknown name,
                // FirstOrDefault gives null, which clears the selection.
                combo.SelectedItem = combo.Items.Cast<object>().FirstOrDefault(p => p.ToString() == name);
            }
            foreach (var (field, value) in new[] { ("tbTriggerCon", triggerCon), ("tbAlarmCon", alarmCon), ("tbMessage", "Intruder"),
                ("tbStorageCon", storageCon), ("tbContainer", "TW"), ("tbPhotos", photos), ("tbSeconds", seconds) })
                Find<TextBox>(watcher, field).Text = value;
            foreach (var (picker, date) in new[] { ("dtStart", start), ("dtEnd", end) })
            {
                // Checked follows whether a date was given, so leaving a date out clears a bound
                // set by an earlier call.
                Find<DateTimePicker>(watcher, picker).Checked = date.HasValue;
                if (date.HasValue)
                    Find<DateTimePicker>(watcher, picker).Value = date.Value;
            }
            return watcher.SaveParameters();
        }

        public void Dispose()
        {
            // Removing the cameras also deletes their saved connection strings, so the next test's
            // Watcher does not load them.
            foreach (CameraView view in _forms.Count > 0 ? Views((Watcher)_forms.Last()) : new List<CameraView>())
                ((Watcher)_forms.Last()).RemoveCamera(view);
            foreach (Form form in _forms)
                form.Close();
            foreach (Process process in _processes)
                process.Kill();
            Camera.Stop();
        }
    }
}
