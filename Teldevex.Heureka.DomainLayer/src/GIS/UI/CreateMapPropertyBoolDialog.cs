/*
 * Lets the user choose one color for true and one for false, then turns the choices into two
 * legend entries under a tree node. The constructor checks its arguments, builds the controls and
 * sets red for true and blue for false. Clicking either color box opens a color picker for that
 * value. OK clears the selected node's children and adds the true entry, then the false entry,
 * each with an icon made from its color.
 */
using System;
using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;
using Teldevex.Heureka.BaseLayer.LanguageHandling;
using Teldevex.Heureka.BaseLayer.Tools; 

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	public class CreateMapPropertyBoolDialog : HeurekaForm
	{
		private Node _selectedNode;
		private PropertyInfo _property;
		private TreatmentUnitResultType _treatmentUnitResultType;
		private Dictionary<System.Drawing.Color, int> _colorMap;

		private System.ComponentModel.IContainer components;
		private Button cancelButton;
		private Button okButton;
		private GroupBox groupBox3;
		private PictureBox falseValuePictureBox;
		private Label maxValueLabel;
		private GroupBox groupBox1;
		private PictureBox trueValuePictureBox;
		private Label minValueLabel;

		public CreateMapPropertyBoolDialog(
			Dictionary<System.Drawing.Color, int> colorMap,
			Node selectedNode, 
			PropertyInfo property, 
			TreatmentUnitResultType treatmentUnitResultType)
		{
			if (colorMap == null) throw new ArgumentNullException("colorMap");
			// The cast to object makes this a plain reference null check, so any == operator that
			// Node defines is not used.
			if ((object)selectedNode == null) throw new ArgumentNullException("selectedNode");
			if (property == null) throw new ArgumentNullException("property");

			// The dialog only ever builds a true entry and a false entry, so any property type
			// other than bool is rejected.
			if (property.PropertyType != typeof(bool)) throw new ArgumentException("Property must be a boolean");
			
			InitializeComponent();
			// Must run after InitializeComponent, because the picture boxes do not exist before
			// it.
			init();


			_colorMap = colorMap;
			_selectedNode = selectedNode;
			_property = property;
			_treatmentUnitResultType = treatmentUnitResultType;
		}
		
		
		/// <summary>
		/// Init
		/// </summary>
		private void init()
		{
			trueValuePictureBox.BackColor = System.Drawing.Color.Red;
			falseValuePictureBox.BackColor = System.Drawing.Color.Blue;
		}
		

		/// <summary>
		/// Show color dialog for the true value
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void trueValuePictureBox_Click(object sender, EventArgs e)
		{
			ColorDialog colorDialog = new ColorDialog();
			if (colorDialog.ShowDialog().Equals(DialogResult.OK)) trueValuePictureBox.BackColor = colorDialog.Color;
		}
		
		/// <summary>
		/// Show color dialog for the false value
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void falseValuePictureBox_Click(object sender, EventArgs e)
		{
			ColorDialog colorDialog = new ColorDialog();
			if (colorDialog.ShowDialog().Equals(DialogResult.OK)) falseValuePictureBox.BackColor = colorDialog.Color;
		}
		
		/// <summary>
		/// Create nodes and leave
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event arguments</param>
		private void okButton_Click(object sender, EventArgs e)
		{
			// Existing children are removed only when OK is pressed, so Cancel leaves the node
			// unchanged.
			_selectedNode.Nodes.Clear();

			//because we only have two values we can make create them one by one
			for (int i = 0; i < 2; i++)
			{
				Node node = new Node();
				BoolMapProperty mapProperty = new BoolMapProperty();
				// Pass i = 0 builds the true entry with the true box's color, and pass i = 1
				// builds the false entry with the false box's color.
				mapProperty.Value = (i == 0);
				mapProperty.ImageColor = ((i == 0) ? trueValuePictureBox.BackColor : falseValuePictureBox.BackColor);
				node.Tag = mapProperty;

				mapProperty.Property = _property;
				mapProperty.TreatmentUnitResultType = _treatmentUnitResultType;
				mapProperty.Species = null;

				// Needs _selectedNode to be in a tree control. The returned index is used for both
				// the normal and the selected image, so the icon stays the same when the node is
				// selected.
				int imageIndex = MapPropertyUIHelper.CreateColorImage(_colorMap, mapProperty.ImageColor, _selectedNode.TreeControl.ImageList);

				node.Text = mapProperty.GetText();
				node.ImageIndex = imageIndex;
				node.SelectedImageIndex = imageIndex;

				_selectedNode.Nodes.Add(node);
			}

			// Setting DialogResult closes the modal dialog with OK. The cancel button closes it
			// through its DialogResult of Cancel.
			this.DialogResult = DialogResult.OK;
		}



		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMapPropertyBoolDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.falseValuePictureBox = new System.Windows.Forms.PictureBox();
			this.maxValueLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.trueValuePictureBox = new System.Windows.Forms.PictureBox();
			this.minValueLabel = new System.Windows.Forms.Label();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.falseValuePictureBox)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trueValuePictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.falseValuePictureBox);
			this.groupBox3.Controls.Add(this.maxValueLabel);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// falseValuePictureBox
			// 
			resources.ApplyResources(this.falseValuePictureBox, "falseValuePictureBox");
			this.falseValuePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.falseValuePictureBox.Name = "falseValuePictureBox";
			this.falseValuePictureBox.TabStop = false;
			this.falseValuePictureBox.Click += new System.EventHandler(this.falseValuePictureBox_Click);
			// 
			// maxValueLabel
			// 
			resources.ApplyResources(this.maxValueLabel, "maxValueLabel");
			this.maxValueLabel.Name = "maxValueLabel";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.trueValuePictureBox);
			this.groupBox1.Controls.Add(this.minValueLabel);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// trueValuePictureBox
			// 
			resources.ApplyResources(this.trueValuePictureBox, "trueValuePictureBox");
			this.trueValuePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.trueValuePictureBox.Name = "trueValuePictureBox";
			this.trueValuePictureBox.TabStop = false;
			this.trueValuePictureBox.Click += new System.EventHandler(this.trueValuePictureBox_Click);
			// 
			// minValueLabel
			// 
			resources.ApplyResources(this.minValueLabel, "minValueLabel");
			this.minValueLabel.Name = "minValueLabel";
			// 
			// CreateMapPropertyBoolDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateMapPropertyBoolDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.falseValuePictureBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trueValuePictureBox)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
