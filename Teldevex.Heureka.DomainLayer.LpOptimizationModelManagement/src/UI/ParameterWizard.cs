/*
 * Builds one new parameter for a model through a multi-page wizard and hands it back through
 * GetParameter. The constructor finds the model's four special sets, then starts a WizardHelper in
 * ParameterTypeState, the first page state. That state either finishes at once for an area or
 * single-value parameter, or on Next creates a HeurekaParameter or FormulaParameter and moves to
 * ResultPropertyState or FormulaState. All states read and write the form's single _parameter
 * field through their Parameter property. When the helper raises Finished the form's DialogResult
 * becomes OK, and a Cancel click sets it to Cancel.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI {
    public partial class ParameterWizard: HeurekaForm {
        private Model _model;
        /// <summary>
        /// Stays null until a state creates the parameter in DoNext or DoFinish; the states share
        /// it through ParameterWizardStateBase.Parameter.
        /// </summary>
        private ParameterBase _parameter;
        private WizardHelper _wizardHelper;
        /// <summary>
        /// Each set is looked up by SpecialName and may be null when Find returns null;
        /// initControls disables the radio buttons whose parameters need the missing sets.
        /// </summary>
        private DatabaseSet _alternativeSet;
        private DatabaseSet _treatmentUnitSet;
        private DatabaseSet _periodSet;
        private DatabaseSet _rowNoSet;
        /// <summary>
        /// The default name put in the name box; ResultPropertyState.DoFinish compares against it
        /// to tell whether the user kept the default before replacing it with a suggested one.
        /// </summary>
        string _generatedParameterName;

        public ParameterWizard(Model activeModel) {
            if (activeModel == null) {
                throw new ArgumentNullException("activeModel");
            }
            // The helper needs wizardControl1, so InitializeComponent must run first. The sets
            // must be found before initControls, which reads them. initControls also sets the name
            // box text after ParameterTypeState has subscribed to TextChanged, so the first
            // Next/Finish refresh happens with a name in place.
            InitializeComponent();
            _model = activeModel;
            _wizardHelper = new WizardHelper(wizardControl1);
            _wizardHelper.State = new ParameterTypeState(this);
            _wizardHelper.Finished += new EventHandler(_wizardHelper_Finished);
            _alternativeSet = (DatabaseSet)_model.Sets.Find("SpecialName", "Alternatives");
            _treatmentUnitSet = (DatabaseSet)_model.Sets.Find("SpecialName", "TreatmentUnits");
            _periodSet = (DatabaseSet)_model.Sets.Find("SpecialName", "Periods");
            _rowNoSet = (DatabaseSet)_model.Sets.Find("SpecialName", "Rows");
            initControls();
        }
        /// <summary>
        /// Returns null if no state has created a parameter yet. A parameter created by DoNext
        /// stays here even if the user cancels afterwards, so callers should check DialogResult
        /// first.
        /// </summary>
        public ParameterBase GetParameter() {
            return _parameter;
        }
        private void initControls() {
            // The enum type, resource manager and four-value subset are applied between BeginInit
            // and EndInit; the initial Forest selection is made only after EndInit, once the
            // subset is in place.
            areaTypeEnumComboBox.BeginInit();
            areaTypeEnumComboBox.MultipleSelect = false;
            areaTypeEnumComboBox.EnumType = typeof(AreaType);
            
            areaTypeEnumComboBox.ResourceManager = DomainLayerResources.ResourceManager;
            areaTypeEnumComboBox.Subset = new AreaType[] { AreaType.Forest, AreaType.Productive, AreaType.Unproductive, AreaType.Limited };
            areaTypeEnumComboBox.EndInit();
            areaTypeEnumComboBox.SelectedValue = AreaType.Forest;
            // Fills the result tree: the populated variables plus SiteData, TreatmentUnit,
            // StandObjectData and the simulation's PeriodMidPoint. It also overrides the
            // designer's TreatmentUnit Properties value with StandObject before BuildTree runs.
            resultControl1.ResultVariables.Populate();
            resultControl1.ResultVariables.Add(typeof(SiteData), null);
            resultControl1.Properties = Forest.ResultCollection.AllowedProperties.StandObject;
            resultControl1.ResultVariables.Add(typeof(TreatmentUnit), null);
            resultControl1.ResultVariables.Add(typeof(StandObjectData), null);
            resultControl1.ResultVariables.Add(ResultProperty.CreateResultProperty(typeof(Simulation), "PeriodMidPoint"));
            resultControl1.BuildTree(null, null, null);
            // An area parameter only needs the treatment unit set, while a result variable
            // parameter may receive all four sets' default indices in
            // ResultPropertyState.DoFinish.
            heurekaAreaRadioButton.Enabled = _treatmentUnitSet != null;
            heurekaResultVariableRadioButton.Enabled = _treatmentUnitSet != null && _alternativeSet != null && _periodSet != null && _rowNoSet != null;
            _generatedParameterName = ParameterBase.GenerateUniqueParameterName(_model, "Parameter", true);
            parameterNameTextBox.Text = _generatedParameterName;
        }
        private void ParameterWizard_Load(object sender, EventArgs e) {
            _wizardHelper.Load();
        }
        private void _wizardHelper_Finished(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
        }
        private void wizardControl1_CancelClick(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// Shows the full type name of the selected DataColumn. A selection that is not a
        /// DataColumn leaves the text unchanged, and any exception is shown in an ErrorDialog
        /// instead of propagating.
        /// </summary>
        private void comboColumns_SelectedIndexChanged(object sender, EventArgs e) {
            if (populationColumnComboBox.SelectedValue == null) {
                return;
            }
            DataColumn selectedCol = populationColumnComboBox.SelectedValue as DataColumn;
            //try get column form data source to access DataType
            try {
                if (selectedCol != null) {
                    dataTypeTextBox.Text = selectedCol.DataType.FullName;
                }
            } catch (Exception ex) {
                ErrorDialog errorDialog = new ErrorDialog(ex, true);
                errorDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Shows as many decimal places as the value carries, capped at 5 by Math.Min; for example,
        /// if HMath.Decimals returns 7, only 5 places are shown. The same pattern is used for the
        /// other numeric boxes below.
        /// </summary>
        private void singleValueNumericUpDown_ValueChanged(object sender, EventArgs e) {
            singleValueNumericUpDown.DecimalPlaces = Math.Min(5, HMath.Decimals(singleValueNumericUpDown.Value));
        }
        private void heurekaAreaRadioButton_CheckedChanged(object sender, EventArgs e) {
            areaTypeEnumComboBox.Enabled = heurekaAreaRadioButton.Checked;
        }
        private void singelValueRadioButton_CheckedChanged(object sender, EventArgs e) {
            singleValueNumericUpDown.Enabled = singleValueRadioButton.Checked;
        }
        private void resultControl1_SelectionChanged(object sender, EventArgs e) {
            // Cleared first, so clearing the selection or picking a property without a
            // UnitAttribute leaves the unit blank.
            unitTextBox.Text = string.Empty;
            ResultProperty selectedResultProperty = resultControl1.GetSelectedResultProperty();
            if (selectedResultProperty != null) {
                var unitAttribute = Teldevex.Heureka.DomainLayer.Forest.UnitAttribute.Get(selectedResultProperty.Property);
                if (unitAttribute != null) {
                    unitTextBox.Text = unitAttribute.Description;
                }
            }
        }

        private void defaultValueResultNumericUpDown_ValueChanged(object sender, EventArgs e) {
               defaultValueResultNumericUpDown.DecimalPlaces = Math.Min(5, HMath.Decimals(defaultValueResultNumericUpDown.Value));
        }

        private void numberOfDecimalsNumericUpDown_ValueChanged(object sender, EventArgs e) {
            numberOfDecimalsNumericUpDown.DecimalPlaces = Math.Min(5, HMath.Decimals(numberOfDecimalsNumericUpDown.Value));
        }

        private void includeDefaultValueResultCheckBox_CheckedChanged(object sender, EventArgs e) {
            defaultValueResultNumericUpDown.Enabled = includeDefaultValueResultCheckBox.Checked;
        }

        private void includeNumberOfDecimalsCheckBox_CheckedChanged(object sender, EventArgs e) {
            numberOfDecimalsNumericUpDown.Enabled = includeNumberOfDecimalsCheckBox.Checked;
        }

        private void defaultValueCheckBox_CheckedChanged(object sender, EventArgs e) {
            defaultValueNumericUpDown.Enabled = defaultValueCheckBox.Checked;
        }

        private void defaultValueNumericUpDown_ValueChanged(object sender, EventArgs e) {
            defaultValueNumericUpDown.DecimalPlaces = Math.Min(5, HMath.Decimals(defaultValueNumericUpDown.Value));
        }

        #region helper methods

        string GeneratedParameterName {
            get { return _generatedParameterName;}
        }

        #endregion

        private void parameterNameTextBox_TextChanged(object sender, EventArgs e) {
            // Passes _parameter, which is still null on the first page, as the item being named. A
            // null result clears the error icon by setting an empty message.
            string validationError = ModelItem.ValidateName(_model, _parameter, parameterNameTextBox.Text);
            if (validationError == null) {
                errorProvider1.SetError(parameterNameTextBox, string.Empty);
                return;
            }
            errorProvider1.SetError(parameterNameTextBox, validationError);
        }

        private void wizardControl1_Load(object sender, EventArgs e) {
        }

        /// <summary>
        /// Common base for the page states. It passes the wizard's helper and the previous state to
        /// PageStateBase so Back can return to it.
        /// </summary>
        private abstract class ParameterWizardStateBase: PageStateBase {
            private ParameterWizard _wizard;
            protected ParameterWizardStateBase(ParameterWizard wizard, ParameterWizardStateBase previousState)
                : base(wizard._wizardHelper, previousState) {
                _wizard = wizard;
            }
            public ParameterWizard Wizard {
                get { return _wizard; }
            }
            protected ParameterBase Parameter {
                get { return _wizard._parameter; }
                set { _wizard._parameter = value; }
            }
        }

        private class ParameterTypeState : ParameterWizardStateBase {
            public ParameterTypeState(ParameterWizard wizard): base(wizard, null) {
                // Listens to all four radio buttons and the name box so Next and Finish are
                // re-evaluated on any change. A radio switch raises CheckedChanged on both the old
                // and the new button, so the refresh runs twice.
                Wizard.heurekaResultVariableRadioButton.CheckedChanged += new EventHandler(checkedChanged);
                Wizard.heurekaAreaRadioButton.CheckedChanged += new EventHandler(checkedChanged);
                Wizard.singleValueRadioButton.CheckedChanged += new EventHandler(checkedChanged);
                Wizard.formulaRadioButton.CheckedChanged += new EventHandler(checkedChanged);
                Wizard.parameterNameTextBox.TextChanged += new EventHandler(checkedChanged);

            }
            private void checkedChanged(object sender, EventArgs e) {
                updateFinishStatus();
                updateNextStatus();
            }
            public override WizardPage Page  {
                get { return Wizard.parameterTypePage; }
            }
            public override string HelpLink {
                get { return "Parameter_Wizard#Parameter_Type_Page";}
            }
            /// <summary>
            /// Area and single-value parameters are completed on this page; result variable and
            /// formula parameters need a further page.
            /// </summary>
            private bool simpleParameterSelected() {
                return Wizard.heurekaAreaRadioButton.Checked || Wizard.singleValueRadioButton.Checked;
            }
            /// <summary>
            /// Finish and Next are never both enabled: each needs a valid name, and they depend
            /// oppositely on simpleParameterSelected.
            /// </summary>
            protected override bool IsFinishAllowed() {
                return simpleParameterSelected() && ModelItem.ValidateName(Wizard._model, null,
                    Wizard.parameterNameTextBox.Text) == null;
            }
            protected override bool IsNextAllowed() {
                return !simpleParameterSelected() && ModelItem.ValidateName(Wizard._model, null, Wizard.parameterNameTextBox.Text) == null;
            }
            /// <summary>
            /// Each Next creates a fresh parameter object and next state, replacing any parameter
            /// made by an earlier pass after going Back. The name is copied in only after the
            /// concrete type exists.
            /// </summary>
            protected override void DoNext() {
                if (Wizard.heurekaResultVariableRadioButton.Checked) {
                    Parameter = new HeurekaParameter(Wizard._model);
                    NextState = new ResultPropertyState(this);
                } else if (Wizard.formulaRadioButton.Checked) {
                    Parameter = new FormulaParameter(Wizard._model);
                    NextState = new FormulaState(this);
                } else {
                    throw new InvalidOperationException("Unexpected parameter type");
                }
                Parameter.Name = this.Wizard.parameterNameTextBox.Text;
                base.DoNext();
            }
            protected override bool DoFinish() {
                // The area parameter takes the combo's selection cast to AreaType and is indexed
                // by the treatment unit set. Its radio button is only enabled when that set was
                // found.
                if (Wizard.heurekaAreaRadioButton.Checked) {
                    HeurekaTreatmentUnitParameter parameter = new HeurekaTreatmentUnitParameter(Wizard._model);
                    parameter.AreaType = (AreaType)Wizard.areaTypeEnumComboBox.SelectedValue;
                    Parameter = parameter;
                    Parameter.Sets.Add(Wizard._treatmentUnitSet.DefaultIndex);
                } else if (Wizard.singleValueRadioButton.Checked) {
                    // The single value is converted from the control's decimal to a double
                    // Definition.
                    Parameter = new SimpleParameter(Wizard._model);
                    ((SimpleParameter)Parameter).Definition = (double)Wizard.singleValueNumericUpDown.Value;
                } else {
                    throw new InvalidOperationException("Unexpected parameter type");
                }
                Parameter.Name = this.Wizard.parameterNameTextBox.Text;
                return true;
            }
        }

        /// <summary>
        /// Loads the new FormulaParameter's Definition into the definition control. The cast holds
        /// because only ParameterTypeState.DoNext creates this state, and only after creating a
        /// FormulaParameter. Finish is always allowed on this page.
        /// </summary>
        private class FormulaState : ParameterWizardStateBase {
            public FormulaState(ParameterWizardStateBase previousState) : base(previousState.Wizard, previousState) {
                Wizard.definitionControl1.SetIFormula(((FormulaParameter)Parameter).Definition);
            }
            protected override bool IsFinishAllowed() {
                return true;
            }
            public override WizardPage Page {
                get { return Wizard.formulaPage; }
            }
            public override string HelpLink {
                get { return "Parameter_Wizard#Formula_Page";}
            }
        }

        private class ResultPropertyState : ParameterWizardStateBase {
            public ResultPropertyState(ParameterWizardStateBase previousState) : base(previousState.Wizard, previousState) {
                // Subscribes each time this state is created. DoBack removes the handler again,
                // which works because delegates with the same target and method compare equal.
                // This keeps repeated Back/Next passes from stacking handlers.
                Wizard.resultControl1.SelectionChanged += new EventHandler(resultControl1_SelectionChanged);
            }
            protected override void DoBack() {
                Wizard.resultControl1.SelectionChanged -= new EventHandler(resultControl1_SelectionChanged);
                base.DoBack();
            }
            /// <summary>
            /// Runs alongside the form's own handler, which updates the unit text.
            /// </summary>
            void resultControl1_SelectionChanged(object sender, EventArgs e) {
                updateFinishStatus();
                updateDefaultValue();
                updateNumberOfDecimals();
            }

            private void updateDefaultValue() {
                ResultProperty selectedResultProperty = Wizard.resultControl1.GetSelectedResultProperty();
                // With nothing selected both controls stay enabled; otherwise they follow the
                // property's DefaultValueAllowed.
                bool enableDefaultValueControls = (selectedResultProperty == null) || (selectedResultProperty.DefaultValueAllowed);
                Wizard.includeDefaultValueResultCheckBox.Enabled = enableDefaultValueControls;
                Wizard.defaultValueResultNumericUpDown.Enabled = enableDefaultValueControls;
            }

            /// <summary>
            /// Does nothing without a selection. Otherwise the box is preset from the property's
            /// NumberOfDecimalsAttribute, or 2 if it has none. Setting Value fires
            /// numberOfDecimalsNumericUpDown_ValueChanged, and NumericUpDown throws if the value
            /// lies outside the box's Minimum/Maximum.
            /// </summary>
            private void updateNumberOfDecimals() {
                ResultProperty selectedResultProperty = Wizard.resultControl1.GetSelectedResultProperty();
                if (selectedResultProperty != null) {
                    bool numberOfDecimalsAllowed = (selectedResultProperty == null) || (selectedResultProperty.NumberOfDecimalsAllowed);
                    Wizard.includeNumberOfDecimalsCheckBox.Enabled = numberOfDecimalsAllowed;
                    Wizard.numberOfDecimalsNumericUpDown.Enabled = numberOfDecimalsAllowed;
                    object[] attr = selectedResultProperty.Property.GetCustomAttributes(typeof(NumberOfDecimalsAttribute), false);
                    if (attr.Length > 0) {
                        NumberOfDecimalsAttribute noDecimal = (NumberOfDecimalsAttribute)attr[0];
                        Wizard.numberOfDecimalsNumericUpDown.Value = noDecimal.NumberOfDecimals;
                    } else {
                        Wizard.numberOfDecimalsNumericUpDown.Value = 2;
                    }
                }
            }

            protected override bool IsFinishAllowed() {
                return Wizard.resultControl1.GetSelectedResultProperty() != null;
            }
            /// <summary>
            /// A checkbox value is stored only if the selected property also allows it; otherwise
            /// the Include flag is set to false.
            /// </summary>
            protected override bool DoFinish() {
                HeurekaParameter parameter = Parameter as HeurekaParameter;

                if (parameter == null) {
                    throw new InvalidOperationException("Unexpected parameter type");
                }
                var resultProp = Wizard.resultControl1.GetSelectedResultProperty();

                if (Wizard.includeDefaultValueResultCheckBox.Checked && resultProp.DefaultValueAllowed) {
                    parameter.IncludeDefaultValue = true;
                    parameter.DefaultValue = (double)Wizard.defaultValueResultNumericUpDown.Value;
                } else {
                    parameter.IncludeDefaultValue = false;
                }
            
                if (Wizard.includeNumberOfDecimalsCheckBox.Checked && resultProp.NumberOfDecimalsAllowed) {
                    parameter.IncludeNumberOfDecimals = true;
                    parameter.NumberOfDecimals = (int)Wizard.numberOfDecimalsNumericUpDown.Value;
                } else {
                    parameter.IncludeNumberOfDecimals = false;
                }
                parameter.ResultProperty = resultProp;
                // Every result parameter is indexed by the treatment unit set.
                parameter.Sets.Add(Wizard._treatmentUnitSet.DefaultIndex);
                // The suggested name comes from the short display name, else DisplayName, else the
                // property name. It is lowercased and stripped of special characters; for example,
                // a short name "Vol" becomes "vol" before that step. It replaces the name only if
                // the user kept the generated default and the suggestion has at most 10
                // characters.
                var shortAttribute = resultProp.Property.GetAttribute<DisplayNameShortAttribute>();
                var nameAttribute = resultProp.Property.GetAttribute<System.ComponentModel.DisplayNameAttribute>();
                string suggestedParameterName = shortAttribute == null ? (nameAttribute == null ? resultProp.Property.Name : nameAttribute.DisplayName) : shortAttribute.Description;
                suggestedParameterName = ModelItem.RemoveSpecialCharacters(suggestedParameterName.ToLower());
                if ((Wizard.GeneratedParameterName == Parameter.Name) && (suggestedParameterName.Length <= 10)) {
                    Parameter.Name = ParameterBase.GenerateUniqueParameterName(Wizard._model, suggestedParameterName, false);
                }
                // Only treatment unit results get more sets: alternatives always, periods unless
                // the result is single, and rows too when it has rows. For example, a multi-period
                // result with rows ends with four sets: treatment unit, alternative, period, row.
                if (resultProp.TreatmentUnitResult == null) {
                    return true;
                }
                parameter.Sets.Add(Wizard._alternativeSet.DefaultIndex);
                if (!resultProp.SingleResult) {
                    parameter.Sets.Add(Wizard._periodSet.DefaultIndex);
                    if (resultProp.HasRows) {
                        parameter.Sets.Add(Wizard._rowNoSet.DefaultIndex);
                    }
                }
                return true;
            }
            public override WizardPage Page {
                get { return Wizard.resultPropertyPage; }
            }
            public override string HelpLink {
                get { return "Parameter_Wizard#Heureka_Variable_Page";}
            }
        }
    }
}
