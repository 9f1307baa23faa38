/*
 * Supplies a settings-grid drop-down that lists a cost table's forest-fuel thinning coefficient
 * sets, with an edit entry at index 0. RetrieveDataList builds the list from the grid instance,
 * and ListObjectSelected decides whether a pick is accepted: index 0 opens the dialog, stores the
 * edited sets and repopulates the list with the chosen set.
 */
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
	class ForestFuelCoefficientComboBox : GridComboBox
	{

		protected override object GetDataObjectSelected(ITypeDescriptorContext context)
		{
			return ListBox.SelectedItem;
		}

		protected override void RetrieveDataList(ITypeDescriptorContext context)
		{
			// The grid instance may be the table itself or a wrapper around it, so both are tried.
			CostControlTable costControlTable = context.Instance as CostControlTable;	// null if being used as editor
			if (costControlTable == null)
				costControlTable = (context.Instance as CustomVisibilityObjectWrapper)?.WrappedObject as CostControlTable;

			if (costControlTable == null)
				return;

			List<ForestFuelCustomCoefficients> ret = costControlTable.ForestFuelThinningCostCoefficients;
			ListBox.DisplayMember = nameof(ForestFuelCustomCoefficients.Name);
			List<object> tmp = new List<object>(ret);
			// The edit entry takes index 0, so coefficient sets appear from index 1 onward;
			// ListObjectSelected relies on this.
			tmp.Insert(0, Resources.ForestFuelCoefficientComboBox_Edit_coefficients);
			DataList = tmp;
		}

		protected override bool ListObjectSelected(ITypeDescriptorContext context, object selectedValue, int index)
		{
			// Any index other than 0 is a coefficient set and is accepted as is.
			if (index == 0)
			{
				CostControlTable costControlTable = context.Instance as CostControlTable;	// null if being used as editor
				if (costControlTable == null)
					return false;

				using (var dlg = new ForestFuelCoefficientsDialog(costControlTable.ForestFuelThinningCostCoefficients, costControlTable.SelectedForestFuelThinningCoefficient))
				{
					// If the dialog is cancelled, the table keeps its sets and the pick is
					// rejected.
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						costControlTable.ForestFuelThinningCostCoefficients = dlg.ForestFuelCustomCoefficients;
						ForestFuelCustomCoefficients selectedObject = dlg.SelectedForestFuelCustomCoefficients;
						if (selectedObject != null && selectedObject != null)
						{
							PopulateListBox(context, selectedObject);        // Makes the listbox repopulate it with the new default value or selected value
                            // The pick is accepted only if the repopulated list ends up selecting
                            // a coefficient set rather than the edit entry.
                            return ListBox.SelectedItem is ForestFuelCustomCoefficients;
						}
					}
					return false;
				}
			}
			else
				return true;
		}
	}
}
