/*
 * Lists a forest domain's positive period breakpoints in a drop-down list. On OK, it asks the
 * domain to remove the chosen breakpoint and closes with OK. Cancel closes without changing the
 * domain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
	/// <summary>
	/// Dialog that lets the user remove a period breakpoint
	/// </summary>
	public class RemovePeriodDialog : BaseLayer.HeurekaForms.HeurekaForm
	{
		private ForestDomain _domain;

		private IContainer components;
		private ComboBox comboBox1;
		private Label label1;
		private Button _cancelButton;
		private Button _okButton;

		public RemovePeriodDialog(ForestDomain domain)
		{
			InitializeComponent();
			_domain = domain;
			fillCombo();
		}

		private void fillCombo()
		{
			List<int> periodList = new List<int>();
			foreach(int i in _domain.PeriodBreakpoints)
			{
				// Breakpoints of zero or less are never offered.
				if(i > 0)
				{
					periodList.Add(i);
				}
			}

			this.comboBox1.DataSource = periodList;
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			if(this.comboBox1.SelectedIndex >= 0)
			{
				// Passes the combo index plus one, not the breakpoint value. For breakpoints 0, 5
				// and 10, the list shows 5 and 10, and choosing 10 (index 1) passes 2.
				_domain.RemovePeriodBreakpoint(this.comboBox1.SelectedIndex+1);
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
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

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RemovePeriodDialog));
			this.comboBox1 = new ComboBox();
			this.label1 = new Label();
			this._cancelButton = new Button();
			this._okButton = new Button();
			this.SuspendLayout();
			// 
			// comboBox1
			// 
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Name = "comboBox1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new EventHandler(this._cancelButton_Click);
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new EventHandler(this._okButton_Click);
			// 
			// RemovePeriodDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RemovePeriodDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
