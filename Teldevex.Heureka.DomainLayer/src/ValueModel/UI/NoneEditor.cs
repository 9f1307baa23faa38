/*
 * A type editor that turns off editing in a property grid and always hands back the value it was
 * given.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class NoneEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // None shows no drop-down or dialog button.
            return System.Drawing.Design.UITypeEditorEditStyle.None;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            return value;
        }
    }
}
