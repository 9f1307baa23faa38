using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design
{
    /// <summary>
    /// Edits the definition of a set, parameter, variable or constraint in the definition form;
    /// the form writes the new text to the model item when the user confirms.
    /// </summary>
    public class DefinitionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var formula = value as IFormula;
            if (formula == null || formula.ModelItem == null)
            {
                return value;
            }
            using (var form = new DefinitionForm(formula))
            {
                form.ShowDialog();
            }
            return value;
        }
    }
}
