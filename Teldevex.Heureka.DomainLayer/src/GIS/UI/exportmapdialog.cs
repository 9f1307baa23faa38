/*
 * A modal dialog that collects a set of result variables and an output file path for exporting map
 * data. Before showing it, the caller fills the embedded variable tree with either
 * SetInitialStateManager or SetSimulation. After a DialogResult of OK, the caller reads
 * GetSelectedResultProperties and OutputFile. OK closes the dialog only when validate finds a
 * non-blank path; otherwise the error provider marks the path box and the dialog stays open.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	public class ExportMapDialog : HeurekaForm
	{
		#region Components
		private System.ComponentModel.IContainer components;
		private SelectResultTypesControl selectResultTypesControl1;
		private Panel panel1;
		private Panel panel2;
		private Label _outputDirectoryLabel;
		private Button _browseButton;
		private TextBox _outputFolderTextBox;
		private Button _okButton;
		private Button _cancelButton;
		private ErrorProvider errorProvider1;
		#endregion

		public ExportMapDialog()
		{
			InitializeComponent();
			this.selectResultTypesControl1.HideSimulationButtons();
			
		}
		
		#region Events
		private void _okButton_Click(object sender, System.EventArgs e)
		{
			// When validation fails the dialog stays open with DialogResult unchanged, so the user
			// can fix the path and press OK again.
			if (validate())
			{
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}
		#endregion

		/// <summary>
		/// Lists the manager's own result types first, then four fixed types, and marks the tree as
		/// initial-state results. BuildTree gets no preselected properties, so the tree starts with
		/// nothing checked.
		/// </summary>
		public void SetInitialStateManager(InitialStateManager manager)
		{
			this.selectResultTypesControl1.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
			var selectedTypes = new List<Type>(manager.GetResultTypes());
			selectedTypes.Add(typeof(AggregatedValues));
			selectedTypes.Add(typeof(SiteData));
			selectedTypes.Add(typeof(StandObjectData));
			selectedTypes.Add(typeof(TreatmentUnit));
			this.selectResultTypesControl1.ResultControl.Types = ResultCollection.AllowedTypes.InitialResults;
			// Clearing before Add keeps repeated calls from adding the same types twice.
			this.selectResultTypesControl1.ResultControl.ResultVariables.Clear();
			this.selectResultTypesControl1.ResultControl.ResultVariables.Add(selectedTypes, null);
			this.selectResultTypesControl1.ResultControl.BuildTree(null, null, null);
		}
		/// <summary>
		/// Lists the four fixed types before the simulation's result types and builds the tree with
		/// the simulation's SelectedProperties already checked. Unlike the initial-state path, it
		/// does not set Types and it turns off ShowOnlyGeneratedResults.
		/// </summary>
		public void SetSimulation(Simulation simulation)
		{
			this.selectResultTypesControl1.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
			this.selectResultTypesControl1.ResultControl.ShowOnlyGeneratedResults = false;
			var selectedTypes = new List<Type>();
			selectedTypes.Add(typeof(AggregatedValues));
			selectedTypes.Add(typeof(SiteData));
			selectedTypes.Add(typeof(StandObjectData));
			selectedTypes.Add(typeof(TreatmentUnit));
			selectedTypes.AddRange(simulation.ResultTypes);
			this.selectResultTypesControl1.ResultControl.ResultVariables.Clear();
			this.selectResultTypesControl1.ResultControl.ResultVariables.Add(selectedTypes, null);
			this.selectResultTypesControl1.ResultControl.BuildTree(simulation.SelectedProperties, null, null);
			// Called last, once the tree holds its nodes.
			this.selectResultTypesControl1.ResultControl.RefreshUserNodeNames(simulation);
		}
		public IList<ResultProperty> GetSelectedResultProperties()
		{
			return this.selectResultTypesControl1.ResultControl.GetSelectedResultProperties();
		}
		/// <summary>
		/// Holds a file path, either chosen in the save dialog or typed by hand, returned exactly
		/// as entered without trimming.
		/// </summary>
		public string OutputFile { get { return this._outputFolderTextBox.Text; } }

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			// The designer also gives the Cancel button a DialogResult, and the form uses it as
			// CancelButton, so Esc ends in the same result.
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void _browseButton_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog filedialog = new SaveFileDialog())
			{
				filedialog.Filter = DomainLayer.Properties.Resources.ExportMapDialog_browse_filter;
				// If the user cancels the save dialog, any path already in the box is kept.
				if (filedialog.ShowDialog() == DialogResult.OK)
				{
					this._outputFolderTextBox.Text = filedialog.FileName;
				}
			}
		}
		/// <summary>
		/// A box holding only spaces counts as empty. Setting the error to an empty string clears
		/// the icon left by an earlier failed attempt.
		/// </summary>
		private bool validate()
		{
			if(string.IsNullOrWhiteSpace(this._outputFolderTextBox.Text))
			{
				this.errorProvider1.SetError(this._outputFolderTextBox, DomainLayer.Properties.Resources.ExportMapDialog_No_file_selected);
				return false;
			}
			this.errorProvider1.SetError(this._outputFolderTextBox, "");
			return true;
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportMapDialog));
			this.selectResultTypesControl1 = new SelectResultTypesControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this._outputDirectoryLabel = new System.Windows.Forms.Label();
			this._browseButton = new System.Windows.Forms.Button();
			this._outputFolderTextBox = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// selectResultTypesControl1
			// 
			resources.ApplyResources(this.selectResultTypesControl1, "selectResultTypesControl1");
			this.selectResultTypesControl1.Name = "selectResultTypesControl1";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._outputDirectoryLabel);
			this.panel1.Controls.Add(this._browseButton);
			this.panel1.Controls.Add(this._outputFolderTextBox);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// _outputDirectoryLabel
			// 
			resources.ApplyResources(this._outputDirectoryLabel, "_outputDirectoryLabel");
			this._outputDirectoryLabel.Name = "_outputDirectoryLabel";
			// 
			// _browseButton
			// 
			resources.ApplyResources(this._browseButton, "_browseButton");
			this._browseButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.browse;
			this._browseButton.Name = "_browseButton";
			this._browseButton.UseVisualStyleBackColor = true;
			this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
			// 
			// _outputFolderTextBox
			// 
			resources.ApplyResources(this._outputFolderTextBox, "_outputFolderTextBox");
			this._outputFolderTextBox.Name = "_outputFolderTextBox";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._okButton);
			this.panel2.Controls.Add(this._cancelButton);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// ExportMapDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this.selectResultTypesControl1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.HelpButton = true;
			this.Name = "ExportMapDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
