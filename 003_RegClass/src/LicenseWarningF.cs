using System.Drawing;
using System.Windows.Forms;

namespace RegClass
{
    /// <summary>
    /// The licence dialog. It shows the message; its buttons answer Yes (pick another licence
    /// file), Cancel (run without Land4LT, offered once a licence is held: T4, T7, T8) or OK
    /// (close). The licence info of T10 only closes.
    /// </summary>
    public class LicenseWarningF : Form
    {
        public LicenseWarningF(string message, DlgMode dlgMode)
        {
            Text = "Land4LT license";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(460, 220);

            var label = new Label { Text = message.Trim(), Dock = DockStyle.Fill, Padding = new Padding(12) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };

            var close = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(close);
            AcceptButton = close;
            if (dlgMode == DlgMode.T4 || dlgMode == DlgMode.T7 || dlgMode == DlgMode.T8)
            {
                buttons.Controls.Add(new Button { Text = "Run without Land4LT", AutoSize = true, DialogResult = DialogResult.Cancel });
            }
            if (dlgMode != DlgMode.T10)
            {
                buttons.Controls.Add(new Button { Text = "Load license file...", AutoSize = true, DialogResult = DialogResult.Yes });
            }

            Controls.Add(label);
            Controls.Add(buttons);
        }
    }
}
