/*
 * Asks the user to choose between two species buttons and reports the choice through DialogResult.
 * The pinus button gives Yes, the larch button gives No, and cancel or Esc gives Cancel.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    public partial class SpeciesCodeDialog : HeurekaForm
    {
        public SpeciesCodeDialog()
        {
            InitializeComponent();
        }

        private void _larchButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
            Close();
        }

        private void _pinusButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
