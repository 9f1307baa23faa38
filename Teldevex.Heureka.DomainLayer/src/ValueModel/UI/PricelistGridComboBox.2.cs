/*
 * Supplies a grid combo box that fills its list with the project's pricelists and reports the list
 * box's current selection as the chosen value. Every selection is accepted.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Teldevex.Heureka.BaseLayer.Support;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Services;

using Teldevex.Heureka.DomainLayer.ValueModel.UI;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    /// <summary>
    /// Specialized Grid Combo Box Control. Used to Manage Pricelist Selection
    /// </summary>
    public class PricelistGridComboBox : GridComboBox
    {

        #region Methods

        protected override object GetDataObjectSelected(ITypeDescriptorContext context)
        {
            return this.ListBox.SelectedItem;
        }

        protected override void RetrieveDataList(ITypeDescriptorContext context)
        {
            // The direct cast throws InvalidCastException if the returned collection does not
            // implement IList.
            IList costTableList = (IList)Pricelist.GetProjectPricelists();
            this.DataList = costTableList;
        }

        protected override bool ListObjectSelected(ITypeDescriptorContext context, object selectedValue, int index)
        {
            // Returns true regardless of value or index, so no pick is rejected.
            return true;
        }

        #endregion

    }
}
