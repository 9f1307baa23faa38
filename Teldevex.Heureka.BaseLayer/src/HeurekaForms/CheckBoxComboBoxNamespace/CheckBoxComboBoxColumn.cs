/*
 * A grid column of CheckBoxComboBoxCell<T>: each cell holds a set of the column's Items. Of the
 * items in RadioCheckboxes at most one can be ticked at a time.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.CheckBoxComboBoxNamespace
{
    public class CheckBoxComboBoxColumn<T> : DataGridViewColumn
    {
        public CheckBoxComboBoxColumn() : base(new CheckBoxComboBoxCell<T>())
        {
            Items = new List<T>();
            RadioCheckboxes = new List<T>();
        }

        public IList<T> Items { get; set; }

        public ICollection<T> RadioCheckboxes { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }
    }
}
