using System.Drawing;
using System.Windows.Forms;

namespace ComponentParts
{
    /// <summary>The splash window shown while the program starts; the start-up code closes it once the login form is up.</summary>
    public class Loading : Form
    {
        public Loading()
        {
            Size = new Size(360, 120);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Controls.Add(new Label
            {
                Text = "Loading…",
                Font = new Font(FontFamily.GenericSansSerif, 16F),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            });
        }
    }
}
