/*
 * A property-grid type editor that offers no editing UI. GetEditStyle reports None, and EditValue
 * returns the incoming value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class NoneEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return value;//No changes are made
        }
    }
}
