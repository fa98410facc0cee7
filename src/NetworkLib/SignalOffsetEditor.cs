using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
namespace NetworkLib
{
    public class SignalOffsetEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (MessageGrid dialog = new MessageGrid())
            {
                BusDataElement element = context.Instance as BusDataElement;
                // The grid opens with default values, not the signal's current start bit or length, so
                // confirming always overwrites both.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    element.Length = dialog.Length;
                    element.StartBit = dialog.StartBit;
                    return dialog.StartBit;
                }
                // On cancel the stored start bit is returned, so the property keeps its current value.
                return element.StartBit;
            }
        }
    }
}
