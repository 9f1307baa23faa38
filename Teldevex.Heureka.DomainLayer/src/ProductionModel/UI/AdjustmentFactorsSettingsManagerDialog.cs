/*
 * Edits a copy of the adjustment-factor settings in three tabs: basal area growth, height growth
 * and mortality. The constructor clones the manager and fills each tab from it. Only OK writes the
 * tab contents back into that copy, which callers then read through AdjustmentSettingsManager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI
{
	public class AdjustmentFactorsSettingsManagerDialog : HeurekaForm
	{
		private readonly AdjustmentFactorsSettingsManager _manager;

		public AdjustmentFactorsSettingsManagerDialog(AdjustmentFactorsSettingsManager manager)
		{
			// Cloning keeps edits away from the caller's manager until the caller takes the
			// returned copy.
			_manager = manager.Clone();
			// The tab controls must exist before InitializeData is called on them.
			InitializeComponent();
			// Replaces the designer title set inside InitializeComponent.
			Text = "Growth and Mortality Adjustment Factors";
			_basalArealGrowthSettings.InitializeData(_manager.BasalAreaGrowthFactorsSettings, "Basal Area Growth Factors");
			_heightGrowthSettings.InitializeData(_manager.HeightAdjustmentFactorsSettings, "Height Growth Factors");
			_mortalitySettings.InitializeData(_manager.MortalityFactorSettings, "Mortality Factors");
		}

		/// <summary>
		/// After Cancel this still returns the clone, unchanged by any edits made in the tabs.
		/// </summary>
		public AdjustmentFactorsSettingsManager AdjustmentSettingsManager => _manager;

		private void _okButton_Click(object sender, EventArgs e)
		{
			// Each tab's control produces its settings here; nothing is written back before OK.
			_manager.BasalAreaGrowthFactorsSettings =_basalArealGrowthSettings.GetAdjustmentSettings();
			_manager.HeightAdjustmentFactorsSettings = _heightGrowthSettings.GetAdjustmentSettings();
			_manager.MortalityFactorSettings = _mortalitySettings.GetAdjustmentSettings();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private TabControl tabControl1;
		private TabPage _basalAreaGrowthTabPage;
		private TabPage _heightGrowthTabPage;
		private TabPage _mortalityTabPage;
		private Button _acceptButton;
		private Button _cancelButton;
		private AdjustmentFactorsSettingsUserControl _basalArealGrowthSettings;
		private AdjustmentFactorsSettingsUserControl _heightGrowthSettings;
		private AdjustmentFactorsSettingsUserControl _mortalitySettings;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tabControl1 = new TabControl();
			this._basalAreaGrowthTabPage = new TabPage();
			this._basalArealGrowthSettings = new AdjustmentFactorsSettingsUserControl();
			this._heightGrowthTabPage = new TabPage();
			this._heightGrowthSettings = new AdjustmentFactorsSettingsUserControl();
			this._mortalityTabPage = new TabPage();
			this._mortalitySettings = new AdjustmentFactorsSettingsUserControl();
			this._acceptButton = new Button();
			this._cancelButton = new Button();
			this.tabControl1.SuspendLayout();
			this._basalAreaGrowthTabPage.SuspendLayout();
			this._heightGrowthTabPage.SuspendLayout();
			this._mortalityTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl1.Controls.Add(this._basalAreaGrowthTabPage);
			this.tabControl1.Controls.Add(this._heightGrowthTabPage);
			this.tabControl1.Controls.Add(this._mortalityTabPage);
			this.tabControl1.Location = new Point(2, 2);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(468, 541);
			this.tabControl1.TabIndex = 0;
			// 
			// _basalAreaGrowthTabPage
			// 
			this._basalAreaGrowthTabPage.Controls.Add(this._basalArealGrowthSettings);
			this._basalAreaGrowthTabPage.Location = new Point(4, 22);
			this._basalAreaGrowthTabPage.Name = "_basalAreaGrowthTabPage";
			this._basalAreaGrowthTabPage.Padding = new Padding(3);
			this._basalAreaGrowthTabPage.Size = new Size(460, 515);
			this._basalAreaGrowthTabPage.TabIndex = 0;
			this._basalAreaGrowthTabPage.Text = "Basal Area Growth";
			this._basalAreaGrowthTabPage.UseVisualStyleBackColor = true;
			// 
			// _basalArealGrowthSettings
			// 
			this._basalArealGrowthSettings.Dock = DockStyle.Fill;
			this._basalArealGrowthSettings.Location = new Point(3, 3);
			this._basalArealGrowthSettings.Margin = new Padding(4);
			this._basalArealGrowthSettings.Name = "_basalArealGrowthSettings";
			this._basalArealGrowthSettings.Size = new Size(454, 509);
			this._basalArealGrowthSettings.TabIndex = 0;
			// 
			// _heightGrowthTabPage
			// 
			this._heightGrowthTabPage.Controls.Add(this._heightGrowthSettings);
			this._heightGrowthTabPage.Location = new Point(4, 22);
			this._heightGrowthTabPage.Name = "_heightGrowthTabPage";
			this._heightGrowthTabPage.Padding = new Padding(3);
			this._heightGrowthTabPage.Size = new Size(460, 515);
			this._heightGrowthTabPage.TabIndex = 1;
			this._heightGrowthTabPage.Text = "Height Growth";
			this._heightGrowthTabPage.UseVisualStyleBackColor = true;
			// 
			// _heightGrowthSettings
			// 
			this._heightGrowthSettings.Dock = DockStyle.Fill;
			this._heightGrowthSettings.Location = new Point(3, 3);
			this._heightGrowthSettings.Margin = new Padding(4);
			this._heightGrowthSettings.Name = "_heightGrowthSettings";
			this._heightGrowthSettings.Size = new Size(454, 509);
			this._heightGrowthSettings.TabIndex = 1;
			// 
			// _mortalityTabPage
			// 
			this._mortalityTabPage.Controls.Add(this._mortalitySettings);
			this._mortalityTabPage.Location = new Point(4, 22);
			this._mortalityTabPage.Name = "_mortalityTabPage";
			this._mortalityTabPage.Padding = new Padding(3);
			this._mortalityTabPage.Size = new Size(460, 515);
			this._mortalityTabPage.TabIndex = 2;
			this._mortalityTabPage.Text = "Mortality";
			this._mortalityTabPage.UseVisualStyleBackColor = true;
			// 
			// _mortalitySettings
			// 
			this._mortalitySettings.Dock = DockStyle.Fill;
			this._mortalitySettings.Location = new Point(3, 3);
			this._mortalitySettings.Margin = new Padding(4);
			this._mortalitySettings.Name = "_mortalitySettings";
			this._mortalitySettings.Size = new Size(454, 509);
			this._mortalitySettings.TabIndex = 1;
			// 
			// _acceptButton
			// 
			this._acceptButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._acceptButton.Location = new Point(299, 549);
			this._acceptButton.Name = "_acceptButton";
			this._acceptButton.Size = new Size(75, 23);
			this._acceptButton.TabIndex = 1;
			this._acceptButton.Text = "Ok";
			this._acceptButton.UseVisualStyleBackColor = true;
			this._acceptButton.Click += new EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._cancelButton.Location = new Point(380, 549);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new Size(75, 23);
			this._cancelButton.TabIndex = 2;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new EventHandler(this._cancelButton_Click);
			// 
			// AdjustmentFactorsSettingsManagerDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(467, 581);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._acceptButton);
			this.Controls.Add(this.tabControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdjustmentFactorsSettingsManagerDialog";
			this.Style = VisualStyle.Plain;
			this.Text = "AdjustmentFactorsSettingsManagerDialog";
			this.tabControl1.ResumeLayout(false);
			this._basalAreaGrowthTabPage.ResumeLayout(false);
			this._heightGrowthTabPage.ResumeLayout(false);
			this._mortalityTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
    }
}
