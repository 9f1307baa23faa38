/*
 * Lets the user state a pairwise preference between two items on a nine-step slider and shows
 * matching wording for it. The slider runs from 0 to 8, where 4 means equal. Positions below 4
 * favour ObjectX and positions above 4 favour ObjectY, and the wording gets stronger toward either
 * end. Weight exposes the slider position mirrored, and DialogType chooses between the goal
 * wording set and the plan wording set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Summary description for AhpWeightControl.
	/// </summary>
	public class AhpWeightControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblWeightDescription;
		private System.Windows.Forms.Label lblObjectY;
		private System.Windows.Forms.Label lblObjectX;
		private System.Windows.Forms.TrackBar trackBar1;
		private Guid _guidX;
		private Guid _guidY;
		private AssignWeightDialog.DialogType _dialogType = AssignWeightDialog.DialogType.GoalWeightAhp;

		public AhpWeightControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Fills the label for the slider's starting position, Value 4, before any change event
			// has fired.
			updateWeightDescription();
		}

		public AssignWeightDialog.DialogType DialogType
		{
			get { return _dialogType; }
			set { _dialogType = value; }
		}

		public string ObjectX
		{
			get { return lblObjectX.Text;}
			set { lblObjectX.Text = value;}
		}

		public string ObjectY
		{
			get { return lblObjectY.Text; }
			set { lblObjectY.Text = value; }
		}
		public Guid GuidX
		{
			get { return _guidX;}
			set {_guidX = value;}
		}

		public Guid GuidY
		{
			get { return _guidY;}
			set {_guidY = value;}
		}

		/// <summary>
		/// Mirrors the slider as Weight = 8 - Value, so Value 1 gives Weight 7; the setter ignores
		/// values outside the slider's range instead of throwing.
		/// </summary>
		public int Weight
		{
			get { return trackBar1.Maximum - trackBar1.Value; }
			set
			{
				if (value >= trackBar1.Minimum && value <= trackBar1.Maximum)
				{
					trackBar1.Value = trackBar1.Maximum - value;
				}
			}
		}


		private void trackBar1_ValueChange(object sender, EventArgs e)
		{
			updateWeightDescription();
		}

		private void updateWeightDescription()
		{
			string[] WeightDescription = new string[]{};
			if (DialogType == AssignWeightDialog.DialogType.GoalWeightAhp)
				WeightDescription = new string[] { Resources.AhpCompareExtreme, Resources.AhpCompareVeryStrong, Resources.AhpCompareStrong, Resources.AhpCompareModerate };
			else
				WeightDescription = new string[] { Resources.AhpWeightControl_AhpPlanCompareExtreme, Resources.AhhPlanCompareVeryStrong, Resources.AhpPlanCompareStrong, Resources.AhhPlamCompareModerate };
			// Both sides index the same four-entry array from the outer end. Value 1 gives ObjectX
			// plus entry 1, and Value 6 gives ObjectY plus entry 8 - 6 = 2, so the entries run
			// from extreme at index 0 to moderate at index 3.
			if (trackBar1.Value < 4)
			{
				lblWeightDescription.Text = ObjectX + " " + WeightDescription[trackBar1.Value];
			}
			else if (trackBar1.Value > 4)
			{
				lblWeightDescription.Text = ObjectY + " " + WeightDescription[8 - trackBar1.Value];
			}
			else
			{
                if (DialogType == AssignWeightDialog.DialogType.GoalWeightAhp)
				    lblWeightDescription.Text = Resources.AhpCompareEqual;
                else
                    lblWeightDescription.Text = Resources.AhpPlansCompareEqual;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AhpWeightControl));
            this.lblWeightDescription = new System.Windows.Forms.Label();
            this.lblObjectY = new System.Windows.Forms.Label();
            this.lblObjectX = new System.Windows.Forms.Label();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblWeightDescription
            // 
            resources.ApplyResources(this.lblWeightDescription, "lblWeightDescription");
            this.lblWeightDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblWeightDescription.Name = "lblWeightDescription";
            // 
            // lblObjectY
            // 
            resources.ApplyResources(this.lblObjectY, "lblObjectY");
            this.lblObjectY.BackColor = System.Drawing.Color.Transparent;
            this.lblObjectY.Name = "lblObjectY";
            // 
            // lblObjectX
            // 
            this.lblObjectX.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblObjectX, "lblObjectX");
            this.lblObjectX.Name = "lblObjectX";
            // 
            // trackBar1
            // 
            resources.ApplyResources(this.trackBar1, "trackBar1");
            this.trackBar1.LargeChange = 1;
            this.trackBar1.Maximum = 8;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Value = 4;
            this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChange);
            // 
            // AhpWeightControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblObjectX);
            this.Controls.Add(this.lblObjectY);
            this.Controls.Add(this.lblWeightDescription);
            this.Controls.Add(this.trackBar1);
            this.Name = "AhpWeightControl";
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
