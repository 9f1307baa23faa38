using System.Windows.Forms;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Collections.Generic;
using System;
using System.Reflection;
namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class SelectVariableControl : UserControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox _variableComboBox;
        private System.Windows.Forms.Label _variableLabel;
        private System.Windows.Forms.Label _unitLabel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            // variableLabel
            // 
            resources.ApplyResources(this._variableLabel, "_variableLabel");
            this._variableLabel.Name = "_variableLabel";
            // 
            // unitLabel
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
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectVariableControl"/> class.
        /// </summary>
        public SelectVariableControl()
        {
            InitializeComponent();
            _variableComboBox.Items.Clear();
            _variableComboBox.Items.Add(new UndefinedProperty(Resources.SelectVariable));
        }

        /// <summary>
        /// Shows an empty undefined property. Used as placeholder in combobox
        /// </summary>
        private class UndefinedProperty : ResultProperty
        {
            string _name;
            public UndefinedProperty(string name)
                : base()
            {
                _name = name;
            }

            public override string ToString()
            {
                return _name;
            }
        }

        #region Winform designer fields

        private string _errorText = string.Empty;
        private bool _showOnlyGeneratedResults = true;
        private Dictionary<Type, List<PropertyInfo>> _selectedProperties = null;

        private ResultCollection.AllowedProperties _selectionMode = ResultCollection.AllowedProperties.NumericOnly;

        #endregion

        /// <summary>
        /// Gets or sets the variable text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string VariableText
        {
            get
            {
                return _variableLabel.Text.Substring(0, _variableLabel.Text.IndexOf(':'));
            }

            set
            {
                _variableLabel.Text = value + ":";
            }
        }

        /// <summary>
        /// Gets or sets the variable, which is the ResultProperty.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        public ResultProperty Variable
        {
            get
            {
                ResultProperty property = (_variableComboBox.SelectedItem as ResultProperty);
                if (property == null || property is UndefinedProperty)
                {
                    return null;
                }

                return property;
            }
            set
            {
                if (value == null)
                {
                    _variableComboBox.SelectedIndex = -1;
                    return;
                }


                if (!_variableComboBox.Items.Contains(value))
                {
                    _variableComboBox.Items.Add(value);
                }

                _variableComboBox.SelectedItem = value;
            }
        }

        /// <summary>
        /// Property for specifying any custom properties to be shown in the combo box.
        /// They will be shown in an entry beside the default values
        /// </summary>
        public Dictionary<Type, List<PropertyInfo>> DisplayedProperties
        {
            set
            {
                _selectedProperties = value;
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the _variableComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void variableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_variableComboBox.SelectedItem == null)
            {
                return;
            }

            if (_variableComboBox.SelectedItem is UndefinedProperty || _variableComboBox.SelectedItem.ToString() == "Unknown Variable")
            {
                _unitLabel.Text = string.Empty;
                using (SelectResultTypesDialog dlg = new SelectResultTypesDialog(string.Empty))
                {
                    dlg.Text = "Select " + _variableLabel.Text.Substring(0, _variableLabel.Text.IndexOf(':'));
                    dlg.ResultControl.Mode = ResultControl.SelectionMode.SingleProperty;
                    dlg.ResultControl.Properties = _selectionMode;
                    dlg.ResultControl.Types = ResultCollection.AllowedTypes.SingleResults | ResultCollection.AllowedTypes.TreatmentResults;
                    if (_showOnlyGeneratedResults)
                    {
                        dlg.ResultControl.Types |= ResultCollection.AllowedTypes.ShowOnlyGeneratedResults;
                    }

                    addCustomProperties(dlg.ResultControl);

                    dlg.ResultControl.MultipleSimulations = true;
                    dlg.ResultControl.ResultVariables.Populate();
                    dlg.ResultControl.BuildTree(null, null, null);

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        ResultProperty resProp = dlg.ResultControl.GetSelectedResultProperty();
                        if (resProp == null)
                        {
                            return;
                        }

                        foreach (object existing in _variableComboBox.Items)
                        {
                            if (resProp.Equals(existing))
                            {
                                _variableComboBox.SelectedItem = existing;
                                return;
                            }
                        }

                        _variableComboBox.Items.Add(resProp);
                        _variableComboBox.SelectedItem = resProp;
                    }
                }
            }
            else if (_variableComboBox.SelectedItem is ResultProperty)
            {
                if (VariableSelectionChanged != null)
                {
                    VariableSelectionChanged(this, EventArgs.Empty);
                }

                if (_variableComboBox.SelectedItem.ToString() == "Unknown Variable")
                {
                    return;
                }

                UnitAttribute attr = UnitAttribute.Get(((ResultProperty)_variableComboBox.SelectedItem).Property);
                _unitLabel.Text = (attr == null) ? string.Empty : attr.Description;
            }
        }

        /// <summary>
        /// Adds the custom properties of the selected stand level and plot level to the tree
        /// </summary>
        /// <param name="resultControl"></param>
        private void addCustomProperties(ResultControl resultControl)
        {
            if (_selectedProperties == null)
            {
                return;
            }

            foreach (KeyValuePair<Type, List<PropertyInfo>> pair in _selectedProperties)
            {
                resultControl.AddCustomDisplayProperties(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Sets the selection mode.
        /// </summary>
        /// <value>
        /// The selection mode.
        /// </value>
        [System.ComponentModel.Browsable(true)]
        public ResultCollection.AllowedProperties SelectionMode
        {
            set
            {
                _selectionMode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show only generated results].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show only generated results]; otherwise, <c>false</c>.
        /// </value>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Flag indicating if only results generated by the treatment program generator should be visible.")]
        public bool ShowOnlyGeneratedResults
        {
            get
            {
                return _showOnlyGeneratedResults;
            }

            set
            {
                _showOnlyGeneratedResults = value;
            }
        }

        /// <summary>
        /// Occurs when [variable selection changed].
        /// </summary>
        public event EventHandler<EventArgs> VariableSelectionChanged;
    }
}
