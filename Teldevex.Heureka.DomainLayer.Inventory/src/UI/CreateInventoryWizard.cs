/*
 * Runs a two-page wizard that takes a name for a new inventory and, optionally, a stratification
 * from a sample design list, then creates and saves the inventory behind a progress dialog. The
 * form owns the controls, while nested page-state classes driven by WizardHelper decide when Next
 * and Finish are allowed. NameState is the first state and builds SampleDesignState as its
 * successor. SampleDesignState's DoFinish hands the name and chosen stratification to
 * InventoryCreator, which builds the inventory in the active project's forest database and makes
 * it the selected inventory. The form's DialogResult becomes OK when the helper reports finish and
 * Cancel when the wizard is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.StratificationPackage;
using Teldevex.Heureka.DomainLayer.StratificationPackage.UI;


namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    public class CreateInventoryWizard : HeurekaForm
    {
        /// <summary>
        /// Read by the nested state classes through dialog._wizardHelper; it must be assigned
        /// before any state is constructed.
        /// </summary>
        WizardHelper _wizardHelper;
        DataGridView _dataGridView;

        private System.ComponentModel.IContainer components;
        private WizardControl _wizardControl1;
        private RadioButton _ipakRadioButton;
        private ToolTip toolTip1;
        private WizardPage _sampleDesignWizardPage;
        private WizardPage _nameWizardPage;
        private TextBox textBoxName;
        private Label labelName;
        private SampleDesignListControl sampleDesignListControl1;
        private ErrorProvider errorProvider1;
        private RadioButton _skipSampleDesignRadio;
        private RadioButton _connectToSampleDesignRadio;

        public CreateInventoryWizard()     
        {
            InitializeComponent();

            // Cached so the page states can read the grid's selection directly.
            _dataGridView = sampleDesignListControl1.DataGridView;
            // Designs must be loaded before the RowCount check below, or the grid would always
            // look empty.
            sampleDesignListControl1.LoadSampleDesigns();

            // The helper must exist before NameState is built, because the state base constructor
            // passes dialog._wizardHelper on to PageStateBase.
            _wizardHelper = new WizardHelper(_wizardControl1);
            _wizardHelper.State = new NameState(this, null);

            _wizardHelper.Finished += _wizardHelper_Finished;
            // Both radios share one page, so checking skip unchecks connect. That fires the
            // CheckedChanged handler, which disables the list. The current state is still
            // NameState then, so no finish update runs.
            if (sampleDesignListControl1.DataGridView.RowCount == 0)
            {
                //disable connect option if there are no stratifications
                _skipSampleDesignRadio.Checked = true;
            }
        }

        void _wizardHelper_Finished(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void _wizardControl1_CancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #region Load saved settings

        private void CreateInventoryWizard_Load(object sender, EventArgs e)
        {
            _wizardHelper.Load();
        }

        #endregion

        private void CreateInventoryWizard_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // The link comes from the current state, so help follows the page on screen.
            HeurekaHelp.ShowHelp(this, _wizardHelper.State.HelpLink);
        }

        /// <summary>
        /// Wired only to the connect radio, but it fires whenever either radio toggles because
        /// checking one unchecks the other. Finish is re-evaluated only while the sample design
        /// page is the current state.
        /// </summary>
        private void _connectToStratificationRadio_CheckedChanged(object sender, EventArgs e)
        {
            sampleDesignListControl1.Enabled = _connectToSampleDesignRadio.Checked;

            SampleDesignState sampleDesignState = _wizardHelper.State as SampleDesignState;
            if (sampleDesignState != null)
            {
                sampleDesignState.UpdateFinishStatus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Page order here sets the wizard order: name page first, then sample design page. The
        /// connect option starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateInventoryWizard));
            this._wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
            this._nameWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this._sampleDesignWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._skipSampleDesignRadio = new System.Windows.Forms.RadioButton();
            this._connectToSampleDesignRadio = new System.Windows.Forms.RadioButton();
            this.sampleDesignListControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.SampleDesignListControl();
            this._ipakRadioButton = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this._nameWizardPage.SuspendLayout();
            this._sampleDesignWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // _wizardControl1
            // 
            resources.ApplyResources(this._wizardControl1, "_wizardControl1");
            // 
            // 
            // 
            this._wizardControl1.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this._wizardControl1.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.HeaderPanel.Dock")));
            this._wizardControl1.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.HeaderPanel.Location")));
            this._wizardControl1.HeaderPanel.Name = "_panelTop";
            this._wizardControl1.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.HeaderPanel.Size")));
            this._wizardControl1.HeaderPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.HeaderPanel.TabIndex")));
            this._wizardControl1.Name = "_wizardControl1";
            this._wizardControl1.Picture = Teldevex.Heureka.DomainLayer.Inventory.Properties.Resources.heureka_logo_small;
            this._wizardControl1.SelectedIndex = 0;
            this._wizardControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            // 
            // 
            // 
            this._wizardControl1.TrailerPanel.BackColor = System.Drawing.SystemColors.Control;
            this._wizardControl1.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.TrailerPanel.Dock")));
            this._wizardControl1.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.TrailerPanel.Location")));
            this._wizardControl1.TrailerPanel.Name = "_panelBottom";
            this._wizardControl1.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.TrailerPanel.Size")));
            this._wizardControl1.TrailerPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.TrailerPanel.TabIndex")));
            this._wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this._nameWizardPage,
            this._sampleDesignWizardPage});
            this._wizardControl1.CancelClick += new System.EventHandler(this._wizardControl1_CancelClick);
            // 
            // _nameWizardPage
            // 
            resources.ApplyResources(this._nameWizardPage, "_nameWizardPage");
            this._nameWizardPage.Controls.Add(this.textBoxName);
            this._nameWizardPage.Controls.Add(this.labelName);
            this._nameWizardPage.FullPage = false;
            this._nameWizardPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._nameWizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._nameWizardPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._nameWizardPage.Name = "_nameWizardPage";
            this._nameWizardPage.SelectBackColor = System.Drawing.Color.Empty;
            this._nameWizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._nameWizardPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // _sampleDesignWizardPage
            // 
            resources.ApplyResources(this._sampleDesignWizardPage, "_sampleDesignWizardPage");
            this._sampleDesignWizardPage.Controls.Add(this._skipSampleDesignRadio);
            this._sampleDesignWizardPage.Controls.Add(this._connectToSampleDesignRadio);
            this._sampleDesignWizardPage.Controls.Add(this.sampleDesignListControl1);
            this._sampleDesignWizardPage.FullPage = false;
            this._sampleDesignWizardPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._sampleDesignWizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._sampleDesignWizardPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._sampleDesignWizardPage.Name = "_sampleDesignWizardPage";
            this._sampleDesignWizardPage.SelectBackColor = System.Drawing.Color.Empty;
            this._sampleDesignWizardPage.Selected = false;
            this._sampleDesignWizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._sampleDesignWizardPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _skipSampleDesignRadio
            // 
            resources.ApplyResources(this._skipSampleDesignRadio, "_skipSampleDesignRadio");
            this._skipSampleDesignRadio.Name = "_skipSampleDesignRadio";
            this._skipSampleDesignRadio.UseVisualStyleBackColor = true;
            // 
            // _connectToSampleDesignRadio
            // 
            resources.ApplyResources(this._connectToSampleDesignRadio, "_connectToSampleDesignRadio");
            this._connectToSampleDesignRadio.Checked = true;
            this._connectToSampleDesignRadio.Name = "_connectToSampleDesignRadio";
            this._connectToSampleDesignRadio.TabStop = true;
            this._connectToSampleDesignRadio.UseVisualStyleBackColor = true;
            this._connectToSampleDesignRadio.CheckedChanged += new System.EventHandler(this._connectToStratificationRadio_CheckedChanged);
            // 
            // sampleDesignListControl1
            // 
            resources.ApplyResources(this.sampleDesignListControl1, "sampleDesignListControl1");
            this.sampleDesignListControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sampleDesignListControl1.Name = "sampleDesignListControl1";
            // 
            // _ipakRadioButton
            // 
            resources.ApplyResources(this._ipakRadioButton, "_ipakRadioButton");
            this._ipakRadioButton.Name = "_ipakRadioButton";
            this._ipakRadioButton.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // CreateInventoryWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._wizardControl1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateInventoryWizard";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.CreateInventoryWizard_HelpButtonClicked);
            this.Load += new System.EventHandler(this.CreateInventoryWizard_Load);
            this._nameWizardPage.ResumeLayout(false);
            this._nameWizardPage.PerformLayout();
            this._sampleDesignWizardPage.ResumeLayout(false);
            this._sampleDesignWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        
        /// <summary>
        /// Holds the owning form so the nested states can reach its private controls.
        /// </summary>
        abstract class CreateInventoryPageStateBase : PageStateBase
        {
            CreateInventoryWizard _dialog;

            protected CreateInventoryWizard Dialog
            {
                get
                {
                    return _dialog;
                }
            }

            public CreateInventoryPageStateBase(CreateInventoryWizard dialog, CreateInventoryPageStateBase prevState)
                : base(dialog._wizardHelper, prevState)
            {
                _dialog = dialog;
            }
        }

        class NameState : CreateInventoryPageStateBase
        {
            /// <summary>
            /// Starts false, so IsNextAllowed returns false until a text change produces a valid
            /// name.
            /// </summary>
            bool _nextAllowed;

            public NameState(CreateInventoryWizard dialog, CreateInventoryPageStateBase prevState)
                : base(dialog, prevState)
            {
                // The page chain is built eagerly: this state becomes the successor's previous
                // state, giving Name then SampleDesign.
                NextState = new SampleDesignState(this.Dialog, this);

                base.Dialog.textBoxName.TextChanged += new EventHandler(textBoxName_TextChanged);
            }

            void textBoxName_TextChanged(object sender, EventArgs e)
            {
                String message = null;
                // When the name is valid, the empty string clears the error icon. Otherwise the
                // validator's message is shown next to the text box.
                _nextAllowed = PathValidator.IsFilenameValid(base.Dialog.textBoxName.Text, out message);
                if (_nextAllowed)
                {
                    base.Dialog.errorProvider1.SetError(base.Dialog.textBoxName, String.Empty);
                }
                else
                {
                    base.Dialog.errorProvider1.SetError(base.Dialog.textBoxName, message);
                }

                // Called on every keystroke so the Next button follows the latest validation
                // result.
                updateNextStatus();
            }

            public override WizardPage Page
            {
                get { return Dialog._nameWizardPage; }
            }

            protected override bool IsNextAllowed()
            {
                return _nextAllowed;
            }

            public override string HelpLink
            {
                get { return "Create_Inventory_Wizard#Select_Name_Page"; }
            }
        }

        class SampleDesignState : CreateInventoryPageStateBase
        {
            public SampleDesignState(CreateInventoryWizard dialog, CreateInventoryPageStateBase prevState)
                : base(dialog, prevState)
            {
            }

            /// <summary>
            /// Lets the form's radio handler trigger the protected finish refresh.
            /// </summary>
            internal void UpdateFinishStatus()
            {
                updateFinishStatus();
            }

            public override WizardPage Page
            {
                get { return Dialog._sampleDesignWizardPage; }
            }

            public override string HelpLink
            {
                get { return "Create_Inventory_Wizard#Select_Sample_Design_Page"; }
            }

            /// <summary>
            /// Example: with connect checked and no row selected this returns false. With skip
            /// checked it returns true whatever is selected.
            /// </summary>
            protected override bool IsFinishAllowed()
            {
                return Dialog._skipSampleDesignRadio.Checked || (Dialog._dataGridView.SelectedRows.Count > 0);
            }

            protected override bool DoFinish()
            {
                Stratification shrata = null;
                // Both conditions are checked again, so when skip is chosen the stratification
                // stays null even if a row is still selected.
                if(Dialog._connectToSampleDesignRadio.Checked && Dialog._dataGridView.SelectedRows.Count >0)
                {
                    // Only the first selected row is used. The grid is expected to be bound to
                    // Stratification items.
                    shrata = (Stratification)Dialog._dataGridView.SelectedRows[0].DataBoundItem;
                }

                using (ProgressForm progressForm = new ProgressForm(
                   new InventoryCreator(Dialog.textBoxName.Text, shrata)))
                {
                    // Abort means the operation failed, and its error is rethrown so the wizard
                    // does not finish. Any other result falls through to true.
                    if (progressForm.ShowDialog() == DialogResult.Abort)
                        throw progressForm.Error;
                }

                return true;
            }
        }

        /// <summary>
        /// A long-running operation that ProgressForm runs. Of its three events, only StatusChanged
        /// is raised in this class.
        /// </summary>
        class InventoryCreator : BaseLayer.ComponentModel.ILongRunningOperation
        {
            private Teldevex.Heureka.DomainLayer.StratificationPackage.Stratification _stratification;
            private string _name;

            private event EventHandler<BaseLayer.ComponentModel.StatusEventArgs> _statusChanged;
            public event EventHandler<BaseLayer.ComponentModel.StatusEventArgs> StatusChanged
            {
                add { this._statusChanged += value; }
                remove { this._statusChanged -= value; }
            }

            private event CancelEventHandler _progressChanged;
            public event CancelEventHandler ProgressChanged
            {
                add { this._progressChanged += value; }
                remove { this._progressChanged -= value; }
            }

            private event CancelEventHandler _workChanged;
            public event CancelEventHandler WorkChanged
            {
                add { this._workChanged += value; }
                remove { this._workChanged -= value; }
            }

            public InventoryCreator(string name, Stratification stratification)
            {
                _name = name;
                _stratification = stratification;
            }

            private void onStatusChanged(string message, int steps)
            {
                // The null check lets the operation run with no subscribers.
                if (_statusChanged != null)
                    _statusChanged(this, new BaseLayer.ComponentModel.StatusEventArgs(message, steps));
            }

            public int NumberOfBigSteps
            {
                // Matches the two status updates in DoWork, each of which advances one step.
                get { return 2; }
            }


            #region IBackgroundOperation Members

            public void DoWork()
            {
                // Localised text lookup by numeric id, with English fallback text.
                onStatusChanged(global::MultiLang.ml.ml_string(112, "Creating Inventory..."), 1);

                var pp = ProjectItemLoader<AnalysisArea>.GetItem(Service<IProjectService>.Get().ActiveProject).ForestDb;

                // Records the current Windows user name. A null stratification creates the
                // inventory without one.
                var inventory = Teldevex.Heureka.DomainLayer.Inventory.Inventory.NewInventory(
                    pp,
                    Environment.UserName, _name, _stratification);

                onStatusChanged(global::MultiLang.ml.ml_string(111, "Saving Inventory..."), 1);
                inventory.Save();

                // Set only after saving, so the selected inventory is always a stored one.
                Service<IInventoryService>.Get().SelectedInventory = inventory;
            }
            #endregion
        }

    }
}
