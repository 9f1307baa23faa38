/*
 * Shows a labelled drop-down of result variables, with the unit of the chosen variable beside it.
 * The list starts with a placeholder entry. Choosing it, or an item whose text is Unknown
 * Variable, opens a result selection dialog set up from this control's selection mode,
 * generated-results flag and extra display properties. The variable picked there is added to the
 * list and selected, which re-enters the change handler to raise VariableSelectionChanged and look
 * up the unit. The Variable property reports null for the placeholder, so callers only see real
 * result properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{

    public class SelectVariableControl : UserControl
    {
        /// <summary>The dictionary stores any additional properties
        /// that are requested on display. Typically, this is information
        /// not normally displayed, such as Age for the forest unit. Its' presence
        /// is, however required when tax information is being added to statistics.
        /// Because the statistic is created with the __selected__ results, filters,
        /// etc. referring to stand age, for example, we need to make sure the stand age
        /// is included in the results.  </summary> 
        Dictionary<Type, List<PropertyInfo>> _selectedProperties;

        private System.ComponentModel.IContainer components = null;
        private ComboBox _variableComboBox;
        private Label _variableLabel;
        private Label _unitLabel;

        /// <summary>
        /// A flag to indicate if only generated results should be displayed. Defaults to 
        /// <c>true</c>.
        /// </summary>
        private bool _showOnlyGeneratedResults = true;

        /// <summary>
        /// A helper class used to distinguish undefined variable results.
        /// </summary>
        class UndefinedProperty : ResultProperty
        {
            string _name;

            /// <summary>Constructor.</summary>
            /// <param name="name">The unknown result and its' name.</param>
            public UndefinedProperty(string name)
            {
                _name = name;
            }

            /// <summary>Presents the unknown results name</summary>
            public override string ToString()
            {
                return _name;
            }
        }

        private string _errorText = string.Empty;

        /// <summary>
        /// Passed to the dialog's ResultControl.Properties each time it opens; numeric-only unless
        /// SelectionMode is set.
        /// </summary>
        private ResultCollection.AllowedProperties _selectionMode = ResultCollection.AllowedProperties.NumericOnly;

        /// <summary> VariableSelectionChanged </summary> 
        public event EventHandler<EventArgs> VariableSelectionChanged;

        /// <summary>Constructor</summary>
        public SelectVariableControl()
        {
            InitializeComponent();
            _variableComboBox.Items.Clear();
            // The placeholder is added but not selected, so Variable returns null until the user
            // or a caller picks an item.
            _variableComboBox.Items.Add(new UndefinedProperty(Resources.SelectVariable));
        }

        /// <summary>
        /// Set/clear the variable label.
        /// </summary>
        [Browsable(true)]
        public string VariableText
        {
            // Returns the label text before its first colon. The setter always appends one, so
            // setting Volume stores Volume: and reads back Volume, while a value of Age: years
            // reads back only Age.
            get { return _variableLabel.Text.Substring(0, _variableLabel.Text.IndexOf(':')); }
            set { _variableLabel.Text = value + ":"; }
        }

        /// <summary>
        /// Set/clear the selected variable.
        /// </summary>
        public ResultProperty Variable
        {
            get
            {
                ResultProperty variable = _variableComboBox.SelectedItem as ResultProperty;
                // An empty selection and the placeholder are both reported as null.
                if (variable == null || variable is UndefinedProperty)
                    return null;
                return variable;
            }
            set
            {
                if (value == null)
                {
                    // Clearing the selection raises SelectedIndexChanged with no item, which
                    // blanks the unit label.
                    _variableComboBox.SelectedIndex = -1;
                }
                else
                {
                    // Items.Contains compares with Equals, so a property equal to one already
                    // listed is selected instead of being added twice.
                    if (!_variableComboBox.Items.Contains(value))
                        _variableComboBox.Items.Add(value);
                    // Selecting a different item runs the change handler, which raises
                    // VariableSelectionChanged and shows the unit.
                    _variableComboBox.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Defines properties that should be displayed in the result control.
        /// </summary>
        public Dictionary<Type, List<PropertyInfo>> DisplayedProperties
        {
            // The dictionary is read each time the selection dialog opens, so later changes to it
            // apply at the next opening.
            set { _selectedProperties = value; }
        }

        #region EventHandlers

        private void variableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_variableComboBox.SelectedItem == null)
            {
                _unitLabel.Text = string.Empty;
                return;
            }

            // The placeholder, or any item whose ToString is the literal Unknown Variable, opens
            // the dialog instead of raising the change event.
            if (_variableComboBox.SelectedItem is UndefinedProperty ||
                _variableComboBox.SelectedItem.ToString() == "Unknown Variable")
            {
                _unitLabel.Text = string.Empty;
                SelectResultTypesDialog dialog = new SelectResultTypesDialog(string.Empty);
                // The title reuses the label text before the colon, giving Select Volume for a
                // label that reads Volume:.
                dialog.Text = "Select " + _variableLabel.Text.Substring(0, _variableLabel.Text.IndexOf(':'));
                dialog.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                dialog.ResultControl.Properties = _selectionMode;
               
                // Single results and treatment results are always allowed; the generated-only flag
                // is added below by bitwise OR when set.
                dialog.ResultControl.Types = ResultCollection.AllowedTypes.SingleResults | ResultCollection.AllowedTypes.TreatmentResults;

                if (_showOnlyGeneratedResults)
                {
                    dialog.ResultControl.Types |= ResultCollection.AllowedTypes.ShowOnlyGeneratedResults;
                }


                // Custom properties, the multiple-simulation flag and the populated variable list
                // are all set before BuildTree is called.
                addCustomProperties(dialog.ResultControl);
                dialog.ResultControl.MultipleSimulations = true;
                dialog.ResultControl.ResultVariables.Populate();
                dialog.ResultControl.BuildTree(null, null, null);

                // If the dialog is cancelled, or OK yields no property, the placeholder stays
                // selected, Variable returns null and no event is raised.
                DialogResult dialogResult = dialog.ShowDialog();
                ResultProperty selected = dialogResult == DialogResult.OK ? dialog.ResultControl.GetSelectedResultProperty() : null;
                dialog.Dispose();
                if (dialogResult == DialogResult.OK)
                {
                    if (selected == null)
                        return;
                    // An item equal to the choice is reused so the list holds each property once;
                    // setting SelectedItem re-enters this handler through the ResultProperty
                    // branch.
                    foreach (var item in _variableComboBox.Items)
                    {
                        if (selected.Equals(item))
                        {
                            _variableComboBox.SelectedItem = item;
                            return;
                        }
                    }
                    // A new choice is appended, and selecting it re-enters this handler to raise
                    // the event and set the unit.
                    _variableComboBox.Items.Add(selected);
                    _variableComboBox.SelectedItem = selected;
                }
            }
            else if (_variableComboBox.SelectedItem is ResultProperty)
            {
                // Subscribers are notified before the unit label changes, so during the event it
                // still shows the previous unit.
                VariableSelectionChanged?.Invoke(this, EventArgs.Empty);
                if (_variableComboBox.SelectedItem.ToString() == "Unknown Variable")
                    return;
                // The unit comes from UnitAttribute on the property's PropertyInfo; without one
                // the label is blanked.
                UnitAttribute attr = UnitAttribute.Get(((ResultProperty)_variableComboBox.SelectedItem).Property);
                _unitLabel.Text = attr == null ? string.Empty : attr.Description;
            }
        }

        private void addCustomProperties(ResultControl resultControl)
        {
            // With no DisplayedProperties set, the dialog gets no extra properties.
            if (_selectedProperties == null)
                return;
            foreach (var item in _selectedProperties)
            {
                // Each type is passed with its list of extra properties to show.
                resultControl.AddCustomDisplayProperties(item.Key, item.Value);
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Sets the type of results that can be selected. Use this property to define whether 
        /// only numeric or string results should be allowed.
        /// </summary>
        [Browsable(true)]
        public ResultCollection.AllowedProperties SelectionMode
        {
            // Write-only; takes effect the next time the selection dialog is opened.
            set { _selectionMode = value; }
        }

        /// <summary>
        /// Gets/sets the flag indicating if only results generated by the
        /// treatment program generator should be visible.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("Flag indicating if only results generated by the treatment program generator should be visible.")]
        public bool ShowOnlyGeneratedResults
        {
            get { return _showOnlyGeneratedResults; }
            // Read when the dialog opens, so a change applies at the next opening.
            set { _showOnlyGeneratedResults = value; }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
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
        /// Wires the combo box's SelectedIndexChanged to the handler above; the DropDownList style
        /// keeps the user from typing a variable name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectVariableControl));
            this._variableComboBox = new System.Windows.Forms.ComboBox();
            this._variableLabel = new System.Windows.Forms.Label();
            this._unitLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _variableComboBox
            // 
            resources.ApplyResources(this._variableComboBox, "_variableComboBox");
            this._variableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._variableComboBox.FormattingEnabled = true;
            this._variableComboBox.Name = "_variableComboBox";
            this._variableComboBox.SelectedIndexChanged += new System.EventHandler(this.variableComboBox_SelectedIndexChanged);
            // 
            // _variableLabel
            // 
            resources.ApplyResources(this._variableLabel, "_variableLabel");
            this._variableLabel.Name = "_variableLabel";
            // 
            // _unitLabel
            // 
            resources.ApplyResources(this._unitLabel, "_unitLabel");
            this._unitLabel.Name = "_unitLabel";
            // 
            // SelectVariableControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._variableComboBox);
            this.Controls.Add(this._variableLabel);
            this.Controls.Add(this._unitLabel);
            this.Name = "SelectVariableControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
