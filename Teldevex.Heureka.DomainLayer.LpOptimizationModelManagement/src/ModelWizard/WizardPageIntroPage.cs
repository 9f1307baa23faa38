/*
 * Shows the wizard's intro page, where two radio buttons pick either a step-by-step wizard model
 * (checked by default) or a template model. The selection decides what NextPage and CanFinish
 * return. A change of the wizard button's checked state raises UpdateHost, so a subscriber can
 * query the page again.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    public class WizardPageIntroPage : UserControl, IWizardPage
    {
        #region Designer code

        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private RadioButton _newTemplateModelRadioButton;
        private RadioButton _newWizardModelRadioButton;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPageIntroPage));
            panel1 = new System.Windows.Forms.Panel();
            _newWizardModelRadioButton = new System.Windows.Forms.RadioButton();
            _newTemplateModelRadioButton = new System.Windows.Forms.RadioButton();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(_newWizardModelRadioButton);
            panel1.Controls.Add(_newTemplateModelRadioButton);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _newWizardModelRadioButton
            // 
            resources.ApplyResources(_newWizardModelRadioButton, "_newWizardModelRadioButton");
            _newWizardModelRadioButton.Checked = true;
            _newWizardModelRadioButton.Name = "_newWizardModelRadioButton";
            _newWizardModelRadioButton.TabStop = true;
            _newWizardModelRadioButton.UseVisualStyleBackColor = true;
            _newWizardModelRadioButton.CheckedChanged += radioButtonCheckedChanged;
            // 
            // _newTemplateModelRadioButton
            // 
            resources.ApplyResources(_newTemplateModelRadioButton, "_newTemplateModelRadioButton");
            _newTemplateModelRadioButton.Name = "_newTemplateModelRadioButton";
            _newTemplateModelRadioButton.UseVisualStyleBackColor = true;
            // 
            // WizardPageIntroPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Name = "WizardPageIntroPage";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);

        }

        #endregion

        public WizardPageIntroPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the title comes from the project's resources
            // rather than from the designer resources.
            Title = DomainLayer.LpOptimizationModelManagement.Properties.Resources.WizardPageIntroPage_Title;
        }

        #region IWizardPage Members

        public UserControl Content
        {
            get { return this; }
        }

        public bool CanFinish()
        {
            // Finishing is allowed only for the template option, which agrees with NextPage
            // returning null for that choice.
            return _newTemplateModelRadioButton.Checked;
        }

        public void AddModelItems(ModelHandling.Model model, ModelHandling.ModelingLanguage language)
        {
        }

        public event EventHandler UpdateHost;

        public void SaveSelection()
        {
            
        }

        public void LoadSelection()
        {
            
        }

        public Type NextPage()
        {
            // Null means there is no further page; the wizard option continues to
            // WizardPageDecisionVariable.
            return _newTemplateModelRadioButton.Checked
                       ? null
                       : typeof(WizardPageDecisionVariable) ;
        }

        public Type PreviousPage { get; set; }
        public string Title { get; set; }

        #endregion

        /// <summary>
        /// Only the wizard button is wired to this handler. Both buttons sit in panel1, so
        /// selecting either one flips this button's state and raises the event.
        /// </summary>
        private void radioButtonCheckedChanged(object sender, EventArgs e)
        {
            if (_newTemplateModelRadioButton.Checked)
            {
                // UpdateHost is null when nothing has subscribed, so the check prevents a
                // NullReferenceException.
                if (UpdateHost != null)
                {
                    UpdateHost(sender, e);
                }
            }
            else if (!_newTemplateModelRadioButton.Checked)
            {
                if (UpdateHost != null)
                {
                    UpdateHost(sender, e);
                }
            }
        }
    }
}
