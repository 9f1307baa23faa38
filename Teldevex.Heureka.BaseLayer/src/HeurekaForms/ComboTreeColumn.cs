/*
 * A grid column whose default cell template is a ComboTreeCell, so every cell in it edits through
 * a drop-down tree.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ComboTreeColumn : DataGridViewColumn
    {
        public ComboTreeColumn() : base(new ComboTreeCell())
        {
            
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // Null passes the check; other values are accepted only when their type can be
            // assigned to ComboTreeCell, which means ComboTreeCell or a type derived from it, and
            // anything else throws InvalidCastException.
            set
            {
                // Ensure that the cell used for the template is a ComboTreeCell.
                if (value != null &&
                    !typeof(ComboTreeCell).IsAssignableFrom(value.GetType())) {

                    throw new System.InvalidCastException("Must be a ComboTreeCell");
                }

                base.CellTemplate = value;
            }
        }
    }
}
