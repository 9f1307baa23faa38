/*
 * The remove habitat data dialog of the main window's menu (new, written from ExtendedMainForm,
 * which opens it on the active project, and from HabitatModelDbHandler's deletes): the project's
 * optimizations and, for the chosen one, the habitat models whose results it holds. Remove
 * deletes the checked models' results, or the optimization's whole habitat simulation when every
 * model is checked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.UI
{
    /// <summary>
    /// Lets the user pick one of the project's optimizations and check the habitat models whose
    /// stored results should be deleted. The combo box is filled once in the constructor from the
    /// result configuration's simulation manager, and each change of selection refills the checked
    /// list with model names from the database handler. Remove deletes all habitat data of the
    /// optimization when every listed model is checked, or only the checked names otherwise, then
    /// reloads the list.
    /// </summary>
    public class HabitatModelDataRemover : HeurekaForm
    {
        private readonly HabitatModelDbHandler _dbHandler;
        /// <summary>
        /// The items are the IOptimization objects themselves, shown by their Description, so
        /// removeCheckedModels can read the Guid straight from SelectedItem.
        /// </summary>
        private readonly ComboBox _optimizationComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Description" };
        private readonly CheckedListBox _modelList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public HabitatModelDataRemover(IProject project)
        {
            _dbHandler = new HabitatModelDbHandler(project);
            Text = "Remove habitat data";
            var removeButton = new Button { Text = "Remove" };
            var cancelButton = new Button { Text = Resources.Cancel, DialogResult = DialogResult.Cancel };
            // The Remove button has no DialogResult, so the dialog stays open after a delete and
            // the list is refreshed in place.
            removeButton.Click += (s, e) => removeCheckedModels();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            buttons.Controls.AddRange(new Control[] { cancelButton, removeButton });
            // Docked controls added later are docked first, so the buttons take the bottom, the
            // labels and combo box stack at the top in reading order, and the model list fills the
            // rest.
            Controls.Add(_modelList);
            Controls.Add(new Label { Text = "Habitat models:", Dock = DockStyle.Top, Height = 20, TextAlign = System.Drawing.ContentAlignment.BottomLeft });
            Controls.Add(_optimizationComboBox);
            Controls.Add(new Label { Text = "Optimization:", Dock = DockStyle.Top, Height = 20, TextAlign = System.Drawing.ContentAlignment.BottomLeft });
            Controls.Add(buttons);
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(300, 250);
            // The handler is attached before SelectedIndex is set to 0, so the first selection
            // already fills the model list.
            _optimizationComboBox.SelectedIndexChanged += (s, e) => fillModels();
            var resultConfiguration = project.GetItem<ResultConfiguration>();
            if (resultConfiguration != null)
            {
                foreach (IOptimization optimization in resultConfiguration.SimulationManager.GetOptimizations())
                    _optimizationComboBox.Items.Add(optimization);
            }
            if (_optimizationComboBox.Items.Count > 0)
                _optimizationComboBox.SelectedIndex = 0;
        }

        private void fillModels()
        {
            _modelList.Items.Clear();
            if (_optimizationComboBox.SelectedItem is IOptimization optimization)
            {
                // Distinct keeps one entry per name even when several simulation records share it.
                foreach (string name in _dbHandler.GetHabitatSimulationModels(optimization.Guid).Select(m => m.HabitatModelName).Distinct())
                    _modelList.Items.Add(name);
            }
        }

        private void removeCheckedModels()
        {
            if (!(_optimizationComboBox.SelectedItem is IOptimization optimization) || _modelList.CheckedItems.Count == 0)
                return;
            // When all are checked, the overload without names is called.
            if (_modelList.CheckedItems.Count == _modelList.Items.Count)
                _dbHandler.DeleteHabitatData(optimization.Guid);
            else
                _dbHandler.DeleteHabitatData(optimization.Guid, _modelList.CheckedItems.Cast<string>().ToArray());
            // Refilling drops the deleted names and clears all checks.
            fillModels();
        }
    }
}
