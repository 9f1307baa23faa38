/*
 * Builds one filter condition from a row of controls and loads an existing condition back into
 * them. The user picks or composes a left-hand expression, and the expression's type selects an
 * operator strategy. That strategy's argument type for the chosen operator decides which single
 * value editor is shown, or the property-modifier editor when the right side is another variable.
 * The ConditionProperty getter reads the visible editor and returns null while the input is
 * incomplete. The setter hands the control to the condition as a visitor, and its Visit callbacks
 * fill the same controls. Selection handlers keep the operator list, the editors and the
 * expression-type combo in step.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Teldevex.Heureka.DomainLayer.Properties;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class ConditionPropertyControl : UserControl, IConditionVisitor
    {

        /// <summary>
        /// Raised when the delete image is clicked. The control does not remove itself, so the
        /// owner must act on this event.
        /// </summary>
        public event EventHandler<EventArgs> ControlRemovedByUser;
        /// <summary>
        /// The result variables used to parse typed expression text into a left-hand expression and
        /// to feed the variable picker dialog.
        /// </summary>
        private readonly ResultCollection _resultVariables;
        /// <summary>
        /// The left-hand type whose operator list and enum setup are loaded at present. Selecting
        /// another expression of the same type skips the reload, so the chosen operator and entered
        /// values are kept.
        /// </summary>
        private Type _dataTypeLoadedIntoControls;
        /// <summary>
        /// For int, double and SpeciesCollection left-hand types, these comparison operators let
        /// the user choose between a fixed value and another variable on the right side.
        /// </summary>
        private readonly ISet<OperatorType> _operatorsAllowingProperty = new HashSet<OperatorType>
        {
            OperatorType.Equal,
            OperatorType.NotEqual,
            OperatorType.GreaterThan,
            OperatorType.GreaterThanOrEqual,
            OperatorType.LessThan,
            OperatorType.LessThanOrEqual
        };
        /// <summary>
        /// For the same numeric left-hand types, these percentage operators force the right side
        /// into Value mode, where the percentage-of editor is read, and lock the expression-type combo.
        /// </summary>
        private readonly ISet<OperatorType> _operatorsRequiringProperty = new HashSet<OperatorType>
        {
            OperatorType.GreaterThanPercentage,
            OperatorType.LessThanPercentage
        };
        /// <summary>
        /// Index of the last selection in the variable combo. It is -1 until a selection is made.
        /// The compose dialog uses it to start from the expression that was selected before the
        /// user picked the compose entry.
        /// </summary>
        private int _previouslySelectedIndex = -1;

        /// <summary>
        /// InitializeComponent must run first because loadControls fills the designer-created
        /// combos. The final call hides every value editor until an expression and an operator are
        /// chosen.
        /// </summary>
        public ConditionPropertyControl(ResultCollection resultVariables)
        {
            _resultVariables = resultVariables;
            InitializeComponent();
            loadControls();
            enableValueControls(null);
        }

        /// <summary>
        /// Index 0 of the variable combo is the select-variable command and index 1 is the
        /// compose-expression command. Real expressions are appended after them.
        /// </summary>
        private void loadControls()
        {
            _conditionVariableComboBox.Items.Clear();
            _conditionVariableComboBox.Items.Add(new UndefinedProperty(Resources.SelectVariable));
            _conditionVariableComboBox.Items.Add(new UndefinedProperty(Resources.ComposeExpression));
            // The handler is detached while index 0 is set, so building the control does not open
            // the variable picker dialog.
            _conditionVariableComboBox.SelectedIndexChanged -= conditionVariableComboBox_SelectedIndexChanged;
            _conditionVariableComboBox.SelectedIndex = 0;
            _conditionVariableComboBox.SelectedIndexChanged += conditionVariableComboBox_SelectedIndexChanged;

            _expressionTypeComboBox.Items.Add(ExpressionType.Value);
            _expressionTypeComboBox.Items.Add(ExpressionType.Variable);
            _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
            // Changing Value or Variable reuses the operator handler, so the value editors and the
            // expression-type combo refresh the same way as after an operator change.
            _expressionTypeComboBox.SelectedIndexChanged += operatorComboBox_SelectedIndexChanged;

            // EnumType and ResourceManager are set between BeginInit and EndInit, so the operator
            // combo gets both settings together.
            _operatorComboBox.BeginInit();
            _operatorComboBox.EnumType = typeof(OperatorType);
            _operatorComboBox.ResourceManager = Resources.ResourceManager;
            _operatorComboBox.EndInit();

            _propertyModifierControl.PropertyComboBox.SelectedIndexChanged += propertyModifierComboBox_SelectedIndexChanged;
            // The modifier box stays disabled until an operand other than Noop is chosen; see the
            // operand handler below.
            _propertyModifierControl.ModifierTextBox.Enabled = false;
            _propertyModifierControl.ModifierTextBox.KeyPress += InputHelper.KeyPress_ensureDecimal;
            _propertyModifierControl.OperandComboBox.SelectedIndexChanged += propertyModifierOperatorComboBox_SelectedIndexChanged;
            fixWidthOfCombos();
        }

        /// <summary>
        /// Called after items are added, so each drop-down is wide enough for its new entries.
        /// </summary>
        private void fixWidthOfCombos()
        {
            ComboBoxWidthHelper.FixWidth(_conditionVariableComboBox);
            ComboBoxWidthHelper.FixWidth(_expressionTypeComboBox);
            ComboBoxWidthHelper.FixWidth(_propertyModifierControl.PropertyComboBox);
        }

        /// <summary>
        /// The argument type is looked up only when a real expression is selected, not a
        /// placeholder. With no operator chosen yet, Equal stands in for the lookup. The
        /// expression-type combo is updated after enableValueControls because that method hides it.
        /// </summary>
        private void enableControls()
        {
            ArgumentType? argumentType = null;
            if ((_conditionVariableComboBox.SelectedItem is ConditionLHSExpression &&
                 !(_conditionVariableComboBox.SelectedItem is UndefinedProperty)))
            {
                Type lhsPropertyType = ((ConditionLHSExpression) _conditionVariableComboBox.SelectedItem).Type;
                var curOperator = _operatorComboBox.SelectedValue == null
                    ? OperatorType.Equal
                    : (OperatorType) _operatorComboBox.SelectedValue;
                argumentType = OperatorStrategy.GetStrategy(lhsPropertyType).ArgumentType(curOperator);
            }
            enableValueControls(argumentType);
            updateExpressionTypeCombo();
        }

        /// <summary>
        /// Every editor is hidden first, so at most one editor group is shown afterwards. A null
        /// argument type or a missing operator leaves them all hidden.
        /// </summary>
        private void enableValueControls(ArgumentType? argumentType)
        {
            _conditionEnumComboBox.Visible = false;
            _expressionTypeComboBox.Visible = false;
            _minMaxSeparatorLabel.Visible = false;
            _minNumericUpDown.Visible = false;
            _maxNumericUpDown.Visible = false;
            _boolComboBox.Visible = false;
            _stringTextBox.Visible = false;
            _textAndComboBoxControl.Visible = false;
            _propertyModifierControl.Visible = false;

            if (argumentType == null || _operatorComboBox.SelectedValue == null)
            {
                return;
            }

            // In Variable mode only the property-modifier editor is shown, whatever the argument
            // type is.
            if (_expressionTypeComboBox.Enabled &&
                _expressionTypeComboBox.SelectedItem.Equals(ExpressionType.Variable))
            {
                _propertyModifierControl.Visible = true;
                return;
            }

            switch (argumentType)
            {
                case ArgumentType.SingleEnum:
                    _conditionEnumComboBox.Visible = true;
                    // MultipleSelect is written only when it has to change, so an existing
                    // selection is not reset without need.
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
                // A range uses both boxes and the separator label, for example a minimum of 10 and
                // a maximum of 20.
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
                default: throw new ApplicationException("Unhandled argument type");
            }
        }

        /// <summary>
        /// Hidden from the designer's property grid. The getter builds a new condition on each
        /// read, and the setter loads one into the controls.
        /// </summary>
        [Browsable(false)]
        public ConditionProperty ConditionProperty
        {
            get
            {
                // Returns null while the variable combo is empty or still shows a placeholder.
                // Callers treat null as "not yet complete".
                if (_conditionVariableComboBox.Text.Length == 0 || _conditionVariableComboBox.SelectedItem is UndefinedProperty)
                {
                    return null;
                }

                if (_operatorComboBox.SelectedValue == null)
                {
                    return null;
                }

                ExpressionType expressionType = (ExpressionType) _expressionTypeComboBox.SelectedItem;
                // Index 0 of the modifier property combo opens the picker dialog, so Variable mode
                // needs a property at an index above 0.
                if (expressionType == ExpressionType.Variable && _propertyModifierControl.PropertyComboBox.SelectedIndex <= 0)
                {
                    return null;
                }

                ConditionLHSExpression leftHandSide = null;
                if (_conditionVariableComboBox.SelectedItem is ConditionLHSExpression expression1)
                {
                    leftHandSide = expression1;
                }
                else
                {
                    // When the combo holds typed text rather than an expression item, the text is
                    // parsed here. A parse failure shows an error dialog and yields null.
                    try
                    {
                        leftHandSide = new ConditionLHSExpression(_conditionVariableComboBox.Text, _resultVariables);
                    }
                    catch (Exception err)
                    {
                        new ErrorDialog(err, true).ShowDialog();
                        return null;
                    }
                }

                OperatorType operatorType = (OperatorType) _operatorComboBox.SelectedValue;

                Type lhsPropertyType = leftHandSide.Type;
                // A null type marks an expression that combines incompatible types; the variable
                // combo's validation reports the same case.
                if (lhsPropertyType == null)
                {
                    return null;
                }

                // The modifier parts are read for every expression type but are only stored on the
                // result in Variable mode.
                ResultProperty trackedResultProperty = (ResultProperty) _propertyModifierControl.PropertyComboBox.SelectedItem;
                MathOperator modifierOperation = MathOperatorHelper.FromString(_propertyModifierControl.OperandComboBox.Text);
                string modText = _propertyModifierControl.ModifierTextBox.Text;
                modText = InputHelper.ReplaceDecimalSeparator(modText);
                Type modifierValueType = null;
                int modifierIntValue;
                float modifierFloatValue = 0;
                // The int parse comes first, so "3" is kept as the int 3. Text that fails the int
                // parse but passes the float parse, such as 2.5, is kept as a float.
                if (int.TryParse(modText, out modifierIntValue))
                {
                    modifierValueType = typeof(int);
                }
                else if (float.TryParse(modText, out modifierFloatValue))
                {
                    modifierValueType = typeof(float);
                }
                else if (expressionType == ExpressionType.Variable && modifierOperation != MathOperator.Unknown)
                {
                    return null;
                }

                // A zero divisor, whether "0" as an int or "0.0" as a float, yields null without a
                // dialog. The user can go on typing without an error popping up.
                if (expressionType == ExpressionType.Variable && modifierOperation == MathOperator.Division)
                {
                    if ((modifierValueType == typeof(int) && modifierIntValue == 0) || (modifierValueType == typeof(float) && modifierFloatValue == 0))
                    {
                        //Control still in "division by zero" state, but is otherwise valid. No error dialog.
                        return null;
                    }
                }

                // Both bounds start at 0. The parse calls below leave 0 when the text cannot be
                // parsed.
                double minNumericValue = 0;
                double maxNumericValue = 0;
                ConditionProperty prop;
                // The same strategy lookup as in enableControls, so the editor that was read
                // matches the editor that was shown.
                ArgumentType? type = OperatorStrategy.GetStrategy(lhsPropertyType).ArgumentType(operatorType);
                switch (type)
                {
                    case ArgumentType.SingleEnum:
                        // No enum value chosen means the condition is incomplete.
                        if (_conditionEnumComboBox.SelectedValue == null)
                        {
                            return null;
                        }
                        prop = new ConditionProperty(leftHandSide, operatorType, _conditionEnumComboBox.SelectedValue);
                        break;
                    case ArgumentType.MultipleEnum:
                        if (_conditionEnumComboBox.SelectedValues == null)
                        {
                            return null;
                        }
                        prop = new ConditionProperty(leftHandSide, operatorType,
                            _conditionEnumComboBox.SelectedValues);
                        break;
                    case ArgumentType.SingleNumeric:
                        // A comma is replaced with a point and the text is parsed with a point as
                        // separator, so "12,5" and "12.5" both give 12.5. A leading sign is accepted, so
                        // "-3" gives -3; spaces and group separators are not.
                        double.TryParse(_minNumericUpDown.Text.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." }, out minNumericValue);
                        prop = new ConditionProperty(leftHandSide, operatorType, minNumericValue);
                        break;
                    case ArgumentType.DoubleNumeric:
                        double.TryParse(_minNumericUpDown.Text.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." }, out minNumericValue);
                        double.TryParse(_maxNumericUpDown.Text.Replace(",", "."), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." }, out maxNumericValue);
                        prop = new ConditionProperty(leftHandSide, operatorType, minNumericValue, maxNumericValue);
                        break;
                    case ArgumentType.Boolean:
                        prop = new ConditionProperty(leftHandSide, operatorType, _boolComboBox.SelectedValue);
                        break;
                    case ArgumentType.String:
                        prop = new ConditionProperty(leftHandSide, operatorType, _stringTextBox.Text);
                        break;
                    case ArgumentType.PercentageOf:
                        // The percentage is taken from the text box and the groups from the
                        // species combo's selected values.
                        if (!double.TryParse(_textAndComboBoxControl.Text, out double percentageValue))
                        {
                            return null;
                        }
                        prop = new ConditionProperty(leftHandSide, operatorType,
                            percentageValue,
                            _textAndComboBoxControl.EnumComboBox.SelectedValues);
                        break;
                    default: throw new ApplicationException("Unhandled argument type");
                }

                // ExpressionType is always stored. The tracked property, operand and modifier are
                // stored only in Variable mode, and the modifier only when its text parsed.
                prop.ExpressionType = expressionType;
                if (expressionType == ExpressionType.Variable)
                {
                    prop.ExpressionProperty = trackedResultProperty;
                    prop.ExpressionOperator = modifierOperation;
                    if (modifierValueType == typeof(int))
                    {
                        prop.ExpressionModifier = modifierIntValue;
                    }
                    else if (modifierValueType == typeof(float))
                    {
                        prop.ExpressionModifier = modifierFloatValue;
                    }
                }

                return prop;
            }
            set
            {
                // Null clears the variable selection and refreshes the editors. A condition
                // instead calls back the Visit methods below, which load its parts into the
                // controls.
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

        /// <summary>
        /// The expression is added only when it is missing, so loading the same condition twice
        /// does not duplicate items. Selecting it fires the variable combo's selection handler. The
        /// operator list comes from the strategy for the expression's type with any nullable
        /// wrapper removed.
        /// </summary>
        public void VisitLHSExpression(ConditionLHSExpression expression)
        {
            if (!_conditionVariableComboBox.Items.Contains(expression))
            {
                _conditionVariableComboBox.Items.Add(expression);
            }
            _conditionVariableComboBox.SelectedItem = expression;
            _operatorComboBox.Subset = OperatorStrategy.GetStrategy(expression.Type.ConvertNullableToUnderlyingType())
                                                        .ValidOperatorsAsArray();
            // Editors are refreshed only when an operator is already chosen, because
            // enableValueControls shows nothing without one.
            if (_operatorComboBox.SelectedValue != null)
            {
                enableControls();
            }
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
        /// A property that is not yet listed is added before it is selected. The operand is written
        /// as its display text and read back through MathOperatorHelper.FromString. A null modifier
        /// leaves the modifier box unchanged.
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

        /// <summary>
        /// The number is written with current-culture formatting. The getter accepts either decimal
        /// separator, so a value like 12,5 reads back as 12.5.
        /// </summary>
        public void VisitSingleNumericValue(double value)
        {
            _minNumericUpDown.Text = value.ToString();
        }

        /// <summary>
        /// Both bounds use the same formatting as the single value and are read back by the
        /// DoubleNumeric branch of the getter.
        /// </summary>
        public void VisitDoubleNumericValue(OperatorType operatorType, double minValue, double maxValue)
        {
            _minNumericUpDown.Text = minValue.ToString();
            _maxNumericUpDown.Text = maxValue.ToString();
        }

        public void VisitSingleEnum(object value, bool flagsEnum)
        {
            _conditionEnumComboBox.SelectedValue = value;
        }

        public void VisitMultipleEnum(OperatorType operatorType, IList<object> values, bool flagsEnum)
        {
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
            _textAndComboBoxControl.Text = percentage.ToString();
            _textAndComboBoxControl.EnumComboBox.SelectedValues = values;
        }

        /// <summary>
        /// True when the property carries LookUpPropertyAttribute. Together with
        /// simulationManagerExists it decides whether the view-definition button is shown.
        /// </summary>
        private bool isLookUpProperty(PropertyInfo propertyInfo)
        {
            return propertyInfo.GetCustomAttribute<Forest.LookUpPropertyAttribute>() != null;
        }

        /// <summary>
        /// Looks up the result configuration of the active project. False when there is no
        /// configuration or it has no simulation manager.
        /// </summary>
        private bool simulationManagerExists()
        {
            var resultConfiguration = ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
            if (resultConfiguration == null)
            {
                return false;
            }
            return resultConfiguration.SimulationManager != null;
        }

        /// <summary>
        /// The two placeholders act as commands. An item whose text is "Unknown Variable" also
        /// lands here and, since it is not the select text, opens the compose dialog.
        /// </summary>
        private void conditionVariableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_conditionVariableComboBox.SelectedItem is UndefinedProperty || _conditionVariableComboBox.SelectedItem?.ToString() == "Unknown Variable")
            {
                // This branch is taken only for the select placeholder, found by comparing its
                // display text with the resource string.
                if (_conditionVariableComboBox.SelectedItem.ToString() == Resources.SelectVariable)
                {
                    using SelectResultTypesDialog form = new SelectResultTypesDialog("");
                    form.ResultControl.AlwaysShowUserResults = true;
                    form.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                    form.ResultControl.Properties = AllowedProperties.Default;
                    form.ResultControl.Types = AllowedTypes.TreatmentResults;
                    form.ResultControl.ResultVariables = _resultVariables;
                    form.ResultControl.BuildTree(null, null, null);
                    // A confirmed choice is wrapped as an expression and selected. Selecting it
                    // fires this handler again for the new item.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        addExpression(new ConditionLHSExpression(form.ResultControl.GetSelectedResultProperty()));
                    }
                }
                else
                {
                    string expressionStr = "";
                    // The bounds check guards against an index that no longer fits the item list.
                    // Only an expression item seeds the dialog; otherwise it starts empty.
                    if (_previouslySelectedIndex >= 0 && _previouslySelectedIndex < _conditionVariableComboBox.Items.Count)
                    {
                        var previouslySelectedItem = _conditionVariableComboBox.Items[_previouslySelectedIndex];
                        if (previouslySelectedItem is ConditionLHSExpression)
                        { 
                        expressionStr = ((ConditionLHSExpression)previouslySelectedItem).ToString();  
                        }
                    }
                    using var form = new ComposeExpressionDialog(expressionStr);
                    form.ResultControl.AlwaysShowUserResults = true;
                    form.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                    form.ResultControl.Properties = AllowedProperties.Default;
                    form.ResultControl.Types = AllowedTypes.TreatmentResults;
                    //This allows only Numeric values in top part of Compose Expression dialog, and sets up result collection for evaluation parts.
                    form.ResultControl.ResultVariables.IncludedProperties = AllowedProperties.NumericOnly;
                    form.ResultControl.ResultVariables.IncludedTypes = AllowedTypes.TreatmentResults;
                    form.ResultControl.ResultVariables.Populate();
                    // These object types are added to the dialog's variables after Populate.
                    form.ResultControl.ResultVariables.Add(typeof(StandObjectData), null);
                    form.ResultControl.ResultVariables.Add(typeof(TreatmentUnit), null);
                    form.ResultControl.ResultVariables.Add(typeof(SiteData), null);
                    form.ResultControl.BuildTree(null, null, null);
                    // On cancel the placeholder stays selected, and the validation below then
                    // returns without changes.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        addExpression(form.Expression);
                    }
                }
            }
            // Runs after any dialog. The index is recorded last, so a later compose can start from
            // this selection.
            validateVariableComboBox();
            _previouslySelectedIndex = _conditionVariableComboBox.SelectedIndex;
        }

        /// <summary>
        /// Sets up the operator list, the enum editors and the view button for the selected or
        /// typed expression. It is also called when the combo loses focus, so typed text gets
        /// parsed.
        /// </summary>
        private void validateVariableComboBox()
        {
            bool visible = false;
            bool visibleViewButton = false;
            ConditionLHSExpression expression = null;
            bool valid = false;

            // Placeholders and the unknown-variable item leave all controls as they are.
            if (_conditionVariableComboBox.SelectedItem is UndefinedProperty || _conditionVariableComboBox.SelectedItem?.ToString() == "Unknown Variable")
            {
                return;
            }

            bool typeAlreadyLoaded = false;
            //regular behavior
            if (_conditionVariableComboBox.SelectedItem is ConditionLHSExpression)
            {
                expression = (ConditionLHSExpression)_conditionVariableComboBox.SelectedItem;
                Type type = expression.Type;
                if (type != null)
                {
                    // The reload happens only when the type changes. For example, two expressions
                    // of type double in a row keep the chosen operator and the value entered.
                    if (type != _dataTypeLoadedIntoControls)
                    {
                        OperatorStrategy strategy = OperatorStrategy.GetStrategy(type);
                        // The operator is cleared only when the new type's operator set differs. A
                        // new type with the same operators keeps the current operator.
                        if (!strategy.ValidOperatorsAsArray().SequenceEqual(_operatorComboBox.Subset))
                        {
                            _operatorComboBox.Subset = strategy.ValidOperatorsAsArray();
                            _operatorComboBox.SelectedValue = null;
                        }
                        if (type.IsEnum)
                        {
                            _conditionEnumComboBox.EnumType = type;
                            // For TreatmentType, only simulated treatment types are offered.
                            if (type == typeof(TreatmentType))
                            {
                                _conditionEnumComboBox.Subset = TreatmentCollection.SimulatedTreatmentTypes.Cast<object>().ToArray();
                            }
                        }
                        // A SpeciesCollection type sets up the percentage editor's group combo
                        // with species group codes, leaving out the unknown key.
                        if (type == typeof(SpeciesCollection))
                        {
                            _textAndComboBoxControl.EnumComboBox.EnumType = typeof(SpeciesGroupCode);
                            _textAndComboBoxControl.EnumComboBox.Subset = SpeciesCollectionBase<double>.KeysWithoutUnknown.Cast<object>().ToList();
                        }
                        if (expression.ResultProperties.Count > 0)
                        {
                            visibleViewButton = isLookUpProperty(expression.ResultProperties[0].Property) && simulationManagerExists();
                        }
                        visible = true;
                        _dataTypeLoadedIntoControls = type;
                    }
                    else
                    {
                        typeAlreadyLoaded = true;
                    }
                }
                else
                {
                    expression = null;
                    // A null type means incompatible operations. The expression is dropped, so the
                    // button logic below does not run for it.
                    MessageBox.Show("The expression performs operations on incompatible types.", "Invalid expression", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (!string.IsNullOrWhiteSpace(_conditionVariableComboBox.Text))
            {
                // Typed text is parsed against the result variables. Only a ScriptException is
                // caught and shown here.
                try
                {
                    expression = new ConditionLHSExpression(_conditionVariableComboBox.Text, _resultVariables);
                    valid = true;
                    visible = true;
                }
                catch (BaseLayer.Script.ScriptException err)
                {
                    new ErrorDialog(err, true).ShowDialog();
                }
            }
            // A parsed expression is added and selected. That fires the selection handler, which
            // validates the new item, so nothing more is done on this pass.
            if (valid)
            {
                addExpression(expression);
                return;
            }
            if (expression != null && expression.ResultProperties.Count > 0)
            {
                visibleViewButton = isLookUpProperty(expression.ResultProperties[0].Property) && simulationManagerExists();
            }

            // When the type was already loaded, the operator visibility, the view button and the
            // editors are left unchanged.
            if (!typeAlreadyLoaded)
            {
                _operatorComboBox.Visible = visible;
                _viewDefinitionButton.Visible = visibleViewButton;
                enableControls();
                fixWidthOfCombos();
            }
        }

        /// <summary>
        /// Ignores null and expressions that reference an unknown variable. An existing item equal
        /// to the expression is selected instead of adding a duplicate. Any change of selection
        /// fires the variable combo's handler.
        /// </summary>
        private void addExpression(ConditionLHSExpression expression)
        {
            if (expression == null)
            {
                return;
            }

            if (expression.ResultProperties.Any(property => property.ToString() == "Unknown Variable"))
            {
                return;
            }

            foreach (var item in _conditionVariableComboBox.Items)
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

        private void operatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            enableControls();
        }

        private void expressionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Index 0 works as a command that opens a numeric-only picker. A chosen property is added
        /// once and selected, and that selection re-enters this handler with an index above 0. On
        /// cancel or a null choice index 0 stays, and the getter treats that as no property.
        /// </summary>
        private void propertyModifierComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var combo = _propertyModifierControl.PropertyComboBox;
            if (combo.SelectedIndex == 0)
            {
                using SelectResultTypesDialog form = new SelectResultTypesDialog("");
                form.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                form.ResultControl.Properties = AllowedProperties.NumericOnly;
                form.ResultControl.Types = AllowedTypes.TreatmentResults;
                form.ResultControl.ResultVariables.Populate();
                form.ResultControl.ResultVariables.Add(typeof(StandObjectData), null);
                form.ResultControl.ResultVariables.Add(typeof(TreatmentUnit), null);
                form.ResultControl.BuildTree(null, null, null);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    ResultProperty resultProperty = form.ResultControl.GetSelectedResultProperty();
                    if (resultProperty == null)
                    {
                        return;
                    }
                    if (!combo.Items.Contains(resultProperty))
                    {
                        combo.Items.Add(resultProperty);
                    }
                    combo.SelectedItem = resultProperty;
                }
            }
            fixWidthOfCombos();
        }

        /// <summary>
        /// The modifier box is enabled only for a real operand. With Noop any modifier text is
        /// ignored, since the getter needs no number in that case.
        /// </summary>
        private void propertyModifierOperatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MathOperator chosenOp = MathOperatorHelper.FromString(_propertyModifierControl.OperandComboBox.SelectedItem.ToString());
            _propertyModifierControl.ModifierTextBox.Enabled = (chosenOp != MathOperator.Unknown);
        }

        /// <summary>
        /// Repeats the checks used to show the button, because the selection or the project state
        /// may have changed. It then asks for a simulation that matches the expression type and
        /// shows the look-up definition of the first property for that simulation.
        /// </summary>
        private void _viewDefinitionButton_Click(object sender, EventArgs e)
        {
            if (!(_conditionVariableComboBox.SelectedItem is ConditionLHSExpression) || _conditionVariableComboBox.SelectedItem is UndefinedProperty)
            {
                return;
            }
            ConditionLHSExpression expression = (ConditionLHSExpression)_conditionVariableComboBox.SelectedItem;
            if (expression.ResultProperties.Count == 0)
            {
                return;
            }
            if (!isLookUpProperty(expression.ResultProperties[0].Property))
            {
                return;
            }
            var resultConfiguration = ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
            if (resultConfiguration == null)
            {
                return;
            }
            SimulationManager simulationManager = resultConfiguration.SimulationManager;
            if (simulationManager == null)
            {
                return;
            }

            using SelectSimulationDialog selectSimulationDialog = new SelectSimulationDialog(simulationManager, new Type[] { expression.Type });
            if (!selectSimulationDialog.ShowDialog(this).Equals(DialogResult.OK))
            {
                return;
            }
            using LookUpPropertyDialog lookUpPropertyDialog = new LookUpPropertyDialog(selectSimulationDialog.GetSelectedSimulation(), expression.ResultProperties[0].Property);
            lookUpPropertyDialog.ShowDialog();
        }

        /// <summary>
        /// Without an expression, a result property or an operator, the combo is hidden, disabled
        /// and reset to Value. Only int, double and SpeciesCollection types can ever compare
        /// against another variable.
        /// </summary>
        private void updateExpressionTypeCombo()
        {
            ConditionLHSExpression expression = _conditionVariableComboBox.SelectedItem as ConditionLHSExpression;
            if (expression == null || expression.ResultProperties.Count == 0 || _operatorComboBox.SelectedValue == null)
            {
                _expressionTypeComboBox.Visible = false;
                _expressionTypeComboBox.Enabled = false;
                _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
                return;
            }
            _expressionTypeComboBox.Visible = true;

            Type type = expression.Type;
            if (type == typeof(int) || type == typeof(double) || type == typeof(SpeciesCollection))
            {
                OperatorType op = (OperatorType)_operatorComboBox.SelectedValue;
                if (_operatorsRequiringProperty.Contains(op))
                {
                    _expressionTypeComboBox.Enabled = false;
                    // Percentage operators lock the combo to Value: their right side is the
                    // percentage-of editor, which only Value mode reads.
                    _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
                }
                else if (_operatorsAllowingProperty.Contains(op))
                {
                    _expressionTypeComboBox.Enabled = true;
                }
                else
                {
                    // Operators in neither set, and all other types below, lock the combo to
                    // Value.
                    _expressionTypeComboBox.Enabled = false;
                    _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
                }
            }
            else
            {
                _expressionTypeComboBox.Enabled = false;
                _expressionTypeComboBox.SelectedItem = ExpressionType.Value;
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            ControlRemovedByUser?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks typed text when focus leaves the combo. The event is never cancelled, so focus
        /// always moves on.
        /// </summary>
        private void _conditionVariableComboBox_Validating(object sender, CancelEventArgs e)
        {
           validateVariableComboBox();
        }

        /// <summary>
        /// A placeholder entry whose display text is the given name. Because it is a
        /// ResultProperty, it passes the ConditionLHSExpression type checks, which is why the code
        /// excludes UndefinedProperty explicitly in those places.
        /// </summary>
        private class UndefinedProperty : ResultProperty
        {
            private readonly string _name;

            public UndefinedProperty(string name)
            {
                _name = name;
            }

            public override string ToString()
            {
                return _name;
            }
        }

        private void _textAndComboBoxControl_Load(object sender, EventArgs e)
        {
        }
    }
}
