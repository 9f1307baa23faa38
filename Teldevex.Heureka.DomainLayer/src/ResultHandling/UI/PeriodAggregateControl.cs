/*
 * Edits one period aggregate: loadAggregate copies an existing aggregate into the child controls,
 * and getAggregate validates those controls and builds a new aggregate from them. Both run through
 * the public PeriodAggregate property, so every read rebuilds and revalidates the object instead
 * of returning a stored one. The aggregate-type combo box decides which inputs matter: area sums
 * ignore the result variable, and only averages use the weight picker. A failed read returns null
 * and leaves the reason in ErrorText. The alias panel's visibility and the productive-area default
 * are set only when the control first loads.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class PeriodAggregateControl : UserControl
    {
        /// <summary>
        /// Only the representative area is offered, so the area combo box has a single choice.
        /// </summary>
        private static readonly object[] _areaTypes = new object[] {
            AreaType.RepresentativeArea
        };
        /// <summary>
        /// The aggregate types the user can pick; the first, Sum, is the default after a reset.
        /// </summary>
        private static readonly object[] _aggregateTypes = new object[] {
            AggregateType.Sum,
            AggregateType.AvgOverSubset
            , AggregateType.AreaSum
        };

        public PeriodAggregateControl()
        {
            // Must run first, since loadControls and loadAggregate use the child controls it
            // creates.
            InitializeComponent();
            loadControls();
            loadAggregate(null);
        }

        /// <summary>
        /// Read only in the Load handler, so it has to be set before the control is first shown.
        /// </summary>
        [Category("Heureka")]
        [Description("True if control for defining alias is to be shown, else false.")]
        [DefaultValue(false)]
        public bool ShowUserAlias { get; set; }

        private void loadControls()
        {
            var resourceManager = Resources.ResourceManager;

            _areaComboBox.BeginInit();
            _areaComboBox.EnumType = typeof(AreaType);
            _areaComboBox.ResourceManager = resourceManager;
            _areaComboBox.Subset = _areaTypes;
            _areaComboBox.EndInit();

            _aggregateComboBox.BeginInit();
            _aggregateComboBox.EnumType = typeof(AggregateType);
            _aggregateComboBox.ResourceManager = resourceManager;
            _aggregateComboBox.Subset = _aggregateTypes;
            _aggregateComboBox.EndInit();

            // Default selections are assigned only after both combo boxes have their enum type and
            // subset.
            _areaComboBox.SelectedValue = _areaTypes[0];
            _aggregateComboBox.SelectedValue = _aggregateTypes[0];

            // When the result variable changes, the decimals box can be updated to match it.
            _selectVariableControl.VariableSelectionChanged += aggregateComboBox_VariableValueChanged;

            loadWeightPropertyComboBox();

        }

        /// <summary>
        /// Offers exactly two weight candidates, keyed by declaring type: VolumeCut from
        /// TreatmentData and Volume from ForestData.
        /// </summary>
        private void loadWeightPropertyComboBox()
        {
            Dictionary<Type, List<PropertyInfo>> variables = [];

            var treatmentDataType = typeof(TreatmentData);
            var forestDataType = typeof(ForestData);

            var treatmentDataProperties = new List<PropertyInfo>();
            treatmentDataProperties.Add(treatmentDataType.GetProperty(nameof(TreatmentData.VolumeCut)));

            var forestDataProperties = new List<PropertyInfo>();
            forestDataProperties.Add(forestDataType.GetProperty(nameof(ForestData.Volume)));

            variables.Add(treatmentDataType, treatmentDataProperties);
            variables.Add(forestDataType, forestDataProperties);

            _selectWeightVariableControl.DisplayedProperties = variables;
        }

        private AggregateType Aggregate
        {
            get
            {
                // With no selection, Undefined is returned rather than casting null.
                if (_aggregateComboBox.SelectedValue == null)
                {
                    return AggregateType.Undefined;
                }

                return (AggregateType)_aggregateComboBox.SelectedValue;
            }
            set
            {
                _aggregateComboBox.SelectedValue = value;
            }
        }

        /// <summary>
        /// The getter returns RepresentativeArea whatever the combo box shows; the setter only
        /// changes what the combo box displays.
        /// </summary>
        private AreaType AreaType
        {
            get
            {
                return AreaType.RepresentativeArea;
            }
            set
            {
                _areaComboBox.SelectedValue = value;
            }
        }

        private ResultProperty Variable
        {
            get { return _selectVariableControl.Variable; }
            set { _selectVariableControl.Variable = value; }
        }

        private void loadAggregate(PeriodAggregate periodAggregate)
        {
            // A null aggregate, or one whose text is empty, resets the variable, area, aggregate
            // type and weight checkbox to their defaults.
            if (periodAggregate == null || periodAggregate.ToString() == "")
            {
                _selectVariableControl.Variable = null;
                _areaComboBox.SelectedValue = _areaTypes[0];
                _aggregateComboBox.SelectedValue = _aggregateTypes[0];
                _weightVariableCheckBox.Checked = false;
            }
            else
            {
                Aggregate = periodAggregate.AggregateType;
                _aliasTextBox.Text = periodAggregate.UserDefinedColumnAlias;
                // NumericUpDown throws if the value is outside 0 to 12, the range set in the
                // designer.
                _numberOfDecimalsBox.Value = periodAggregate.DecimalCount;

                // Conditional simple aggregates also bring their condition lists; the weight
                // checkbox is ticked exactly when a weight property exists.
                if (periodAggregate is SimplePeriodAggregate)
                {
                    if (periodAggregate is IConditionalPeriodAggregate)
                    {
                        IConditionalPeriodAggregate cPeriodAggregate = (IConditionalPeriodAggregate)periodAggregate;
                        _conditionPropertyContainerControl.ConditionProperties = cPeriodAggregate.ConditionProperties;
                    }
                    SimplePeriodAggregate simplePeriodAggregate = (SimplePeriodAggregate)periodAggregate;
                    _lastVariable = simplePeriodAggregate.ResultProperty;
                    Variable = simplePeriodAggregate.ResultProperty;

                    _weightVariableCheckBox.Checked = (simplePeriodAggregate.AvgWeightProperty != null);
                    _selectWeightVariableControl.Variable = simplePeriodAggregate.AvgWeightProperty;
                }
                else if (periodAggregate is AreaPeriodAggregate)
                {
                    // An area aggregate is cast straight to IConditionalPeriodAggregate, so it
                    // must implement that interface.
                    IConditionalPeriodAggregate cPeriodAggregate = (IConditionalPeriodAggregate)periodAggregate;
                    _conditionPropertyContainerControl.ConditionProperties = cPeriodAggregate.ConditionProperties;

                }
                else
                {
                    // Only simple and area aggregates can be shown; any other subtype fails here,
                    // before the productive-area flag is set.
                    throw new ArgumentException("Invalid type of period aggregate");
                }
                _onlyProductiveAreaCheckBox.Checked = periodAggregate.IncludeOnlyProductiveArea;
            }
        }

        private string _errorText = string.Empty;

        private ResultProperty _lastVariable;

        /// <summary>
        /// Holds the reason for the last null returned by the PeriodAggregate getter.
        /// </summary>
        public string ErrorText
        {
            get { return _errorText; }
        }

        /// <summary>
        /// Each get validates and constructs a new aggregate, and can change ErrorText as a side
        /// effect.
        /// </summary>
        public PeriodAggregate PeriodAggregate
        {
            get { return getAggregate(); }
            set { loadAggregate(value); }
        }

        private PeriodAggregate getAggregate()
        {
            var aggregateType = Aggregate;
            _errorText = string.Empty;

            // Conditions are checked first, so incomplete conditions are reported even for an area
            // sum.
            if (!verifyConditionsComplete())
            {
                _errorText = "One or more conditions are incomplete.";
                return null;
            }

            // An area sum needs no result variable and returns before the variable check.
            if (aggregateType == AggregateType.AreaSum)
            {
                return new AreaPeriodAggregate(
                    AreaType,
                    _conditionPropertyContainerControl.ConditionProperties,
                    _aliasTextBox.Text)
                {
                    IncludeOnlyProductiveArea = _onlyProductiveAreaCheckBox.Checked,
                    DecimalCount = (int)_numberOfDecimalsBox.Value

                };
            }

            var resultProperty = _selectVariableControl.Variable;
            // An UndefinedProperty counts as no selection.
            if (resultProperty == null || resultProperty is UndefinedProperty)
            {
                _errorText = "No result variable selected.";
                return null;
            }

            if (aggregateType == AggregateType.AvgOverSubset || aggregateType == AggregateType.AvgOverAll)
            {
                // Ticking the weight checkbox makes a weight variable mandatory; unticked, the
                // average is built with a null weight.
                if (_weightVariableCheckBox.Checked && _selectWeightVariableControl.Variable == null)
                {
                    _errorText = "No weight variable selected.";
                    return null;
                }

                var avgVariable = _weightVariableCheckBox.Checked ? _selectWeightVariableControl.Variable : null;

                return new ConditionalPeriodAggregate(
                    resultProperty,
                    aggregateType,
                    AreaType,
                    _conditionPropertyContainerControl.ConditionProperties,
                    avgVariable,
                    _aliasTextBox.Text)
                {
                    IncludeOnlyProductiveArea = _onlyProductiveAreaCheckBox.Checked,
                    DecimalCount = (int)_numberOfDecimalsBox.Value
                };
            }

            // Sum takes this path; it sets the alias and productive-area flag through the object
            // initializer.
            return new ConditionalPeriodAggregate(
                resultProperty,
                aggregateType,
                AreaType,
                _conditionPropertyContainerControl.ConditionProperties)
            {
                UserDefinedColumnAlias = _aliasTextBox.Text,
                IncludeOnlyProductiveArea = _onlyProductiveAreaCheckBox.Checked,
                DecimalCount = (int)_numberOfDecimalsBox.Value
            };
        }

        /// <summary>
        /// True only when every condition slot in every inner list is filled. Example: lists [[a,
        /// b], [c]] pass; [[a, null]] fails; an empty outer list passes, since All on an empty
        /// sequence is true; a null container fails.
        /// </summary>
        private bool verifyConditionsComplete()
        {
            var conditionProperties = _conditionPropertyContainerControl.ConditionProperties;

            if (conditionProperties == null)
                return false;

            return conditionProperties.All(vlist => vlist.All(conditionProperty => conditionProperty != null));
        }

        private void aggregateComboBox_VariableValueChanged(object sender, EventArgs e)
        {
            if (Equals(_lastVariable, _selectVariableControl.Variable))
            {
                return;
            }
            _lastVariable = _selectVariableControl.Variable;
            if (_lastVariable == null)
            {
                return;
            }

            var property = _selectVariableControl.Variable.Property;

            // Uses the decimal count from the property's NumberOfDecimalsAttribute, or 2 when it
            // has none.
            _numberOfDecimalsBox.Value = NumberOfDecimalsAttribute.Get(property)?.NumberOfDecimals ?? 2;
        }

        /// <summary>
        /// A ResultProperty that only carries a display name, returned by ToString.
        /// </summary>
        class UndefinedProperty : ResultProperty
        {
            string _name;

            public UndefinedProperty(string name)
            {
                _name = name;
            }

            public override string ToString()
            {
                return _name;
            }
        }

        /// <summary>
        /// Area sums hide the variable picker; the weight panel shows only for the average types.
        /// </summary>
        private void aggregateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _selectVariableControl.Visible = Aggregate != AggregateType.AreaSum;
            _weightVariablePanel.Visible = Aggregate == AggregateType.AvgOverSubset || Aggregate == AggregateType.AvgOverAll;
        }

        private void _weightVariableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The weight picker is usable only while its checkbox is ticked.
            _selectWeightVariableControl.Enabled = _weightVariableCheckBox.Checked;
        }

        private void PeriodAggregateControl_Load(object sender, EventArgs e)
        {
            //hides the text box for alias

            _aliasPanel.Visible = ShowUserAlias;
            // Reading PeriodAggregate runs getAggregate, so this can set ErrorText; when no
            // aggregate can be built, the checkbox defaults to ticked.
            _onlyProductiveAreaCheckBox.Checked = PeriodAggregate?.IncludeOnlyProductiveArea ?? true;

        }
    }
}
