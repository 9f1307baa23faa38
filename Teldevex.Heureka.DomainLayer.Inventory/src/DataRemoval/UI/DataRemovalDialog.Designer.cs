namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval.UI
{
	partial class DataRemovalDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button _removeButton;
		private System.Windows.Forms.Button _closeButton;
		private Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl projectAreaControl1;
		private System.Windows.Forms.GroupBox groupBox1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataRemovalDialog));
			this._removeButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			this.projectAreaControl1 = new Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _removeButton
			// 
			resources.ApplyResources(this._removeButton, "_removeButton");
			this._removeButton.Name = "_removeButton";
			this._removeButton.UseVisualStyleBackColor = true;
			this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
			// 
			// _closeButton
			// 
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._closeButton.Name = "_closeButton";
			this._closeButton.UseVisualStyleBackColor = true;
			this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
			// 
			// projectAreaControl1
			// 
			resources.ApplyResources(this.projectAreaControl1, "projectAreaControl1");
			this.projectAreaControl1.Name = "projectAreaControl1";
			this.projectAreaControl1.SelectionType = Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl.SelectionTypes.Areas;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.projectAreaControl1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// DataRemovalDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._closeButton;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this._closeButton);
			this.Controls.Add(this._removeButton);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataRemovalDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.DataRemovalDialog_HelpButtonClicked);
			this.Load += new System.EventHandler(this.DataRemovalDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
