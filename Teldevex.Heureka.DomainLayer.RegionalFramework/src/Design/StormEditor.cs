/*
 * Lets a property grid edit values of type T through a modal dialog: values of any other type pass
 * through unchanged, and the dialog's settings replace the value only when it closes with OK.
 */
using Teldevex.Heureka.DomainLayer.RegionalFramework.UI;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.Design
{
    class StormEditor<T,U> : UITypeEditor where T:IStormSettings<U>
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string s = context.PropertyDescriptor.DisplayName;
            // A null value or one of another type is returned as it is, without opening the
            // dialog.
            if (!(value is T))
                return value;

            using (StormDialog<U> editor = new StormDialog<U>((IStormSettings<U>)value, s))
            {
                switch (editor.ShowDialog())
                {
                    case DialogResult.OK:
                        return editor.Settings;
                    // Cancel and every other dialog result keep the original value.
                    default:
                        return value;
                }
            }
        }
    }
}
