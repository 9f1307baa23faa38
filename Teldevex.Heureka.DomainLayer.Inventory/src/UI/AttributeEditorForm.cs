/*
 * Collects one column definition in a dialog and turns it into a DBSqlCeColumn for the caller. The
 * constructor builds the controls and fills the combo boxes. Choosing a data type runs
 * comboBoxDataType_SelectedIndexChanged, which enables only the inputs that type uses and picks a
 * field type. Every edit in the six text boxes runs checkFields, which uses checkName to switch
 * Save on or off through buttonSave.Enabled. Save runs createAttribute to fill a fresh column from
 * the controls, showing a message box at the first rejected input; on success the column goes to
 * UpdateColumnCallback and the form closes.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile;

#endregion

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    /// <summary>
    /// Dialog that builds one new DBSqlCeColumn from user input and hands it to
    /// UpdateColumnCallback. Call Init and assign the callback before showing it.
    /// </summary>
    public class AttributeEditorForm : Form
    {
        #region Delegates

        /// <summary>
        /// Receives the column that createAttribute filled; the form passes its own _newAttribute
        /// instance, not a copy.
        /// </summary>
        public delegate void UpdateColumn(DBSqlCeColumn sqlCeColumn);

        #endregion

        /// <summary>
        /// Invoked from Save with the finished column. Invoking it while null throws
        /// NullReferenceException, so the caller must set it first.
        /// </summary>
        public UpdateColumn UpdateColumnCallback;

        /// <summary>
        /// Set only by Init, which stores the caller's list itself, so entries the caller adds or
        /// removes later are visible through this field.
        /// </summary>
        private List<DBSqlCeColumn> _listOfExistingAttributes;

        /// <summary>
        /// Built fresh on every Save attempt. It is handed out only when createAttribute returns
        /// true, because an early false can leave it half-filled.
        /// </summary>
        private DBSqlCeColumn _newAttribute;

        #region Private Fields

        /// <summary>
        /// Holds designer-created components that are not controls; Dispose releases it only when
        /// it is non-null.
        /// </summary>
        private IContainer components;

        #endregion

        #region UI Fields

        /// <summary>
        /// A DropDownList, so its Text is one of the numbers 0 to 254 added in initComboboxes,
        /// which lets createAttribute convert it with Convert.ToInt32 without a parse check.
        /// </summary>
        private ComboBox comboBoxLength;

        private GroupBox groupBox1;

        private Label labelLength;
        /// <summary>
        /// Also a DropDownList, limited to the texts "0" to "9", so the Convert.ToInt32 call in
        /// createAttribute always gets a number.
        /// </summary>
        private ComboBox comboBoxNumberOfdecimals;
        private Label labelNumberOfDecimals;
        private ComboBox comboBoxAllowNull;
        private Label labelAllowNull;
        /// <summary>
        /// Its Text drives both the enablement switch in comboBoxDataType_SelectedIndexChanged and
        /// the DataType switch in createAttribute, so both switches rely on the same shortened enum
        /// names.
        /// </summary>
        private ComboBox comboBoxDataType;
        private Label labelDataType;
        private TextBox textBoxDescription;
        private Label labelDescription;
        private TextBox textBoxName;
        private Label labelName;
        private Button buttonCancel;
        /// <summary>
        /// Its Enabled flag doubles as shared state: checkName writes it, and checkFields reads it
        /// back between two checkName calls to combine the results.
        /// </summary>
        private Button buttonSave;
        private Label labelMax;
        private Label labelMinValue;
        private TextBox textBoxMaxValue;
        private TextBox textBoxMinValue;
        /// <summary>
        /// Holds two items loaded from the form resources; checkValues branches on the index, while
        /// createAttribute compares the displayed text to "Numeric".
        /// </summary>
        private ComboBox comboBoxFieldType;
        private Label label1;
        /// <summary>
        /// Expected to hold '|'-separated descriptions that pair by position with the entries in
        /// textBoxValidValues.
        /// </summary>
        private TextBox textBoxValidValuesDescription;
        private TextBox textBoxValidValues;
        private Label lblValidValuesDescription;
        private Label labelValidValues;
        #endregion

        /// <summary>
        /// The form leaves the constructor with the first data type already applied. Save is
        /// disabled only later, when FormAttributeEditor_Load runs as the form is shown.
        /// </summary>
        public AttributeEditorForm()
        {
            // InitializeComponent must run first: it wires comboBoxDataType_SelectedIndexChanged,
            // which initComboboxes then triggers by setting SelectedIndex.
            InitializeComponent();
            initComboboxes();
            // Runs after initComboboxes, so it overrides whatever the data type handler enabled
            // for the first type in the list.
            textBoxMinValue.Enabled = false;
            textBoxMaxValue.Enabled = false;
        }

        #region Init functions

        /// <summary>
        /// Only stores the reference; no copy is made and nothing in the list is checked here.
        /// </summary>
        public void Init(List<DBSqlCeColumn> listOfExistingAttributes)
        {
            _listOfExistingAttributes = listOfExistingAttributes;
        }


        #endregion

        /// <summary>
        /// Rechecks both name boxes whichever box changed, so an edit in the min or max box can
        /// still turn Save off when the name is empty.
        /// </summary>
        private void checkFields()
        {
            // Each checkName call sets buttonSave.Enabled directly. Save stays enabled only when
            // both name checks pass.
            checkName(textBoxName);
            bool nameOk = buttonSave.Enabled;
            checkName(textBoxDescription);
            buttonSave.Enabled = nameOk && buttonSave.Enabled;
            checkValues();
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            checkFields();
        }

        private void textBoxDescription_TextChanged(object sender, EventArgs e)
        {
            checkFields();
        }

        /// <summary>
        /// Accepts only ASCII letters and digits, with a non-digit first character. "Plot1" passes,
        /// while "1Plot", "Tree_Height" and "Höhe" fail. Empty text disables Save at once.
        /// </summary>
        private void checkName(TextBox selectedTextBox)
        {
            string selectedText = selectedTextBox.Text.ToString();
            char[] chars = selectedText.ToCharArray();

            bool isOk = true;
            if(chars.Length == 0)
            {
                buttonSave.Enabled = false;
                return;
            }
            // Convert.ToInt32 on a char yields its UTF-16 code, so the three ranges are the ASCII
            // digits, upper-case letters and lower-case letters. The scan stops at the first
            // character outside them.
            foreach(char c in chars)
            {
                // numbers
                if(Convert.ToInt32(c) >= 48 && Convert.ToInt32(c) <= 57)
                {
                    continue;
                }
                // A-Z
                if(Convert.ToInt32(c) >= 65 && Convert.ToInt32(c) <= 90)
                {
                    continue;
                }
                // a-z
                if(Convert.ToInt32(c) >= 97 && Convert.ToInt32(c) <= 122)
                {
                    continue;
                }
                isOk = false;
                break;
            }
            // first not a digit
            if(isOk && Convert.ToInt32(chars[0]) >= 48 && Convert.ToInt32(chars[0]) <= 57)
            {
                isOk = false;
            }
            if(isOk)
            {
                // Save also needs a non-empty name, even when the box being checked is the
                // description. The single & evaluates both sides.
                if(selectedTextBox.Text.Length > 0 & textBoxName.Text.Length > 0)
                {
                    buttonSave.Enabled = true;
                    return;
                }
                // Covers a valid description while the name box is empty. For example, with
                // description "Plot" and name "", the check passes the loop, but Save is turned
                // off here.
                buttonSave.Enabled = false;
                return;
            }
            // Reached when any character fell outside the allowed ranges or the text began with a
            // digit.
            buttonSave.Enabled = false;
        }

        /// <summary>
        /// Returns whether the min/max or value-list inputs are consistent, without touching any
        /// control.
        /// </summary>
        private bool checkValues()
        {
            // Index 0 of comboBoxFieldType is treated as the enumeration case. Any other index is
            // treated as a numeric range.
            if(comboBoxFieldType.SelectedIndex == 0)
            {
                // enumeration
                // make sure valid values and valid values description are valid
                string[] validValues = textBoxValidValues.Text.ToString().Split('|');
                string[] validValuesDesc = textBoxValidValuesDescription.Text.ToString().Split('|');
                // Values and descriptions are paired by position, so both lists must split on '|'
                // into the same count.
                if(validValues.Length != validValuesDesc.Length)
                {
                    return false;
                }
                char[] chars = textBoxValidValues.Text.ToString().ToCharArray();

                foreach(char c in chars)
                {
                    // numbers
                    if(Convert.ToInt32(c) >= 48 && Convert.ToInt32(c) <= 57)
                    {
                        continue;
                    }
                    // A-Z
                    if(Convert.ToInt32(c) >= 65 && Convert.ToInt32(c) <= 90)
                    {
                        continue;
                    }
                    // a-z
                    if(Convert.ToInt32(c) >= 97 && Convert.ToInt32(c) <= 122)
                    {
                        continue;
                    }
                    return false;
                }
                chars = textBoxValidValuesDescription.Text.ToString().ToCharArray();
                foreach(char c in chars)
                {
                    // numbers
                    if(Convert.ToInt32(c) >= 48 && Convert.ToInt32(c) <= 57)
                    {
                        continue;
                    }
                    // A-Z
                    if(Convert.ToInt32(c) >= 65 && Convert.ToInt32(c) <= 90)
                    {
                        continue;
                    }
                    // a-z
                    if(Convert.ToInt32(c) >= 97 && Convert.ToInt32(c) <= 122)
                    {
                        continue;
                    }
                    return false;
                }
                if(validValues.Length == 0 | validValuesDesc.Length == 0)
                {
                    return false;
                }
            }
            else
            {
                // temp only receives the TryParse results; the bounds are compared later through a
                // second conversion of the same text.
                double temp = 0;
                // Both bounds parse with the current culture, and min must be strictly below max.
                // Equal bounds fail.
                if(!double.TryParse(textBoxMinValue.Text.ToString(), out temp))
                {
                    return false;
                }
                else if(!double.TryParse(textBoxMaxValue.Text.ToString(), out temp))
                {
                    return false;
                }
                else if(Convert.ToDouble(textBoxMinValue.Text) >= Convert.ToDouble(textBoxMaxValue.Text))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills _newAttribute from the controls. It shows a message and returns false at the first
        /// failing check.
        /// </summary>
        private bool createAttribute()
        {
            // A new instance on each attempt means values from a previous rejected attempt never
            // carry into this one.
            _newAttribute = new DBSqlCeColumn();
            string unvalidFileName = string.Empty;
            _newAttribute.ColumnName = textBoxName.Text.ToString().Trim();
            // The untrimmed text is validated, while the trimmed text is what gets stored.
            if(!PathValidator.IsColumnnameValid(textBoxName.Text.ToString(), out unvalidFileName))
            {
                MessageBox.Show(
                    "Field Name contains invalid characters!");
                return false;
            }
            // As with the name, the description is checked in its untrimmed form but stored
            // trimmed, so "  Plot " is stored as "Plot".
            _newAttribute.Description = textBoxDescription.Text.ToString().Trim();

            if(!PathValidator.IsColumnnameValid(textBoxDescription.Text.ToString(), out unvalidFileName))
            {
                MessageBox.Show(
                    "Field Description contains invalid characters!");
                return false;
            }

            // "Yes" matches the literal added to comboBoxAllowNull in initComboboxes.
            if(comboBoxAllowNull.Text == "Yes")
            {
                _newAttribute.AllowNull = true;
            }
            else
            {
                _newAttribute.AllowNull = false;
            }
            // Every column this dialog produces is non-mandatory and, as set below, removable; no
            // control changes either flag.
            _newAttribute.Mandatory = false;
            if(comboBoxLength.Enabled)
            {
                // A disabled combo means the chosen type takes no length. Int32.MinValue is
                // written in its place.
                _newAttribute.DataLength = Convert.ToInt32(comboBoxLength.Text);
            }
            else
            {
                _newAttribute.DataLength = Int32.MinValue;
            }
            // comboBoxDataType_SelectedIndexChanged enables this combo only for float and real;
            // for every other type NumberOfDecimals receives Int32.MinValue.
            if(comboBoxNumberOfdecimals.Enabled)
            {
                _newAttribute.NumberOfDecimals = Convert.ToInt32(comboBoxNumberOfdecimals.Text);
            }
            else
            {
                _newAttribute.NumberOfDecimals = Int32.MinValue;
            }
            _newAttribute.IsRemovable = true;
            // Compared against the displayed item text, which comes from the form resources rather
            // than from code.
            if(comboBoxFieldType.SelectedItem.ToString() == "Numeric")
            {
                // Stored as "min-max", so 10 and 200 become "10-200". This is set before the
                // checks below, which can still return false.
                _newAttribute.ValidValues = textBoxMinValue.Text.ToString() + "-" + textBoxMaxValue.Text.ToString();
                _newAttribute.ValidValuesDesc = string.Empty;
                int temp;
                // Here both bounds must parse as int, and equal bounds are accepted.
                if(!int.TryParse(textBoxMinValue.Text, out temp))
                {
                    System.Windows.Forms.MessageBox.Show(
                        "Min is not a valid number");
                    return false;
                }
                if(!int.TryParse(textBoxMaxValue.Text, out temp))
                {
                    System.Windows.Forms.MessageBox.Show(
                        "Max is not a valid number");
                    return false;
                }
                // Min 20 with max 10 is rejected here, while min 10 with max 10 gets through.
                // Int32 conversion cannot fail at this point because both TryParse calls
                // succeeded.
                if(Convert.ToInt32(textBoxMinValue.Text) > Convert.ToInt32(textBoxMaxValue.Text))
                {
                    System.Windows.Forms.MessageBox.Show(
                        "Max value is not larger then Min value!");
                    return false;
                }
            }
            else
            {
                // Both lists are stored exactly as typed, untrimmed, and before the PathValidator
                // checks below, which can still return false.
                _newAttribute.ValidValues = textBoxValidValues.Text.ToString();
                _newAttribute.ValidValuesDesc = textBoxValidValuesDescription.Text.ToString();
                if(!PathValidator.IsDescriptionnameValid(textBoxValidValues.Text.ToString(), out unvalidFileName))
                {
                    MessageBox.Show(
                        "Field Valid values contains invalid characters!");
                    return false;
                }

                if(!PathValidator.IsDescriptionnameValid(textBoxValidValuesDescription.Text.ToString(), out unvalidFileName))
                {
                    MessageBox.Show(
                        "Field Valid values description contains invalid characters!");
                    return false;
                }
            }

            // The labels match the enum names with the two-character suffix cut off in
            // initComboboxes. A name not listed here leaves DataType as DBSqlCeColumn's
            // constructor set it.
            switch(comboBoxDataType.Text)
            {
                case "bit":
                    _newAttribute.DataType = SqlCeDataType.bitCE;
                    break;
                case "uniqueidentifier":
                    _newAttribute.DataType = SqlCeDataType.uniqueidentifierCE;
                    break;
                case "smallint":
                    _newAttribute.DataType = SqlCeDataType.smallintCE;
                    break;
                case "int":
                    _newAttribute.DataType = SqlCeDataType.intCE;
                    break;
                case "datetime":
                    _newAttribute.DataType = SqlCeDataType.datetimeCE;
                    break;
                case "float":
                    _newAttribute.DataType = SqlCeDataType.floatCE;
                    comboBoxNumberOfdecimals.Enabled = false;
                    break;
                case "nvarchar":
                    _newAttribute.DataType = SqlCeDataType.nvarcharCE;
                    comboBoxLength.Enabled = true;
                    break;
                case "real":
                    _newAttribute.DataType = SqlCeDataType.realCE;
                    comboBoxNumberOfdecimals.Enabled = false;
                    break;
            }
            // Reached only after every check passed, so this is the only path on which
            // buttonSave_Click hands the column out.
            return true;
        }


        private void buttonSave_Click(object sender, EventArgs e)
        {
            // The form closes only when the column was built and passed to the callback. On
            // failure it stays open with the user's input.
            if(createAttribute())
            {
                UpdateColumnCallback(_newAttribute);
                Close();
            }
        }

        /// <summary>
        /// Closes without invoking UpdateColumnCallback, so the caller receives no column.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fills the choice lists. Setting SelectedIndex raises the SelectedIndexChanged handlers
        /// already wired in InitializeComponent.
        /// </summary>
        private void initComboboxes()
        {
            // Runs while every combo except comboBoxFieldType is still empty. comboBoxFieldType
            // already has its two resource items, so the data type handler can set its
            // SelectedIndex without going out of range.
            Type data_type = typeof(SqlCeDataType);
            foreach(string item in Enum.GetNames(data_type))
            {
                // Drops the last two characters of each enum name, so "intCE" is listed as "int".
                // Any enum name shorter than two characters would make Substring throw
                // ArgumentOutOfRangeException.
                comboBoxDataType.Items.Add(item.Substring(0, item.Length - 2));
            }
            // Raises comboBoxDataType_SelectedIndexChanged for the first type, which sets the
            // enablement and field type.
            comboBoxDataType.SelectedIndex = 0;

            // "Yes" is listed first and selected, so a new column allows null unless the user
            // changes it; createAttribute turns the text "Yes" into AllowNull true.
            comboBoxAllowNull.Items.Add("Yes");
            comboBoxAllowNull.Items.Add("No");
            comboBoxAllowNull.SelectedIndex = 0;

            for(int i = 0; i < 10; i++)
            {
                comboBoxNumberOfdecimals.Items.Add(i.ToString());
            }
            // Offers 0 to 9 decimals, with 1 as the default.
            comboBoxNumberOfdecimals.SelectedIndex = 1;
            // Runs after the data type handler, so it replaces the field type that handler
            // selected.
            comboBoxFieldType.SelectedIndex = 0;
            // Offers lengths 0 to 254, with 1 as the default.
            for(int i = 0; i < 255; i++)
            {
                comboBoxLength.Items.Add(i.ToString());
            }
            // Index 1 is the text "1", so a length-bearing type such as nvarchar gets DataLength 1
            // unless another length is picked.
            comboBoxLength.SelectedIndex = 1;
        }

        /// <summary>
        /// Disables the three combos first, so each case only needs to turn on what its type uses.
        /// </summary>
        private void comboBoxDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every listed case turns comboBoxAllowNull back on. A data type name not matched
            // below leaves all three combos off and keeps the text boxes and field type as the
            // previous type set them.
            comboBoxAllowNull.Enabled = false;
            comboBoxNumberOfdecimals.Enabled = false;
            comboBoxLength.Enabled = false;
            switch(comboBoxDataType.Text)
            {
                // For bit, the min and max boxes are off and the value lists are on.
                case "bit":
                    comboBoxFieldType.Enabled = true;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = false;
                    textBoxMinValue.Enabled = false;
                    textBoxMaxValue.Enabled = false;
                    textBoxValidValues.Enabled = true;
                    textBoxValidValuesDescription.Enabled = true;
                    // SelectedIndex can be set while the combo is disabled, so a field type is
                    // chosen even when the user cannot change it.
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                // Like datetime, this type leaves only nullability editable; the field type, range
                // boxes and value lists are all disabled.
                case "uniqueidentifier":
                    comboBoxFieldType.Enabled = false;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = false;
                    textBoxMinValue.Enabled = false;
                    textBoxMaxValue.Enabled = false;
                    textBoxValidValues.Enabled = false;
                    textBoxValidValuesDescription.Enabled = false;
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                case "smallint":
                    comboBoxFieldType.Enabled = true;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = false;
                    textBoxMinValue.Enabled = true;
                    textBoxMaxValue.Enabled = true;
                    textBoxValidValues.Enabled = true;
                    textBoxValidValuesDescription.Enabled = true;
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                case "int":
                    comboBoxFieldType.Enabled = true;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = false;
                    textBoxMinValue.Enabled = true;
                    textBoxMaxValue.Enabled = true;
                    textBoxValidValues.Enabled = true;
                    textBoxValidValuesDescription.Enabled = true;
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                case "datetime":
                    comboBoxFieldType.Enabled = false;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = false;
                    textBoxMinValue.Enabled = false;
                    textBoxMaxValue.Enabled = false;
                    textBoxValidValues.Enabled = false;
                    textBoxValidValuesDescription.Enabled = false;
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                // Float and real are the only types that enable the decimals combo and, together
                // with int and smallint, the min and max boxes.
                case "float":
                    comboBoxFieldType.Enabled = false;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = true;
                    textBoxMinValue.Enabled = true;
                    textBoxMaxValue.Enabled = true;
                    textBoxValidValues.Enabled = false;
                    textBoxValidValuesDescription.Enabled = false;
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                // The only case that turns the length combo back on, so DataLength receives a real
                // value only for nvarchar.
                case "nvarchar":
                    comboBoxLength.Enabled = true;
                    comboBoxFieldType.Enabled = false;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = false;
                    textBoxMinValue.Enabled = false;
                    textBoxMaxValue.Enabled = false;
                    textBoxValidValues.Enabled = true;
                    textBoxValidValuesDescription.Enabled = true;
                    comboBoxFieldType.SelectedIndex = 1;
                    break;
                // The only case that selects field type index 0.
                case "real":
                    comboBoxFieldType.Enabled = false;
                    comboBoxAllowNull.Enabled = true;
                    comboBoxNumberOfdecimals.Enabled = true;
                    textBoxMinValue.Enabled = true;
                    textBoxMaxValue.Enabled = true;
                    textBoxValidValues.Enabled = false;
                    textBoxValidValuesDescription.Enabled = false;
                    comboBoxFieldType.SelectedIndex = 0;
                    break;
            }
        }

        private void FormAttributeEditor_Load(object sender, EventArgs e)
        {
            // Save starts disabled and is enabled only by checkName after the name or description
            // text changes.
            buttonSave.Enabled = false;
        }

        /// <summary>
        /// Wired in InitializeComponent. The field type is read only when checkValues or
        /// createAttribute run, so changing it alone re-evaluates nothing.
        /// </summary>
        private void comboBoxFieldType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The min, max and both list boxes rerun the same full check as the name and description
        /// boxes.
        /// </summary>
        private void textBoxMinValue_TextChanged(object sender, EventArgs e)
        {
            checkFields();
        }

        private void textBoxMaxValue_TextChanged(object sender, EventArgs e)
        {
            checkFields();
        }

        private void textBoxValidValues_TextChanged(object sender, EventArgs e)
        {
            checkFields();
        }

        private void textBoxValidValuesDescription_TextChanged(object sender, EventArgs e)
        {
            checkFields();
        }


        /// <summary>
        /// The controls themselves are released by base.Dispose through the Controls collection;
        /// components covers only the designer's other components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates every control, applies its text, position and size from the form resources under
        /// the control's name, and wires all event handlers. Every control except the two buttons
        /// sits inside groupBox1, and the four combos are DropDownLists, so their Text is always
        /// one of their items.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AttributeEditorForm));
            this.comboBoxLength = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxValidValuesDescription = new System.Windows.Forms.TextBox();
            this.textBoxValidValues = new System.Windows.Forms.TextBox();
            this.lblValidValuesDescription = new System.Windows.Forms.Label();
            this.labelValidValues = new System.Windows.Forms.Label();
            this.labelMax = new System.Windows.Forms.Label();
            this.labelMinValue = new System.Windows.Forms.Label();
            this.textBoxMaxValue = new System.Windows.Forms.TextBox();
            this.textBoxMinValue = new System.Windows.Forms.TextBox();
            this.comboBoxFieldType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelLength = new System.Windows.Forms.Label();
            this.comboBoxNumberOfdecimals = new System.Windows.Forms.ComboBox();
            this.labelNumberOfDecimals = new System.Windows.Forms.Label();
            this.comboBoxAllowNull = new System.Windows.Forms.ComboBox();
            this.labelAllowNull = new System.Windows.Forms.Label();
            this.comboBoxDataType = new System.Windows.Forms.ComboBox();
            this.labelDataType = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxLength
            // 
            this.comboBoxLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLength.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.Name = "comboBoxLength";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBoxValidValuesDescription);
            this.groupBox1.Controls.Add(this.textBoxValidValues);
            this.groupBox1.Controls.Add(this.lblValidValuesDescription);
            this.groupBox1.Controls.Add(this.labelValidValues);
            this.groupBox1.Controls.Add(this.labelMax);
            this.groupBox1.Controls.Add(this.labelMinValue);
            this.groupBox1.Controls.Add(this.textBoxMaxValue);
            this.groupBox1.Controls.Add(this.textBoxMinValue);
            this.groupBox1.Controls.Add(this.comboBoxFieldType);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxLength);
            this.groupBox1.Controls.Add(this.labelLength);
            this.groupBox1.Controls.Add(this.comboBoxNumberOfdecimals);
            this.groupBox1.Controls.Add(this.labelNumberOfDecimals);
            this.groupBox1.Controls.Add(this.comboBoxAllowNull);
            this.groupBox1.Controls.Add(this.labelAllowNull);
            this.groupBox1.Controls.Add(this.comboBoxDataType);
            this.groupBox1.Controls.Add(this.labelDataType);
            this.groupBox1.Controls.Add(this.textBoxDescription);
            this.groupBox1.Controls.Add(this.labelDescription);
            this.groupBox1.Controls.Add(this.textBoxName);
            this.groupBox1.Controls.Add(this.labelName);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxValidValuesDescription
            // 
            resources.ApplyResources(this.textBoxValidValuesDescription, "textBoxValidValuesDescription");
            this.textBoxValidValuesDescription.Name = "textBoxValidValuesDescription";
            this.textBoxValidValuesDescription.TextChanged += new System.EventHandler(this.textBoxValidValuesDescription_TextChanged);
            // 
            // textBoxValidValues
            // 
            resources.ApplyResources(this.textBoxValidValues, "textBoxValidValues");
            this.textBoxValidValues.Name = "textBoxValidValues";
            this.textBoxValidValues.TextChanged += new System.EventHandler(this.textBoxValidValues_TextChanged);
            // 
            // lblValidValuesDescription
            // 
            resources.ApplyResources(this.lblValidValuesDescription, "lblValidValuesDescription");
            this.lblValidValuesDescription.Name = "lblValidValuesDescription";
            // 
            // labelValidValues
            // 
            resources.ApplyResources(this.labelValidValues, "labelValidValues");
            this.labelValidValues.Name = "labelValidValues";
            // 
            // labelMax
            // 
            resources.ApplyResources(this.labelMax, "labelMax");
            this.labelMax.Name = "labelMax";
            // 
            // labelMinValue
            // 
            resources.ApplyResources(this.labelMinValue, "labelMinValue");
            this.labelMinValue.Name = "labelMinValue";
            // 
            // textBoxMaxValue
            // 
            resources.ApplyResources(this.textBoxMaxValue, "textBoxMaxValue");
            this.textBoxMaxValue.Name = "textBoxMaxValue";
            this.textBoxMaxValue.TextChanged += new System.EventHandler(this.textBoxMaxValue_TextChanged);
            // 
            // textBoxMinValue
            // 
            resources.ApplyResources(this.textBoxMinValue, "textBoxMinValue");
            this.textBoxMinValue.Name = "textBoxMinValue";
            this.textBoxMinValue.TextChanged += new System.EventHandler(this.textBoxMinValue_TextChanged);
            // 
            // comboBoxFieldType
            // 
            this.comboBoxFieldType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFieldType.FormattingEnabled = true;
            this.comboBoxFieldType.Items.AddRange(new object[]
                                                      {
                                                          resources.GetString("comboBoxFieldType.Items"),
                                                          resources.GetString("comboBoxFieldType.Items1")
                                                      });
            resources.ApplyResources(this.comboBoxFieldType, "comboBoxFieldType");
            this.comboBoxFieldType.Name = "comboBoxFieldType";
            this.comboBoxFieldType.SelectedIndexChanged +=
                new System.EventHandler(this.comboBoxFieldType_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelLength
            // 
            resources.ApplyResources(this.labelLength, "labelLength");
            this.labelLength.Name = "labelLength";
            // 
            // comboBoxNumberOfdecimals
            // 
            this.comboBoxNumberOfdecimals.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNumberOfdecimals.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxNumberOfdecimals, "comboBoxNumberOfdecimals");
            this.comboBoxNumberOfdecimals.Name = "comboBoxNumberOfdecimals";
            // 
            // labelNumberOfDecimals
            // 
            resources.ApplyResources(this.labelNumberOfDecimals, "labelNumberOfDecimals");
            this.labelNumberOfDecimals.Name = "labelNumberOfDecimals";
            // 
            // comboBoxAllowNull
            // 
            this.comboBoxAllowNull.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAllowNull.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxAllowNull, "comboBoxAllowNull");
            this.comboBoxAllowNull.Name = "comboBoxAllowNull";
            // 
            // labelAllowNull
            // 
            resources.ApplyResources(this.labelAllowNull, "labelAllowNull");
            this.labelAllowNull.Name = "labelAllowNull";
            // 
            // comboBoxDataType
            // 
            this.comboBoxDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDataType, "comboBoxDataType");
            this.comboBoxDataType.Name = "comboBoxDataType";
            this.comboBoxDataType.SelectedIndexChanged +=
                new System.EventHandler(this.comboBoxDataType_SelectedIndexChanged);
            // 
            // labelDataType
            // 
            resources.ApplyResources(this.labelDataType, "labelDataType");
            this.labelDataType.Name = "labelDataType";
            // 
            // textBoxDescription
            // 
            resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.TextChanged += new System.EventHandler(this.textBoxDescription_TextChanged);
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // AttributeEditorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttributeEditorForm";
            this.Load += new System.EventHandler(this.FormAttributeEditor_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
