/*
 * Opens a modal form with a ResultControl listing the result variables registered for
 * TreatmentUnit, and returns the property the user picks. Closing without OK, or pressing OK with
 * nothing picked, returns the incoming value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design
{
    /// <summary>
    /// Picks the result variable that populates a Heureka parameter from the result tree of the
    /// treatment units, as the parameter wizard offers it.
    /// </summary>
    public class ChooseColumnNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var form = new Form())
            using (var resultControl = new ResultControl())
            using (var okButton = new Button())
            {
                // The null-conditional chain leaves the title empty when there is no context or
                // property descriptor.
                form.Text = context?.PropertyDescriptor?.DisplayName;
                form.StartPosition = FormStartPosition.CenterParent;
                resultControl.Dock = DockStyle.Fill;
                resultControl.MultipleSimulations = false;
                // The variables are populated and registered for TreatmentUnit before BuildTree,
                // so the tree is built from them.
                resultControl.ResultVariables.Populate();
                resultControl.ResultVariables.Add(typeof(TreatmentUnit), null);
                resultControl.BuildTree(null, null, null);
                okButton.Text = "OK";
                okButton.Dock = DockStyle.Bottom;
                okButton.DialogResult = DialogResult.OK;
                form.Controls.Add(resultControl);
                form.Controls.Add(okButton);
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return value;
                }
                // A null selection falls back to the old value.
                return resultControl.GetSelectedResultProperty() ?? value;
            }
        }
    }
}
