/*
 * The tick box of one item of a CheckBoxComboBox; ComboBoxItem is the item itself.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.CheckBoxComboBoxNamespace
{
    public class CheckBoxComboBoxItem : CheckBox
    {
        private readonly CheckBoxComboBox _owner;

        public CheckBoxComboBoxItem(CheckBoxComboBox owner, object comboBoxItem)
        {
            _owner = owner;
            ComboBoxItem = comboBoxItem;
            AutoSize = true;
        }

        public object ComboBoxItem { get; }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            _owner.OnCheckBoxCheckedChanged(this);
        }
    }
}
