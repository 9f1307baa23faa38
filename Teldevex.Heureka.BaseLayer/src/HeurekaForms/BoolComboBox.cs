/*
 * A drop-down list of Yes and No whose SelectedValue is the bool chosen (false until one is).
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class BoolComboBox : ComboBox
    {
        public BoolComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.Add(Resource1.DontShowAgainInfoBox_Yes);
            Items.Add(Resource1.DontShowAgainInfoBox_No);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool SelectedValue
        {
            get { return SelectedIndex == 0; }
            set { SelectedIndex = value ? 0 : 1; }
        }
    }
}
