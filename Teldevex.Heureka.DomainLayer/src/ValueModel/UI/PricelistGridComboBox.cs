/*
 * A grid drop-down of the project's price lists: it fills its list from
 * Pricelist.GetProjectPricelists, accepts every pick and returns the selected list-box item as the
 * value.
 */
using System.Collections;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class PricelistGridComboBox : GridComboBox
    {
        protected override object GetDataObjectSelected(System.ComponentModel.ITypeDescriptorContext context)
        {
            return ListBox.SelectedItem;
        }

        protected override void RetrieveDataList(System.ComponentModel.ITypeDescriptorContext context)
        {
            DataList = (IList)Pricelist.GetProjectPricelists();
        }

        protected override bool ListObjectSelected(System.ComponentModel.ITypeDescriptorContext context, object selectedValue, int index)
        {
            // Every entry is accepted as a valid choice.
            return true;
        }
    }
}
