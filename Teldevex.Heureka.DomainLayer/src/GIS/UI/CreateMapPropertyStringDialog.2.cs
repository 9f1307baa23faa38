/*
 * Lets the user choose which string values of a map property are shown, and in which colour. It
 * edits a grid whose rows each carry a StringMapProperty in their Tag. The grid is seeded from the
 * children of the given tree node, or from every value when the node has none. Adding a row,
 * removing rows, clicking a colour cell and pressing the gradient button change the rows and their
 * colours. Each add or remove also refreshes the gradient button and the combo of values not yet
 * listed. Only the OK handler writes back, replacing the node's children with one node per row in
 * grid order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public partial class CreateMapPropertyStringDialog : HeurekaForm
    {
        private Node _selectedNode;
        private PropertyInfo _property;
        private Type _propertyType;
        private TreatmentUnitResultType _treatmentUnitResultType;
        /// <summary>
        /// _colorMap is used only on OK, where it is handed to MapPropertyUIHelper.CreateColorImage
        /// together with the tree's image list.
        /// </summary>
        private Dictionary<Color, int> _colorMap;
        /// <summary>
        /// _rbgColor is the palette that addButton_Click picks from; it is checked for null but
        /// must also be non-empty, because the pick takes the row count modulo its length.
        /// </summary>
        private Color[] _rbgColor;
        /// <summary>
        /// _strings is the full set of values the property may take; rows are kept to values in it,
        /// and the remaining values fill the available combo.
        /// </summary>
        private List<string> _strings;

        public CreateMapPropertyStringDialog(Dictionary<Color, int> colorMap, Node selectedNode, PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, Color[] rgbColor, List<string> strings, bool lookUpState)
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

            // A property whose type is not string is accepted only when lookUpState is true, and
            // then _propertyType is set to string for the tooltip lookup in initialize.
            _propertyType = HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);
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
            {
                throw new ArgumentException("rgbColor");
            }
            // The checks run before InitializeComponent, so a bad argument throws before any
            // controls are built; initialize must run after the fields are assigned, since it
            // reads all of them.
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

            // With no existing child nodes, every value in _strings gets a row in list order;
            // otherwise rows come only from the children, which keep their colours, and a child
            // whose value is no longer in _strings is dropped.
            if (_selectedNode.Nodes.Count == 0)
            {
                Random r = new Random();
                for (int i = 0; i < _strings.Count; i++)
                {
                    int j = dataGridView1.Rows.Add(new DataGridViewRow());
                    StringMapProperty smp = new StringMapProperty(_strings[i]);
                    // Row i takes entry i of MapPropertyControl.rgbColor, and a random RGB colour
                    // once i passes that array's length; with a 10-entry array and 12 values, for
                    // example, the last two rows get random colours.
                    Color color = i < MapPropertyControl.rgbColor.Length ? MapPropertyControl.rgbColor[i] : Color.FromArgb(r.Next(256), r.Next(256), r.Next(256));
                    smp.ImageColor = color;
                    dataGridView1.Rows[j].Tag = smp;

                    dataGridView1.Rows[j].Cells[0].Value = smp.Value;
                    dataGridView1.Rows[j].Cells[1].Style.BackColor = smp.ImageColor;
                    dataGridView1.Rows[j].Cells[1].Style.SelectionBackColor = smp.ImageColor;
                    // A tooltip is set only when _propertyType has a member named exactly like the
                    // value and that member carries a DescriptionAttribute; otherwise the cell has
                    // no tooltip.
                    var memberInfo = _propertyType.GetMember(dataGridView1.Rows[j].Cells[0].Value.ToString()).FirstOrDefault();
                    if (memberInfo != null)
                    {
                        DescriptionAttribute descAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(DescriptionAttribute));
                        if (descAttribute != null)
                        {
                            dataGridView1.Rows[j].Cells[0].ToolTipText = descAttribute.Description;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < _selectedNode.Nodes.Count; i++)
                {
                    // Each child's Tag must be a StringMapProperty, or this cast throws.
                    StringMapProperty mapProp = (StringMapProperty)_selectedNode.Nodes[i].Tag;
                    if (_strings.Contains(mapProp.Value))
                    {
                        // A fresh StringMapProperty is built rather than reusing the child's, so
                        // colour edits change only the grid until OK, and on Cancel the existing
                        // children keep their colours.
                        StringMapProperty smp = new StringMapProperty(mapProp.Value);
                        smp.ImageColor = mapProp.ImageColor;
                        int j = dataGridView1.Rows.Add(new DataGridViewRow());
                        dataGridView1.Rows[j].Tag = smp;

                        dataGridView1.Rows[j].Cells[0].Value = smp.Value;
                        dataGridView1.Rows[j].Cells[1].Style.BackColor = smp.ImageColor;
                        dataGridView1.Rows[j].Cells[1].Style.SelectionBackColor = smp.ImageColor;
                        var memberInfo = _propertyType.GetMember(dataGridView1.Rows[j].Cells[0].Value.ToString()).FirstOrDefault();
                        if (memberInfo != null)
                        {
                            DescriptionAttribute descAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(DescriptionAttribute));
                            if (descAttribute != null)
                            {
                                dataGridView1.Rows[j].Cells[0].ToolTipText = descAttribute.Description;
                            }
                        }
                    }
                }
            }

            updateGradientButtonStatus();
            fillAvailableList();
        }
        
        /// <summary>
        /// A gradient needs two end colours, so the button is shown only when the grid has at least
        /// two rows.
        /// </summary>
        private void updateGradientButtonStatus()
        {
            if (dataGridView1.Rows.Count < 2)
            {
                gradientButton.Visible = false;
            }
            else
            {
                gradientButton.Visible = true;
            }
        }

        /// <summary>
        /// Collects, in _strings order, each value that no row holds yet, comparing by string
        /// equality. The combo is then rebuilt with no selection, and Add is enabled only if some
        /// value is left.
        /// </summary>
        private void fillAvailableList()
        {
            List<string> available = new List<string>();
            for (int i = 0; i < _strings.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < dataGridView1.Rows.Count; j++)
                {
                    if (((StringMapProperty)dataGridView1.Rows[j].Tag).Value == _strings[i])
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    available.Add(_strings[i]);
                }
            }

            _availableComboBox.Items.Clear();
            _availableComboBox.Text = "";

            foreach (string j in available)
            {
                _availableComboBox.Items.Add(j);
            }

            _availableComboBox.SelectedIndex = -1;
            addButton.Enabled = _availableComboBox.Items.Count > 0;
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the colour column of a real row open the picker; RowIndex is -1 for
            // header clicks.
            if (e.ColumnIndex == 1 && e.RowIndex >= 0)
            {
                ColorDialog cd = new ColorDialog();
                cd.Color = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor;
                // The row's StringMapProperty is updated along with the cell styles, because OK
                // reads colours from the Tag while the gradient reads them from the cells.
                if (cd.ShowDialog() == DialogResult.OK)
                {
                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = cd.Color;
                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionBackColor = cd.Color;
                    ((StringMapProperty)((DataGridView)sender).Rows[e.RowIndex].Tag).ImageColor = cd.Color;
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // Nothing happens if no value is selected in the combo.
            if (_availableComboBox.SelectedItem == null)
            {
                return;
            }

            string newElement = _availableComboBox.SelectedItem.ToString();
            List<Color> currentColors = new List<Color>();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                currentColors.Add(dataGridView1.Rows[i].Cells[1].Style.BackColor);
            }

            // The colour is indexed by the current row count, wrapping round _rbgColor, and the
            // duplicate search steps on through up to 20 more entries.
            Color randomColor = _rbgColor[dataGridView1.Rows.Count % _rbgColor.Length];
            // Example: with three rows and an eight-colour palette, the first candidate is entry
            // 3; if a row already has it, entries 4, 5 and so on are tried, wrapping from 7 to 0.
            // After 20 replacements the loop stops, and the last candidate is used unchecked, even
            // if it repeats.
            bool found = true;
            int j = 1;
            while (found)
            {
                if (j > 20)
                {
                    break;
                }

                if (currentColors.Contains(randomColor))
                {
                    randomColor = _rbgColor[(dataGridView1.Rows.Count + j++) % _rbgColor.Length];
                }
                else
                {
                    found = false;
                }
            }

            var smp = new StringMapProperty(newElement);
            smp.ImageColor = randomColor;
            int i2 = dataGridView1.Rows.Add(new DataGridViewRow());
            dataGridView1.Rows[i2].Tag = smp;

            dataGridView1.Rows[i2].Cells[0].Value = smp.Value;
            dataGridView1.Rows[i2].Cells[1].Style.BackColor = smp.ImageColor;
            dataGridView1.Rows[i2].Cells[1].Style.SelectionBackColor = smp.ImageColor;

            // Adding a row changes both the row count and the set of unused values, so both are
            // refreshed.
            updateGradientButtonStatus();
            fillAvailableList();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // With full-row selection the selected rows are exactly the highlighted entries, and
            // their values return to the available combo through fillAvailableList.
            foreach(DataGridViewRow r in dataGridView1.SelectedRows)
            {
                dataGridView1.Rows.Remove(r);
            }

            updateGradientButtonStatus();
            fillAvailableList();
        }

        private void gradientButton_Click(object sender, EventArgs e)
        {
            // The current colours of the first and last rows are the two ends of a 1000 by 10
            // gradient bitmap. Row i of the total count takes its colour from GetGradientColor on
            // that bitmap, and the bitmap is disposed once all rows are set.
            Bitmap image = MapPropertyUIHelper.CreateGradientImage(1000, 10, dataGridView1.Rows[0].Cells[1].Style.BackColor, dataGridView1.Rows[dataGridView1.Rows.Count-1].Cells[1].Style.BackColor);
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                Color color = MapPropertyUIHelper.GetGradientColor(image, i, dataGridView1.Rows.Count);
                ((StringMapProperty)dataGridView1.Rows[i].Tag).ImageColor = color;
                dataGridView1.Rows[i].Cells[1].Style.BackColor = color;
                dataGridView1.Rows[i].Cells[1].Style.SelectionBackColor = color;
            }
            image.Dispose();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The node's children are cleared and rebuilt from the grid, so removed rows disappear
            // and the grid order becomes the node order.
            _selectedNode.Nodes.Clear();

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                Node n = new Node();
                StringMapProperty smp = (StringMapProperty)dataGridView1.Rows[i].Tag;
                n.Tag = smp;
                smp.Property = _property;
                smp.TreatmentUnitResultType = _treatmentUnitResultType;
                // Each entry is bound to this dialog's property and result type, with Species
                // cleared.
                smp.Species = null;
                // The returned image index is used for both the normal and the selected image.
                int imageIndex = MapPropertyUIHelper.CreateColorImage(_colorMap, smp.ImageColor, _selectedNode.TreeControl.ImageList);

                n.Text = smp.GetText();
                n.ImageIndex = imageIndex;
                n.SelectedImageIndex = imageIndex;

                _selectedNode.Nodes.Add(n);
            }

            // Setting DialogResult closes the modal dialog with OK; cancelButton closes it through
            // its own DialogResult without touching the node.
            this.DialogResult = DialogResult.OK;
        }
    }
}
