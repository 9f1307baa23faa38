/*
 * Lets the user pick a color for the true value and one for the false value of a boolean property,
 * then on OK replaces the children of the given tree node with two entries built from those
 * colors. The constructor rejects null arguments and non-boolean properties, the picture box click
 * handlers change the colors, and okButton_Click turns them into BoolMapProperty entries with
 * images made through the shared color map. Cancel leaves the tree untouched.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	/// <summary>
	/// Summary description for CreateMapPropertyBoolDialog.
	/// </summary>
	public class CreateMapPropertyBoolDialog : HeurekaForm
	{
		private Node _selectedNode;
		private PropertyInfo _property;
		private TreatmentUnitResultType _treatmentUnitResultType;
		/// <summary>
		/// Passed on to MapPropertyUIHelper.CreateColorImage together with the tree's ImageList.
		/// </summary>
		private Dictionary<Color, int> _colorMap;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Button cancelButton;
		private Button okButton;
		private GroupBox groupBox3;
		private PictureBox falseValuePictureBox;
		private Label maxValueLabel;
		private GroupBox groupBox1;
		private PictureBox trueValuePictureBox;
		private Label minValueLabel;

		public CreateMapPropertyBoolDialog(Dictionary<Color, int> colorMap, Node selectedNode, PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType)
		{
			if (colorMap == null)
			{
				throw new ArgumentNullException("colorMap");
			}

			if (selectedNode == null)
			{
				throw new ArgumentNullException("selectedNode");
			}

			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			// Only bool properties are accepted, because okButton_Click builds exactly two
			// entries, one for true and one for false.
			if (property.PropertyType != typeof(bool))
			{
				throw new ArgumentException("Property must be a boolean");
			}

			//
			// Required for Windows Form Designer support
			//
			
			InitializeComponent();

			// Set up color images.
			init();

			_colorMap = colorMap;
			_selectedNode = selectedNode;
			_property = property;
			_treatmentUnitResultType = treatmentUnitResultType;
		}

		/// <summary>
		/// Must run after InitializeComponent, which creates the picture boxes; the defaults are
		/// red for true and blue for false until the user picks others.
		/// </summary>
		private void init()
		{
			trueValuePictureBox.BackColor = Color.Red;
			falseValuePictureBox.BackColor = Color.Blue;
		}

		private void trueValuePictureBox_Click(object sender, EventArgs e)
		{
			ColorDialog colorDialog = new ColorDialog();
			// If the color dialog is cancelled, the previous color stays.
			if (colorDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
			{
				trueValuePictureBox.BackColor = colorDialog.Color;
			}
		}

		private void falseValuePictureBox_Click(object sender, EventArgs e)
		{
			ColorDialog colorDialog = new ColorDialog();
			if (colorDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
			{
				falseValuePictureBox.BackColor = colorDialog.Color;
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Existing children are removed, so the new entries replace the old ones instead of
			// being added to them.
			_selectedNode.Nodes.Clear();
			// Iteration 0 builds the true entry and iteration 1 the false entry, so true is always
			// added first.
			for (int i=0; i<2; i++)
			{
				Node node = new Node();

				BoolMapProperty property = new BoolMapProperty();
				property.Value = i == 0;
				property.ImageColor = (i == 0)? trueValuePictureBox.BackColor : falseValuePictureBox.BackColor;
				node.Tag = property; // For backward compatibility only!!

				property.Property = _property;
				property.TreatmentUnitResultType = _treatmentUnitResultType;
				property.Species = null;

				// Adds an image for the chosen color to the tree's ImageList and returns its
				// index, which is used for both the normal and the selected image.
				int imageIndex = MapPropertyUIHelper.CreateColorImage(_colorMap, property.ImageColor, _selectedNode.TreeControl.ImageList);

				node.Text = property.GetText();
				node.ImageIndex = node.SelectedImageIndex = imageIndex;

				_selectedNode.Nodes.Add(node);
			}

			// Setting DialogResult closes the modal dialog with OK; the designer code gives
			// okButton no DialogResult of its own.
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.falseValuePictureBox)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trueValuePictureBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
