/*
 * Edits which values of an enum-typed map property are shown and in which colour, for one tree
 * node. Each grid row carries an EnumMapProperty in its Tag, and those Tags, not the visible text,
 * are the dialog's working state. The constructor validates its input, builds the controls and
 * stores the fields, then initialize fills the rows from the node's children or from every enum
 * value. Add and Remove change the rows and then refresh the gradient button and the combo box of
 * unused values. Only OK writes the rows back as the node's children, so Cancel leaves the node
 * unchanged.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.PlanModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.StandModels;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
	/// <summary>
	/// Summary description for CreateMapPropertyEnumDialog.
	/// </summary>
	public class CreateMapPropertyEnumDialog : HeurekaForm
	{
		/// <summary>
		/// The tree node whose children are read at start and replaced on OK.
		/// </summary>
		private Node _selectedNode;
		private PropertyInfo _property;
		/// <summary>
		/// The property type with any Nullable wrapper removed; every enum lookup in the dialog
		/// uses this instead of _property.PropertyType.
		/// </summary>
		private Type _propertyType;
		private TreatmentUnitResultType _treatmentUnitResultType;
		/// <summary>
		/// The caller's own map, not a copy; it is handed to CreateColorImage for each row on OK.
		/// </summary>
		private Dictionary<Color, int> _colorMap;
		/// <summary>
		/// The palette passed in by the caller, used only when picking the colour of a row added
		/// with Add.
		/// </summary>
		private Color[] _rbgColor;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Panel panel1;
		private System.Windows.Forms.Button gradientButton;
		private Button cancelButton;
		private Button okButton;
		private ToolTip toolTip1;
		private Panel panel2;
		private Label labelEnumName;
		private DataGridView dataGridView1;
		private DataGridViewTextBoxColumn EnumColumn;
		private DataGridViewTextBoxColumn ColorColumn;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button addButton;
		private ComboBox AvailableEnumsComboBox;
		private Button _resetButton;
		private GroupBox groupBox1;

		/// <summary>
		/// Throws before any controls are built unless colorMap, selectedNode, property and
		/// rgbColor are non-null and the property type is an enum.
		/// </summary>
		public CreateMapPropertyEnumDialog(Dictionary<Color, int> colorMap, Node selectedNode, PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, Color[] rgbColor)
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

			// The check and all later name, value and description lookups use this converted type,
			// not property.PropertyType.
			_propertyType = HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);
			if (_propertyType.IsEnum == false)
			{
				throw new ArgumentException("Property must be an Enum");
			}

			if(rgbColor == null)
			{
				throw new ArgumentException("rgbColor");
			}
			

			//
			// Required for Windows Form Designer support
			//
			
			InitializeComponent();

			// These fields keep the caller's instances; nothing here copies the map or the
			// palette.
			_colorMap = colorMap;
			_selectedNode = selectedNode;
			_property = property;
			_treatmentUnitResultType = treatmentUnitResultType;
			_rbgColor = rgbColor;

			// This runs last because it reads the fields assigned above.
			initialize();
		}

		/// <summary>
		/// Fills the grid. If the node has no children, every enum value gets a row with default
		/// colours. Otherwise rows are rebuilt from the children in their order, keeping their
		/// colours.
		/// </summary>
		private void initialize()
		{
			// The property's Description attribute, when present, replaces its name as the label
			// text.
			labelEnumName.Text = _property.Name;
			DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(_property, typeof(DescriptionAttribute));
			if (attribute != null)
			{
				labelEnumName.Text = attribute.Description;
			}

			// A node with no children gets one row per defined enum value, in the order
			// Enum.GetValues returns them.
			if (_selectedNode.Nodes.Count == 0)
			{
				Array values = Enum.GetValues(_propertyType);
				for (int i=0; i<values.Length; i++)
				{
					int newRowId = dataGridView1.Rows.Add(new DataGridViewRow());
					// The unboxing cast needs an enum whose underlying type is int; any other
					// underlying type throws InvalidCastException.
					EnumMapProperty property = new EnumMapProperty((int)values.GetValue(i), _propertyType);
					dataGridView1.Rows[newRowId].Tag = property;
					// Shows the member name, which is replaced below by its Description attribute
					// when one exists. Rows are matched by their Tag, never by this text.
					dataGridView1.Rows[newRowId].Cells[0].Value = Enum.GetName(_propertyType, property.Value);
					// GetMember looks the member up by the name just written to the cell, before
					// any Description replaces that text.
					MemberInfo[] tMemberInfo = _propertyType.GetMember(dataGridView1.Rows[newRowId].Cells[0].Value.ToString());
					if (tMemberInfo.Length > 0)
					{
						attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(tMemberInfo[0], typeof(DescriptionAttribute));
						if (attribute != null)
						{
							dataGridView1.Rows[newRowId].Cells[0].Value = attribute.Description;
							dataGridView1.Rows[newRowId].Cells[0].ToolTipText = attribute.Description;
						}
					}
				}
				setupDefaultRowColors();
			}
			else // Selected node has child nodes
			{
				// Rows follow the children's order, so an order set on an earlier OK is kept.
				for (int j = 0; j < _selectedNode.Nodes.Count; j++)
				{
					// Every child's Tag must be an EnumMapProperty. A fresh copy is edited, so
					// Cancel leaves the existing nodes' properties unchanged.
					EnumMapProperty oldProperty = (EnumMapProperty)_selectedNode.Nodes[j].Tag;
					EnumMapProperty property = new EnumMapProperty(oldProperty.Value, _propertyType);
					property.ImageColor = oldProperty.ImageColor;

					int newRowId = dataGridView1.Rows.Add(new DataGridViewRow());
					dataGridView1.Rows[newRowId].Tag = property;
					dataGridView1.Rows[newRowId].Cells[0].Value = Enum.GetName(_propertyType, property.Value);
					// The row's colour cell is painted with the colour carried over from the old
					// property, so no default colours are applied in this branch.
					dataGridView1.Rows[newRowId].Cells[1].Style.BackColor = property.ImageColor;
					dataGridView1.Rows[newRowId].Cells[1].Style.SelectionBackColor = property.ImageColor;

					MemberInfo[] tMemberInfo = _propertyType.GetMember(dataGridView1.Rows[newRowId].Cells[0].Value.ToString());
					if (tMemberInfo.Length > 0)
					{
						attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(tMemberInfo[0], typeof(DescriptionAttribute));
						if (attribute != null)
						{
							dataGridView1.Rows[newRowId].Cells[0].Value = attribute.Description;
							dataGridView1.Rows[newRowId].Cells[0].ToolTipText = attribute.Description;
						}
					}
				}
			}

			// Both refreshes run after the rows exist, because each one counts or reads the grid
			// rows.
			updateGradientButtonStatus();
			fillAvailableEnumsList();
		}

		/// <summary>
		/// Row i gets palette colour i. Rows past the palette's length get a random colour, which
		/// differs on every reset.
		/// </summary>
		private void setupDefaultRowColors()
		{
			// The palette used here is MapPropertyControl.rgbColor, while addButton picks from the
			// palette passed to the constructor.
			Random random = new Random();
			for (int i = 0; i < dataGridView1.Rows.Count; i++)
			{
				DataGridViewRow r = dataGridView1.Rows[i];
                // Example: with a palette of 8 colours and 10 rows, rows 0 to 7 get palette
                // colours and rows 8 and 9 get random RGB values.
                Color clr = i < MapPropertyControl.rgbColor.Length ? MapPropertyControl.rgbColor[i] : Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));
				// The colour is stored both in the row's property and in the cell style, so later
				// reads of either side agree.
				MapProperty property = r.Tag as MapProperty;
				if (property != null)
				{
					property.ImageColor = clr;
				}
				r.Cells[1].Style.BackColor = clr;
				r.Cells[1].Style.SelectionBackColor = clr;
			}  
		}

		private void updateGradientButtonStatus()
		{
			// A gradient needs two end rows, so the button is hidden when there are fewer.
			if (dataGridView1.Rows.Count < 2)
			{
				gradientButton.Visible = false;
				return;
			}

			gradientButton.Visible = true;
		}


		/// <summary>
		/// Offers only enum names that have no row yet; Add is disabled when none remain.
		/// </summary>
		private void fillAvailableEnumsList()
		{
			Array values = Enum.GetValues(_propertyType);
			List<string> boolStrings = new List<string>();
			for (int i=0; i<values.Length; i++)
			{
				bool exits = false;
				for (int j=0; j<dataGridView1.Rows.Count; j++)
				{
					EnumMapProperty property = (EnumMapProperty)dataGridView1.Rows[j].Tag;
					// A value counts as used when a row's property has the same enum name,
					// whatever text the row displays.
					if (Enum.GetName(_propertyType, property.Value) == values.GetValue(i).ToString())
					{
						exits = true;
						break;
					}
				}

                if (exits == false)
                {
					boolStrings.Add(values.GetValue(i).ToString());
				}
			}

			AvailableEnumsComboBox.Items.Clear();
			// Clearing the text and selection means Add does nothing until the user picks an entry
			// again.
			AvailableEnumsComboBox.Text = "";
			foreach (string boolString in boolStrings)
			{
				AvailableEnumsComboBox.Items.Add(boolString);
			}
			AvailableEnumsComboBox.SelectedIndex = -1;

			// With every enum value already in the grid there is nothing to add, so Add is
			// disabled.
			addButton.Enabled = (AvailableEnumsComboBox.Items.Count > 0);
		}

		private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Only the colour column opens the picker, and the picker starts at the cell's current
			// colour.
			if (e.ColumnIndex == 1 && e.RowIndex >= 0)
			{
				ColorDialog colorDialog = new ColorDialog();
				colorDialog.Color = dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor;
				if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = colorDialog.Color;
					dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionBackColor = colorDialog.Color;

					// The chosen colour is written to the row's property as well, because OK reads
					// colours from the Tags, not from the cells.
					EnumMapProperty property = (EnumMapProperty)dataGridView1.Rows[e.RowIndex].Tag;
					property.ImageColor = colorDialog.Color;
				}
			}
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			// Add with no entry picked returns without any change.
			if (AvailableEnumsComboBox.SelectedItem == null)
			{
				return;
			}

			Array values = Array.CreateInstance(_propertyType, dataGridView1.Rows.Count + 1);
			string enumString = AvailableEnumsComboBox.SelectedItem.ToString();
			// The unboxing cast needs an enum whose underlying type is int.
			int value = (int)Enum.Parse(_propertyType, enumString);

			bool found = false;
			int rowIndex = 0;
			// Keeps rows in ascending value order: the new row goes before the first row with a
			// larger value, otherwise at the end. Example: with rows 1 and 4, adding 3 inserts at
			// index 1.
			for (int i=0; i<dataGridView1.Rows.Count; i++)
			{
				EnumMapProperty property = (EnumMapProperty)dataGridView1.Rows[i].Tag;
				if (value < property.Value && found == false)
				{
					rowIndex = i;
					found = true;
					break;
				}
			}

			if (found == false)
			{
				// Place last
				rowIndex = dataGridView1.Rows.Count;
			}

			// Get used colors
			List<Color> usedColors = new List<Color>();
			// Colours are read from the cells, so a colour set through the picker or by the
			// gradient counts as used.
			for (int i = 0; i < dataGridView1.Rows.Count; i++)
			{
				usedColors.Add(dataGridView1.Rows[i].Cells[1].Style.BackColor);
			}

			// Get one color that is not already used
			Color gradientColor = _rbgColor[rowIndex % _rbgColor.Length];
			// Starts from the palette entry at the insert position and steps through later entries
			// while that colour is already in use.
			bool retry = true;
			int j = 1;
			while (retry)
			{
				// After 20 tries the last candidate is kept, even if a row already uses it.
				if (j > 20)
				{
					break;
				}

				if (usedColors.Contains(gradientColor))
				{
					// Retries step on from the row count taken before the insert, not from the
					// insert position. Example: palette of 8, 3 rows, insert at index 1: first try
					// palette[1], then palette[4], palette[5] and so on.
					gradientColor = _rbgColor[(dataGridView1.Rows.Count + j) % _rbgColor.Length];
					j++;
				}
				else
				{
					retry = false;
				}
			}

			// Add the new enum value to the list
			EnumMapProperty property = new EnumMapProperty(value, _propertyType);
			property.ImageColor = gradientColor;

			dataGridView1.Rows.Insert(rowIndex, new DataGridViewRow());
			dataGridView1.Rows[rowIndex].Tag = property;
			// The row is matched later through its Tag, so the displayed text may be the
			// Description instead of the name.
			dataGridView1.Rows[rowIndex].Cells[0].Value = Enum.GetName(_propertyType, property.Value);
			MemberInfo[] tMemberInfo = _propertyType.GetMember(dataGridView1.Rows[rowIndex].Cells[0].Value.ToString());
			if (tMemberInfo.Length > 0)
			{
				DescriptionAttribute tAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(tMemberInfo[0], typeof(DescriptionAttribute));
				if (tAttribute != null)
				{
					dataGridView1.Rows[rowIndex].Cells[0].Value = tAttribute.Description;
				}
			}
			dataGridView1.Rows[rowIndex].Cells[1].Style.BackColor = property.ImageColor;
			dataGridView1.Rows[rowIndex].Cells[1].Style.SelectionBackColor = property.ImageColor;

			updateGradientButtonStatus();
			fillAvailableEnumsList();
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			// Removed values show up again in the combo box through fillAvailableEnumsList.
			foreach (DataGridViewRow row in dataGridView1.SelectedRows)
			{
				// Removing a row also drops its property; nothing keeps it, so it is gone unless
				// OK is never pressed and the old nodes stay.
				dataGridView1.Rows.Remove(row);
			}

			updateGradientButtonStatus();
			fillAvailableEnumsList();
		}

		private void gradientButton_Click(object sender, EventArgs e)
		{
			// The first and last rows keep their colours as the gradient ends; only inner rows are
			// recoloured. Example: with 5 rows, rows 1 to 3 change; with 2 rows nothing changes.
			Bitmap gradientImage = MapPropertyUIHelper.CreateGradientImage(1000, 10
				, dataGridView1.Rows[0].Cells[1].Style.BackColor
				, dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[1].Style.BackColor);

			for (int i = 1; i < dataGridView1.Rows.Count-1; i++)
			{
				Color gradientColor = MapPropertyUIHelper.GetGradientColor(gradientImage, i, dataGridView1.Rows.Count);

				EnumMapProperty property = (EnumMapProperty)dataGridView1.Rows[i].Tag;
				property.ImageColor = gradientColor;
				dataGridView1.Rows[i].Cells[1].Style.BackColor = gradientColor;
				dataGridView1.Rows[i].Cells[1].Style.SelectionBackColor = gradientColor;
			}
			// The bitmap is only needed while the colours are read and is disposed right after.
			gradientImage.Dispose();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Replaces all children with one node per grid row, in grid order; the row Tags become
			// the node Tags.
			_selectedNode.Nodes.Clear();
			for (int i=0; i<dataGridView1.Rows.Count; i++)
			{
				Node node = new Node();

				EnumMapProperty property = (EnumMapProperty)dataGridView1.Rows[i].Tag;
				node.Tag = property; // For backward compatibility only!!

				// Each property gets the dialog's property, result type and a null species before
				// its text is built, so every child carries the same settings.
				property.Property = _property;
				property.TreatmentUnitResultType = _treatmentUnitResultType;
				property.Species = null;
				// CreateColorImage receives the shared colour map and the tree's image list and
				// returns the index used for both the normal and the selected image.
				int imageIndex = MapPropertyUIHelper.CreateColorImage(_colorMap, property.ImageColor, _selectedNode.TreeControl.ImageList);

				node.Text = property.GetText();
				node.ImageIndex = node.SelectedImageIndex = imageIndex;

				_selectedNode.Nodes.Add(node);
			}

			// Setting DialogResult closes the dialog only after all children are added.
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void helpButtonClicked(object sender, CancelEventArgs e)
		{
			HeurekaHelp.ShowHelp(this, Resources.CreateMapPropertyEnumDialog_helpPage);
		}

		private void _resetButton_Click(object sender, EventArgs e)
		{
			// Reset overwrites every colour, including colours picked by hand or carried over from
			// the node's children.
			setupDefaultRowColors();
		}

		#region Disposal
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMapPropertyEnumDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.gradientButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.removeButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._resetButton = new System.Windows.Forms.Button();
            this.AvailableEnumsComboBox = new System.Windows.Forms.ComboBox();
            this.labelEnumName = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.EnumColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Name = "panel1";
            this.toolTip1.SetToolTip(this.panel1, resources.GetString("panel1.ToolTip"));
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.toolTip1.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.toolTip1.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // gradientButton
            // 
            resources.ApplyResources(this.gradientButton, "gradientButton");
            this.gradientButton.Name = "gradientButton";
            this.toolTip1.SetToolTip(this.gradientButton, resources.GetString("gradientButton.ToolTip"));
            this.gradientButton.UseVisualStyleBackColor = true;
            this.gradientButton.Click += new System.EventHandler(this.gradientButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.toolTip1.SetToolTip(this.removeButton, resources.GetString("removeButton.ToolTip"));
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.toolTip1.SetToolTip(this.addButton, resources.GetString("addButton.ToolTip"));
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.AvailableEnumsComboBox);
            this.panel2.Controls.Add(this.removeButton);
            this.panel2.Controls.Add(this.addButton);
            this.panel2.Controls.Add(this.labelEnumName);
            this.panel2.Controls.Add(this.dataGridView1);
            this.panel2.Name = "panel2";
            this.toolTip1.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._resetButton);
            this.groupBox1.Controls.Add(this.gradientButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.toolTip1.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            // 
            // _resetButton
            // 
            resources.ApplyResources(this._resetButton, "_resetButton");
            this._resetButton.Name = "_resetButton";
            this.toolTip1.SetToolTip(this._resetButton, resources.GetString("_resetButton.ToolTip"));
            this._resetButton.UseVisualStyleBackColor = true;
            this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
            // 
            // AvailableEnumsComboBox
            // 
            resources.ApplyResources(this.AvailableEnumsComboBox, "AvailableEnumsComboBox");
            this.AvailableEnumsComboBox.FormattingEnabled = true;
            this.AvailableEnumsComboBox.Name = "AvailableEnumsComboBox";
            this.toolTip1.SetToolTip(this.AvailableEnumsComboBox, resources.GetString("AvailableEnumsComboBox.ToolTip"));
            // 
            // labelEnumName
            // 
            resources.ApplyResources(this.labelEnumName, "labelEnumName");
            this.labelEnumName.Name = "labelEnumName";
            this.toolTip1.SetToolTip(this.labelEnumName, resources.GetString("labelEnumName.ToolTip"));
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.EnumColumn,
            this.ColorColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.toolTip1.SetToolTip(this.dataGridView1, resources.GetString("dataGridView1.ToolTip"));
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            // 
            // EnumColumn
            // 
            resources.ApplyResources(this.EnumColumn, "EnumColumn");
            this.EnumColumn.Name = "EnumColumn";
            this.EnumColumn.ReadOnly = true;
            // 
            // ColorColumn
            // 
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.Transparent;
            this.ColorColumn.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.ColorColumn, "ColorColumn");
            this.ColorColumn.Name = "ColorColumn";
            this.ColorColumn.ReadOnly = true;
            this.ColorColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CreateMapPropertyEnumDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateMapPropertyEnumDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.helpButtonClicked);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
