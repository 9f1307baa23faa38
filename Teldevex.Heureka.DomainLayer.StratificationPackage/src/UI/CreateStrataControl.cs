/*
 * User control that puts an EditStrata editor and a StrataOverviewControl in the two panels of a
 * split container and hands one Stratification to both.
 */
using System.Windows.Forms;


namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
	public class CreateStrataControl : UserControl
	{
        private Stratification _stratification;

		private System.ComponentModel.IContainer components;
        private StrataOverviewControl strataOverviewControl1;
        private SplitContainer splitContainer1;
        private EditStrata editStrata1;

		public CreateStrataControl()
		{

			InitializeComponent();

		}

        /// <summary>
        /// Passes the same object to the editor first, then the overview. The control must be
        /// constructed first, since the children are created in InitializeComponent.
        /// </summary>
        internal void SetStratification(Stratification stratification)
        {
            _stratification = stratification;
            editStrata1.SetStratification(stratification);
            strataOverviewControl1.SetStratification(stratification);
        }

		/// <summary>
		/// Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateStrataControl));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.editStrata1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.EditStrata();
            this.strataOverviewControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.StrataOverviewControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.editStrata1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.strataOverviewControl1);
            // 
            // editStrata1
            // 
            resources.ApplyResources(this.editStrata1, "editStrata1");
            this.editStrata1.MinimumSize = new System.Drawing.Size(500, 200);
            this.editStrata1.Name = "editStrata1";
            // 
            // strataOverviewControl1
            // 
            resources.ApplyResources(this.strataOverviewControl1, "strataOverviewControl1");
            this.strataOverviewControl1.Name = "strataOverviewControl1";
            // 
            // CreateStrataControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "CreateStrataControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
