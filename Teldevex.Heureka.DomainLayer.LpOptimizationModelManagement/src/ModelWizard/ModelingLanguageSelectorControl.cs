/*
 * Offers two radio buttons in a group box and turns the checked one into a ModelingLanguage value.
 * The property is the only way in or out, and ZIMPL is the fallback in both directions.
 */
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    /// <summary>
    /// Chooses the modelling language of a new model on the wizard's first page; ZIMPL unless the
    /// user picks AMPL.
    /// </summary>
    public class ModelingLanguageSelectorControl : UserControl
    {
        private GroupBox _groupBox;
        private RadioButton _zimplRadioButton;
        private RadioButton _amplRadioButton;

        public ModelingLanguageSelectorControl()
        {
            InitializeComponent();
        }

        /// <summary>The language chosen.</summary>
        public ModelingLanguage ModelingLanguage
        {
            // Only the AMPL button is read, so a state with neither button checked still reports
            // Zimpl.
            get { return _amplRadioButton.Checked ? ModelingLanguage.Ampl : ModelingLanguage.Zimpl; }
            set
            {
                // Any value other than Ampl checks ZIMPL.
                _amplRadioButton.Checked = value == ModelingLanguage.Ampl;
                _zimplRadioButton.Checked = value != ModelingLanguage.Ampl;
            }
        }

        /// <summary>
        /// ZIMPL starts checked, so a new control reports Zimpl until changed.
        /// </summary>
        private void InitializeComponent()
        {
            _groupBox = new GroupBox();
            _zimplRadioButton = new RadioButton();
            _amplRadioButton = new RadioButton();
            _groupBox.SuspendLayout();
            SuspendLayout();

            _zimplRadioButton.Text = "ZIMPL";
            _zimplRadioButton.Location = new Point(12, 20);
            _zimplRadioButton.Size = new Size(90, 20);
            _zimplRadioButton.Checked = true;
            _amplRadioButton.Text = "AMPL";
            _amplRadioButton.Location = new Point(110, 20);
            _amplRadioButton.Size = new Size(90, 20);

            _groupBox.Text = "Modelling language";
            _groupBox.Dock = DockStyle.Fill;
            _groupBox.Controls.Add(_zimplRadioButton);
            _groupBox.Controls.Add(_amplRadioButton);

            Controls.Add(_groupBox);
            Size = new Size(220, 50);
            _groupBox.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
