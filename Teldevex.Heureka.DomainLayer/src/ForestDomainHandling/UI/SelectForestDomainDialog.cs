/*
 * Binds the given forest domains to a drop-down list that shows each domain's Name, and exposes
 * the current choice as SelectedDomain. OK and Cancel close the dialog through their designer
 * DialogResult settings. The second constructor runs the first, then replaces the prompt text and
 * window caption.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
	/// <summary>
	/// Dialog to choose a ForestDomain
	/// </summary>
	public sealed class SelectForestDomainDialog : BaseLayer.HeurekaForms.HeurekaForm
	{
		private IContainer components;
		private ComboBox comboBox1;
		private Label label1;
		private Button _cancelButton;
		private Button _okButton;

		public SelectForestDomainDialog(IList<ForestDomain> forestDomains)
		{
			InitializeComponent();

			this.comboBox1.DisplayMember = "Name";
			this.comboBox1.DataSource = forestDomains;

			// Preselects the first domain; with an empty list, nothing is selected.
			if(forestDomains.Count > 0)
			{
				this.comboBox1.SelectedIndex = 0;
			}
		}

		public SelectForestDomainDialog(IList<ForestDomain> forestDomains, string text, string caption): this(forestDomains)
		{
			this.label1.Text = text;
			this.Text = caption;
		}


		public ForestDomain SelectedDomain
		{
			// Null when the list is empty, since SelectedItem is then null.
			get { return (ForestDomain) this.comboBox1.SelectedItem; }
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectForestDomainDialog));
			this.comboBox1 = new ComboBox();
			this.label1 = new Label();
			this._cancelButton = new Button();
			this._okButton = new Button();
			this.SuspendLayout();
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox1, "comboBox1");
			this.comboBox1.Name = "comboBox1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _okButton
			// 
			this._okButton.DialogResult = DialogResult.OK;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// SelectForestDomainDialog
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
			this.Name = "SelectForestDomainDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
