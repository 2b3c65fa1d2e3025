using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormSystem.Forms
{
    /// <summary>
    /// A "please wait" box: the constructor shows it, runs work to its end and closes it, so the
    /// caller reads work's results on its next line; an exception of work goes on to the caller.
    /// </summary>
    public class frmWaitingBox : Form
    {
        public frmWaitingBox(EventHandler work)
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(240, 60);
            Text = "请稍候";
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = Text + "..." });
            Show();
            Refresh();
            try
            {
                work(this, EventArgs.Empty);
            }
            finally
            {
                Close();
            }
        }
    }
}
