/*
 * Runs the inventory start page: nine action buttons are enabled or disabled to match the state of
 * the inventory the inventory service has selected, and each button opens a modal dialog for its
 * action. Load fetches the service, subscribes to its selection-changed event and sets the buttons
 * once. Later selections arrive through the handler, which moves to the UI thread before calling
 * enableButtons. Click handlers read SelectedInventory at click time, so each dialog works on
 * whatever is selected at that moment. Dispose removes the subscription so the service no longer
 * references the control.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
	/// <summary>
	/// Start page for field-survey inventories. Which buttons are enabled follows the selected
	/// inventory's state. This is recomputed whenever the inventory service reports a new
	/// selection.
	/// </summary>
	public class InventoryStartPageControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Set in Load and cleared in Dispose. The handlers other than the new-inventory one read
		/// the current selection through this field.
		/// </summary>
		IInventoryService _manager;
		System.Action _refreshAreaDelegate;

		/// <summary>
		/// Owns toolTip1, which InitializeComponent creates with this container, so disposing the
		/// container in Dispose also releases the tooltip.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _setupButton;
		private System.Windows.Forms.Button _newInventoryButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button _exportForPlotPositioningButton;
		private System.Windows.Forms.Button _deleteButton;
		private System.Windows.Forms.GroupBox _mobileDeviceSynchronizationgroupBox;
		private System.Windows.Forms.Button _importButton;
		private System.Windows.Forms.GroupBox _inventoryResultsgroupBox;
		private System.Windows.Forms.Button _exportTreeDataButton;
		private System.Windows.Forms.Button _calculateCorrectionFactorsButton;
		private System.Windows.Forms.GroupBox _analysisAreaGroupBox;
		private System.Windows.Forms.Button _saveAsAnalysisAreaButton;
		private InventoryListControl inventoryListControl1;
		private System.Windows.Forms.GroupBox _inventoryDesigngroupBox;
		private System.Windows.Forms.ToolTip toolTip1;

		/// <summary>
		/// The delegate is kept only to pass on to SaveAnalysisAreaForm, so the host can refresh
		/// its areas after a save.
		/// </summary>
		public InventoryStartPageControl(Action refreshAreaDelegate)
		{
			// Creates every button and wires the Load and Click handlers. It must run before any
			// field below is used.
			InitializeComponent();
			_refreshAreaDelegate = refreshAreaDelegate;
		}

		private void InventoryStartPageControl_Load(object sender, System.EventArgs e)
		{
			// Without a loaded inventory service, _manager stays null, no handler is subscribed
			// and the buttons keep the state the designer gave them.
			if (ServiceManager.Instance.IsServiceLoaded<IInventoryService>())
			{
				_manager = Service<IInventoryService>.Get();
				_manager.SelectedInventoryChanged += _manager_SelectedInventoryChanged;
			
				// Sets the buttons once for the current selection. Later changes arrive through
				// the event.
				enableButtons();
			}
		}

		private void _manager_SelectedInventoryChanged(object sender, EventArgs e)
		{
			// The service may raise this event from another thread. Invoke re-runs the handler on
			// the UI thread and waits for it, because buttons may only be touched from the thread
			// that created them.
			if (InvokeRequired)
			{
				// On the re-entered call InvokeRequired is false, so the else branch runs
				// enableButtons on the UI thread.
				Invoke(new EventHandler(_manager_SelectedInventoryChanged), sender, e);
			}
            else
			{
				enableButtons();
			}
		}

		/// <summary>
		/// Reads _manager without a check, so it is only reached after Load has stored the service.
		/// For example, a selected UnderConstruction inventory whose StratificationGuid is
		/// Guid.Empty gets new, delete, import and edit enabled, and setup and plot export
		/// disabled.
		/// </summary>
		private void enableButtons()
		{
			// No selection is handled as Empty, so only the new-inventory button stays enabled.
			InventoryState inventoryState = (_manager.SelectedInventory != null) ? _manager.SelectedInventory.State : InventoryState.Empty;
			// A stratification counts as chosen only when its Guid is not Guid.Empty. Plot export
			// and setup need it in the early states.
			bool stratificationSelected = (_manager.SelectedInventory != null && _manager.SelectedInventory.StratificationGuid != Guid.Empty);

			// Every case sets all nine buttons, so nothing carries over from the previous
			// selection. A state not listed here leaves every button as it was.
			switch (inventoryState)
			{
				case InventoryState.Empty:
					
					_newInventoryButton.Enabled = true;
					_exportForPlotPositioningButton.Enabled = false;
					_setupButton.Enabled = false;
					_deleteButton.Enabled = false;
					_importButton.Enabled = false;
					_calculateCorrectionFactorsButton.Enabled = false;
					_exportTreeDataButton.Enabled = false;
					_saveAsAnalysisAreaButton.Enabled = false;
					_editFieldDataButton.Enabled = false;

					break;

				// Setup and plot export follow stratificationSelected, so picking a stratification
				// changes them only after the event fires again.
				case InventoryState.UnderConstruction:

					_newInventoryButton.Enabled = true;
					_exportForPlotPositioningButton.Enabled = stratificationSelected;
					_setupButton.Enabled = stratificationSelected;
					_deleteButton.Enabled = true;
					_importButton.Enabled = true;
					_calculateCorrectionFactorsButton.Enabled = false;
					_exportTreeDataButton.Enabled = false;
					_saveAsAnalysisAreaButton.Enabled = false;
					_editFieldDataButton.Enabled = true;
					break;

				// From this state on, the design can no longer be set up again.
				case InventoryState.ReadyForInventory:

					_newInventoryButton.Enabled = true;
					_exportForPlotPositioningButton.Enabled = stratificationSelected;
					_setupButton.Enabled = false;
					_deleteButton.Enabled = true;
					_importButton.Enabled = true;
					_calculateCorrectionFactorsButton.Enabled = false;
					_exportTreeDataButton.Enabled = false;
					_saveAsAnalysisAreaButton.Enabled = false;
					_editFieldDataButton.Enabled = true;
					break;

				// Tree data export opens here. Plot export is off whatever the stratification,
				// because the survey has started.
				case InventoryState.UnderInventory:

					_newInventoryButton.Enabled = true;
					_exportForPlotPositioningButton.Enabled = false;
					_setupButton.Enabled = false;
					_deleteButton.Enabled = true;
					_importButton.Enabled = true;
					_calculateCorrectionFactorsButton.Enabled = false;
					_exportTreeDataButton.Enabled = true;
					_saveAsAnalysisAreaButton.Enabled = false;
					_editFieldDataButton.Enabled = true;
					break;

				// Correction factors become available here. Saving as an analysis area waits until
				// ReadyToPublish.
				case InventoryState.ReadyForCalibration:

					_newInventoryButton.Enabled = true;
					_exportForPlotPositioningButton.Enabled = false;
					_setupButton.Enabled = false;
					_deleteButton.Enabled = true;
					_importButton.Enabled = true;
					_calculateCorrectionFactorsButton.Enabled = true;
					_exportTreeDataButton.Enabled = true;
					_saveAsAnalysisAreaButton.Enabled = false;
					_editFieldDataButton.Enabled = true;
					break;

				// Both states share one set, in which every button except plot export and setup is
				// enabled.
				case InventoryState.ReadyToPublish:
				case InventoryState.Published:

					_newInventoryButton.Enabled = true;
					_exportForPlotPositioningButton.Enabled = false;
					_setupButton.Enabled = false;
					_deleteButton.Enabled = true;
					_importButton.Enabled = true;
					_calculateCorrectionFactorsButton.Enabled = true;
					_exportTreeDataButton.Enabled = true;
					_saveAsAnalysisAreaButton.Enabled = true;
					_editFieldDataButton.Enabled = true;
					break;
			}
		}

		private void _newInventoryButton_Click(object sender, System.EventArgs e)
		{
            try
            {
                // Each handler shows the wait cursor while the dialog is open and restores it in
                // finally. An exception is shown in an ErrorDialog instead of propagating.
                Cursor = Cursors.WaitCursor;
                // The wizard gets no inventory and does not touch _manager, so this button works
                // even when the service was never loaded.
                new CreateInventoryWizard().ShowDialog();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}

		private void _deleteButton_Click(object sender, System.EventArgs e)
		{
			// The guard sits before the confirmation, so no message box appears when nothing is
			// selected.
			if (_manager.SelectedInventory == null)
			{
				return;
			}

			// The inventory is deleted only after the user answers Yes. The description is trimmed
			// for display only.
			if (MessageBox.Show(this, String.Format("The selected inventory '{0}' will be permanently deleted.\r\nDo you wish to continue?", _manager.SelectedInventory.Description.Trim()),
				Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
                try
                {
                    Cursor = Cursors.WaitCursor;
                    // Runs only after a Yes answer. The message box is outside the try, so only
                    // failures from Delete reach the ErrorDialog.
                    _manager.SelectedInventory.Delete();
                }
                catch (Exception ex)
                {
                    new ErrorDialog(ex, true).ShowDialog();
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
			}
		}

		private void _setupButton_Click(object sender, System.EventArgs e)
		{
            try
            {
                Cursor = Cursors.WaitCursor;
                // There is no null check here. enableButtons enables this button only for an
                // UnderConstruction inventory with a stratification, which implies a selection.
                new ConfigureInventoryWizard(_manager.SelectedInventory).ShowDialog();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}

		private void _exportForPlotPositioningButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				// The plot export form fills its fields and default export path from the inventory
				// passed in.
				new PlotExporterForm(_manager.SelectedInventory).ShowDialog();
			}
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}

		private void _importButton_Click(object sender, System.EventArgs e)
		{
			// There is nothing to import into without a selected inventory.
			if (_manager.SelectedInventory == null)
			{
				return;
			}

			// The service itself goes to the dialog along with the inventory. There is no
			// try/catch here, so exceptions from the dialog are not shown in an ErrorDialog by
			// this handler.
			using (ImportInventDataDialog dlg = new ImportInventDataDialog(_manager.SelectedInventory, _manager))
			{
				// Passing this makes the control the owner of the modal dialog.
				dlg.ShowDialog(this);
			}
        }

		private void _calculateCorrectionFactorsButton_Click(object sender, System.EventArgs e)
		{
            try
            {
                Cursor = Cursors.WaitCursor;
                // This button is enabled only from ReadyForCalibration on, so the dialog receives
                // an inventory in a late state.
                new CalculateCorrectionFactorsDialog(_manager.SelectedInventory).ShowDialog();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}

		private void _saveAsAnalysisAreaButton_Click(object sender, System.EventArgs e)
		{
            try
            {
                Cursor = Cursors.WaitCursor;
				// The using block disposes the form once it has closed.
				using (var saveAreaDlg = new SaveAnalysisAreaForm(_manager.SelectedInventory, _refreshAreaDelegate))
				{
					saveAreaDlg.ShowDialog();
				}
				
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}

		private void _exportTreeDataButton_Click(object sender, System.EventArgs e)
		{
            try
            {
                Cursor = Cursors.WaitCursor;

                // This local shadows the designer field of the same name, so each export builds a
                // fresh dialog with its own filter and empty file name.
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.Filter = "Csv files (*.csv)|*.csv";
                // An empty file name keeps the dialog from proposing a file. The export runs only
                // when the user confirms with OK.
                saveFileDialog1.FileName = string.Empty;
				
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
				{
                    // Writes the selected inventory's tree data to the chosen path. The wait
                    // cursor stays until the write returns or fails.
                    TreeToFileExporter.SaveToFile(_manager.SelectedInventory, saveFileDialog1.FileName);
				}

			}
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
		}

		private void _editFieldDataButton_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				
				// The edit form is owned by this control. Any exception from building or showing
				// it goes to the ErrorDialog below.
				new EditInventoryDataForm(_manager.SelectedInventory).ShowDialog(this);

			}
			catch (Exception ex)
			{
				new ErrorDialog(ex, true).ShowDialog();
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Release resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose, not when called from a
			// finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Unsubscribing stops the service, which outlives this control, from holding on to it
			// and calling enableButtons on disposed buttons. This runs whether or not disposing is
			// true. Setting _manager to null makes a second Dispose skip the step.
			if (_manager != null)
			{
				_manager.SelectedInventoryChanged -= _manager_SelectedInventoryChanged;
				_manager = null;
			}

			base.Dispose(disposing);
		}


		#region Designer Generated Code

		/// <summary>
		/// This method is required for Windows.Forms Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventoryStartPageControl));
			this._setupButton = new System.Windows.Forms.Button();
			this._newInventoryButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.inventoryListControl1 = new Teldevex.Heureka.DomainLayer.Inventory.UI.InventoryListControl();
			this._exportForPlotPositioningButton = new System.Windows.Forms.Button();
			this._deleteButton = new System.Windows.Forms.Button();
			this._mobileDeviceSynchronizationgroupBox = new System.Windows.Forms.GroupBox();
			this._importButton = new System.Windows.Forms.Button();
			this._inventoryResultsgroupBox = new System.Windows.Forms.GroupBox();
			this._editFieldDataButton = new System.Windows.Forms.Button();
			this._exportTreeDataButton = new System.Windows.Forms.Button();
			this._calculateCorrectionFactorsButton = new System.Windows.Forms.Button();
			this._analysisAreaGroupBox = new System.Windows.Forms.GroupBox();
			this._saveAsAnalysisAreaButton = new System.Windows.Forms.Button();
			this._inventoryDesigngroupBox = new System.Windows.Forms.GroupBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1.SuspendLayout();
			this._mobileDeviceSynchronizationgroupBox.SuspendLayout();
			this._inventoryResultsgroupBox.SuspendLayout();
			this._analysisAreaGroupBox.SuspendLayout();
			this._inventoryDesigngroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _setupButton
			// 
			resources.ApplyResources(this._setupButton, "_setupButton");
			this._setupButton.Name = "_setupButton";
			this._setupButton.UseVisualStyleBackColor = true;
			this._setupButton.Click += new System.EventHandler(this._setupButton_Click);
			// 
			// _newInventoryButton
			// 
			resources.ApplyResources(this._newInventoryButton, "_newInventoryButton");
			this._newInventoryButton.Name = "_newInventoryButton";
			this.toolTip1.SetToolTip(this._newInventoryButton, resources.GetString("_newInventoryButton.ToolTip"));
			this._newInventoryButton.UseVisualStyleBackColor = true;
			this._newInventoryButton.Click += new System.EventHandler(this._newInventoryButton_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.inventoryListControl1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
            // 
            // inventoryListControl1
            // 
            resources.ApplyResources(this.inventoryListControl1, "inventoryListControl1");
            this.inventoryListControl1.Name = "inventoryListControl1";
            // 
            // _exportForPlotPositioningButton
            // 
            resources.ApplyResources(this._exportForPlotPositioningButton, "_exportForPlotPositioningButton");
			this._exportForPlotPositioningButton.Name = "_exportForPlotPositioningButton";
			this.toolTip1.SetToolTip(this._exportForPlotPositioningButton, resources.GetString("_exportForPlotPositioningButton.ToolTip"));
			this._exportForPlotPositioningButton.UseVisualStyleBackColor = true;
			this._exportForPlotPositioningButton.Click += new System.EventHandler(this._exportForPlotPositioningButton_Click);
			// 
			// _deleteButton
			// 
			resources.ApplyResources(this._deleteButton, "_deleteButton");
			this._deleteButton.Name = "_deleteButton";
			this.toolTip1.SetToolTip(this._deleteButton, resources.GetString("_deleteButton.ToolTip"));
			this._deleteButton.UseVisualStyleBackColor = true;
			this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
			// 
			// _mobileDeviceSynchronizationgroupBox
			// 
			resources.ApplyResources(this._mobileDeviceSynchronizationgroupBox, "_mobileDeviceSynchronizationgroupBox");
			this._mobileDeviceSynchronizationgroupBox.Controls.Add(this._importButton);
			this._mobileDeviceSynchronizationgroupBox.Name = "_mobileDeviceSynchronizationgroupBox";
			this._mobileDeviceSynchronizationgroupBox.TabStop = false;
			// 
			// _importButton
			// 
			resources.ApplyResources(this._importButton, "_importButton");
			this._importButton.Name = "_importButton";
			this._importButton.UseVisualStyleBackColor = true;
			this._importButton.Click += new System.EventHandler(this._importButton_Click);
			// 
			// _inventoryResultsgroupBox
			// 
			resources.ApplyResources(this._inventoryResultsgroupBox, "_inventoryResultsgroupBox");
			this._inventoryResultsgroupBox.Controls.Add(this._editFieldDataButton);
			this._inventoryResultsgroupBox.Controls.Add(this._calculateCorrectionFactorsButton);
			this._inventoryResultsgroupBox.Controls.Add(this._exportTreeDataButton);
			this._inventoryResultsgroupBox.Name = "_inventoryResultsgroupBox";
			this._inventoryResultsgroupBox.TabStop = false;
			// 
			// _editFieldDataButton
			// 
			resources.ApplyResources(this._editFieldDataButton, "_editFieldDataButton");
			this._editFieldDataButton.Name = "_editFieldDataButton";
			this._editFieldDataButton.UseVisualStyleBackColor = true;
			this._editFieldDataButton.Click += new System.EventHandler(this._editFieldDataButton_Click);
			// 
			// _exportTreeDataButton
			// 
			resources.ApplyResources(this._exportTreeDataButton, "_exportTreeDataButton");
			this._exportTreeDataButton.Name = "_exportTreeDataButton";
			this._exportTreeDataButton.UseVisualStyleBackColor = true;
			this._exportTreeDataButton.Click += new System.EventHandler(this._exportTreeDataButton_Click);
			// 
			// _calculateCorrectionFactorsButton
			// 
			resources.ApplyResources(this._calculateCorrectionFactorsButton, "_calculateCorrectionFactorsButton");
			this._calculateCorrectionFactorsButton.Name = "_calculateCorrectionFactorsButton";
			this._calculateCorrectionFactorsButton.UseVisualStyleBackColor = true;
			this._calculateCorrectionFactorsButton.Click += new System.EventHandler(this._calculateCorrectionFactorsButton_Click);
			// 
			// _analysisAreaGroupBox
			// 
			resources.ApplyResources(this._analysisAreaGroupBox, "_analysisAreaGroupBox");
			this._analysisAreaGroupBox.Controls.Add(this._saveAsAnalysisAreaButton);
			this._analysisAreaGroupBox.Name = "_analysisAreaGroupBox";
			this._analysisAreaGroupBox.TabStop = false;
			// 
			// _saveAsAnalysisAreaButton
			// 
			resources.ApplyResources(this._saveAsAnalysisAreaButton, "_saveAsAnalysisAreaButton");
			this._saveAsAnalysisAreaButton.Name = "_saveAsAnalysisAreaButton";
			this._saveAsAnalysisAreaButton.UseVisualStyleBackColor = true;
			this._saveAsAnalysisAreaButton.Click += new System.EventHandler(this._saveAsAnalysisAreaButton_Click);
			// 
			// _inventoryDesigngroupBox
			// 
			resources.ApplyResources(this._inventoryDesigngroupBox, "_inventoryDesigngroupBox");
			this._inventoryDesigngroupBox.Controls.Add(this._newInventoryButton);
			this._inventoryDesigngroupBox.Controls.Add(this._setupButton);
			this._inventoryDesigngroupBox.Controls.Add(this._exportForPlotPositioningButton);
			this._inventoryDesigngroupBox.Controls.Add(this._deleteButton);
			this._inventoryDesigngroupBox.Name = "_inventoryDesigngroupBox";
			this._inventoryDesigngroupBox.TabStop = false;
			// 
			// InventoryStartPageControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._inventoryDesigngroupBox);
			this.Controls.Add(this._analysisAreaGroupBox);
			this.Controls.Add(this._inventoryResultsgroupBox);
			this.Controls.Add(this._mobileDeviceSynchronizationgroupBox);
			this.Controls.Add(this.groupBox1);
			this.Name = "InventoryStartPageControl";
			this.Load += new System.EventHandler(this.InventoryStartPageControl_Load);
			this.groupBox1.ResumeLayout(false);
			this._mobileDeviceSynchronizationgroupBox.ResumeLayout(false);
			this._inventoryResultsgroupBox.ResumeLayout(false);
			this._analysisAreaGroupBox.ResumeLayout(false);
			this._inventoryDesigngroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// The designer creates this field and openFileDialog1, but the handlers shown here do not
		/// use them.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		/// <summary>
		/// Declared after the designer region, unlike the other buttons. enableButtons sets it in
		/// every listed state, and it sits in the results group box.
		/// </summary>
		private System.Windows.Forms.Button _editFieldDataButton;
	}
}
