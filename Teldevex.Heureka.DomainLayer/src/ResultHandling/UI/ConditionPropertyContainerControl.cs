/*
 * Edits condition groups for a report column or the report's global conditions: each group is a
 * stack of ConditionPropertyControl rows joined by "and", and the groups are joined by "or"; a new
 * group can be added only when OrAllowed. A row the user removes leaves its group, and a group left
 * empty goes. ConditionProperties reads every row's condition (null for a row still incomplete,
 * which the callers check) and setting it rebuilds the rows.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ConditionPropertyContainerControl : UserControl
    {
        private readonly FlowLayoutPanel _groupsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private readonly Button _addConditionButton = new Button { Text = "And", AutoSize = true };
        private readonly Button _addGroupButton = new Button { Text = "Or", AutoSize = true, Visible = false };
        private readonly List<FlowLayoutPanel> _groups = new List<FlowLayoutPanel>();
        private bool _orAllowed;

        public ConditionPropertyContainerControl()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(_addConditionButton);
            buttons.Controls.Add(_addGroupButton);
            Controls.Add(_groupsPanel);
            Controls.Add(buttons);
            _addConditionButton.Click += (s, e) => addCondition(_groups.Count == 0 ? addGroup() : _groups[_groups.Count - 1], null);
            _addGroupButton.Click += (s, e) => addCondition(addGroup(), null);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool OrAllowed
        {
            get { return _orAllowed; }
            set
            {
                _orAllowed = value;
                _addGroupButton.Visible = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<IList<ConditionProperty>> ConditionProperties
        {
            get
            {
                return _groups.Select(group => (IList<ConditionProperty>)group.Controls.OfType<ConditionPropertyControl>().Select(row => row.ConditionProperty).ToList()).ToList();
            }
            set
            {
                _groupsPanel.Controls.Clear();
                _groups.Clear();
                foreach (var conditions in value ?? new List<IList<ConditionProperty>>())
                {
                    var group = addGroup();
                    foreach (var condition in conditions)
                    {
                        addCondition(group, condition);
                    }
                }
            }
        }

        /// <summary>
        /// Each group is a framed panel of its own, so the "or" groups stand apart on screen.
        /// </summary>
        private FlowLayoutPanel addGroup()
        {
            var group = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, BorderStyle = BorderStyle.FixedSingle };
            _groups.Add(group);
            _groupsPanel.Controls.Add(group);
            return group;
        }

        private void addCondition(FlowLayoutPanel group, ConditionProperty condition)
        {
            var resultVariables = new ResultCollection();
            resultVariables.Populate();
            var row = new ConditionPropertyControl(resultVariables);
            if (condition != null)
            {
                row.ConditionProperty = condition;
            }
            row.ControlRemovedByUser += (s, e) => removeCondition(group, row);
            group.Controls.Add(row);
        }

        private void removeCondition(FlowLayoutPanel group, ConditionPropertyControl row)
        {
            group.Controls.Remove(row);
            row.Dispose();
            if (group.Controls.Count == 0)
            {
                _groups.Remove(group);
                _groupsPanel.Controls.Remove(group);
                group.Dispose();
            }
        }
    }
}
