/*
 * A dialog that shows an inventory's description and stratification description and lets the user
 * pick a semicolon-separated csv file to export plots to. The constructor fills the text boxes
 * from the inventory, and the export button is enabled only while a file path is present. Browsing
 * updates the path and checks the button again. Export runs a PlotManager in Export mode inside a
 * ProgressForm. A failed run shows an error and a canceled run keeps this dialog open. Otherwise
 * the dialog result becomes OK.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
	/// <summary>
	/// Create a textfile with plot information
	/// </summary>
	public class PlotExporterForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Source of the shown descriptions and the default file name, and the inventory handed to
		/// PlotManager for export.
		/// </summary>
		Inventory _inventory;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _nameOfInventoryLabel;
		private System.Windows.Forms.Label _nameOfStratificationLabel;
		private System.Windows.Forms.TextBox _nameOfInventoryTextBox;
		private System.Windows.Forms.TextBox _nameOfStratificationTextBox;
		private System.Windows.Forms.Button _exportButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Label _exportFile;
		private System.Windows.Forms.TextBox _plotFileTextBox;
		private System.Windows.Forms.Button _browseButton;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;

		public PlotExporterForm(Inventory inventory)
		{
			InitializeComponent();

			_inventory = inventory;

			_nameOfStratificationTextBox.Text = _inventory.StratificationDescription;
			_nameOfInventoryTextBox.Text = _inventory.Description;
			_plotFileTextBox.Text = _inventory.PlotFileName;
			//Enable the button when we know the location of the csv-file to save to
			_exportButton.Enabled = _plotFileTextBox.Text.Length > 0;
		}


		private void _cancelButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes a modally shown form.
			DialogResult = DialogResult.Cancel;
		}

		private void _createButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The finally block restores the cursor on every exit, including the early returns
				// and exceptions.
				Cursor = Cursors.WaitCursor;

				using(ProgressForm progressForm = new ProgressForm(new PlotManager(_inventory, PlotManager.PlotManagerAction.Export, _plotFileTextBox.Text)))
				{
					// Abort means the export failed: its error is shown and this dialog stays open
					// so the user can retry.
					if (progressForm.ShowDialog() == DialogResult.Abort) 
					{
						new ErrorDialog(progressForm.Error, true).ShowDialog();
						return;
					}
						// The user canceled the export; keep this dialog open
					else if (progressForm.DialogResult == DialogResult.Cancel)
					{
						return;
					}
				}

				// Reached only when the progress form returned neither Abort nor Cancel.
				DialogResult = DialogResult.OK;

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

		private void PlotExporterForm_Load(object sender, System.EventArgs e)
		{
		
		}

		private void _browseButton_Click(object sender, System.EventArgs e)
		{
			saveFileDialog1.Filter = "Semi-colon separated text file (*.csv)|*.csv";
			// Cleared each time, so the dialog opens with no preset name even when a path is
			// already entered.
			saveFileDialog1.FileName = String.Empty;
			
			if (saveFileDialog1.ShowDialog() == DialogResult.OK) 
			{
				_plotFileTextBox.Text = saveFileDialog1.FileName;
			}
			// If the file dialog is canceled, the earlier path stays and the button state is
			// checked against it.
			_exportButton.Enabled = _plotFileTextBox.Text.Length > 0;
		}

		private void PlotExporterForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			HeurekaHelp.ShowHelp(this, "PlotExporterForm");
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Release resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows.Forms Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotExporterForm));
			this._nameOfInventoryLabel = new System.Windows.Forms.Label();
			this._nameOfStratificationLabel = new System.Windows.Forms.Label();
			this._nameOfInventoryTextBox = new System.Windows.Forms.TextBox();
			this._nameOfStratificationTextBox = new System.Windows.Forms.TextBox();
			this._exportButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._exportFile = new System.Windows.Forms.Label();
			this._plotFileTextBox = new System.Windows.Forms.TextBox();
			this._browseButton = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// _nameOfInventoryLabel
			// 
			resources.ApplyResources(this._nameOfInventoryLabel, "_nameOfInventoryLabel");
			this._nameOfInventoryLabel.Name = "_nameOfInventoryLabel";
			// 
			// _nameOfStratificationLabel
			// 
			resources.ApplyResources(this._nameOfStratificationLabel, "_nameOfStratificationLabel");
			this._nameOfStratificationLabel.Name = "_nameOfStratificationLabel";
			// 
			// _nameOfInventoryTextBox
			// 
			resources.ApplyResources(this._nameOfInventoryTextBox, "_nameOfInventoryTextBox");
			this._nameOfInventoryTextBox.Name = "_nameOfInventoryTextBox";
			// 
			// _nameOfStratificationTextBox
			// 
			resources.ApplyResources(this._nameOfStratificationTextBox, "_nameOfStratificationTextBox");
			this._nameOfStratificationTextBox.Name = "_nameOfStratificationTextBox";
			// 
			// _exportButton
			// 
			resources.ApplyResources(this._exportButton, "_exportButton");
			this._exportButton.Name = "_exportButton";
			this._exportButton.UseVisualStyleBackColor = true;
			this._exportButton.Click += new System.EventHandler(this._createButton_Click);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// _exportFile
			// 
			resources.ApplyResources(this._exportFile, "_exportFile");
			this._exportFile.Name = "_exportFile";
			// 
			// _plotFileTextBox
			// 
			resources.ApplyResources(this._plotFileTextBox, "_plotFileTextBox");
			this._plotFileTextBox.Name = "_plotFileTextBox";
			// 
			// _browseButton
			// 
			resources.ApplyResources(this._browseButton, "_browseButton");
			this._browseButton.Name = "_browseButton";
			this._browseButton.UseVisualStyleBackColor = true;
			this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
			// 
			// PlotExporterForm
			// 
			this.AcceptButton = this._exportButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._browseButton);
			this.Controls.Add(this._plotFileTextBox);
			this.Controls.Add(this._exportFile);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._exportButton);
			this.Controls.Add(this._nameOfStratificationTextBox);
			this.Controls.Add(this._nameOfInventoryTextBox);
			this.Controls.Add(this._nameOfStratificationLabel);
			this.Controls.Add(this._nameOfInventoryLabel);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PlotExporterForm";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.PlotExporterForm_HelpButtonClicked);
			this.Load += new System.EventHandler(this.PlotExporterForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
