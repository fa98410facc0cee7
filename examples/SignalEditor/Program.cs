using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NetworkLib;

namespace SignalEditor
{
    /// <summary>
    /// One signal in a PropertyGrid (its StartBit opens the bit grid) and a box for its physical
    /// value; below them, the 64-bit frame MessageCodec.Encode gives and the value Decode reads
    /// back, shown again on every change.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            BusDataElement signal = new BusDataElement { StartBit = 0, Length = 8, Value = 0.0 };
            MessageCodec codec = new MessageCodec();
            PropertyGrid properties = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = signal };
            Label caption = new Label { Dock = DockStyle.Top, Text = "Physical value:", Height = 20 };
            TextBox value = new TextBox { Dock = DockStyle.Top, Text = "0" };
            Label frame = new Label { Dock = DockStyle.Bottom, Height = 48, Font = new Font(FontFamily.GenericMonospace, 10) };

            // The offset editor sets StartBit and Length on the signal itself, which not every
            // PropertyGrid reports as a change, so the frame is worked out again whenever the
            // program is idle and shown when it differs.
            Application.Idle += (sender, e) =>
            {
                string text = Describe(codec, signal, value.Text);
                if (text != frame.Text)
                {
                    frame.Text = text;
                    properties.Refresh();
                }
            };

            Form form = new Form { Text = "Signal editor", ClientSize = new Size(420, 480) };
            form.Controls.Add(properties);
            form.Controls.Add(value);
            form.Controls.Add(caption);
            form.Controls.Add(frame);
            Application.Run(form);
        }

        private static string Describe(MessageCodec codec, BusDataElement signal, string value)
        {
            double physical;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out physical))
                return "Not a number";
            signal.Value = physical;
            ulong encoded = codec.Encode(signal, 0UL);
            return string.Format(CultureInfo.InvariantCulture, "Frame:   {0:X16}\nDecoded: {1}", encoded, codec.Decode(signal, encoded));
        }
    }
}
