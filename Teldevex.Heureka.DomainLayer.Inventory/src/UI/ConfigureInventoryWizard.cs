/*
 * Shows a wizard that sets up plot coordinates for one inventory. The constructor builds the
 * controls, wraps the wizard control in a WizardHelper and installs PlotCoordinatesState as the
 * first state, and form Load is passed on to the helper. That state fills the options from the
 * inventory, revalidates the path on every change and allows only Finish. On Finish a PlotManager
 * imports the chosen file or auto-generates plots inside a ProgressForm. The helper's Finished
 * event closes the form with OK, and the wizard's cancel click closes it with Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI 
{
	/// <summary>
	/// Represents a wizard used to configure an inventory.
	/// </summary>
	public class ConfigureInventoryWizard : HeurekaForm
	{
		private System.ComponentModel.IContainer components;
		private WizardControl _wizardControl1;
		private RadioButton _ipakRadioButton;
		private ToolTip toolTip1;
		private WizardPage _plotCoordinatesWizardPage;
		private WizardPage _configureIventorywizardPage;
		private RadioButton _fromFileradioButton;
		private RadioButton _skipRadioButton;
		private Button _selectFileTextbox;
		private TextBox _plotFileTextBox;
		private Label _plotFileLabel;
		private OpenFileDialog openFileDialog1;

		private Inventory _inventory;
		private ErrorProvider errorProvider1;

		/// <summary>
		/// Drives the wizard control through page states; it must exist before any state is
		/// created, because the state base constructor takes it from the dialog.
		/// </summary>
		private WizardHelper _wizardHelper;

		/// <summary>
		/// Wizard used to configure an inventory.
		/// </summary>
		/// <param name="inventory">The inventory to configure.</param>
		/// <exception cref="ArgumentNullException">Thrown when argument inventory is null.</exception>
		public ConfigureInventoryWizard(Inventory inventory)
		{
			if (inventory == null)
				throw new ArgumentNullException("inventory");

			_inventory = inventory;

			// Controls must exist before the first state is built, since the PlotCoordinatesState
			// constructor writes to them and hooks their events.
			InitializeComponent();

			_wizardHelper = new WizardHelper(_wizardControl1);
			_wizardHelper.State = new PlotCoordinatesState(this, null);
			_wizardHelper.Finished += new EventHandler(_wizardHelper_Finished);
		}

		private void _wizardHelper_Finished(object sender, EventArgs e)
		{
			// Finished from the helper is the only path in this form that sets OK; the wizard's
			// cancel click sets Cancel.
			this.DialogResult = DialogResult.OK;
		}
		
		#region Form eventhandlers
		private void _wizardControl1_CancelClick(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void ConfigureInventoryWizard_Load(object sender, System.EventArgs e)
		{
			_wizardHelper.Load();
		}
		#endregion

		#region Inherited from form
		private void ConfigureInventoryWizard_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			HeurekaHelp.ShowHelp(this, _wizardHelper.State.HelpLink);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureInventoryWizard));
			this._wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
			this._plotCoordinatesWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this._selectFileTextbox = new System.Windows.Forms.Button();
			this._plotFileTextBox = new System.Windows.Forms.TextBox();
			this._plotFileLabel = new System.Windows.Forms.Label();
			this._fromFileradioButton = new System.Windows.Forms.RadioButton();
			this._skipRadioButton = new System.Windows.Forms.RadioButton();
			this._configureIventorywizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
			this._ipakRadioButton = new System.Windows.Forms.RadioButton();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this._plotCoordinatesWizardPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// _wizardControl1
			// 
			resources.ApplyResources(this._wizardControl1, "_wizardControl1");
			// 
			// _wizardControl1.HeaderPanel
			// 
			this._wizardControl1.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
			this._wizardControl1.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.HeaderPanel.Dock")));
			this._wizardControl1.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.HeaderPanel.Location")));
			this._wizardControl1.HeaderPanel.Name = "_panelTop";
			this._wizardControl1.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.HeaderPanel.Size")));
			this._wizardControl1.HeaderPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.HeaderPanel.TabIndex")));
			this._wizardControl1.Name = "_wizardControl1";
			this._wizardControl1.SelectedIndex = 0;
			this._wizardControl1.Style = (Crownwood.DotNetMagic.Common.VisualStyle)2;
			// 
			// _wizardControl1.TrailerPanel
			// 
			this._wizardControl1.TrailerPanel.BackColor = System.Drawing.SystemColors.Control;
			this._wizardControl1.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.TrailerPanel.Dock")));
			this._wizardControl1.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.TrailerPanel.Location")));
			this._wizardControl1.TrailerPanel.Name = "_panelBottom";
			this._wizardControl1.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.TrailerPanel.Size")));
			this._wizardControl1.TrailerPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.TrailerPanel.TabIndex")));
			this._wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
				this._plotCoordinatesWizardPage});
			this._wizardControl1.CancelClick += new System.EventHandler(this._wizardControl1_CancelClick);
			// 
			// _plotCoordinatesWizardPage
			// 
			resources.ApplyResources(this._plotCoordinatesWizardPage, "_plotCoordinatesWizardPage");
			this._plotCoordinatesWizardPage.Controls.Add(this._selectFileTextbox);
			this._plotCoordinatesWizardPage.Controls.Add(this._plotFileTextBox);
			this._plotCoordinatesWizardPage.Controls.Add(this._plotFileLabel);
			this._plotCoordinatesWizardPage.Controls.Add(this._fromFileradioButton);
			this._plotCoordinatesWizardPage.Controls.Add(this._skipRadioButton);
			this._plotCoordinatesWizardPage.FullPage = false;
			this._plotCoordinatesWizardPage.InactiveBackColor = System.Drawing.Color.Empty;
			this._plotCoordinatesWizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this._plotCoordinatesWizardPage.InactiveTextColor = System.Drawing.Color.Empty;
			this._plotCoordinatesWizardPage.Name = "_plotCoordinatesWizardPage";
			this._plotCoordinatesWizardPage.SelectBackColor = System.Drawing.Color.Empty;
			this._plotCoordinatesWizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
			this._plotCoordinatesWizardPage.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// _selectFileTextbox
			// 
			resources.ApplyResources(this._selectFileTextbox, "_selectFileTextbox");
			this._selectFileTextbox.Name = "_selectFileTextbox";
			this._selectFileTextbox.UseVisualStyleBackColor = true;
			this._selectFileTextbox.Click += new System.EventHandler(this._selectFileTextbox_Click);
			// 
			// _plotFileTextBox
			// 
			resources.ApplyResources(this._plotFileTextBox, "_plotFileTextBox");
			this._plotFileTextBox.Name = "_plotFileTextBox";
			this._plotFileTextBox.ReadOnly = true;
			// 
			// _plotFileLabel
			// 
			resources.ApplyResources(this._plotFileLabel, "_plotFileLabel");
			this._plotFileLabel.Name = "_plotFileLabel";
			// 
			// _fromFileradioButton
			// 
			resources.ApplyResources(this._fromFileradioButton, "_fromFileradioButton");
			this._fromFileradioButton.Name = "_fromFileradioButton";
			this._fromFileradioButton.UseVisualStyleBackColor = true;
			// 
			// _skipRadioButton
			// 
			resources.ApplyResources(this._skipRadioButton, "_skipRadioButton");
			this._skipRadioButton.Checked = true;
			this._skipRadioButton.Name = "_skipRadioButton";
			this._skipRadioButton.TabStop = true;
			this._skipRadioButton.UseVisualStyleBackColor = true;
			// 
			// _configureIventorywizardPage
			// 
			resources.ApplyResources(this._configureIventorywizardPage, "_configureIventorywizardPage");
			this._configureIventorywizardPage.FullPage = false;
			this._configureIventorywizardPage.InactiveBackColor = System.Drawing.Color.Empty;
			this._configureIventorywizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
			this._configureIventorywizardPage.InactiveTextColor = System.Drawing.Color.Empty;
			this._configureIventorywizardPage.Name = "_configureIventorywizardPage";
			this._configureIventorywizardPage.SelectBackColor = System.Drawing.Color.Empty;
			this._configureIventorywizardPage.Selected = false;
			this._configureIventorywizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
			this._configureIventorywizardPage.SelectTextColor = System.Drawing.Color.Empty;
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
			// ConfigureInventoryWizard
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._wizardControl1);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureInventoryWizard";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Style = (Crownwood.DotNetMagic.Common.VisualStyle)2;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ConfigureInventoryWizard_HelpButtonClicked);
			this.Load += new System.EventHandler(this.ConfigureInventoryWizard_Load);
			this._plotCoordinatesWizardPage.ResumeLayout(false);
			this._plotCoordinatesWizardPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		
		/// <summary>
		/// Shared base for the page states, holding the owning dialog so that the nested states can
		/// reach its private controls and inventory.
		/// </summary>
		private abstract class ConfigureInventoryPageStateBase : PageStateBase
		{
			private ConfigureInventoryWizard _dialog;
			protected ConfigureInventoryWizard Dialog {
				get { return _dialog; }
			}

			public ConfigureInventoryPageStateBase(ConfigureInventoryWizard dialog, ConfigureInventoryPageStateBase prevState)
				: base(dialog._wizardHelper, prevState)
			{
				_dialog = dialog;
			}
		}

		#region Inherited page states

        private class PlotCoordinatesState : ConfigureInventoryPageStateBase
		{
            /// <summary>
            /// Cached result of the last path check, read by IsFinishAllowed and refreshed by
            /// checkIfFilenameIsValid.
            /// </summary>
            private bool _fileNameValid;

			public PlotCoordinatesState (ConfigureInventoryWizard dialog, ConfigureInventoryPageStateBase prevState)
				: base(dialog, prevState)
			{
				// Set up drawable page
				NextState = null;

                // Update controls
                Dialog._plotFileTextBox.Text = Dialog._inventory.PlotFileName;
                // Skip is preselected when the inventory has no plot file name or is no longer
                // UnderConstruction. For example, an empty name gives skip, while a stored name on
                // an inventory that is UnderConstruction gives the file option. PlotFileName is
                // read through Length, so it is expected to be non-null.
                Dialog._skipRadioButton.Checked = (Dialog._inventory.PlotFileName.Length == 0 ||
                    Dialog._inventory.State != InventoryState.UnderConstruction);
                Dialog._fromFileradioButton.Checked = !Dialog._skipRadioButton.Checked;

                // Add delegates
                Dialog._fromFileradioButton.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
                // Both radio buttons are hooked, so switching options runs the check once for each
                // button whose Checked value changes.
                Dialog._skipRadioButton.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
                Dialog._plotFileTextBox.TextChanged += new EventHandler(_plotFileTextBox_TextChanged);

                // Set control status
                checkIfFilenameIsValid();
            }

            void _plotFileTextBox_TextChanged(object sender, EventArgs e)
            {
                checkIfFilenameIsValid();
            }

            private void checkIfFilenameIsValid()
            {
                String errMsg;
                _fileNameValid = PathValidator.IsFilepathValid(Dialog._plotFileTextBox.Text, out errMsg);

                // With skip selected, no error icon is shown even for an empty or invalid path,
                // which matches IsFinishAllowed also accepting skip.
                if (_fileNameValid || Dialog._skipRadioButton.Checked)
                    Dialog.errorProvider1.SetError(Dialog._plotFileTextBox, String.Empty);
                else
                    Dialog.errorProvider1.SetError(Dialog._plotFileTextBox, errMsg);

                // Runs last, so navigation is refreshed only after the flag and the error icon
                // have been updated.
                updateNextStatus();
            }

            /// <summary>
            /// Changing the option refreshes the error icon and updates navigation.
            /// </summary>
            private void radioButton_CheckedChanged(object sender, EventArgs e)
            {
                checkIfFilenameIsValid();
            }

            protected override bool IsNextAllowed()
            {
                return false; // No on next, only on finish
            }

            protected override bool IsFinishAllowed()
            {
                // Finishing is allowed when skip is selected or the file name is valid.
                return _fileNameValid || Dialog._skipRadioButton.Checked;
            }

            /// <summary>
            /// Sets up the plots: read from the chosen plot file, or, skipped, generated as the
            /// sample design gives each stand (PlotManager saves the inventory).
            /// </summary>
            protected override bool DoFinish()
            {
                // With the file option, the path from the text box is passed for import; otherwise
                // auto-generation is chosen and no path is given.
                PlotManager plotManager = Dialog._fromFileradioButton.Checked
                    ? new PlotManager(Dialog._inventory, PlotManager.PlotManagerAction.Import, Dialog._plotFileTextBox.Text)
                    : new PlotManager(Dialog._inventory, PlotManager.PlotManagerAction.AutoGenerate, null);
                using (ProgressForm progressForm = new ProgressForm(plotManager))
                {
                    // An Abort result rethrows the error captured by the progress form, so
                    // failures leave DoFinish as exceptions and true is returned only on success.
                    if (progressForm.ShowDialog() == DialogResult.Abort)
                        throw progressForm.Error;
                }
                return true;
            }

            public override WizardPage Page 
            {
              get { return Dialog._plotCoordinatesWizardPage; }
            }


            public override string HelpLink
            {
                get { return "Configure_Inventory_Wizard#Select_Plot_Coordinates_File_Page"; }
            }
        }

		#endregion

        

        private void _selectFileTextbox_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // Setting the read-only text box here raises TextChanged, which revalidates the
                // path and updates Finish; a cancelled dialog leaves the text unchanged.
                _plotFileTextBox.Text = openFileDialog1.FileName;
            }
        }
    }
}
