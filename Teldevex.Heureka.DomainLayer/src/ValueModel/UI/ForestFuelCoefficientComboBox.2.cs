/*
 * A property-grid dropdown that lists the cost control table's forest fuel thinning coefficient
 * sets, led by an entry that opens an editing dialog. RetrieveDataList builds the list with that
 * edit entry first. ListObjectSelected treats index 0 as the edit command, writes the edited sets
 * back and repopulates the list. Any other index is accepted as chosen.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    internal class ForestFuelCoefficientComboBox : GridComboBox
    {

        protected override object GetDataObjectSelected(System.ComponentModel.ITypeDescriptorContext context)
        {
            return ListBox.SelectedItem;
        }

        protected override void RetrieveDataList(System.ComponentModel.ITypeDescriptorContext context)
        {
            // The edited object may be the table itself or a wrapper holding it; if neither, the
            // list is left as it was.
            var costcontrols = context.Instance as CostControlTable ?? (context.Instance as CustomVisibilityObjectWrapper)?.WrappedObject as CostControlTable;
            // check that costcontroltable is in data context
            if (costcontrols == null)
                return;

            List<ForestFuelCustomCoefficients> ffccoffecients = costcontrols.ForestFuelThinningCostCoefficients;

            ListBox.DisplayMember = "Name";

            List < object > displayColls = new List<object>( ffccoffecients );

            // Index 0 always holds the edit entry, which ListObjectSelected relies on; two
            // coefficient sets give three items, with the sets at 1 and 2.
            displayColls.Insert(0, Teldevex.Heureka.DomainLayer.Properties.Resources.ForestFuelCoefficientComboBox_Edit_coefficients);

            DataList = displayColls;

        }

        protected override bool ListObjectSelected(System.ComponentModel.ITypeDescriptorContext context, object selectedValue, int index)
        {
            if (index == 0)
            {
                CostControlTable costcontrols = context.Instance as CostControlTable;
                // check that costcontroltable is in data context
                if (costcontrols == null)
                    return false;

                using (ForestFuelCoefficientsDialog forestFuelCoefficientsDialog = new ForestFuelCoefficientsDialog(costcontrols.ForestFuelThinningCostCoefficients, costcontrols.SelectedForestFuelThinningCoefficient))
                {
                    if (forestFuelCoefficientsDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Edits are stored only on OK; cancelling leaves the table untouched and
                        // returns false.
                        costcontrols.ForestFuelThinningCostCoefficients = forestFuelCoefficientsDialog.ForestFuelCustomCoefficients;
                        ForestFuelCustomCoefficients ffcusto = forestFuelCoefficientsDialog.SelectedForestFuelCustomCoefficients;
                        if(ffcusto != null && ffcusto != null)
                        {
                            // Reloads the list with the dialog's chosen set selected; true only if
                            // a coefficient set, not the edit entry, ends up selected.
                            PopulateListBox(context, ffcusto);
                            return ListBox.SelectedItem is ForestFuelCustomCoefficients;
                        }
                     }
                }

                return false;
                
            }


            // Any index above 0 is a real coefficient set and is accepted as is.
            return true;

        }

      
    }
}
