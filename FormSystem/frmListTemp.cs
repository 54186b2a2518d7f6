using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FormSystem
{
    /// <summary>
    /// Template of the list screens: grids of rows, a row of input fields and buttons, the
    /// messages in the current language, and data jobs whose failures are logged and shown.
    /// </summary>
    public class frmListTemp : frmTemp
    {
        protected Dictionary<string, string> dicLoginUser = new Dictionary<string, string>();
        private readonly TableLayoutPanel body;
        private FlowLayoutPanel fields;

        public frmListTemp()
        {
            body = new TableLayoutPanel { Name = "body", Dock = DockStyle.Fill, ColumnCount = 1 };
            Controls.Add(body);
            Controls.SetChildIndex(body, 0);
            ClientSize = new Size(800, 560);
            ShowIcon = false;
            Load += (s, e) => setForm();
        }

        protected void Init(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, string name, string title)
        {
            this.dicConfig = dicConfig ?? new Dictionary<string, string>();
            this.dicLanguages = dicLanguages ?? new Dictionary<string, Hashtable>();
            this.dicFormLanguages = dicFormLanguages ?? new Dictionary<string, Hashtable>();
            Name = name;
            Text = title;
            SetFormSize();
        }

        protected string ConnStr { get { return Setting("connstring"); } }
        protected string DBIP { get { return Setting("DBIP"); } }

        protected string Setting(string key)
        {
            string value;
            return dicConfig != null && dicConfig.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Adds a read-only grid that takes its share of the screen's height.</summary>
        protected DataGridView Grid(string name, float share = 50F)
        {
            DataGridView grid = new DataGridView
            {
                Name = name, Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true,
                RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false,
                BackgroundColor = Color.White, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
            };
            body.RowStyles.Add(new RowStyle(SizeType.Percent, share));
            body.Controls.Add(grid);
            fields = null;
            return grid;
        }

        /// <summary>Adds a labelled input field to the current row of fields.</summary>
        protected T Field<T>(string label, T control, int width = 120) where T : Control
        {
            if (fields == null)
            {
                fields = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, WrapContents = true };
                body.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                body.Controls.Add(fields);
            }
            if (label != null) fields.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(6, 8, 2, 0) });
            control.Width = width;
            fields.Controls.Add(control);
            return control;
        }

        /// <summary>Adds a button to the current row of fields.</summary>
        protected Button Button(string name, string text, Action click)
        {
            Button button = Field(null, new Button { Name = name, Text = text, Height = 27 }, 90);
            button.Click += (s, e) => click();
            return button;
        }

        protected void Message(string code, string fallback)
        {
            MessageBox.Show(this, LanguageTips(code, fallback), Text);
        }

        /// <summary>Refuses a required field left empty, with a message.</summary>
        protected bool Required(Control field, string name)
        {
            if (!string.IsNullOrWhiteSpace(field.Text)) return true;
            MessageBox.Show(this, string.Format(LanguageTips("A0050", "{0}不能为空"), name), Text);
            field.Focus();
            return false;
        }

        protected bool Confirm(string code, string fallback)
        {
            return MessageBox.Show(this, LanguageTips(code, fallback), Text, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        /// <summary>Runs a data job; a failure (no database) is logged and shown.</summary>
        protected bool Try(Action job)
        {
            try
            {
                job();
                return true;
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
                MessageBox.Show(this, ex.Message, Text);
                return false;
            }
        }

        /// <summary>The value of a column in the grid's selected row.</summary>
        protected static string Selected(DataGridView grid, string column)
        {
            return grid.CurrentRow == null ? null : Convert.ToString(grid.CurrentRow.Cells[column].Value);
        }
    }
}
