/*
 * Edits the thinning and selection-felling configurations of a ThinningConfigurationManager on two
 * tabs of one dialog. The Load handler builds one ThinningConfigurationTabControl per
 * configuration, switches the second to selection-felling setup and docks both into the tab pages.
 * OK validates both tabs and saves both only when both pass. Otherwise it shows an error beside
 * the OK button that names the failing tabs. Cancel closes through the button's DialogResult
 * without saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    public class ThinningConfigurationDialog : BaseLayer.HeurekaForms.HeurekaForm
    {
        readonly ThinningConfigurationManager _manager;
        /// <summary>
        /// Created in the Load handler, not the constructor, so they are null until the form has
        /// loaded, and ValidateData depends on them.
        /// </summary>
        ThinningConfigurationTabControl _tab1, _tab2;

        private System.ComponentModel.IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Button _okButton;
        private Button _cancelButton;
        private ErrorProvider errorProvider1;

        public ThinningConfigurationDialog(ThinningConfigurationManager manager)
        {
            InitializeComponent();            
            _manager = manager;
        }


        private void HeurekaThinningConfigurationDialog_Load(object sender, EventArgs e)
        {
            // Create tab-users
            _tab1 = new ThinningConfigurationTabControl(_manager.ThinningConfiguration);
            _tab2 = new ThinningConfigurationTabControl(_manager.SelectionFellingConfiguration);
            // Only the second tab is switched to the selection-felling setup; the first keeps the
            // default setup.
            _tab2.SetupForSelectionForm();

            // Modify tabs
            _tab1.Dock = _tab2.Dock = DockStyle.Fill;

            // Put tabs on form
            tabPage1.Controls.Add(_tab1);
            tabPage2.Controls.Add(_tab2);
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            int tabs;
            if (ValidateData(out tabs))
            {
                _tab1.SaveSettings();
                _tab2.SaveSettings();
                // Empty text clears an error left by an earlier failed attempt.
                errorProvider1.SetError(_okButton, "");
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            // Update error provider
            switch (tabs)
            {
                // Thinning errors
                case 1:
                    errorProvider1.SetError(_okButton, Resources.ThinningConfigurationDialog_Thinning_Errors);
                    break;
                // Selection felling errors
                case 2:
                    errorProvider1.SetError(_okButton, Resources.ThinningConfigurationDialog_Selection_Errors);
                    break;
                // Thinning & selection felling errors
                case 3:
                    errorProvider1.SetError(_okButton, Resources.ThinningConfigurationDialog_Thinning_Selection_Errors);
                    break;
                default:
                    break;
            }
        }

        public bool ValidateData(out int tabs)
        {
            tabs = 0;
            // Call validate on each control
            bool v1 = _tab1.ValidateData();
            // Both tabs are always validated, even when the first fails, so each shows its own
            // errors and both bits can be set. For example, a valid first tab and an invalid
            // second give 0 + 2 = 2.
            bool v2 = _tab2.ValidateData();
            // If something is wrong mark the tabs
            tabs += v1 ? 0 : 1;
            tabs += v2 ? 0 : 2;
            return (v1 & v2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThinningConfigurationDialog));
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.tabControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // ThinningConfigurationDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.tabControl1);
            this.Name = "ThinningConfigurationDialog";
            this.Style = VisualStyle.Plain;
            this.Load += new EventHandler(this.HeurekaThinningConfigurationDialog_Load);
            this.tabControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
