using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    /// <summary>
    /// A dialog that enable managing conditional control tables. Beware, the underlying
    /// ConditionalControlTable is cloned internally and saved on end with ok. 
    /// </summary>
    public partial class ConditionalControlTablesDialog : HeurekaForm
    {
        /// <summary>
        /// The project the conditional control tables belong to
        /// </summary>
        private IProject _project;

        /// <summary>
        /// The clone of the conditional control tables 
        /// </summary>
        private ConditionalControlTables _conditionalControlTables;

        /// <summary>
        /// A set of control table types that already got a tab page
        /// </summary>
        private HashSet<Type> _handledTypes = new HashSet<Type>();

        /// <summary>
        /// determines if something have been changed, which needs saving
        /// </summary>
        private bool _changed = false;

        /// <summary>
        /// Initializes a new dialog instance
        /// </summary>
        /// <param name="project">The project the conditional control tables belong to</param>
        /// <param name="conditionalControlTables">The conditional control tables to to manage</param>
        public ConditionalControlTablesDialog(IProject project, ConditionalControlTables conditionalControlTables)
        {
            // The designer creates the tab control empty, so the pages built below are its only
            // pages and each holds exactly one ConditionalControlTablesControl at Controls[0],
            // which Apply and the toolbar handlers rely on.
            InitializeComponent();
            _project = project;
            // The dialog works on a clone so that Cancel leaves the project's tables untouched;
            // the clone is written back only by Apply through CopyTo.
            _conditionalControlTables = conditionalControlTables.Clone() as ConditionalControlTables;
            // Every type already in Settings gets one tab, and _handledTypes mirrors that set so
            // the selector dialog can be told which types are taken.
            foreach (KeyValuePair<Type, ConditionalControlTables.PropertySettings> kvp in _conditionalControlTables.Settings)
            {
                _handledTypes.Add(kvp.Key);
                _tabControl.TabPages.Add(CreateTabPage(kvp.Key));
            }
        }

        /// <summary>
        /// Applies the current input
        /// </summary>
        /// <returns>true if the current input is sucessfully applied, false otherwise</returns>
        private bool Apply()
        {
            // Structural edits (add, remove, retype) set _changed, while edits inside a tab are
            // tracked by each control's Changed flag; either one is enough to trigger a save.
            bool save = _changed;
            
            for (int i = 0; i < _tabControl.TabCount; i++)
            {
                ConditionalControlTablesControl conditionalTable = _tabControl.TabPages[i].Controls[0] as ConditionalControlTablesControl;
                if (conditionalTable.Changed)
                {
                    save = true;
                }
            }

            // With nothing changed, Apply returns true without validating or copying, so OK closes
            // without touching the project.
            if (save)
            {
                // validate all tab pages
                for (int i = 0; i < _tabControl.TabCount; i++)
                {
                    TabPage currentPage = _tabControl.TabPages[i];
                    ConditionalControlTablesControl conditionalTable = currentPage.Controls[0] as ConditionalControlTablesControl;
                    try
                    {
                        // Every page is validated before any page is saved, so one invalid table
                        // stops the whole save and the project keeps its previous tables.
                        conditionalTable.Validate();
                    }
                    catch (ArgumentException ex)
                    {
                        MessageBox.Show(this, String.Format(Resources.ConditionalControlTablesDialog_Unable_to_Save, 
                                                                currentPage.Text, ex.Message), 
                                              Resources.ConditionalControlTablesDialog_Validation_failed,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Clearing DialogResult keeps the form open even though the OK button
                        // carries DialogResult.OK.
                        DialogResult = DialogResult.None;
                        return false;
                    }
                }

                // save all tab pages
                for (int i = 0; i < _tabControl.TabCount; i++)
                {
                    ConditionalControlTablesControl conditionalTable = _tabControl.TabPages[i].Controls[0] as ConditionalControlTablesControl;
                    // Each control writes its input into the shared clone, which must finish
                    // before the clone is copied into the project's instance.
                    conditionalTable.Save();
                }
                
                // copy cloned object back
                ConditionalControlTables cct = _project.GetItem<ConditionalControlTables>();
                // The copy goes into the instance held by the project instead of swapping in the
                // clone, so other holders of that instance see the new values.
                _conditionalControlTables.CopyTo(cct);
            }
            return true;
        }

        /// <summary>
        /// Creates a new tab page for a certain ControlTable type
        /// </summary>
        /// <param name="controlTableType">The control table type</param>
        /// <returns></returns>
        private TabPage CreateTabPage(Type controlTableType)
        {
            TabPage tabPage = new TabPage(){Text = ControlTableManager.GetDescription(controlTableType)};
            ConditionalControlTablesControl control = new ConditionalControlTablesControl(this._conditionalControlTables, controlTableType, _project);
            control.Dock = DockStyle.Fill;
            tabPage.Controls.Add(control);
            return tabPage;
        }

        /// <summary>
        /// Shows a dialog with detailed assignments for a conditional control table
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void viewAssignmentsButton_Click(object sender, EventArgs e)
        {
            //try to apply the input before showing the assignments
            if (!Apply())
            {
                return;
            }

            // The assignment dialog is built from the clone, which Apply has just refreshed from
            // the tabs.
            AnalysisArea analysisArea = _project.GetItem<AnalysisArea>();
            IList<TreatmentUnit> treatmentUnits = new List<TreatmentUnit>();
            Cursor = Cursors.WaitCursor;
            // The area list is read under the analysis area's read lock; the finally block
            // releases it even if the query throws.
            analysisArea.ReadWriteLock.EnterReadLock();
            try
            {
                // Only Area items are taken from Areas, and their selected treatment units are
                // flattened into one list that stays valid after the lock is released.
                treatmentUnits = analysisArea.Areas.OfType<Area>().SelectMany(a => a.SelectedTreatmentUnits).ToList();
            }
            finally
            {
                analysisArea.ReadWriteLock.ExitReadLock();
            }
            Cursor = Cursors.Default;
            using (ConditionalControlTablesAssignmentDialog dialog = new ConditionalControlTablesAssignmentDialog(_project, _conditionalControlTables, treatmentUnits))
            {
                dialog.ShowDialog();
            }
        }

        #region Apply and Cancel

        /// <summary>
        /// Close the dialog and call applies all current input to the underlying
        /// conditional control tables in OK mode
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">Event arguments</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // Apply already resets DialogResult on failure; setting it again here keeps the dialog
            // open whichever way Apply returns false.
            bool result = Apply();
            if (!result)
            {
                DialogResult = DialogResult.None;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {

        }

        #endregion

        private void addTableToolStripButton_Click(object sender, EventArgs e)
        {
            ControlTableSelectorDialog dialog = new ControlTableSelectorDialog(this._project, this._handledTypes);
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                // The selector is given _handledTypes, but the duplicate is checked again against
                // Settings so a type that already has a table is never added twice.
                if (_conditionalControlTables.Settings.ContainsKey(dialog.Result))
                {
                    MessageBox.Show(this, 
                                    String.Format(Resources.ConditionalControlTablesDialog_There_already_exists_a_table_for_control_type,
                                                    ControlTableManager.GetDescription(dialog.Result)), 
                                    Resources.ConditionalControlTablesDialog_Table_Already_Exists, 
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                _handledTypes.Add(dialog.Result);
                // Only a tab is added here; no Settings entry is created, so the new type counts
                // as existing only once its control saves into the clone.
                _tabControl.TabPages.Add(CreateTabPage(dialog.Result));
                _changed = true;
            }
        }

        private void removeTableToolStripButton_Click(object sender, EventArgs e)
        {
            if (_tabControl.SelectedTab != null)
            {
                ConditionalControlTablesControl tablesControl = _tabControl.SelectedTab.Controls[0] as ConditionalControlTablesControl;
                // The type is taken from the control instead of the tab text, because editing can
                // change the type while the tab keeps its page.
                _conditionalControlTables.Settings.Remove(tablesControl.ControlTableType);
                _handledTypes.Remove(tablesControl.ControlTableType);
                _tabControl.TabPages.Remove(_tabControl.SelectedTab);
                _changed = true;
            }
        }

        private void editTableToolStripButton_Click(object sender, EventArgs e)
        {
            if (_tabControl.SelectedTab != null)
            {
                ControlTableSelectorDialog dialog = new ControlTableSelectorDialog(this._project, this._handledTypes);
                dialog.ShowDialog();
                if (dialog.DialogResult == DialogResult.OK)
                {
                    if (_conditionalControlTables.Settings.ContainsKey(dialog.Result))
                    {
                        MessageBox.Show(this,
                                        String.Format(Resources.ConditionalControlTablesDialog_There_already_exists_a_table_for_control_type,
                                                        ControlTableManager.GetDescription(dialog.Result)),
                                        Resources.ConditionalControlTablesDialog_Table_Already_Exists,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    ConditionalControlTablesControl tablesControl = _tabControl.SelectedTab.Controls[0] as ConditionalControlTablesControl;
                    // The old type's settings entry is dropped before the control is retyped, so
                    // saving writes the table under the new type only.
                    _conditionalControlTables.Settings.Remove(tablesControl.ControlTableType);
                    
                    _tabControl.SelectedTab.Text = ControlTableManager.GetDescription(dialog.Result);
                    _handledTypes.Remove(tablesControl.ControlTableType);
                    // The tab's control is reused with its current rows, so retyping keeps the
                    // entered rules under the new control table type.
                    tablesControl.ControlTableType = dialog.Result;
                    _handledTypes.Add(tablesControl.ControlTableType);

                    _changed = true;
                }
            }
            else
            {
                MessageBox.Show(this,
                Resources.ConditionalControlTablesDialog_There_is_no_table_to_edit,
                Resources.ConditionalControlTablesDialog_Invalid_Operation,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void helpToolStripButton_Click(object sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.ConditionalControlTablesDialog_Help);
        }
    }
}
