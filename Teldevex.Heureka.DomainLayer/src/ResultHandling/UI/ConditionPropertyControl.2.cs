/*
 * Lets the user build one condition: a left-hand expression, an operator, and then either a typed
 * value or another result property with an optional arithmetic modifier. Picking the variable
 * combo's placeholders opens dialogs that add an expression to the combo. validateVariableComboBox
 * then loads operators and enum lists for the expression's type, and enableControls shows the one
 * value editor that matches the operator's argument type. The ConditionProperty getter reads the
 * visible editors back into a ConditionProperty, or returns null while the input is incomplete.
 * Its setter fills the controls by passing this control as the visitor to the condition's Accept
 * method.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Properties;

#endregion

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// Handles management of a ConditionProperty.
    /// </summary>
    public class ConditionPropertyControl : UserControl, IConditionVisitor
    {

        /// <summary>
        /// Collection given to the constructor. It is used to parse typed expression text in the
        /// getter and in validateVariableComboBox, and it is handed to the select-variable dialog.
        /// </summary>
        private ResultCollection _resultVariables;
        /// <summary>
        /// Expression type for which the operator subset and enum lists were last set up.
        /// validateVariableComboBox compares against it to skip reloading, and clears it to null
        /// when no usable expression is selected.
        /// </summary>
        private Type _dataTypeLoadedIntoControls;
        private IContainer components;
        /// <summary>
        /// Operators that may compare against another property. updateExpressionTypeCombo enables
        /// the Value/Variable choice only for these, and only when the expression type is int,
        /// double or SpeciesCollection.
        /// </summary>
        private List<OperatorType> _operatorsAllowingProperty = new List<OperatorType>() { 
            OperatorType.Equal,
            OperatorType.NotEqual,
            OperatorType.GreaterThan,
            OperatorType.GreaterThanOrEqual,
            OperatorType.LessThan,
            OperatorType.LessThanOrEqual
        };
        /// <summary>
        /// Variable combo index before the latest change, or -1 for none. It pre-fills the compose
        /// dialog with the previously selected expression's text.
        /// </summary>
        private int _previouslySelectedIndex = -1;

        /// <summary>
        /// Creates a new UI object.
        /// </summary>
        public ConditionPropertyControl(ResultCollection resultVariables)
        {
            // InitializeComponent must create the child controls before loadControls fills them.
            // enableValueControls(null) then hides every value editor, so a new control shows only
            // the variable and operator inputs.
            _resultVariables = resultVariables;
            InitializeComponent();
            loadControls();
            enableValueControls(null);
        }


        /// <summary>
        /// Fills the combos and wires the handlers that loadControls owns; the designer wires the
        /// rest in InitializeComponent.
        /// </summary>
        private void loadControls()
        {
            // Result variable combo box
            _conditionVariableComboBox.Items.Clear();
            // Index 0 is the select-variable placeholder and index 1 the compose placeholder.
            // conditionVariableComboBox_SelectedIndexChanged tells them apart by their displayed
            // text.
            _conditionVariableComboBox.Items.Add(new UndefinedProperty(Resources.SelectVariable));
            _conditionVariableComboBox.Items.Add(new UndefinedProperty(Resources.ComposeExpression));
            // The handler is detached while index 0 is set so no dialog opens during construction.
            // InitializeComponent already attached it, so the -= and += pair leaves exactly one
            // subscription.
            _conditionVariableComboBox.SelectedIndexChanged -= conditionVariableComboBox_SelectedIndexChanged;
            _conditionVariableComboBox.SelectedIndex = 0;
            _conditionVariableComboBox.SelectedIndexChanged += conditionVariableComboBox_SelectedIndexChanged;

            // Expression type combo box.
            _expressionTypeComboBox.Items.Add(ExpressionType.Value);
            _expressionTypeComboBox.Items.Add(ExpressionType.Variable);
            _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
            // Switching between Value and Variable reuses the operator handler, so enableControls
            // reruns and shows either the property-modifier control or a value editor.
            _expressionTypeComboBox.SelectedIndexChanged += operatorComboBox_SelectedIndexChanged;

            // Operator combo box
            _operatorComboBox.BeginInit();
            _operatorComboBox.EnumType = typeof(OperatorType);
            _operatorComboBox.ResourceManager = Resources.ResourceManager;
            _operatorComboBox.EndInit();

            // Property and modifier for numeric expression
            _propertyModifierControl.PropertyComboBox.SelectedIndexChanged += propertyModifierComboBox_SelectedIndexChanged;
            // Starts disabled; propertyModifierOperatorComboBox_SelectedIndexChanged enables it
            // only once an operator other than Unknown is chosen.
            _propertyModifierControl.ModifierTextBox.Enabled = false;
            _propertyModifierControl.ModifierTextBox.KeyPress += InputHelper.KeyPress_ensureDecimal;
            _propertyModifierControl.OperandComboBox.SelectedIndexChanged += propertyModifierOperatorComboBox_SelectedIndexChanged;
            // Widths are refitted here and again after every later item addition or selection that
            // may change the longest entry.
            fixWidthOfCombos();
        }

        private void fixWidthOfCombos()
        {
            ComboBoxWidthHelper.FixWidth(_conditionVariableComboBox);
            ComboBoxWidthHelper.FixWidth(_expressionTypeComboBox);
            ComboBoxWidthHelper.FixWidth(_propertyModifierControl.PropertyComboBox);
        }

        /// <summary>
        /// Looks up the argument type from the strategy for the selected expression's type and the
        /// chosen operator, then refreshes the value editors and the expression-type combo. With no
        /// operator chosen, the lookup uses Equal, but enableValueControls still hides everything
        /// because it checks the operator too.
        /// </summary>
        private void enableControls()
        {
            ArgumentType? argType = null;
            // Placeholder items are excluded explicitly so they never yield an argument type.
            if (_conditionVariableComboBox.SelectedItem is ConditionLHSExpression && !(_conditionVariableComboBox.SelectedItem is UndefinedProperty))
            {
                Type expType = ((ConditionLHSExpression)_conditionVariableComboBox.SelectedItem).Type;
                OperatorType op = _operatorComboBox.SelectedValue == null ? OperatorType.Equal : (OperatorType)_operatorComboBox.SelectedValue;
                argType = OperatorStrategy.GetStrategy(expType).ArgumentType(op);
            }
            // enableValueControls reads the expression-type combo's Enabled and SelectedItem as
            // the previous update left them, and it hides that combo. updateExpressionTypeCombo
            // then sets its visibility and enablement again, so this order matters.
            enableValueControls(argType);
            updateExpressionTypeCombo();
        }

        /// <summary>
        /// Enables value controls based on the argument type.
        /// </summary>
        private void enableValueControls(ArgumentType? argumentType)
        {
            // Everything is hidden first, so after the switch only the editor group for the
            // current argument type is visible.
            _conditionEnumComboBox.Visible = false;
            _expressionTypeComboBox.Visible = false;
            _minMaxSeparatorLabel.Visible = false;
            _minNumericUpDown.Visible = false;
            _maxNumericUpDown.Visible = false;
            _boolComboBox.Visible = false;
            _stringTextBox.Visible = false;
            _textAndComboBoxControl.Visible = false;
            _propertyModifierControl.Visible = false;

            // Without an argument type or an operator, every editor stays hidden.
            if (argumentType == null || _operatorComboBox.SelectedValue == null)
                return;

            // Select whether condition is a value or a property.
            if (_expressionTypeComboBox.Enabled && _expressionTypeComboBox.SelectedItem.Equals(ExpressionType.Variable))
            {
                // Property with modifier.
                _propertyModifierControl.Visible = true;
                return;
            }

            switch (argumentType.Value)
            {
                case ArgumentType.SingleEnum:
                    _conditionEnumComboBox.Visible = true;
                    // MultipleSelect is written only when it differs from the mode this argument
                    // type needs.
                    if (_conditionEnumComboBox.MultipleSelect)
                    {
                        _conditionEnumComboBox.MultipleSelect = false;
                    }
                    break;
                case ArgumentType.MultipleEnum:
                    _conditionEnumComboBox.Visible = true;
                    if (!_conditionEnumComboBox.MultipleSelect)
                    {
                        _conditionEnumComboBox.MultipleSelect = true;
                    }
                    break;
                case ArgumentType.SingleNumeric:
                    _minNumericUpDown.Visible = true;
                    break;
                // A range needs both boxes and the separator label between them.
                case ArgumentType.DoubleNumeric:
                    _minNumericUpDown.Visible = true;
                    _maxNumericUpDown.Visible = true;
                    _minMaxSeparatorLabel.Visible = true;
                    break;
                case ArgumentType.Boolean:
                    _boolComboBox.Visible = true;
                    break;
                case ArgumentType.String:
                    _stringTextBox.Visible = true;
                    break;
                case ArgumentType.PercentageOf:
                    _textAndComboBoxControl.Visible = true;
                    break;
                // An ArgumentType member without a case here throws instead of leaving every
                // editor hidden.
                default:
                    throw new ApplicationException("Unhandled argument type");
            }
        }

        /// <summary>
        /// Retrieves and sets the selected result variable and conditions.
        /// </summary>
        [Browsable(false)]
        public ConditionProperty ConditionProperty
        {
            // Builds a new ConditionProperty from the current input on every read. Each check that
            // fails returns null: no variable, a placeholder, no operator, no chosen comparison
            // property, an unparsable expression, a null type, a bad modifier, a zero divisor, or
            // a missing enum or percentage value.
            get
            {
                if (_conditionVariableComboBox.Text.Length == 0 ||
                    _conditionVariableComboBox.SelectedItem is UndefinedProperty)
                {
                    return null;
                }

                if (_operatorComboBox.SelectedValue == null)
                {
                    return null;
                }

                ExpressionType expType = (ExpressionType)_expressionTypeComboBox.SelectedItem;

                // Index 0 of the property combo acts as the entry that opens the picker in
                // propertyModifierComboBox_SelectedIndexChanged, so index 0 or lower means no real
                // property is chosen.
                if (expType == ExpressionType.Variable && _propertyModifierControl.PropertyComboBox.SelectedIndex <= 0)
                {
                    return null;
                }

                ConditionLHSExpression lhs = null;

                // A selected item is used as is; otherwise the free text in the combo is parsed as
                // an expression.
                if (_conditionVariableComboBox.SelectedItem is ConditionLHSExpression)
                {
                    lhs = (ConditionLHSExpression)_conditionVariableComboBox.SelectedItem;
                }
                else
                {
                    // custom Expression string. It's already been verified pre-set, but verify it again.
                    try
                    {
                        // Parse failures are shown in an error dialog, and the getter then returns
                        // null.
                        lhs = new ConditionLHSExpression(_conditionVariableComboBox.Text, _resultVariables);
                    }
                    catch (Exception ex)
                    {
                        new ErrorDialog(ex, true).ShowDialog();
                        return null;
                    }
                }



                OperatorType op = (OperatorType)_operatorComboBox.SelectedValue;
                Type type = lhs.Type;

                // validateVariableComboBox reports a null type as operations on incompatible
                // types.
                if (type == null)
                    return null;

                // Property/modifier.
                ResultProperty expProperty = (ResultProperty)_propertyModifierControl.PropertyComboBox.SelectedItem;

                MathOperator expressionOperator = MathOperatorHelper.FromString(_propertyModifierControl.OperandComboBox.Text);


                string modValue = _propertyModifierControl.ModifierTextBox.Text;
                // Translate to invariant values.
                modValue = InputHelper.ReplaceDecimalSeparator(modValue);

                // Find out what type the value is.
                Type valueType = null;
                int intValue;
                float floatValue = 0f;

                // int is tried before float. For example, "3" becomes int 3 and "2.5" becomes
                // float 2.5. Empty text matches neither, which returns null only for Variable with
                // a known operator; otherwise the modifier is simply left unset.
                if (int.TryParse(modValue, out intValue))
                    valueType = typeof(int);
                else if (float.TryParse(modValue, out floatValue))
                    valueType = typeof(float);
                else if( expType == ExpressionType.Variable &&  expressionOperator != MathOperator.Unknown)
                {
                    // value for an operator must be parsed.
                    return null;
                }

                // Stop condition if default unparsable modifier + division.
                if (expType == ExpressionType.Variable && expressionOperator == MathOperator.Divide)
                {
                    // For example, Divide with modifier "0" gives int 0 and "0.0" gives float 0,
                    // and both return null.
                    if(valueType == typeof(int) && intValue == 0)
                    {
                        return null;
                    }
                    else if(valueType == typeof(float) && floatValue.Equals(0))
                    {
                        return null;
                    }
                }

                ConditionProperty prop;
                double min = 0, max = 0;

                // The argument type picks which editor supplies the value, matching the editor
                // that enableValueControls made visible.
                ArgumentType argType = OperatorStrategy.GetStrategy(type).ArgumentType(op);
                switch (argType)
                {
                    case ArgumentType.SingleEnum:
                        if (_conditionEnumComboBox.SelectedValue == null)
                            return null;
                        prop = new ConditionProperty(lhs, op, _conditionEnumComboBox.SelectedValue);
                        break;
                    case ArgumentType.MultipleEnum:
                        if (_conditionEnumComboBox.SelectedValues == null)
                            return null;
                        prop = new ConditionProperty(lhs, op, _conditionEnumComboBox.SelectedValues);
                        break;
                    case ArgumentType.SingleNumeric:
                        // Commas become dots and the text is parsed with the invariant culture.
                        // For example, "-2,5" gives -2.5. Unparsable text leaves min at 0 because
                        // TryParse sets its out value to 0 on failure.
                        double.TryParse(_minNumericUpDown.Text.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out min);
                        prop = new ConditionProperty(lhs, op, min);
                        break;
                    case ArgumentType.DoubleNumeric:
                        double.TryParse(_minNumericUpDown.Text.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out min);
                        // Max follows the same rule, so an unparsable max becomes 0.
                        double.TryParse(_maxNumericUpDown.Text.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out max);
                        prop = new ConditionProperty(lhs, op, min, max);
                        break;
                    case ArgumentType.Boolean:
                        prop = new ConditionProperty(lhs, op, _boolComboBox.SelectedValue);
                        break;
                    case ArgumentType.String:
                        prop = new ConditionProperty(lhs, op, _stringTextBox.Text);
                        break;
                    case ArgumentType.PercentageOf:
                        double percentage;
                        // Unlike the numeric boxes, the percentage is parsed with the current
                        // culture; unparsable text returns null.
                        if (!double.TryParse(_textAndComboBoxControl.Text, out percentage))
                            return null;
                        prop = new ConditionProperty(lhs, op, percentage, _textAndComboBoxControl.EnumComboBox.SelectedValues);
                        break;

                    default:
                        throw new ApplicationException("Unhandled argument type");
                }

                // The expression type is always stored. The property and operator are stored only
                // for Variable, and the modifier only when it parsed as int or float.
                prop.ExpressionType = expType;
                if (expType == ExpressionType.Variable)
                {
                    prop.ExpressionProperty = expProperty;
                    prop.ExpressionOperator = expressionOperator;

                    if (valueType == typeof(int))
                        prop.ExpressionModifier = intValue;
                    else if (valueType == typeof(float))
                        prop.ExpressionModifier = floatValue;

                }

                return prop;
            }

            // Null clears the selection, which can fire the selection handler (a null item opens
            // no dialog), and enableControls then resets the editors. A non-null value calls back
            // into the Visit methods below through Accept.
            set
            {
                if (value == null)
                {
                    _conditionVariableComboBox.SelectedIndex = -1;
                    enableControls();
                }
                else
                {
                    value.Accept(this);
                }
            }
        }

        #region IConditionVisitor Members

        /// <summary>
        /// Adds the expression if the combo lacks an equal item, then selects it; the selection
        /// fires the variable handler and validateVariableComboBox. Controls are refreshed here
        /// only when an operator is already chosen.
        /// </summary>
        public void VisitLHSExpression(ConditionLHSExpression expression)
        {
            if (!_conditionVariableComboBox.Items.Contains(expression))
            {
                _conditionVariableComboBox.Items.Add(expression);
            }
            _conditionVariableComboBox.SelectedItem = expression;
            // Nullable types are unwrapped first, so int? gets the same operator subset as int.
            _operatorComboBox.Subset = OperatorStrategy.GetStrategy(HGeneric.ConvertNullableToUnderlyingType(expression.Type)).ValidOperatorsAsArray();
            if (_operatorComboBox.SelectedValue != null)
                enableControls();
            fixWidthOfCombos();
        }

        public void VisitOperator(OperatorType operatorType)
        {
            _operatorComboBox.SelectedValue = operatorType;
        }

        public void VisitExpressionType(ExpressionType type)
        {
            _expressionTypeComboBox.SelectedItem = type;
        }

        /// <summary>
        /// Adds the property if absent, selects it and shows the operator's text. A null modifier
        /// leaves whatever text the modifier box already holds.
        /// </summary>
        public void VisitVariableExpression(ResultProperty property, MathOperator op, object modifier)
        {
            if (!_propertyModifierControl.PropertyComboBox.Items.Contains(property))
            {
                _propertyModifierControl.PropertyComboBox.Items.Add(property);
            }
            _propertyModifierControl.PropertyComboBox.SelectedItem = property;
            _propertyModifierControl.OperandComboBox.Text = MathOperatorHelper.ToString(op);
            if (modifier != null)
            {
                _propertyModifierControl.ModifierTextBox.Text = modifier.ToString();
            }
            fixWidthOfCombos();
        }

        public void VisitSingleNumericValue(double value)
        {
            // ToString uses the current culture, and the getter turns commas into dots before
            // parsing with the invariant culture. For example, 2.5 in a comma culture is written
            // "2,5" and read back as 2.5.
            _minNumericUpDown.Text = value.ToString();
        }

        public void VisitDoubleNumericValue(OperatorType operatorType, double minValue, double maxValue)
        {
            // Both bounds round-trip the same way as the single value.
            _minNumericUpDown.Text = minValue.ToString();
            _maxNumericUpDown.Text = maxValue.ToString();
        }

        public void VisitSingleEnum(object value, bool flagsEnum)
        {
            _conditionEnumComboBox.SelectedValue = value;
        }

        public void VisitMultipleEnum(OperatorType operatorType, IList<object> values, bool flagsEnum)
        {
            // The editor's MultipleSelect mode is set separately, by enableValueControls.
            _conditionEnumComboBox.SelectedValues = values;
        }

        public void VisitBool(bool value)
        {
            _boolComboBox.SelectedValue = value;
        }

        public void VisitString(string value)
        {
            _stringTextBox.Text = value;
        }

        public void VisitPercentageOf(OperatorType operatorType, double percentage, IList<object> values)
        {
            // Written with the current culture, which is also the culture the getter parses the
            // percentage with.
            _textAndComboBoxControl.Text = percentage.ToString();
            _textAndComboBoxControl.EnumComboBox.SelectedValues = values;
        }
        #endregion

        private bool isLookUpProperty(PropertyInfo propertyInfo)
        {
            // A property counts as a look-up property when it carries LookUpPropertyAttribute;
            // this decides whether the view-definition button is shown.
            return Attribute.GetCustomAttribute(propertyInfo, typeof(LookUpPropertyAttribute)) != null;
        }

        private bool simulationManagerExists()
        {
            // Goes from the active project to its result configuration to the simulation manager.
            // A missing configuration gives false.
            ResultConfiguration resConfig = ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
            if (resConfig == null)
            {
                return false;
            }
            return resConfig.SimulationManager != null;
        }

        #region event handling

        /// <summary>
        /// Placeholder items open dialogs. The select-variable placeholder opens a single-property
        /// picker. The compose placeholder, or any item whose text is "Unknown Variable", opens the
        /// compose dialog. Cancelling leaves the placeholder selected, and validateVariableComboBox
        /// then returns without change.
        /// </summary>
        private void conditionVariableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_conditionVariableComboBox.SelectedItem is UndefinedProperty || _conditionVariableComboBox.SelectedItem?.ToString() == "Unknown Variable")
            {
                if (_conditionVariableComboBox.SelectedItem.ToString() == Resources.SelectVariable)
                {
                    SelectResultTypesDialog dlg = new SelectResultTypesDialog("");
                    dlg.ResultControl.AlwaysShowUserResults = true;
                    dlg.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                    dlg.ResultControl.Properties = ResultCollection.AllowedProperties.Default;
                    dlg.ResultControl.Types = ResultCollection.AllowedTypes.TreatmentResults;
                    dlg.ResultControl.ResultVariables = _resultVariables;
                    dlg.ResultControl.BuildTree(null, null, null);
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // The chosen property is wrapped in a new expression. addExpression
                        // ignores null and selects an existing equal item instead of adding a
                        // duplicate.
                        addExpression(new ConditionLHSExpression(dlg.ResultControl.GetSelectedResultProperty()));
                    }
                }
                else
                {
                    string containedExpressionText = "";
                    // For example, if an expression at index 2 was selected and the user picks the
                    // compose placeholder at index 1, the dialog opens with that expression's
                    // text.
                    if (_previouslySelectedIndex >= 0 && _previouslySelectedIndex < _conditionVariableComboBox.Items.Count)     // verify that previously selected index is in range.
                    {
                        object selItem = _conditionVariableComboBox.Items[_previouslySelectedIndex];
                        if (selItem is ConditionLHSExpression)
                            containedExpressionText = ((ConditionLHSExpression)selItem).ToString();
                    }

                    var dlg = new ComposeExpressionDialog(containedExpressionText);

                    dlg.ResultControl.AlwaysShowUserResults = true;
                    dlg.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                    dlg.ResultControl.Properties = ResultCollection.AllowedProperties.Default;
                    dlg.ResultControl.Types = ResultCollection.AllowedTypes.TreatmentResults;

                    // Only numeric result properties are offered here, plus the three added data
                    // types.
                    dlg.ResultControl.ResultVariables.IncludedProperties = ResultCollection.AllowedProperties.NumericOnly;
                    dlg.ResultControl.ResultVariables.IncludedTypes = ResultCollection.AllowedTypes.TreatmentResults;
                    dlg.ResultControl.ResultVariables.Populate();
                    dlg.ResultControl.ResultVariables.Add(typeof(StandObjectData), null);
                    dlg.ResultControl.ResultVariables.Add(typeof(TreatmentUnit), null);
                    dlg.ResultControl.ResultVariables.Add(typeof(SiteData), null);
                    dlg.ResultControl.BuildTree(null, null, null);
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        addExpression(dlg.Expression);
                    }
                }
            }

            // addExpression changes the selection, which re-enters this handler for the new item
            // before this call reaches these two lines. The index recorded is therefore the final
            // selection.
            validateVariableComboBox();
            _previouslySelectedIndex = _conditionVariableComboBox.SelectedIndex;
        }

        /// <summary>
        /// For a selected expression of a new type, loads its operator subset and enum lists. Typed
        /// text is parsed and added as an expression. For a changed type or no usable expression,
        /// it updates operator visibility, the view-definition button and the value editors.
        /// </summary>
        private void validateVariableComboBox()
        {
            bool controlledTypeChanged = false;
            bool lookupButtonVisible = false;
            ConditionLHSExpression lhs = null;

            bool customExpressionParsed = false;
            bool aProjectIsSelected = false;
            if (_operatorComboBox.SelectedValue != null)
            {
                OperatorType op = (OperatorType)_operatorComboBox.SelectedValue;
            }

            // Placeholders and "Unknown Variable" leave the controls as they are.
            if (_conditionVariableComboBox.SelectedItem is UndefinedProperty || _conditionVariableComboBox.SelectedItem?.ToString() == "Unknown Variable")
            {
                return;
            }


            if (_conditionVariableComboBox.SelectedItem is ConditionLHSExpression)
            {
                lhs = (ConditionLHSExpression)_conditionVariableComboBox.SelectedItem;
                if (lhs.Type != null)
                {
                    // Work is done only when the type differs from the last one loaded. The
                    // operator selection is cleared only when the valid operator list also
                    // differs, so switching between types with the same list keeps the chosen
                    // operator.
                    if (lhs.Type != _dataTypeLoadedIntoControls)
                    {
                        object[] validOperators = OperatorStrategy.GetStrategy(lhs.Type).ValidOperatorsAsArray();
                        if (!validOperators.SequenceEqual(_operatorComboBox.Subset))
                        {
                            _operatorComboBox.Subset = validOperators;
                            _operatorComboBox.SelectedValue = null;
                        }

                        if (lhs.Type.IsEnum)
                        {
                            _conditionEnumComboBox.EnumType = lhs.Type;
                            if (lhs.Type == typeof(TreatmentType))
                            {
                                // For TreatmentType, only the simulated treatment types are
                                // offered.
                                _conditionEnumComboBox.Subset = TreatmentCollection.SimulatedTreatmentTypes.Cast<object>().ToArray();
                            }
                        }
                        if (lhs.Type == typeof(SpeciesCollection))
                        {
                            // A SpeciesCollection expression uses the percentage editor, listing
                            // species group codes except the unknown one.
                            _textAndComboBoxControl.EnumComboBox.EnumType = typeof(SpeciesGroupCode);
                            _textAndComboBoxControl.EnumComboBox.Subset = SpeciesCollection.KeysWithoutUnknown.Cast<object>().ToList();
                        }
                        if (lhs.ResultProperties.Count > 0)
                        {
                            lookupButtonVisible = isLookUpProperty(lhs.ResultProperties[0].Property) && simulationManagerExists();
                        }
                        aProjectIsSelected = true;
                        _dataTypeLoadedIntoControls = lhs.Type;
                    }
                    else
                    {
                        // For the same type as already loaded, controlledTypeChanged is set true,
                        // and the final refresh block is skipped.
                        controlledTypeChanged = true;
                    }
                }
                else
                {
                    lhs = null;
                    // A null type means the expression cannot be evaluated. lhs is cleared, so the
                    // refresh below hides the operator combo and forgets the loaded type.
                    MessageBox.Show("The expression performs operations on incompatible types.", "Invalid expression", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else if (!String.IsNullOrWhiteSpace(_conditionVariableComboBox.Text))
            {
                // custom Expression string.

                try
                {
                    // Only ScriptException is caught here; other exceptions from parsing propagate
                    // to the caller.
                    lhs = new ConditionLHSExpression(_conditionVariableComboBox.Text, _resultVariables);
                    customExpressionParsed = true;
                    aProjectIsSelected = true;
                }
                catch (ScriptException ex)
                {
                    new ErrorDialog(ex, true).ShowDialog();
                }
            }
            if (customExpressionParsed)
            {
                // Selecting the parsed expression re-enters the selection handler, which takes the
                // selected-item branch and configures the controls. This call therefore stops
                // here.
                addExpression(lhs);
                return;
            }

            if (lhs != null && lhs.ResultProperties.Count > 0)
                lookupButtonVisible = isLookUpProperty(lhs.ResultProperties[0].Property) && simulationManagerExists();



            // Runs for a new type, an invalid expression or empty text. aProjectIsSelected is true
            // only in the new-type branch here, so the operator combo is hidden otherwise.
            if (!controlledTypeChanged)
            {
                if (!aProjectIsSelected)
                    _dataTypeLoadedIntoControls = null;
                _operatorComboBox.Visible = aProjectIsSelected;
                _viewDefinitionButton.Visible = lookupButtonVisible;
                enableControls();
                fixWidthOfCombos();
            }
        }

        /// <summary>
        /// Ignores null and any expression with a property shown as "Unknown Variable". Any item
        /// the expression Equals is selected instead of adding a duplicate; otherwise the
        /// expression is appended and selected, which fires the selection handler.
        /// </summary>
        private void addExpression(ConditionLHSExpression expression)
        {
            if (expression == null)
                return;

            if (expression.ResultProperties.Any(property => property.ToString() == "Unknown Variable"))
            {
                return;
            }

            // Check if the expression already exists, in that case, surrender.
            foreach (object item in _conditionVariableComboBox.Items)
            {
                if (expression.Equals(item))
                {
                    _conditionVariableComboBox.SelectedItem = item;
                    return;
                }
            }

            _conditionVariableComboBox.Items.Add(expression);
            _conditionVariableComboBox.SelectedItem = expression;
        }

        /// <summary>
        /// Also handles the expression-type combo's changes, as wired in loadControls.
        /// </summary>
        private void operatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            enableControls();
        }

        private void expressionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Index 0 acts as a pick entry. It opens a numeric-only property picker, and the chosen
        /// property is added if absent and then selected. Cancelling leaves index 0, which the
        /// getter treats as no property. A null selection returns before the widths are refitted.
        /// </summary>
        private void propertyModifierComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var ui = _propertyModifierControl.PropertyComboBox;
            if (ui.SelectedIndex == 0)
            {
                var dlg = new SelectResultTypesDialog("");
                dlg.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                dlg.ResultControl.Properties = ResultCollection.AllowedProperties.NumericOnly;
                dlg.ResultControl.Types = ResultCollection.AllowedTypes.TreatmentResults;

                dlg.ResultControl.ResultVariables.Populate();
                dlg.ResultControl.ResultVariables.Add(typeof(StandObjectData), null);
                dlg.ResultControl.ResultVariables.Add(typeof(TreatmentUnit), null);
                dlg.ResultControl.BuildTree(null, null, null);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ResultProperty selection = dlg.ResultControl.GetSelectedResultProperty();
                    if (selection == null)
                        return;
                    if (!ui.Items.Contains(selection))
                    {
                        ui.Items.Add(selection);
                    }
                    ui.SelectedItem = selection;
                }
            }
            fixWidthOfCombos();
        }

        private void propertyModifierOperatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MathOperator op = MathOperatorHelper.FromString(_propertyModifierControl.OperandComboBox.SelectedItem.ToString());
            // A modifier is accepted only for a known arithmetic operator; the getter also
            // requires it to parse in that case.
            _propertyModifierControl.ModifierTextBox.Enabled = op != MathOperator.Unknown;
        }

        /// <summary>
        /// Each missing piece returns silently: no real expression, no result properties, a first
        /// property without the look-up attribute, no result configuration, or no simulation
        /// manager. Otherwise the user picks a simulation, filtered by the expression type, and the
        /// look-up dialog shows the first property for it.
        /// </summary>
        private void _viewDefinitionButton_Click(object sender, EventArgs e)
        {
            var expression = _conditionVariableComboBox.SelectedItem as ConditionLHSExpression;
            if ((expression != null) && !(_conditionVariableComboBox.SelectedItem is UndefinedProperty))
            {
                if (expression.ResultProperties.Count == 0)
                {
                    return;
                }
                var property = expression.ResultProperties[0].Property;
                if (!isLookUpProperty(property))
                {
                    return;
                }
                ResultConfiguration resConfig = ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
                if (resConfig == null)
                {
                    return;
                }
                SimulationManager simManager = resConfig.SimulationManager;
                if (simManager == null)
                {
                    return;
                }
                SelectSimulationDialog dlg = new SelectSimulationDialog(simManager, new Type[] { expression.Type });
                if (dlg.ShowDialog(this).Equals(DialogResult.OK))
                {
                    LookUpPropertyDialog lookUpDialog = new LookUpPropertyDialog(dlg.GetSelectedSimulation(), property);
                    lookUpDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Hides, disables and resets to Value when there is no expression, no result properties or
        /// no operator. For example, an int expression with GreaterThan enables the choice, while a
        /// string expression with Equal disables it and forces Value. The type is compared as is,
        /// without unwrapping nullables.
        /// </summary>
        private void updateExpressionTypeCombo()
        {
            ConditionLHSExpression lhs = _conditionVariableComboBox.SelectedItem as ConditionLHSExpression;
            if (lhs == null || lhs.ResultProperties.Count == 0 || _operatorComboBox.SelectedValue == null)
            {
                _expressionTypeComboBox.Visible = false;
                _expressionTypeComboBox.Enabled = false;
                // Setting Value fires the combo's change handler, which reruns enableControls;
                // nothing fires when Value is already selected.
                _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
                return;
            }
            _expressionTypeComboBox.Visible = true;
            var type = lhs.Type;
            if ((type == typeof(int) || type == typeof(double) || type == typeof(SpeciesCollection)) && _operatorsAllowingProperty.Contains((OperatorType)_operatorComboBox.SelectedValue))
            {
                _expressionTypeComboBox.Enabled = true;
            }
            else
            {
                _expressionTypeComboBox.Enabled = false;
                _expressionTypeComboBox.SelectedItem = ExpressionType.Value;

            }
        }

        /// <summary>
        /// The control does not remove itself; clicking the delete image only raises
        /// ControlRemovedByUser for the subscribers to act on.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (ControlRemovedByUser != null)
            {
                ControlRemovedByUser(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Leaving the combo reruns validation, so typed expression text is parsed and added.
        /// Validation is never cancelled here.
        /// </summary>
        private void _conditionVariableComboBox_Validating(object sender, CancelEventArgs e)
        {
            validateVariableComboBox();
        }

        public event EventHandler<EventArgs> ControlRemovedByUser;

        #endregion

        #region Nested type: UndefinedProperty

        /// <summary>
        /// Holder class that indicates that a property is not defined.
        /// </summary>
        private class UndefinedProperty : ResultProperty
        {
            /// <summary>
            /// Text shown for a placeholder item. ToString returns it, which lets the selection
            /// handler compare it with Resources.SelectVariable.
            /// </summary>
            private readonly string _name;

            /// <summary>
            /// Creates a new property.
            /// </summary>
            /// <param name="name">The name.</param>
            public UndefinedProperty(string name)
            {
                _name = name;
            }

            #region Overrides of Object

            public override string ToString()
            {
                return _name;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// components holds toolTip1, because InitializeComponent creates the tooltip with this
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionPropertyControl));
            this._conditionVariableComboBox = new System.Windows.Forms.ComboBox();
            this._maxNumericUpDown = new System.Windows.Forms.TextBox();
            this._minNumericUpDown = new System.Windows.Forms.TextBox();
            this._minMaxSeparatorLabel = new System.Windows.Forms.Label();
            this._stringTextBox = new System.Windows.Forms.TextBox();
            this._viewDefinitionButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._expressionTypeComboBox = new System.Windows.Forms.ComboBox();
            this._propertyModifierControl = new Teldevex.Heureka.BaseLayer.HeurekaForms.PropertyModifierControl();
            this._boolComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.BoolComboBox();
            this._conditionEnumComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._operatorComboBox = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this._textAndComboBoxControl = new Teldevex.Heureka.BaseLayer.HeurekaForms.TextAndComboBoxControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._conditionEnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._operatorComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._textAndComboBoxControl.EnumComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // _conditionVariableComboBox
            // 
            resources.ApplyResources(this._conditionVariableComboBox, "_conditionVariableComboBox");
            this._conditionVariableComboBox.FormattingEnabled = true;
            this._conditionVariableComboBox.Name = "_conditionVariableComboBox";
            this._conditionVariableComboBox.SelectedIndexChanged += new System.EventHandler(this.conditionVariableComboBox_SelectedIndexChanged);
            this._conditionVariableComboBox.Validating += new System.ComponentModel.CancelEventHandler(this._conditionVariableComboBox_Validating);
            // 
            // _maxNumericUpDown
            // 
            resources.ApplyResources(this._maxNumericUpDown, "_maxNumericUpDown");
            this._maxNumericUpDown.Name = "_maxNumericUpDown";
            // 
            // _minNumericUpDown
            // 
            resources.ApplyResources(this._minNumericUpDown, "_minNumericUpDown");
            this._minNumericUpDown.Name = "_minNumericUpDown";
            // 
            // _minMaxSeparatorLabel
            // 
            resources.ApplyResources(this._minMaxSeparatorLabel, "_minMaxSeparatorLabel");
            this._minMaxSeparatorLabel.Name = "_minMaxSeparatorLabel";
            // 
            // _stringTextBox
            // 
            resources.ApplyResources(this._stringTextBox, "_stringTextBox");
            this._stringTextBox.Name = "_stringTextBox";
            // 
            // _viewDefinitionButton
            // 
            resources.ApplyResources(this._viewDefinitionButton, "_viewDefinitionButton");
            this._viewDefinitionButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
            this._viewDefinitionButton.Name = "_viewDefinitionButton";
            this.toolTip1.SetToolTip(this._viewDefinitionButton, resources.GetString("_viewDefinitionButton.ToolTip"));
            this._viewDefinitionButton.UseVisualStyleBackColor = true;
            this._viewDefinitionButton.Click += new System.EventHandler(this._viewDefinitionButton_Click);
            // 
            // _expressionTypeComboBox
            // 
            resources.ApplyResources(this._expressionTypeComboBox, "_expressionTypeComboBox");
            this._expressionTypeComboBox.FormattingEnabled = true;
            this._expressionTypeComboBox.Name = "_expressionTypeComboBox";
            // 
            // _propertyModifierControl
            // 
            resources.ApplyResources(this._propertyModifierControl, "_propertyModifierControl");
            // 
            // _propertyModifierControl.ModifierTextBox
            // 
            this._propertyModifierControl.ModifierTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Anchor")));
            this._propertyModifierControl.ModifierTextBox.Location = ((System.Drawing.Point)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Location")));
            this._propertyModifierControl.ModifierTextBox.Name = "_modifierTextBox";
            this._propertyModifierControl.ModifierTextBox.Size = ((System.Drawing.Size)(resources.GetObject("_propertyModifierControl.ModifierTextBox.Size")));
            this._propertyModifierControl.ModifierTextBox.TabIndex = ((int)(resources.GetObject("_propertyModifierControl.ModifierTextBox.TabIndex")));
            this._propertyModifierControl.Name = "_propertyModifierControl";
            // 
            // _propertyModifierControl.OperandComboBox
            // 
            this._propertyModifierControl.OperandComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_propertyModifierControl.OperandComboBox.Anchor")));
            this._propertyModifierControl.OperandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._propertyModifierControl.OperandComboBox.FormattingEnabled = true;
            this._propertyModifierControl.OperandComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_propertyModifierControl.OperandComboBox.Location")));
            this._propertyModifierControl.OperandComboBox.Name = "_operandComboBox";
            this._propertyModifierControl.OperandComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_propertyModifierControl.OperandComboBox.Size")));
            this._propertyModifierControl.OperandComboBox.TabIndex = ((int)(resources.GetObject("_propertyModifierControl.OperandComboBox.TabIndex")));
            // 
            // _propertyModifierControl.PropertyComboBox
            // 
            this._propertyModifierControl.PropertyComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Anchor")));
            this._propertyModifierControl.PropertyComboBox.DisplayMember = "Name";
            this._propertyModifierControl.PropertyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._propertyModifierControl.PropertyComboBox.FormattingEnabled = true;
            this._propertyModifierControl.PropertyComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Location")));
            this._propertyModifierControl.PropertyComboBox.Name = "_propertyComboBox";
            this._propertyModifierControl.PropertyComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_propertyModifierControl.PropertyComboBox.Size")));
            this._propertyModifierControl.PropertyComboBox.TabIndex = ((int)(resources.GetObject("_propertyModifierControl.PropertyComboBox.TabIndex")));
            // 
            // _boolComboBox
            // 
            resources.ApplyResources(this._boolComboBox, "_boolComboBox");
            this._boolComboBox.Name = "_boolComboBox";
            // 
            // _conditionEnumComboBox
            // 
            resources.ApplyResources(this._conditionEnumComboBox, "_conditionEnumComboBox");
            this._conditionEnumComboBox.EnumType = null;
            this._conditionEnumComboBox.Name = "_conditionEnumComboBox";
            this._conditionEnumComboBox.ResourceManager = null;
            this._conditionEnumComboBox.SelectedIndex = -1;
            this._conditionEnumComboBox.SelectedValue = null;
            this._conditionEnumComboBox.SelectedValues = null;
            this._conditionEnumComboBox.Subset = null;
            // 
            // _operatorComboBox
            // 
            resources.ApplyResources(this._operatorComboBox, "_operatorComboBox");
            this._operatorComboBox.EnumType = null;
            this._operatorComboBox.MultipleSelect = false;
            this._operatorComboBox.Name = "_operatorComboBox";
            this._operatorComboBox.ResourceManager = null;
            this._operatorComboBox.SelectedIndex = -1;
            this._operatorComboBox.SelectedValue = null;
            this._operatorComboBox.SelectedValues = null;
            this._operatorComboBox.Subset = null;
            this._operatorComboBox.SelectedIndexChanged += new System.EventHandler(this.operatorComboBox_SelectedIndexChanged);
            // 
            // _textAndComboBoxControl
            // 
            resources.ApplyResources(this._textAndComboBoxControl, "_textAndComboBoxControl");
            // 
            // _textAndComboBoxControl.EnumComboBox
            // 
            this._textAndComboBoxControl.EnumComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Anchor")));
            this._textAndComboBoxControl.EnumComboBox.EnumType = null;
            this._textAndComboBoxControl.EnumComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Location")));
            this._textAndComboBoxControl.EnumComboBox.Name = "_enumComboBox";
            this._textAndComboBoxControl.EnumComboBox.ResourceManager = null;
            this._textAndComboBoxControl.EnumComboBox.SelectedIndex = -1;
            this._textAndComboBoxControl.EnumComboBox.SelectedValue = null;
            this._textAndComboBoxControl.EnumComboBox.SelectedValues = null;
            this._textAndComboBoxControl.EnumComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.Size")));
            this._textAndComboBoxControl.EnumComboBox.Subset = null;
            this._textAndComboBoxControl.EnumComboBox.TabIndex = ((int)(resources.GetObject("_textAndComboBoxControl.EnumComboBox.TabIndex")));
            this._textAndComboBoxControl.Name = "_textAndComboBoxControl";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.delete2;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // ConditionPropertyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this._textAndComboBoxControl);
            this.Controls.Add(this._propertyModifierControl);
            this.Controls.Add(this._expressionTypeComboBox);
            this.Controls.Add(this._viewDefinitionButton);
            this.Controls.Add(this._stringTextBox);
            this.Controls.Add(this._boolComboBox);
            this.Controls.Add(this._maxNumericUpDown);
            this.Controls.Add(this._minNumericUpDown);
            this.Controls.Add(this._minMaxSeparatorLabel);
            this.Controls.Add(this._conditionEnumComboBox);
            this.Controls.Add(this._conditionVariableComboBox);
            this.Controls.Add(this._operatorComboBox);
            this.Name = "ConditionPropertyControl";
            ((System.ComponentModel.ISupportInitialize)(this._conditionEnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._operatorComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._textAndComboBoxControl.EnumComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private EnumComboBox _conditionEnumComboBox;

        private ComboBox _conditionVariableComboBox;

        private EnumComboBox _operatorComboBox;
        /// <summary>
        /// Plain TextBox despite the name; the getter reads its Text and parses it, and the Visit
        /// methods write it back.
        /// </summary>
        private TextBox _maxNumericUpDown;
        private TextBox _minNumericUpDown;
        private Label _minMaxSeparatorLabel;
        private BoolComboBox _boolComboBox;
        private TextBox _stringTextBox;
        private Button _viewDefinitionButton;
        private ToolTip toolTip1;
        private ComboBox _expressionTypeComboBox;
        private PropertyModifierControl _propertyModifierControl;
        private TextAndComboBoxControl _textAndComboBoxControl;
        private PictureBox pictureBox1;
    }
}
