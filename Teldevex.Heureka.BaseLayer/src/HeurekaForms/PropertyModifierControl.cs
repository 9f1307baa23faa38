/*
 * A user control for choosing a variable, an arithmetic operator and a modifier value. The
 * constructor puts a single prompt entry in the variable list, and fills the operator list with
 * Unknown followed by addition, subtraction, multiplication and division, each as text from
 * MathOperatorHelper. Choosing the first operator entry disables the value box; any other entry
 * enables it. The three controls are exposed read-only so that an owner, such as the grid editing
 * control, can read and fill them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MultiLang;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Control for selecting a property, an operator and a modifier value.
	/// </summary>
	public class PropertyModifierControl : UserControl
	{
		/// <summary>
		/// Constructor of the PropModControl
		/// </summary>
		public PropertyModifierControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			
			// Must follow InitializeComponent, which creates the controls this fills.
			this.initPropertyCombo();
		}

		#region Properties

		/// <summary>
		/// Gets the Property ComboBox
		/// </summary>
		[Browsable(true),Category("ComboBox"),DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Gets the Property ComboBox")]
		public ComboBox PropertyComboBox
		{
			get
			{
				return this._propertyComboBox;
			}
		}



		/// <summary>
		/// Gets the Operand ComboBox
		/// </summary>
		[Browsable(true),Category("ComboBox"),DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Gets the Operand ComboBox")]
		public ComboBox OperandComboBox
		{
			get
			{
				return this._operandComboBox;
			}
		}



		/// <summary>
		/// Gets the Modifier TextBox
		/// </summary>
		[Browsable(true),Category("TextBox"),DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Gets the Modifier TextBox")]
		public TextBox ModifierTextBox
		{
			get
			{
				return this._modifierTextBox;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Adds only the prompt to the variable list; no other variable entries are added here.
		/// </summary>
		private void initPropertyCombo()
		{
			this._propertyComboBox.Items.Clear();

			this._propertyComboBox.Items.Add(ml.ml_string(81, "Select variable..."));

			// Items added later are shown by their Name property; the prompt string has no such
			// property and is shown as its text.
			this._propertyComboBox.DisplayMember = "Name";

			this._operandComboBox.Items.Clear();
			// Unknown is added first so that it sits at index 0, which
			// operandComboBox_IndexChanged treats as "no operator".
			this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Unknown));
			this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Addition));
			this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Subtraction));
			this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Multiplication));
			this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Division));

			// Removing before adding keeps exactly one subscription if this method runs again.
			this._operandComboBox.SelectedIndexChanged -= this.operandComboBox_IndexChanged;
			this._operandComboBox.SelectedIndexChanged += this.operandComboBox_IndexChanged;
		}

		private void operandComboBox_IndexChanged(object sender, System.EventArgs e)
		{
			// Example: choosing Addition (index 1) enables the box, and choosing Unknown (index 0)
			// disables it; index -1, meaning no selection, also enables it.
			this._modifierTextBox.Enabled = (this._operandComboBox.SelectedIndex != 0);
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyModifierControl));
			this._propertyComboBox = new System.Windows.Forms.ComboBox();
			this._operandComboBox = new System.Windows.Forms.ComboBox();
			this._modifierTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// _propertyComboBox
			// 
			resources.ApplyResources(this._propertyComboBox, "_propertyComboBox");
			this._propertyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._propertyComboBox.FormattingEnabled = true;
			this._propertyComboBox.Name = "_propertyComboBox";
			// 
			// _operandComboBox
			// 
			resources.ApplyResources(this._operandComboBox, "_operandComboBox");
			this._operandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._operandComboBox.FormattingEnabled = true;
			this._operandComboBox.Name = "_operandComboBox";
			// 
			// _modifierTextBox
			// 
			resources.ApplyResources(this._modifierTextBox, "_modifierTextBox");
			this._modifierTextBox.Name = "_modifierTextBox";
			// 
			// PropertyModifierControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._modifierTextBox);
			this.Controls.Add(this._operandComboBox);
			this.Controls.Add(this._propertyComboBox);
			this.Name = "PropertyModifierControl";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.ComboBox _propertyComboBox;
		private System.Windows.Forms.ComboBox _operandComboBox;
		private System.Windows.Forms.TextBox _modifierTextBox;
		
	}
}
