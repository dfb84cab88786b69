using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zentevo.Tools.Tests
{
    /// <summary>
    /// Test helpers: device paths of temporary folders, the stand-ins' device log, the device
    /// settings, and answering modal boxes on a shown form.
    /// </summary>
    public static class Device
    {
        /// <summary>A new empty temporary folder, as a device path ("\tmp\...").</summary>
        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "zt-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            System.IO.Directory.CreateDirectory(path);
            return ToDevicePath(path);
        }

        public static string ToDevicePath(string path)
        {
            return path.Replace('/', '\\').TrimEnd('\\');
        }

        public static string Write(string path, string text)
        {
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Imports a WCE .reg file (UTF-16) with the given lines.</summary>
        public static void Import(params string[] lines)
        {
            string file = Path.GetTempFileName();
            System.IO.File.WriteAllLines(file, lines, System.Text.Encoding.Unicode);
            Zentevo.Tools.PDA.QRegistry.ImportFromFile(file);
        }

        /// <summary>Points DEVICE_LOG at a new file and returns its path.</summary>
        public static string NewLog()
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("DEVICE_LOG", log);
            return log;
        }

        public static string[] ReadLog(string log)
        {
            return System.IO.File.Exists(log) ? System.IO.File.ReadAllLines(log) : new string[0];
        }

        public static void Settings(string platform = null, string input = null, string id = null)
        {
            Environment.SetEnvironmentVariable("DEVICE_PLATFORM", platform);
            Environment.SetEnvironmentVariable("DEVICE_INPUT", input);
            Environment.SetEnvironmentVariable("DEVICE_ID", id);
        }

        /// <summary>
        /// Runs action while a timer answers every modal box (a MessageBox or a dialog form)
        /// with the next of the given button texts; returns "caption: text" of each box answered
        /// (a dialog form's name in place of a message).
        /// </summary>
        public static string[] Answering(Action action, params string[] answers)
        {
            var seen = new System.Collections.Generic.List<string>();
            int next = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!f.Modal || next >= answers.Length) continue;
                    Button b = FindButton(f, answers[next]);
                    if (b == null) continue;
                    var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    seen.Add(f.Text + ": " + (text != null ? text.GetValue(f) : f.Name));
                    next++;
                    b.PerformClick();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen.ToArray();
        }

        static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button && c.Text == text) return (Button)c;
                Button b = FindButton(c, text);
                if (b != null) return b;
            }
            return null;
        }

        /// <summary>A shown form of the given size, with pending events handled.</summary>
        public static Form ShowForm(int width = 240, int height = 320)
        {
            var form = new Form { Width = width, Height = height, Text = "Host" };
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
