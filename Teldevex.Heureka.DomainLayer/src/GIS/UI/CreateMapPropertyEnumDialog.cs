/*
 * Edits the colour assigned to each value of an enum-typed property and writes the result back as
 * child nodes of a tree node. The grid holds one row per chosen enum value, and each row's Tag is
 * an EnumMapProperty whose ImageColor must match the colour cell. The grid starts either from
 * every enum value with palette colours or from the node's existing children. After each add or
 * remove, updateGradientButtonStatus and fillAvailableEnumsList run so the gradient button and the
 * combo box of unused values follow the grid. Only okButton_Click changes the node; cancelling
 * leaves its children as they were.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS.MapDataTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI;

public partial class CreateMapPropertyEnumDialog : BaseLayer.HeurekaForms.HeurekaForm
{
    /// <summary>
    /// Its children are read to seed the grid and are replaced wholesale on OK.
    /// </summary>
    private Node _selectedNode;
    private PropertyInfo _property;
    private Type _propertyType;
    private TreatmentUnitResultType _treatmentUnitResultType;
    /// <summary>
    /// Shared with other callers and passed unchanged to MapPropertyUIHelper.CreateColorImage when
    /// nodes are built.
    /// </summary>
    private Dictionary<Color, int> _colorMap;
    /// <summary>
    /// Palette indexed by row position when a value is added.
    /// </summary>
    private Color[] _rbgColor;

    /// <summary>
    /// Constructs an instance of CreateMapPropertyEnumDialog
    /// </summary>
    /// <param name="colorMap">A dictionary mapping colors to image indices</param>
    /// <param name="selectedNode">The node whose child nodes hold the enum map properties</param>
    /// <param name="property">The enum property to show on the map</param>
    /// <param name="treatmentUnitResultType">The result type assigned to the created map properties</param>
    /// <param name="rgbColor">The standard color palette</param>
    public CreateMapPropertyEnumDialog(Dictionary<Color, int> colorMap, Node selectedNode, PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, Color[] rgbColor)
    {
        if (colorMap == null)
            throw new ArgumentNullException("colorMap");

        if (selectedNode == null)
            throw new ArgumentNullException("selectedNode");

        if (property == null)
            throw new ArgumentNullException("property");

        // Unwrapping Nullable<T> lets a nullable enum property pass the IsEnum check below.
        _propertyType = Teldevex.Heureka.BaseLayer.Reflection.HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);

        if (!_propertyType.IsEnum)
            throw new ArgumentException("Property must be an Enum");

        if (rgbColor == null)
            throw new ArgumentException("rgbColor");

        // Must run before initialize(), which fills the grid and combo box that
        // InitializeComponent creates.
        InitializeComponent();

        _colorMap = colorMap;

        _selectedNode = selectedNode;
        _property = property;

        _treatmentUnitResultType = treatmentUnitResultType;
        _rbgColor = rgbColor;

        initialize();
    }

    /// <summary>
    /// Initialize all controls.
    /// </summary>
    private void initialize()
    {
        this.labelEnumName.Text = _property.Name;
        // The property's Description attribute, when present, replaces its raw name as the
        // heading.
        System.ComponentModel.DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(_property,    typeof(DescriptionAttribute));

        if (attribute != null)
            this.labelEnumName.Text = attribute.Description;

        // With no children, every enum value is listed with default colours; otherwise only the
        // values already stored are listed, with their stored colours.
        if (_selectedNode.Nodes.Count == 0)
        {   
            // Populate the list with possible enum Values if the map property has no data.

            Array values = Enum.GetValues(_propertyType);

            for (int n = 0; n < values.Length; n++)
            {
                int rowNumber = this.dataGridView1.Rows.Add(new DataGridViewRow());
                EnumMapProperty mapProp = new EnumMapProperty((int) values.GetValue(n), _propertyType);
                this.dataGridView1.Rows[rowNumber].Tag = mapProp;
                // The enum name is written first because GetMember needs it; the Description then
                // overwrites the displayed text, so later lookups go through the Tag's Value,
                // never the cell text.
                this.dataGridView1.Rows[rowNumber].Cells[0].Value = Enum.GetName(_propertyType, mapProp.Value);

                MemberInfo[] memberInfos = this._propertyType.GetMember(this.dataGridView1.Rows[rowNumber].Cells[0].Value.ToString());

                if (memberInfos.Length > 0)
                {
                    attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(memberInfos[0], typeof(DescriptionAttribute));

                    if (attribute != null)
                    {
                        this.dataGridView1.Rows[rowNumber].Cells[0].Value = attribute.Description;
                        this.dataGridView1.Rows[rowNumber].Cells[0].ToolTipText = attribute.Description;
                    }
                }
            }

            // Setup colors for enum values
            setupDefaultRowColors();
        }
        else
        {
            for (int n = 0; n < _selectedNode.Nodes.Count; n++)
            {
                // Every child Tag is cast to EnumMapProperty. The grid gets new instances, so
                // colour edits before Cancel never touch the node's existing objects.
                EnumMapProperty prop = (EnumMapProperty) _selectedNode.Nodes[n].Tag;
                EnumMapProperty mapProp = new EnumMapProperty(prop.Value, _propertyType);
                mapProp.ImageColor = prop.ImageColor;

                int rowNumber = this.dataGridView1.Rows.Add(new DataGridViewRow());
                this.dataGridView1.Rows[rowNumber].Tag = mapProp;
                this.dataGridView1.Rows[rowNumber].Cells[0].Value = Enum.GetName(_propertyType, mapProp.Value);

                // SelectionBackColor is set too, so a selected row still shows its colour instead
                // of the highlight.
                this.dataGridView1.Rows[rowNumber].Cells[1].Style.BackColor = mapProp.ImageColor;
                this.dataGridView1.Rows[rowNumber].Cells[1].Style.SelectionBackColor = mapProp.ImageColor;

                MemberInfo[] memberInfos = _propertyType.GetMember(dataGridView1.Rows[rowNumber].Cells[0].Value.ToString());

                if (memberInfos.Length > 0)
                {
                    attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(memberInfos[0], typeof(DescriptionAttribute));

                    if (attribute != null)
                    {
                        this.dataGridView1.Rows[rowNumber].Cells[0].Value = attribute.Description;
                        this.dataGridView1.Rows[rowNumber].Cells[0].ToolTipText = attribute.Description;
                    }
                }
            }
        }

        updateGradientButtonStatus();

        fillAvailableEnumsList();
    }

    #region Private methods

    /// <summary>
    /// Setup default row colors of enum items.
    /// </summary>
    private void setupDefaultRowColors()
    {
        // Only used for rows beyond the palette length.
        Random rnd = new Random();

        for (int n = 0; n < dataGridView1.Rows.Count; n++)
        {
            DataGridViewRow row = dataGridView1.Rows[n];
            MapProperty mapProperty = row.Tag as MapProperty;

            // Row n takes palette entry n; with a 10-colour palette the 11th row (n = 10) gets a
            // random RGB, so a reset can give such rows a different colour each time.
            System.Drawing.Color rowColor =
                ((n < MapPropertyControl.rgbColor.Length) ?
                MapPropertyControl.rgbColor[n] :
                System.Drawing.Color.FromArgb(rnd.Next(256), rnd.Next(256), rnd.Next(256)));

            // Rows without a MapProperty Tag still get their cell coloured.
            if (mapProperty != null)
                mapProperty.ImageColor = rowColor;

            row.Cells[1].Style.BackColor = rowColor;
            row.Cells[1].Style.SelectionBackColor = rowColor;
        }
    }

    /// <summary>
    /// Shows the gradient button only when there are at least two rows.
    /// </summary>
    private void updateGradientButtonStatus()
    {
        // A gradient needs distinct first and last rows as its end colours.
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
    /// Fill enum available list.
    /// </summary>
    private void fillAvailableEnumsList()
    {
        // Rebuilds the list of enum values not yet in the grid; e.g. enum {A, B, C} with rows for
        // A and C offers only B.
        Array values = Enum.GetValues(_propertyType);
        List<string> availableEnums = new List<string>();

        for (int n = 0; n < values.Length; n++)
        {
            bool found = false;
            for (int m = 0; m < dataGridView1.Rows.Count; m++)
            {
                EnumMapProperty prop = (EnumMapProperty) dataGridView1.Rows[m].Tag;
                // Compared by enum name from the Tag, because the grid cell may show a description
                // instead.
                if (Enum.GetName(_propertyType, prop.Value) == values.GetValue(n).ToString())
                {

                    found = true;
                    break;
                }
            }

            if (!found)
            {
                availableEnums.Add(values.GetValue(n).ToString());
            }

        }

        // Clearing Text and selection means Add does nothing until the user picks an item.
        AvailableEnumsComboBox.Items.Clear();
        AvailableEnumsComboBox.Text = "";

        foreach (string item in availableEnums)
        {
            AvailableEnumsComboBox.Items.Add(item);
        }
        AvailableEnumsComboBox.SelectedIndex = -1;

        // Add is disabled once every enum value has a row.
        addButton.Enabled = (AvailableEnumsComboBox.Items.Count > 0);

    }


    #endregion

    #region Events
    private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
    {

        // Column 1 is the colour column; the enum name column ignores clicks.
        if (e.ColumnIndex == 1 && e.RowIndex >= 0)
        {
            ColorDialog dialog = new ColorDialog();
            // The picker opens on the cell's current colour.
            dialog.Color = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ((DataGridView) sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = dialog.Color;
                ((DataGridView) sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionBackColor = dialog.Color;
                ((EnumMapProperty) ((DataGridView) sender).Rows[e.RowIndex].Tag).ImageColor = dialog.Color;
            }
        }
    }

    private void addButton_Click(object sender, EventArgs e)
    {
        if (AvailableEnumsComboBox.SelectedItem == null)
            return;

        // Select new EnumValue
        string stringValue = AvailableEnumsComboBox.SelectedItem.ToString();
        // Combo items are enum names from ToString, so Parse maps them straight back to the value.
        int value = (int) Enum.Parse(_propertyType, stringValue);

        // Finds the first row with a larger value so rows stay in ascending value order; e.g. rows
        // 1 and 4, adding 2 gives insertPlace 1.
        bool insertAt = false;
        int insertPlace = 0;

        // Insert new EnumValue in list        
        for (int n = 0; n < dataGridView1.Rows.Count; n++)
        {
            EnumMapProperty prop = (EnumMapProperty) dataGridView1.Rows[n].Tag;
            if (value < prop.Value && !insertAt)
            {
                insertPlace = n;
                insertAt = true;
                break;
            }
        }

        // No larger value exists, so the new row is appended.
        if (!insertAt)
        {
            insertPlace = dataGridView1.Rows.Count;
        }

        // Collect all current colors
        List<System.Drawing.Color> rowColors = new List<System.Drawing.Color>();
        // Colours already in use, read from the cells, which every editing path keeps equal to the
        // Tag colours.
        for (int n = 0; n < dataGridView1.Rows.Count; n++)
        {
            rowColors.Add(dataGridView1.Rows[n].Cells[1].Style.BackColor);
        }

        // Pick new color from standard palette
        Color newColor = _rbgColor[insertPlace % _rbgColor.Length];

        // Make sure this color is not already taken.
        // If color is taken, use next color in standard palette until a new color is found.
        bool workingOnIt = true;
        // Starting at palette index rowCount + 1, up to 20 more palette entries are tried; e.g.
        // with 3 rows, taken colours move to _rbgColor[4], then [5]. After 20 tries the last
        // candidate is kept even if it repeats.
        int count = 1;
        while (workingOnIt)
        {
            if (count > 20)
                break;

            if (rowColors.Contains(newColor))
            {
                newColor = _rbgColor[(dataGridView1.Rows.Count + count++) % _rbgColor.Length];
            }
            else
            {
                workingOnIt = false;
            }
        }

        // Create map property enum for the new enum value
        EnumMapProperty mapProp = new EnumMapProperty(value, _propertyType);
        // Colour goes on the Tag first; the cell is then painted from it.
        mapProp.ImageColor = newColor;

        // Create row in data grid view to list new enum value
        this.dataGridView1.Rows.Insert(insertPlace, new DataGridViewRow());

        // Insert shifted later rows down, so insertPlace now addresses the new row.
        this.dataGridView1.Rows[insertPlace].Tag = mapProp;
        this.dataGridView1.Rows[insertPlace].Cells[0].Value = Enum.GetName(_propertyType, mapProp.Value);

        // Same name-then-Description display step as in initialize.
        MemberInfo[] memberInfos = _propertyType.GetMember(this.dataGridView1.Rows[insertPlace].Cells[0].Value.ToString());

        if (memberInfos.Length > 0)
        {
            DescriptionAttribute attribute = (DescriptionAttribute) Attribute.GetCustomAttribute(memberInfos[0], typeof(DescriptionAttribute));

            if (attribute != null)
                this.dataGridView1.Rows[insertPlace].Cells[0].Value = attribute.Description;
        }

        this.dataGridView1.Rows[insertPlace].Cells[1].Style.BackColor = mapProp.ImageColor;
        this.dataGridView1.Rows[insertPlace].Cells[1].Style.SelectionBackColor = mapProp.ImageColor;

        updateGradientButtonStatus();

        fillAvailableEnumsList();
    }

    private void removeButton_Click(object sender, EventArgs e)
    {
        // Removed values become available again in the combo box through the refresh below.
        foreach (DataGridViewRow selectedRow in this.dataGridView1.SelectedRows)
        {
            this.dataGridView1.Rows.Remove(selectedRow);
        }

        updateGradientButtonStatus();

        fillAvailableEnumsList();
    }

    private void gradientButton_Click(object sender, EventArgs e)
    {
        // Row 0 and the last row keep their colours and form the ends of a 1000×10 gradient image.
        // Only interior rows are recoloured: with 5 rows, rows 1 to 3 get GetGradientColor(image,
        // n, 5). The button is visible only with two or more rows, so both ends exist.
        Bitmap image = MapPropertyUIHelper.CreateGradientImage(1000, 10,
            dataGridView1.Rows[0].Cells[1].Style.BackColor, this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[1].Style.BackColor);

        for (int n = 1; n < dataGridView1.Rows.Count - 1; n++)
        {
            Color newColor = MapPropertyUIHelper.GetGradientColor(image, n, this.dataGridView1.Rows.Count);
            ((EnumMapProperty) dataGridView1.Rows[n].Tag).ImageColor = newColor;
            this.dataGridView1.Rows[n].Cells[1].Style.BackColor = newColor;
            this.dataGridView1.Rows[n].Cells[1].Style.SelectionBackColor = newColor;
        }
        image.Dispose();
    }

    private void okButton_Click(object sender, EventArgs e)
    {

        // Existing children are discarded; new nodes are built in grid order, so the saved order
        // follows the rows.
        _selectedNode.Nodes.Clear();
        for (int n = 0; n < dataGridView1.Rows.Count; n++)
        {
            Node node = new Node();
            // The row's own EnumMapProperty becomes the node's Tag, so the node keeps any later
            // changes made through it.
            EnumMapProperty mapProperty = (EnumMapProperty) ((DataGridViewRow) this.dataGridView1.Rows[n]).Tag;
            node.Tag = mapProperty;
            mapProperty.Property = _property;

            // Update map treatment
            mapProperty.TreatmentUnitResultType = this._treatmentUnitResultType;
            // Species is cleared for every saved entry.
            mapProperty.Species = null;


            // The returned index into the tree's ImageList is used for both the normal and the
            // selected icon.
            int imageIndex = MapPropertyUIHelper.CreateColorImage(this._colorMap, mapProperty.ImageColor, _selectedNode.TreeControl.ImageList);

            // The node label comes from the map property, not from the grid's display text.
            node.Text = mapProperty.GetText();
            node.ImageIndex = imageIndex;
            node.SelectedImageIndex = imageIndex;
            _selectedNode.Nodes.Add(node);
        }

        // Setting DialogResult closes the modal dialog; Cancel closes it without this rebuild.
        DialogResult = DialogResult.OK;
    }

    private void helpButtonClicked(object sender, CancelEventArgs e)
    {
        // The help page key comes from the project resources.
        BaseLayer.HeurekaForms.HeurekaHelp.ShowHelp(this, Properties.Resources.CreateMapPropertyEnumDialog_helpPage);
    }

    private void _resetButton_Click(object sender, EventArgs e)
    {
        // Reapplies palette colours by current row position, overwriting custom and gradient
        // colours on both cells and Tags.
        setupDefaultRowColors();
    }

    #endregion
}
