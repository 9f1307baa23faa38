namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	partial class AppSettingsDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppSettingsDialog));
			this._categoryPanel = new System.Windows.Forms.Panel();
			this._controlsPanel = new System.Windows.Forms.Panel();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this._categoryList = new System.Windows.Forms.ListBox();
			this._controlsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// _categoryPanel
			// 
			resources.ApplyResources(this._categoryPanel, "_categoryPanel");
			this.errorProvider1.SetError(this._categoryPanel, resources.GetString("_categoryPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._categoryPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_categoryPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._categoryPanel, ((int)(resources.GetObject("_categoryPanel.IconPadding"))));
			this._categoryPanel.Name = "_categoryPanel";
			// 
			// _controlsPanel
			// 
			resources.ApplyResources(this._controlsPanel, "_controlsPanel");
			this._controlsPanel.Controls.Add(this._okButton);
			this._controlsPanel.Controls.Add(this._cancelButton);
			this.errorProvider1.SetError(this._controlsPanel, resources.GetString("_controlsPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._controlsPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_controlsPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._controlsPanel, ((int)(resources.GetObject("_controlsPanel.IconPadding"))));
			this._controlsPanel.Name = "_controlsPanel";
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this.errorProvider1.SetError(this._okButton, resources.GetString("_okButton.Error"));
			this.errorProvider1.SetIconAlignment(this._okButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_okButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._okButton, ((int)(resources.GetObject("_okButton.IconPadding"))));
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this.errorProvider1.SetError(this._cancelButton, resources.GetString("_cancelButton.Error"));
			this.errorProvider1.SetIconAlignment(this._cancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_cancelButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._cancelButton, ((int)(resources.GetObject("_cancelButton.IconPadding"))));
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// _categoryList
			// 
			resources.ApplyResources(this._categoryList, "_categoryList");
			this.errorProvider1.SetError(this._categoryList, resources.GetString("_categoryList.Error"));
			this._categoryList.FormattingEnabled = true;
			this.errorProvider1.SetIconAlignment(this._categoryList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_categoryList.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._categoryList, ((int)(resources.GetObject("_categoryList.IconPadding"))));
			this._categoryList.Name = "_categoryList";
			this._categoryList.SelectedIndexChanged += new System.EventHandler(this._categoryList_SelectedIndexChanged);
			// 
			// AppSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._categoryList);
			this.Controls.Add(this._categoryPanel);
			this.Controls.Add(this._controlsPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppSettingsDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AppSettingsDialog_FormClosed);
			this._controlsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel _categoryPanel;
		private System.Windows.Forms.Panel _controlsPanel;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.ListBox _categoryList;
	}
}
