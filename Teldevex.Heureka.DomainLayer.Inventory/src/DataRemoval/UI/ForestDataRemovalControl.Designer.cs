namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval.UI
{
	partial class ForestDataRemovalControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForestDataRemovalControl));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.projectAreaControl1 = new Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.projectAreaControl1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer1.Panel2.Controls.Add(this.panel1);
			// 
			// projectAreaControl1
			// 
			resources.ApplyResources(this.projectAreaControl1, "projectAreaControl1");
			this.projectAreaControl1.Name = "projectAreaControl1";
			this.projectAreaControl1.SelectionType = Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl.SelectionTypes.Areas;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBoxOptions);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// groupBoxOptions
			// 
			resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.TabStop = false;
			// 
			// ForestDataRemovalControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "ForestDataRemovalControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer1;
		private ProjectHandling.UI.ProjectAreaControl projectAreaControl1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBoxOptions;
	}
}
