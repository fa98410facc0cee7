using System;
using System.Windows.Forms;

namespace NetworkLib
{
    /// <summary>
    /// Dialog in which the user drags over the bits of a frame to choose a signal's place. On OK,
    /// StartBit is the bit number shown on the chosen section's last cell and Length its length;
    /// with no section chosen both stay 0.
    /// </summary>
    public class MessageGrid : Form
    {
        private readonly MessageLayoutGrid grid = new MessageLayoutGrid();

        public int StartBit { get; private set; }

        public int Length { get; private set; }

        public MessageGrid()
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 224, Top = 412 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 312, Top = 412 };
            ok.Click += OkClick;
            grid.AllowAdd = true;
            grid.SetBounds(0, 0, 400, 400);
            Text = "Signal bits";
            ClientSize = new System.Drawing.Size(400, 444);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { grid, ok, cancel });
        }

        private void OkClick(object sender, EventArgs e)
        {
            Section section = grid.SelectedSection;
            if (section != null)
            {
                Length = section.Length;
                StartBit = new MessageCodec().bitReverse(section.Start + section.Length - 1);
            }
        }
    }
}
