namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval.UI
{
	partial class InvDataRemovalControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InvDataRemovalControl));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.standRegisterTreeView = new System.Windows.Forms.TreeView();
			this.panelSettings = new System.Windows.Forms.Panel();
			this.groupBoxSettings = new System.Windows.Forms.GroupBox();
			this.deleteSampleDesignRadioButton = new System.Windows.Forms.RadioButton();
			this.deleteInventoriedDataRadioButton = new System.Windows.Forms.RadioButton();
			this.deleteInventoryRadioButton = new System.Windows.Forms.RadioButton();
			this.deleteStandRegisterRadioButton = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panelSettings.SuspendLayout();
			this.groupBoxSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.standRegisterTreeView);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.panelSettings);
			// 
			// standRegisterTreeView
			// 
			resources.ApplyResources(this.standRegisterTreeView, "standRegisterTreeView");
			this.standRegisterTreeView.Name = "standRegisterTreeView";
			// 
			// panelSettings
			// 
			this.panelSettings.Controls.Add(this.groupBoxSettings);
			resources.ApplyResources(this.panelSettings, "panelSettings");
			this.panelSettings.Name = "panelSettings";
			// 
			// groupBoxSettings
			// 
			resources.ApplyResources(this.groupBoxSettings, "groupBoxSettings");
			this.groupBoxSettings.Controls.Add(this.deleteSampleDesignRadioButton);
			this.groupBoxSettings.Controls.Add(this.deleteInventoriedDataRadioButton);
			this.groupBoxSettings.Controls.Add(this.deleteInventoryRadioButton);
			this.groupBoxSettings.Controls.Add(this.deleteStandRegisterRadioButton);
			this.groupBoxSettings.Name = "groupBoxSettings";
			this.groupBoxSettings.TabStop = false;
			// 
			// deleteSampleDesignRadioButton
			// 
			resources.ApplyResources(this.deleteSampleDesignRadioButton, "deleteSampleDesignRadioButton");
			this.deleteSampleDesignRadioButton.Name = "deleteSampleDesignRadioButton";
			this.deleteSampleDesignRadioButton.Tag = "RemoveParts.SampleDesign";
			this.deleteSampleDesignRadioButton.UseVisualStyleBackColor = true;
			// 
			// deleteInventoriedDataRadioButton
			// 
			resources.ApplyResources(this.deleteInventoriedDataRadioButton, "deleteInventoriedDataRadioButton");
			this.deleteInventoriedDataRadioButton.Name = "deleteInventoriedDataRadioButton";
			this.deleteInventoriedDataRadioButton.Tag = "RemoveParts.InventoriedData";
			this.deleteInventoriedDataRadioButton.UseVisualStyleBackColor = true;
			// 
			// deleteInventoryRadioButton
			// 
			resources.ApplyResources(this.deleteInventoryRadioButton, "deleteInventoryRadioButton");
			this.deleteInventoryRadioButton.Name = "deleteInventoryRadioButton";
			this.deleteInventoryRadioButton.Tag = "RemoveParts.Inventory";
			this.deleteInventoryRadioButton.UseVisualStyleBackColor = true;
			// 
			// deleteStandRegisterRadioButton
			// 
			resources.ApplyResources(this.deleteStandRegisterRadioButton, "deleteStandRegisterRadioButton");
			this.deleteStandRegisterRadioButton.Checked = true;
			this.deleteStandRegisterRadioButton.Name = "deleteStandRegisterRadioButton";
			this.deleteStandRegisterRadioButton.TabStop = true;
			this.deleteStandRegisterRadioButton.Tag = "RemoveParts.StandRegister";
			this.deleteStandRegisterRadioButton.UseVisualStyleBackColor = true;
			// 
			// InvDataRemovalControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "InvDataRemovalControl";
			this.Load += new System.EventHandler(this.InvDataRemovalControl_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.panelSettings.ResumeLayout(false);
			this.groupBoxSettings.ResumeLayout(false);
			this.groupBoxSettings.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel panelSettings;
		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.RadioButton deleteSampleDesignRadioButton;
		private System.Windows.Forms.RadioButton deleteInventoriedDataRadioButton;
		private System.Windows.Forms.RadioButton deleteInventoryRadioButton;
		private System.Windows.Forms.RadioButton deleteStandRegisterRadioButton;
		private System.Windows.Forms.TreeView standRegisterTreeView;
	}
}
