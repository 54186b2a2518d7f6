using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>Drives Windows Forms screens from a test: finds controls, clicks menu items, waits for the PLC's answers.</summary>
    internal static class Screens
    {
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

        /// <summary>Sets a cell as a user would: edit, type, leave.</summary>
        public static void Edit(DataGridView grid, int row, string column, object value)
        {
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.Rows[row].Cells[column].Value = value;
            grid.EndEdit();
        }
    }
}
