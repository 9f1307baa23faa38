/*
 * Lets the user edit a nested list of condition properties in a container control with OR enabled,
 * and returns the edited list through ConditionProperties. FormClosing, wired by the designer,
 * blocks an OK close while any inner list holds a null entry, so a caller reading
 * ConditionProperties after OK gets only complete conditions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class GlobalConditionsDialog : HeurekaForm
    {
        public GlobalConditionsDialog(IList<IList<ConditionProperty>> conditions)
        {
            InitializeComponent();
            _conditionPropertyContainerControl1.ConditionProperties = conditions;
            _conditionPropertyContainerControl1.OrAllowed = true;
        }

        public IList<IList<ConditionProperty>> ConditionProperties
        {
            get
            {
                // An empty list is replaced by a new empty list, so the result is never the
                // control's own empty instance.
                if (_conditionPropertyContainerControl1.ConditionProperties.Count == 0)
                {
                    return new List<IList<ConditionProperty>>();
                }
                return _conditionPropertyContainerControl1.ConditionProperties;
            }
        }

        private bool verifyConditionsComplete()
        {
            var conditionProperties = _conditionPropertyContainerControl1.ConditionProperties;
            if (conditionProperties == null)
            {
                return false;
            }
            // All is true on empty sequences, so an empty outer list or empty inner lists pass,
            // while one null entry anywhere fails.
            return conditionProperties.All(vlist => vlist.All(conditionProperty => conditionProperty != null));
        }

        private void GlobalConditionsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !verifyConditionsComplete())
            {
                // Cancelling the close keeps the dialog open with the user's edits intact after
                // the warning.
                e.Cancel = true;
                MessageBox.Show(Properties.Resources.GlobalConditionsDialog_Conditions_invalid_text,
                                Properties.Resources.GlobalConditionsDialog_Conditions_invalid_caption,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
