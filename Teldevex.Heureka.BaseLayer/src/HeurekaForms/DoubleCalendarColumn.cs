/*
 * A grid column whose cells are DoubleCalendarCell instances, so editing a cell opens the two-date
 * editor.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class DoubleCalendarColumn : DataGridViewColumn
    {
        public DoubleCalendarColumn()
            : base(new DoubleCalendarCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a DoubleCalendarCell.
                if (value != null && !(value is DoubleCalendarCell))
                {
                    throw new InvalidCastException("Must be a DoubleCalendarCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
