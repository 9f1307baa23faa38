/*
 * Shows two designer-built combo boxes with a label. It exposes both boxes read-only, so callers
 * can fill and read them while the fields themselves stay private.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public partial class DoubleCombo : UserControl
    {
        public DoubleCombo()
        {
            InitializeComponent();
        }

        public System.Windows.Forms.ComboBox ComboLeft
        {
            get { return _comboLeft; }
        }

        public System.Windows.Forms.ComboBox ComboRight
        {
            get { return _comboRight; }
        }
    }
}
