using MultiLang;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    /// <summary>
    /// Control for selecting a property, an operator and a modifier value.
    /// </summary>
    public partial class PropertyModifierControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PropertyModifierControl class.
        /// </summary>
        public PropertyModifierControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because it fills the combo boxes that method
            // creates.
            initPropertyCombo();
        }

        #endregion
        #region Public properties

        /// <summary>
        /// Gets the property ComboBox.
        /// </summary>
        [Browsable(true)]
        [Description("Gets the Property ComboBox")]
        [Category("ComboBox")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ComboBox PropertyComboBox
        {
            get { return this._propertyComboBox; }
        }

        /// <summary>
        /// Gets the operand combo box.
        /// </summary>
        [Browsable(true)]
        [Description("Gets the Operand ComboBox")]
        [Category("ComboBox")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ComboBox OperandComboBox
        {
            get { return this._operandComboBox; }
        }

        /// <summary>
        /// Gets the modifier TextBox.
        /// </summary>
        [Browsable(true)]
        [Description("Gets the Modifier TextBox")]
        [Category("TextBox")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TextBox ModifierTextBox
        {
            get { return this._modifierTextBox; }
        }

        #endregion
        #region Private methods
        /// <summary>
        /// Initializes the property combo.
        /// </summary>
        private void initPropertyCombo()
        {
            this._propertyComboBox.Items.Clear();
            // The placeholder is a plain string with no Name member, so it is shown as its own
            // text, while later items are shown by their Name.
            this._propertyComboBox.Items.Add(ml.ml_string(81, "Select variable..."));
            this._propertyComboBox.DisplayMember = "Name";

            this._operandComboBox.Items.Clear();
            // Item order must match the indexes the handler relies on: Unknown first at index 0,
            // then addition, subtraction, multiplication and division.
            this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Unknown));
            this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Addition));
            this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Subtraction));
            this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Multiplication));
            this._operandComboBox.Items.Add(MathOperatorHelper.ToString(MathOperator.Division));

            this._operandComboBox.SelectedIndexChanged -= new EventHandler(operandComboBox_IndexChanged);
            // Removing the handler before adding it keeps a single subscription, so calling this
            // method again never makes the handler run more than once per selection change.
            this._operandComboBox.SelectedIndexChanged += new EventHandler(operandComboBox_IndexChanged);
        }
        /// <summary>
        /// Handles the index changed event of the operandComboBox
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void operandComboBox_IndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the Unknown operator entry, so the value box stays disabled until a real
            // operator is chosen. Before any selection the index is -1, which is not 0, so this
            // handler would enable the box; it only runs once the selection changes.
            this._modifierTextBox.Enabled = this._operandComboBox.SelectedIndex != 0;
        }
        #endregion
    }
}
