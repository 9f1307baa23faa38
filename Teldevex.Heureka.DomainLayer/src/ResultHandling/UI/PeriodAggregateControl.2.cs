/*
 * Edits one period aggregate: its kind, result variable, optional weight variable, conditions,
 * alias, decimal count and productive-area flag. The PeriodAggregate setter pushes an aggregate
 * into the controls through loadAggregate. The getter builds a new aggregate from the controls
 * through getAggregate, and returns null with ErrorText filled when input is incomplete. Handlers
 * show, hide or enable the variable and weight inputs to match the chosen kind, and a change of
 * result variable resets the decimal count. Loading and the variable handler share
 * _previousVariable, so only a real change of selection resets the decimals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class PeriodAggregateControl : UserControl
    {
        /// <summary>
        /// The area combo offers only this entry; the AreaType getter returns it whatever the combo
        /// shows.
        /// </summary>
        static object[] _areaTypes = new object[] { AreaType.RepresentativeArea };
        /// <summary>
        /// These are the only kinds the aggregate combo offers, and the first one (Sum) is the
        /// default.
        /// </summary>
        private static object[] _aggregateTypes = new object[] { AggregateType.Sum, AggregateType.AvgOverSubset, AggregateType.AreaSum };
        private string _errorText = string.Empty;
        /// <summary>
        /// Last result variable seen. It is compared against the current selection so the decimal
        /// count is reset only when the variable actually changes.
        /// </summary>
        private ResultProperty _previousVariable;
        public PeriodAggregateControl()
        {
            InitializeComponent();
            loadControls();
            // Passing null takes the reset branch of loadAggregate: no variable, the first area
            // and aggregate type, and the weight checkbox unchecked.
            loadAggregate(null);
        }

        /// <summary>
        /// Read only in the Load handler, so it must be set before the control loads to affect the
        /// alias panel.
        /// </summary>
        [Category("Heureka"), Description("True if control for defining alias is to be shown, else false."), DefaultValue(false)]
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
            // Default selections are made after EndInit, using the first entry of each subset.
            _areaComboBox.SelectedValue = _areaTypes[0];
            _aggregateComboBox.SelectedValue = _aggregateTypes[0];
            _selectVariableControl.VariableSelectionChanged += aggregateComboBox_VariableValueChanged;
            loadWeightPropertyComboBox();
        }

        private void loadWeightPropertyComboBox()
        {
            // Weight candidates are keyed by declaring type: VolumeCut on TreatmentData and Volume
            // on ForestData.
            var props = new Dictionary<Type, List<PropertyInfo>>();
            var treatmentDataType = typeof(TreatmentData);
            var forestDataType = typeof(ForestData);
            var treatmentProperties = new List<PropertyInfo>()
                                      {
                                          treatmentDataType.GetProperty("VolumeCut")
                                      };
            var forestProperties = new List<PropertyInfo>()
                                      {
                                          forestDataType.GetProperty("Volume"),
                                      };
            props.Add(treatmentDataType, treatmentProperties);
            props.Add(forestDataType, forestProperties);
            _selectWeightVariableControl.DisplayedProperties = props;
        }

        private AggregateType Aggregate
        {
            get
            {
                // Undefined when nothing is selected, which matches none of the branches in
                // getAggregate or the visibility handler.
                return _aggregateComboBox.SelectedValue == null ? AggregateType.Undefined : (AggregateType)_aggregateComboBox.SelectedValue;
            }
            set
            {
                _aggregateComboBox.SelectedValue = value;
            }
        }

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
            get
            {
                return _selectVariableControl.Variable;
            }
            set
            {
                _selectVariableControl.Variable = value;
            }
        }

        /// <summary>
        /// Null or an aggregate whose ToString is empty resets only the variable, area, kind and
        /// weight checkbox. Alias, decimals, conditions and the productive-area flag keep their
        /// current values.
        /// </summary>
        private void loadAggregate(PeriodAggregate periodAggregate)
        {
            if (periodAggregate == null || periodAggregate.ToString() == "")
            {
                _selectVariableControl.Variable = null;
                _areaComboBox.SelectedValue = _areaTypes[0];
                _aggregateComboBox.SelectedValue = _aggregateTypes[0];
                _weightVariableCheckBox.Checked = false;
                return;
            }
            Aggregate = periodAggregate.AggregateType;
            _aliasTextBox.Text = periodAggregate.UserDefinedColumnAlias;
            // NumericUpDown throws if this lies outside its Minimum..Maximum range (Maximum is 12
            // in the designer).
            _numberOfDecimalsBox.Value = periodAggregate.DecimalCount;

            if (periodAggregate is SimplePeriodAggregate)
            {
                // A simple aggregate loads conditions only if it also implements
                // IConditionalPeriodAggregate; otherwise the previous conditions stay.
                if (periodAggregate is IConditionalPeriodAggregate)
                {
                    var aggregate = (IConditionalPeriodAggregate)periodAggregate;
                    _conditionPropertyContainerControl.ConditionProperties = aggregate.ConditionProperties;
                }
                var sp = (SimplePeriodAggregate)periodAggregate;
                // Set before Variable so that, if the assignment raises VariableSelectionChanged,
                // the handler sees no change and does not overwrite the DecimalCount loaded above.
                _previousVariable = sp.ResultProperty;
                Variable = sp.ResultProperty;
                _weightVariableCheckBox.Checked = sp.AvgWeightProperty != null;
                _selectWeightVariableControl.Variable = sp.AvgWeightProperty;
            }
            else if (periodAggregate is AreaPeriodAggregate)
            {
                var aggregate = (IConditionalPeriodAggregate)periodAggregate;
                _conditionPropertyContainerControl.ConditionProperties = aggregate.ConditionProperties;
            }
            else
            {
                // Any aggregate that is neither simple nor area-based is rejected, leaving the
                // controls partly updated.
                throw new ArgumentException("Invalid type of period aggregate");
            }
            _onlyProductiveAreaCheckBox.Checked = periodAggregate.IncludeOnlyProductiveArea;
        }

        public string ErrorText
        {
            get { return _errorText; }
        }

        public PeriodAggregate PeriodAggregate
        {
            get
            {
                return getAggregate();
            }
            set
            {
                loadAggregate(value);
            }
        }

        /// <summary>
        /// Returns null and sets ErrorText when input is incomplete. ErrorText is cleared at the
        /// start of each call.
        /// </summary>
        private PeriodAggregate getAggregate()
        {
            AggregateType aggregateType = Aggregate;
            _errorText = string.Empty;
            if (!verifyConditionsComplete())
            {
                _errorText = "One or more conditions are incomplete.";
                return null;
            }
            if (aggregateType == AggregateType.AreaSum)
            {
                // AreaSum is checked before the variable, so it needs no result variable; its
                // alias goes through the constructor.
                return new AreaPeriodAggregate(AreaType, _conditionPropertyContainerControl.ConditionProperties, _aliasTextBox.Text) { IncludeOnlyProductiveArea = _onlyProductiveAreaCheckBox.Checked, DecimalCount = (int)_numberOfDecimalsBox.Value };
            }
            ResultProperty variable = _selectVariableControl.Variable;
            _errorText = string.Empty;
            if (variable == null || variable is UndefinedProperty)
            {
                _errorText = "No result variable selected.";
                return null;
            }
            // Example: AvgOverSubset with the weight box checked and no weight chosen returns null
            // with "No weight variable selected.". If the box is unchecked, the weight is null
            // even when the disabled selector still holds a variable.
            if (aggregateType == AggregateType.AvgOverSubset || aggregateType == AggregateType.AvgOverAll)
            {
                if (_weightVariableCheckBox.Checked && _selectWeightVariableControl.Variable == null)
                {
                    _errorText = "No weight variable selected.";
                    return null;
                }
                ResultProperty weightVariable = _weightVariableCheckBox.Checked ? _selectWeightVariableControl.Variable : null;
                return new ConditionalPeriodAggregate(variable, aggregateType, AreaType, _conditionPropertyContainerControl.ConditionProperties, weightVariable, _aliasTextBox.Text) { IncludeOnlyProductiveArea = _onlyProductiveAreaCheckBox.Checked, DecimalCount = (int)_numberOfDecimalsBox.Value };
            }
            return new ConditionalPeriodAggregate(variable, aggregateType, AreaType, _conditionPropertyContainerControl.ConditionProperties) { UserDefinedColumnAlias = _aliasTextBox.Text, IncludeOnlyProductiveArea = _onlyProductiveAreaCheckBox.Checked, DecimalCount = (int)_numberOfDecimalsBox.Value };
        }

        private bool verifyConditionsComplete()
        {
            // A null list counts as incomplete. An empty outer list passes because All is true on
            // an empty sequence; any null entry in an inner list fails.
            IList<IList<ConditionProperty>> conditions = _conditionPropertyContainerControl.ConditionProperties;
            if (conditions == null)
            {
                return false;
            }
            return conditions.All(vlist => vlist.All(conditionProperty => conditionProperty != null));
        }

        /// <summary>
        /// The early return is taken when the selection equals the last one seen, or when the
        /// selection is cleared.
        /// </summary>
        private void aggregateComboBox_VariableValueChanged(object sender, EventArgs e)
        {
            if (object.Equals(_previousVariable, _selectVariableControl.Variable))
            {
                return;
            }
            _previousVariable = _selectVariableControl.Variable;
            if (_previousVariable == null)
            {
                return;
            }
            var propertyInfo = _selectVariableControl.Variable.Property;
            // Uses the NumberOfDecimalsAttribute on the selected property, or 2 when the attribute
            // is absent.
            _numberOfDecimalsBox.Value = NumberOfDecimalsAttribute.Get(propertyInfo)?.NumberOfDecimals ?? 2;
        }

        private void aggregateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // AreaSum needs no result variable, and the weight inputs apply only to the two
            // average kinds.
            _selectVariableControl.Visible = Aggregate != AggregateType.AreaSum;
            _weightVariablePanel.Visible = Aggregate == AggregateType.AvgOverSubset || Aggregate == AggregateType.AvgOverAll;
        }

        private void _weightVariableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _selectWeightVariableControl.Enabled = _weightVariableCheckBox.Checked;
        }

        private void PeriodAggregateControl_Load(object sender, EventArgs e)
        {
            _aliasPanel.Visible = ShowUserAlias;
            // The getter runs getAggregate, which also resets ErrorText. If input is complete, the
            // flag comes back as the checkbox's own state and nothing changes; if it returns null
            // (for example no variable yet), the box becomes checked.
            _onlyProductiveAreaCheckBox.Checked = PeriodAggregate?.IncludeOnlyProductiveArea ?? true;
        }

        /// <summary>
        /// getAggregate treats an instance of this type as no selection. ToString returns the name
        /// given to the constructor.
        /// </summary>
        private class UndefinedProperty : ResultProperty
        {
            public UndefinedProperty(string name)
            {
                _name = name;
            }

            public override string ToString()
            {
                return _name;
            }

            private string _name;
        }
    }
}
