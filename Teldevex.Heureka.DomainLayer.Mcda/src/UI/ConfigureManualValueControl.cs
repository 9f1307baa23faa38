/*
 * Builds a column of numeric entry rows, one per plan, for entering manual values, and reads them
 * back as numbers keyed by plan Guid. Each new plan gets a label and a NumEdit cloned from hidden
 * template controls. The new row is placed below the previous one using a running vertical offset.
 * Adding a plan that is already present only rewrites the text of its box, and the placeholder
 * label is hidden once the first row exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Summary description for ConfigureManualValueControl.
	/// </summary>
	public class ConfigureManualValueControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Maps a plan's Guid string to its entry box; the same string is stored in the box's Tag
		/// so an existing row can be found again.
		/// </summary>
		private Dictionary<string, TextBox> values;
		/// <summary>
		/// These layout offsets belong to each instance, and the constructor sets them.
		/// </summary>
		private int nextTop;
		/// <summary>
		/// Vertical gap used with nextTop: each added row moves nextTop down by the new box's
		/// height plus this gap, so with a box height of 20 the second row sits 35 pixels below the
		/// templates.
		/// </summary>
		private int vDistance;

		private System.ComponentModel.Container components = null;
		private GroupBox grpManualValues;
		private Label lblPlanNameTemplate;
		private NumEdit numEditTemplate;
		private Label _noPlansLabel;

		public ConfigureManualValueControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			nextTop = 0;
			vDistance = 15;
			values = new Dictionary<string, TextBox>();

			lblPlanNameTemplate.Visible = false;
			numEditTemplate.Visible = false;
		}

		public Dictionary<string, double> Values
		{
			get
			{
				Dictionary<string, double> result = new Dictionary<string, double>();
				foreach (var item in values)
				{
					result[item.Key] = Convert.ToDouble(item.Value.Text);
				}
				return result;
			}
		}

		public void addValue(IPlan plan, double val)
		{
			string key = plan.Guid.ToString();
			if (values.ContainsKey(key))
			{
				foreach (Control c in grpManualValues.Controls)
				{
					if (c is TextBox)
					{
						if ((string)c.Tag == plan.Guid.ToString())
						{
							c.Text = val.ToString();
							break;
						}
					}
				}
			}
			else
			{
				Label lblPlanName = new Label();
				lblPlanName.Text = plan.Alias;
				lblPlanName.Top = lblPlanNameTemplate.Top + nextTop;
				copyProperties(lblPlanNameTemplate, lblPlanName);

				Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit numEdit = new NumEdit();
				copyProperties(numEditTemplate, numEdit);
				numEdit.Text = val.ToString();
				numEdit.Tag = key;
				numEdit.Top = numEditTemplate.Top + nextTop;
				nextTop += numEdit.Height + vDistance;

				grpManualValues.Controls.Add(lblPlanName);
				grpManualValues.Controls.Add(numEdit);

				values[key] = numEdit;

				_noPlansLabel.Visible = false;
			}
		}

		private void copyProperties(Control src, Control dst)
		{
			// Names that the control type lacks are skipped, so InputType is copied only for
			// NumEdit and is ignored for the labels.
			string[] props2Copy = new string[] {"Width", "Height", "Left", "Anchor", "Autosize","InputType" };
			copyProperties(src, dst, props2Copy);
		}

		private void copyProperties(Control src, Control dst, string[] props2Copy)
		{
			if (!src.GetType().Equals(dst.GetType()))
				throw new Exception("Properties have different types!");
			foreach (string s in props2Copy)
			{
				PropertyInfo pi = src.GetType().GetProperty(s);
				if (pi != null)
				{
					var value = pi.GetValue(src, null);
					pi.SetValue(dst, value, null);
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureManualValueControl));
            this.grpManualValues = new System.Windows.Forms.GroupBox();
            this._noPlansLabel = new System.Windows.Forms.Label();
            this.numEditTemplate = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this.lblPlanNameTemplate = new System.Windows.Forms.Label();
            this.grpManualValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpManualValues
            // 
            this.grpManualValues.Controls.Add(this._noPlansLabel);
            this.grpManualValues.Controls.Add(this.numEditTemplate);
            this.grpManualValues.Controls.Add(this.lblPlanNameTemplate);
            resources.ApplyResources(this.grpManualValues, "grpManualValues");
            this.grpManualValues.Name = "grpManualValues";
            this.grpManualValues.TabStop = false;
            // 
            // _noPlansLabel
            // 
            resources.ApplyResources(this._noPlansLabel, "_noPlansLabel");
            this._noPlansLabel.BackColor = System.Drawing.Color.Transparent;
            this._noPlansLabel.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this._noPlansLabel.Name = "_noPlansLabel";
            // 
            // numEditTemplate
            // 
            resources.ApplyResources(this.numEditTemplate, "numEditTemplate");
            this.numEditTemplate.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.PositiveDouble;
            this.numEditTemplate.Name = "numEditTemplate";
            // 
            // lblPlanNameTemplate
            // 
            resources.ApplyResources(this.lblPlanNameTemplate, "lblPlanNameTemplate");
            this.lblPlanNameTemplate.Name = "lblPlanNameTemplate";
            // 
            // ConfigureManualValueControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpManualValues);
            this.Name = "ConfigureManualValueControl";
            this.grpManualValues.ResumeLayout(false);
            this.grpManualValues.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
