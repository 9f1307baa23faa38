/*
 * Lets the user choose which string values of a result property become legend entries under a tree
 * node, and pick a colour for each. The constructor checks its arguments and then fills the grid:
 * from the supplied string list on first use, or from the node's existing children on reopening.
 * Each grid row keeps its own StringMapProperty in its Tag. Add, remove, gradient and colour
 * clicks change only those rows and then refresh the combo box of unused values and the gradient
 * button. Only OK writes back to the node, replacing all of its children, so Cancel leaves the
 * legend unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;
using Crownwood.DotNetMagic.Controls;
using DotSpatial.Controls;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Drawing;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class CreateMapPropertyStringDialog : HeurekaForm
    {
        /// <summary>
        /// Node whose child nodes are the legend entries: read when the dialog opens, cleared and
        /// rebuilt on OK.
        /// </summary>
        private Node _selectedNode;
        private PropertyInfo _property;
        /// <summary>
        /// Property type with any Nullable wrapper removed, or string in lookup mode; it is used
        /// only to look up members named after a value so their descriptions can become tooltips.
        /// </summary>
        private System.Type _propertyType;
        private TreatmentUnitResultType _treatmentUnitResultType;
        /// <summary>
        /// Passed through to MapPropertyUIHelper.CreateColorImage on OK together with the tree's
        /// image list.
        /// </summary>
        private Dictionary<Color, int> _colorMap;
        /// <summary>
        /// Palette that addButton_Click indexes by the current row count to pick a colour for a new
        /// row.
        /// </summary>
        private Color[] _rbgColor;
        /// <summary>
        /// Full set of allowed values; grid rows are a subset, and the remaining values are offered
        /// in the combo box.
        /// </summary>
        private System.Collections.Generic.List<string> _strings;
        
        public CreateMapPropertyStringDialog(Dictionary<Color, int> colorMap, Node selectedNode, PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, Color[] rgbColor, System.Collections.Generic.List<string> strings, bool lookUpState)
        {
            if (colorMap == null)
                throw new ArgumentNullException("colorMap");
            
            if (selectedNode == null)
                throw new ArgumentNullException("selectedNode");
            
            if (property == null)
                throw new ArgumentNullException("property");


            _propertyType = HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);
            // With lookUpState true, a non-string property is still accepted and treated as
            // string, so tooltip lookup searches string's members; with it false, such a property
            // throws.
            if (!_propertyType.Equals(typeof(string)))
            {
                if (lookUpState)
                {
                    _propertyType = typeof(string);
                }
                else
                {
                    throw new ArgumentException("Property must be a string");
                }
            }

            
            if (rgbColor == null)
                throw new ArgumentException("rgbColor");

            // The controls must exist and the fields must be set before initialize fills the grid
            // from them.
            InitializeComponent();
            
            _colorMap = colorMap;
            _selectedNode = selectedNode;
            _property = property;
            _treatmentUnitResultType = treatmentUnitResultType;
            _rbgColor = rgbColor;
            _strings = strings;
            
            initialize();
        }

        private void initialize()
        {
            labelPropertyName.Text = _property.Name;

            // A node with no children gets one row per allowed string, in list order; otherwise
            // its existing entries are reloaded, and any value no longer in the allowed strings is
            // dropped.
            if (_selectedNode.Nodes.Count == 0)
            {
                var r = new Random();
                for (int i = 0; i < _strings.Count; i++)
                {
                    int row = dataGridView1.Rows.Add(new DataGridViewRow());
                    var mapProperty = new StringMapProperty(_strings[i]);
                    // Colours come from MapPropertyControl's palette by position, and rows beyond
                    // its end get random colours; for example, a 10-colour palette with 12 strings
                    // gives rows 10 and 11 random colours.
                    Color color = i < MapPropertyControl.rgbColor.Length
                        ? MapPropertyControl.rgbColor[i]
                        : Color.FromArgb(r.Next(256), r.Next(256), r.Next(256));
                    mapProperty.ImageColor = color;
                    dataGridView1.Rows[row].Tag = mapProperty;
                    dataGridView1.Rows[row].Cells[0].Value = mapProperty.Value;
                    dataGridView1.Rows[row].Cells[1].Style.BackColor = mapProperty.ImageColor;
                    dataGridView1.Rows[row].Cells[1].Style.SelectionBackColor = mapProperty.ImageColor;

                    // GetMember returns an empty array when the type has no member with that name,
                    // so only values that match a member can get a DescriptionAttribute tooltip.
                    var members = _propertyType.GetMember(dataGridView1.Rows[row].Cells[0].Value.ToString());
                    if (members.Length > 0)
                    {
                        var descriptionAttribute = (DescriptionAttribute)(Attribute.GetCustomAttribute(members[0], typeof(DescriptionAttribute)));

                        if (descriptionAttribute != null)
                        {
                            dataGridView1.Rows[row].Cells[0].ToolTipText = descriptionAttribute.Description;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < _selectedNode.Nodes.Count; i++)
                {
                    // Every child's Tag is cast to StringMapProperty, so a child holding anything
                    // else makes this throw.
                    StringMapProperty existingMapProperty = (StringMapProperty)_selectedNode.Nodes[i].Tag;

                    if (_strings.Contains(existingMapProperty.Value))
                    {
                        // Value and colour are copied into a new object, so edits made before OK
                        // never touch the node's current entries.
                        var mapProperty = new StringMapProperty(existingMapProperty.Value);
                        mapProperty.ImageColor = existingMapProperty.ImageColor;
                        int row = dataGridView1.Rows.Add(new DataGridViewRow());
                        dataGridView1.Rows[row].Tag = mapProperty;
                        dataGridView1.Rows[row].Cells[0].Value = mapProperty.Value;
                        dataGridView1.Rows[row].Cells[1].Style.BackColor = mapProperty.ImageColor;
                        dataGridView1.Rows[row].Cells[1].Style.SelectionBackColor = mapProperty.ImageColor;
                        
                        var members = _propertyType.GetMember(dataGridView1.Rows[row].Cells[0].Value.ToString());
                        if (members.Length > 0)
                        {
                            var descriptionAttribute = (DescriptionAttribute)(Attribute.GetCustomAttribute(members[0], typeof(DescriptionAttribute)));

                            if (descriptionAttribute != null)
                            {
                                dataGridView1.Rows[row].Cells[0].ToolTipText = descriptionAttribute.Description;
                            }
                        }
                    }
                }

            }
            updateGradientButtonStatus();
            fillAvailableList();
        }

        /// <summary>
        /// A gradient needs two endpoint colours, the first and last rows, so the button is shown
        /// only when there are at least two rows.
        /// </summary>
        private void updateGradientButtonStatus()
        {
            if (dataGridView1.Rows.Count < 2)            
                gradientButton.Visible = false;
            else            
                gradientButton.Visible = true;            
        }

        /// <summary>
        /// Rebuilds the choices as the allowed strings not yet in the grid, in their original
        /// order, and disables Add when none are left; it runs after every change to the rows.
        /// </summary>
        private void fillAvailableList()
        {
            List<string> available = new List<string>();
            for (int i = 0; i < _strings.Count; i++)
            {
                bool existing = false;
                for (int j = 0; j < dataGridView1.Rows.Count; j++)
                {
                    if (((StringMapProperty)dataGridView1.Rows[j].Tag).Value == _strings[i])
                    {
                        existing = true;
                        break;
                    }
                    
                }
                if (!existing)
                {
                    available.Add(_strings[i]);
                }
            }

            _availableComboBox.Items.Clear();
            _availableComboBox.Text = "";
            foreach (var v in available)
            {
                _availableComboBox.Items.Add(v);                
            }
            // No item is preselected, so Add does nothing until the user picks a value.
            _availableComboBox.SelectedIndex = -1;
            addButton.Enabled = _availableComboBox.Items.Count > 0;
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 1 is the colour swatch: the picker opens on the current colour, and on OK it
            // updates both the cell and the row's StringMapProperty.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                ColorDialog colorDialog = new ColorDialog();
                colorDialog.Color = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor;
                if (colorDialog.ShowDialog() == DialogResult.OK)
                {
                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = colorDialog.Color;
                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionBackColor = colorDialog.Color;
                    ((StringMapProperty)((DataGridView)sender).Rows[e.RowIndex].Tag).ImageColor = colorDialog.Color;

                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            if (_availableComboBox.SelectedItem == null)
                return;


            string descValue = _availableComboBox.SelectedItem.ToString();
            List<Color> existingColors = new List<Color>();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                existingColors.Add(dataGridView1.Rows[i].Cells[1].Style.BackColor);
            }

            // The search starts at the palette entry at the row count and steps forward while that
            // colour is already in use, trying at most 20 further entries. For example, with 3
            // rows where row 0 already uses palette[3], palette[4] is tried next. If all attempts
            // collide, the last colour tried is kept.
            Color color = _rbgColor[dataGridView1.Rows.Count % _rbgColor.Length];
            bool newColorFound = true;
            int extraIndex = 1;
            while (newColorFound)
            {
                if (extraIndex > 20)
                {
                    // to avoid hanging loop if a property has more types than colors
                    break;
                }
                if (existingColors.Contains(color))
                {
                    color = _rbgColor[(dataGridView1.Rows.Count + (extraIndex++)) % _rbgColor.Length];
                }
                else
                    newColorFound = false;
            }

            StringMapProperty mapProperty = new StringMapProperty(descValue);
            mapProperty.ImageColor = color;

            int row = dataGridView1.Rows.Add(new DataGridViewRow());
            dataGridView1.Rows[row].Tag = mapProperty;
            dataGridView1.Rows[row].Cells[0].Value = mapProperty.Value;
            dataGridView1.Rows[row].Cells[1].Style.BackColor = mapProperty.ImageColor;
            dataGridView1.Rows[row].Cells[1].Style.SelectionBackColor = mapProperty.ImageColor;
            updateGradientButtonStatus();
            fillAvailableList();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // Selection is by whole rows, so every selected value is removed together and becomes
            // available again in the combo box.
            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                dataGridView1.Rows.Remove(row);
            }
            updateGradientButtonStatus();
            fillAvailableList();
        }

        private void gradientButton_Click(object sender, EventArgs e)
        {
            // Builds a 1000×10 gradient from the first row's colour to the last row's and gives
            // each row i the colour sampled for position i out of Count, so the rows shade evenly
            // in grid order.
            using (var gradientImage = MapPropertyUIHelper.CreateGradientImage(1000, 10, dataGridView1.Rows[0].Cells[1].Style.BackColor, dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[1].Style.BackColor))
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                var color = MapPropertyUIHelper.GetGradientColor(gradientImage, i, dataGridView1.Rows.Count);
                ((StringMapProperty)dataGridView1.Rows[i].Tag).ImageColor = color;
                dataGridView1.Rows[i].Cells[1].Style.BackColor = color;
                dataGridView1.Rows[i].Cells[1].Style.SelectionBackColor = color;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Old children are discarded and one node is built per row in grid order. Each entry
            // is stamped with the property and result type and has Species set to null, and its
            // icon is an image index from CreateColorImage in the tree's image list.
            _selectedNode.Nodes.Clear();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                var node = new Node();
                var mapProperty = (StringMapProperty)dataGridView1.Rows[i].Tag;

                node.Tag = mapProperty;

                mapProperty.Property = _property;
                mapProperty.TreatmentUnitResultType = _treatmentUnitResultType;                
                mapProperty.Species = null;

                int imageIndex = MapPropertyUIHelper.CreateColorImage(_colorMap, mapProperty.ImageColor, _selectedNode.TreeControl.ImageList);

                node.Text = mapProperty.GetText();
                node.ImageIndex = imageIndex;
                node.SelectedImageIndex = imageIndex;

                _selectedNode.Nodes.Add(node);
            }
            // Setting DialogResult closes the modal dialog, and the caller sees OK.
            this.DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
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
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMapPropertyStringDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel2 = new System.Windows.Forms.Panel();
            this._availableComboBox = new System.Windows.Forms.ComboBox();
            this.removeButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.labelPropertyName = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.EnumColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.gradientButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._availableComboBox);
            this.panel2.Controls.Add(this.removeButton);
            this.panel2.Controls.Add(this.addButton);
            this.panel2.Controls.Add(this.labelPropertyName);
            this.panel2.Controls.Add(this.dataGridView1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // _availableComboBox
            // 
            resources.ApplyResources(this._availableComboBox, "_availableComboBox");
            this._availableComboBox.FormattingEnabled = true;
            this._availableComboBox.Name = "_availableComboBox";
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // labelPropertyName
            // 
            resources.ApplyResources(this.labelPropertyName, "labelPropertyName");
            this.labelPropertyName.Name = "labelPropertyName";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.EnumColumn,
            this.ColorColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.ShowEditingIcon = false;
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
            // panel1
            // 
            this.panel1.Controls.Add(this.gradientButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Controls.Add(this.okButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // gradientButton
            // 
            resources.ApplyResources(this.gradientButton, "gradientButton");
            this.gradientButton.Name = "gradientButton";
            this.gradientButton.UseVisualStyleBackColor = true;
            this.gradientButton.Click += new System.EventHandler(this.gradientButton_Click);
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
            // CreateMapPropertyStringDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateMapPropertyStringDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007;
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ComboBox _availableComboBox;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Label labelPropertyName;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn EnumColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColorColumn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button gradientButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        #endregion
    }
}
