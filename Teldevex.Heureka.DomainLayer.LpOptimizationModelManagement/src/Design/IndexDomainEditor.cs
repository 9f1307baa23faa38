using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design
{
    /// <summary>
    /// Picks the sets that index a parameter or variable in a drop-down IndexDomainControl; the
    /// choice is written to the model item when the drop-down closes.
    /// </summary>
    public class IndexDomainEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var modelItem = context?.Instance as ModelItem;
            var editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (modelItem == null || editorService == null)
            {
                return value;
            }
            using (var control = new IndexDomainControl())
            {
                control.SetModelItem(modelItem);
                editorService.DropDownControl(control);
                control.UpdateModelItem();
            }
            return value;
        }
    }
}
