/*
 * Edits a domain's conditions: groups joined by OR, each a list of conditions joined by AND. The
 * list shows one group a line; the editor below builds a condition from a property of the allowed
 * types, an operator valid for its type and a value, and adds it to the selected group or as a new
 * group. Result and RecentProperties hold what OK hands back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
    public class ConditionEditorDialog : HeurekaForm
    {
        private readonly List<List<Condition>> _groups;
        private readonly List<ResultProperty> _recentProperties;
        private IList<Type> _propertyRestrictions = new List<Type> { typeof(StandObjectData) };

        private readonly ListBox _groupsListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly ComboBox _propertyComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
        private readonly ComboBox _operatorComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        private readonly TextBox _valueTextBox = new TextBox { Width = 100 };
        private readonly Button _andButton = new Button { Text = "And", AutoSize = true };
        private readonly Button _orButton = new Button { Text = "Or", AutoSize = true };
        private readonly Button _removeButton = new Button { Text = "Remove group", AutoSize = true };

        /// <summary>
        /// conditions must not be null, because Select would throw on it, while a null
        /// recentProperties becomes an empty list. Each condition's Clone() result goes into new
        /// lists, so adding or removing groups here never changes the caller's lists.
        /// </summary>
        public ConditionEditorDialog(IEnumerable<IEnumerable<Condition>> conditions, IEnumerable<ResultProperty> recentProperties)
        {
            _groups = conditions.Select(g => g.Select(c => c.Clone()).ToList()).ToList();
            _recentProperties = recentProperties?.ToList() ?? new List<ResultProperty>();

            Text = "Conditions";
            Width = 640;
            Height = 420;
            StartPosition = FormStartPosition.CenterParent;

            // The editor row wraps its six controls onto a second line when the dialog is too
            // narrow for them.
            var editor = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64, WrapContents = true };
            editor.Controls.AddRange(new Control[] { _propertyComboBox, _operatorComboBox, _valueTextBox, _andButton, _orButton, _removeButton });
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow the first control added, Cancel, sits at the far right and
            // OK to its left.
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            // The fill list is added first, so it is docked last and takes the space left above
            // the editor and the button bar; the button bar, added last, sits at the very bottom.
            Controls.Add(_groupsListBox);
            Controls.Add(editor);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // Valid operators depend on the property's type, so they are refilled each time the
            // property changes.
            _propertyComboBox.SelectedIndexChanged += (s, e) => fillOperators();
            _andButton.Click += (s, e) => addCondition(false);
            _orButton.Click += (s, e) => addCondition(true);
            _removeButton.Click += removeButton_Click;
            // Filling waits for Load so that PropertyRestrictions set after construction, but
            // before the dialog is shown, still decides which properties are offered.
            Load += (s, e) => { fillProperties(); fillGroups(); };
        }

        /// <summary>
        /// The classes whose properties the user may choose; the stand's data when none is set.
        /// </summary>
        public IList<Type> PropertyRestrictions
        {
            get { return _propertyRestrictions; }
            // A null value is stored as an empty list, and fillProperties then offers no
            // properties.
            set { _propertyRestrictions = value ?? new List<Type>(); }
        }

        /// <summary>
        /// The edited groups, OR between groups and AND within one.
        /// </summary>
        public IEnumerable<IEnumerable<Condition>> Result => _groups;

        /// <summary>
        /// The properties used last, the newest first.
        /// </summary>
        public IList<ResultProperty> RecentProperties => _recentProperties;

        private void fillProperties()
        {
            // Inherited public instance properties count too, and each readable one of a supported
            // type is wrapped with the default result type; a property reached through two
            // restriction types is listed twice.
            var properties = _propertyRestrictions
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                .Where(p => p.CanRead && isSupported(p.PropertyType))
                .Select(p => new ResultProperty(p, default(TreatmentUnitResultType)))
                .ToList();
            // Recently used properties come first, as the user is likely to pick them again.
            var recent = _recentProperties.Where(r => properties.Any(p => p.Property == r.Property)).ToList();
            _propertyComboBox.Items.Clear();
            // Recent entries are kept newest first and the remaining properties follow, with any
            // property already shown as recent left out.
            _propertyComboBox.Items.AddRange(recent.Concat(properties.Where(p => recent.All(r => r.Property != p.Property)))
                .Select(p => new PropertyItem(p)).ToArray());
            // Selecting the first item raises SelectedIndexChanged and so fills the operators;
            // with no items both boxes stay empty and addCondition does nothing.
            if (_propertyComboBox.Items.Count > 0)
                _propertyComboBox.SelectedIndex = 0;
        }

        private static bool isSupported(Type type)
        {
            // Nullable types are unwrapped, so a double? property is offered just like a double.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(double) || type == typeof(int) || type == typeof(bool) || type == typeof(string)
                || type == typeof(DateTime) || type.IsEnum;
        }

        private void fillOperators()
        {
            _operatorComboBox.Items.Clear();
            var item = _propertyComboBox.SelectedItem as PropertyItem;
            if (item == null)
                return;
            Type type = item.Property.Property.PropertyType;
            Type underlying = Nullable.GetUnderlyingType(type);
            // A string can hold null, so it is treated as nullable and the null-test operators are
            // offered for it.
            bool nullable = underlying != null || type == typeof(string);
            // In and NotIn are left out because the single text box supplies only one value.
            foreach (OperatorSimple op in Expression.GetValidOperations(underlying ?? type, nullable)
                         .Where(o => o != OperatorSimple.In && o != OperatorSimple.NotIn))
                _operatorComboBox.Items.Add(op);
            _operatorComboBox.SelectedIndex = 0;
        }

        private void fillGroups()
        {
            _groupsListBox.Items.Clear();
            foreach (var group in _groups)
                _groupsListBox.Items.Add(string.Join(" AND ", group.Select(c => c.ToString())));
            _removeButton.Enabled = _groups.Count > 0;
        }

        private void addCondition(bool newGroup)
        {
            var item = _propertyComboBox.SelectedItem as PropertyItem;
            if (item == null || _operatorComboBox.SelectedItem == null)
                return;
            var op = (OperatorSimple)_operatorComboBox.SelectedItem;
            // The condition starts with only its property and operator; the value is filled in
            // below.
            var condition = new Condition(Guid.NewGuid(), item.Property.Property, null, op, null, null);
            // IsNull and IsNotNull take no value, so the text box is ignored for them.
            if (op != OperatorSimple.IsNull && op != OperatorSimple.IsNotNull)
            {
                try
                {
                    // The type's converter parses the trimmed text in the current culture; any
                    // failure, such as "yes" for a bool, shows a warning and adds nothing.
                    condition.Expression.ValueSimple = TypeDescriptor.GetConverter(condition.PropertyType).ConvertFromString(_valueTextBox.Text.Trim());
                }
                catch (Exception)
                {
                    MessageBox.Show(this, "'" + _valueTextBox.Text + "' is not a valid value for " + item, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // And adds to the selected group; Or, or And with no group yet, starts a new one.
            int index = _groupsListBox.SelectedIndex;
            // Example: with no groups yet, pressing And gives index -1, so group 0 is created and
            // then selected.
            if (newGroup || index < 0)
            {
                _groups.Add(new List<Condition> { condition });
                index = _groups.Count - 1;
            }
            else
            {
                _groups[index].Add(condition);
            }
            // Any older entry for the same property is dropped first, so the property appears
            // once, at the front.
            _recentProperties.RemoveAll(r => r.Property == item.Property.Property);
            _recentProperties.Insert(0, item.Property);
            fillGroups();
            // Reselecting the group means a further And keeps adding to it; fillGroups has just
            // cleared the selection.
            _groupsListBox.SelectedIndex = index;
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // After a removal fillGroups leaves nothing selected, so a second press does nothing
            // until a line is chosen.
            int index = _groupsListBox.SelectedIndex;
            if (index < 0)
                return;
            _groups.RemoveAt(index);
            fillGroups();
        }

        /// <summary>
        /// The wrapper lets the combo box show the property's text while keeping the ResultProperty
        /// for addCondition.
        /// </summary>
        private class PropertyItem
        {
            public PropertyItem(ResultProperty property)
            {
                Property = property;
            }

            public ResultProperty Property { get; }

            public override string ToString() => Property.ToString();
        }
    }
}
