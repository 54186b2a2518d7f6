using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>Drives Windows Forms screens from a test: finds controls, clicks menu items, waits for the PLC's answers.</summary>
    internal static class Screens
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        [System.Runtime.InteropServices.DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        static Screens()
        {
            // The X server resets when its last client leaves, and a screen that connects during the
            // reset can't open the display (the drawing library connects and leaves just before the
            // first screen does): the tests hold one connection for the whole run.
            for (int i = 0; i < 50 && XOpenDisplay(IntPtr.Zero) == IntPtr.Zero; i++) Thread.Sleep(100);
            // Mono's Windows Forms serves each control on the thread that made it: every screen of
            // the tests lives on this one thread, which keeps serving the PLC's late answers.
            var ui = new Thread(() =>
            {
                foreach (Action job in work.GetConsumingEnumerable()) job();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>Runs a test's screen work on the screens' thread and passes on its failure.</summary>
        public static void OnUiThread(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { body(); }
                    catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                    finally { Settle(); done.Set(); }
                });
                done.Wait();
            }
            failure?.Throw();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        /// <summary>Lets the screen handle its messages until the condition holds (at most 10 s).</summary>
        public static void Until(Func<bool> condition, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Lets the screen run for a moment (to see that nothing happens).</summary>
        public static void Settle()
        {
            for (int i = 0; i < 30; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Clicks an entry of a grid's context menu.</summary>
        public static void Menu(DataGridView grid, string item)
        {
            grid.ContextMenuStrip.Items[item].PerformClick();
        }

        /// <summary>Runs <paramref name="action"/>, closing every message box it shows (with <paramref name="answer"/> where given); returns their texts.</summary>
        public static List<string> MessageBoxes(Action action, DialogResult answer = DialogResult.None)
        {
            var shown = new List<string>();
            var closer = new System.Windows.Forms.Timer { Interval = 50 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName.Contains("MessageBox")).ToList())
                {
                    var text = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    shown.Add(text == null ? box.Text : (string)text.GetValue(box));
                    if (answer == DialogResult.None) box.Close();
                    else box.DialogResult = answer;
                }
            };
            closer.Start();
            action();
            Settle();
            closer.Stop();
            closer.Dispose();
            return shown;
        }

        /// <summary>Sets a cell as a user would: edit, type, leave.</summary>
        public static void Edit(DataGridView grid, int row, string column, object value)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.Rows[row].Cells[column].Value = value;
            grid.EndEdit();
        }
    }
}
