namespace Teldevex.Heureka.DomainLayer.Import.FMPP.UI
{
	partial class ImportFromFMPPDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button _closeButton;
		private System.Windows.Forms.Button _importButton;
		private ImportFromFMPPControl _importFromFMPPControl;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportFromFMPPDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this._importButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			this._importFromFMPPControl = new ImportFromFMPPControl();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._importButton);
			this.panel1.Controls.Add(this._closeButton);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// _importButton
			// 
			resources.ApplyResources(this._importButton, "_importButton");
			this._importButton.Name = "_importButton";
			this._importButton.UseVisualStyleBackColor = true;
			this._importButton.Click += new System.EventHandler(this.importButton_Click);
			// 
			// _closeButton
			// 
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.Name = "_closeButton";
			this._closeButton.UseVisualStyleBackColor = true;
			this._closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// _importFromFMPPControl
			// 
			resources.ApplyResources(this._importFromFMPPControl, "importFromFMPPControl1");
			this._importFromFMPPControl.Name = "importFromFMPPControl1";
			// 
			// ImportFromFMPPDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._importFromFMPPControl);
			this.Controls.Add(this.panel1);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportFromFMPPDialog";
			((Crownwood.DotNetMagic.Forms.DotNetMagicForm)this).Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.helpButtonClicked);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
