/*
 * Edits run on a clone of the project's conditional control tables, so Cancel simply drops them
 * and only Apply writes back to the project. Each control type in the clone's Settings gets a tab
 * holding a ConditionalControlTablesControl that is bound to the same clone. The add, remove and
 * edit handlers change the clone's Settings, the tab list and _handledTypes together, then set
 * _changed. Apply validates every tab first, then saves every tab into the clone and copies the
 * clone into the project's item. Both OK and view-assignments go through Apply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using TabPage = System.Windows.Forms.TabPage;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    /// <summary>
    /// A dialog for creating and editing conditional control tables
    /// </summary>
    public partial class ConditionalControlTablesDialog : HeurekaForm
    {
        IProject _project; //The project on which we're working
        /// <summary>
        /// Holds the control type of every open tab; each add, remove or retype updates it together
        /// with the tab list, and it is handed to the selector dialog.
        /// </summary>
        HashSet<Type> _handledTypes = new HashSet<Type>(); //A list of the types we've handled in the dialog

        /// <summary>
        /// The clone that every tab control shares, so whatever a control saves lands here and not
        /// in the project.
        /// </summary>
        ConditionalControlTables _conditionalControlTables; //The new, dialog conditional control tables instance
        /// <summary>
        /// Records tab-level changes made by this dialog; Apply checks it alongside each tab's own
        /// Changed flag, and nothing here ever resets it.
        /// </summary>
        bool _changed; //Is set to true if something is added or removed

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="project">The curent project</param>
        /// <param name="conditionalControlTables">The current control tables</param>
        public ConditionalControlTablesDialog(IProject project, ConditionalControlTables conditionalControlTables)
        {
            InitializeComponent();
            _project = project;
            //We make a copy - we must be able to cancel
            _conditionalControlTables = conditionalControlTables.Clone() as ConditionalControlTables;

            // Tabs appear in the order the clone's Settings enumerates its keys.
            foreach (KeyValuePair<Type, ConditionalControlTables.PropertySettings> settings in _conditionalControlTables.Settings)
            {
                _handledTypes.Add(settings.Key);
                _tabControl.TabPages.Add(CreateTabPage(settings.Key));
            }
        }

        /// <summary>
        /// Applies the current settings -> saves settings from the control
        /// </summary>
        /// <returns>false if something goes wrong, true otherwise</returns>
        bool Apply()
        {
            // When no tab was added, removed or retyped and no control reports Changed, nothing is
            // validated or copied and Apply returns true, so OK still closes the dialog.
            if (_changed ||
                _tabControl.TabPages.Cast<TabPage>().Any((p) => ((p.Controls[0] as ConditionalControlTablesControl).Changed) == true))
            {
                //Validate each tab page
                foreach (TabPage tabPage in _tabControl.TabPages)
                {
                    // Controls[0] is cast because CreateTabPage adds the control as the page's
                    // only child.
                    ConditionalControlTablesControl ctl = tabPage.Controls[0] as ConditionalControlTablesControl;
                    try
                    {
                        // Every tab is validated before any tab is saved, so a failure on, say,
                        // the third tab leaves the clone and the project untouched.
                        ctl.Validate();
                    }
                    catch (ArgumentException ex)
                    {
                        MessageBox.Show(this, string.Format(Resources.ConditionalControlTablesDialog_Unable_to_Save, tabPage.Text, ex.Message),
                            Resources.ConditionalControlTablesDialog_Validation_failed, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // The OK button's DialogResult is OK, so setting None here keeps the
                        // dialog open for the user to correct the tab named in the message.
                        this.DialogResult = DialogResult.None;
                        return false;
                    }
                }

                //Now save
                for (int i = 0; i < _tabControl.TabCount; i++)
                {
                    ConditionalControlTablesControl ctl = _tabControl.TabPages[i].Controls[0] as ConditionalControlTablesControl;
                    // Writes into the shared clone, so later tabs saving into the same clone run
                    // after earlier ones.
                    ctl.Save(); //Saves the settings for the tab control into the dialog values
                }

                //Save
                ConditionalControlTables item = _project.GetItem<ConditionalControlTables>();
                // The clone stays the working copy after this copy, so further edits followed by
                // another Apply copy into the project item again.
                _conditionalControlTables.CopyTo(item);
                
            }

            // Also returned when nothing changed, which lets OK close without any write.
            return true;
        }

        /// <summary>
        /// Called when the users clocks the button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, EventArgs e)
        {
            //Check validity
            if (!Apply())
                this.DialogResult = DialogResult.None;
        }

        /// <summary>
        /// Does nothing at the moment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelButton_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Creates a TabPage to use when handling a certain control type
        /// </summary>
        /// <param name="controlTableType">Control type</param>
        /// <returns>TabPage</returns>
        TabPage CreateTabPage(Type controlTableType)
        {
            // The tab caption comes from the control type's description, which is also what the
            // edit handler sets when it retypes a tab.
            TabPage tabPage = new TabPage() { Text = ControlTableManager.GetDescription(controlTableType) };
            // The control gets the dialog's clone rather than the project's item, so its edits
            // stay cancellable.
            ConditionalControlTablesControl control = new ConditionalControlTablesControl(_conditionalControlTables, controlTableType, _project);
            control.Dock = DockStyle.Fill;
            // Must stay the page's first control, because Apply and the toolbar handlers read
            // Controls[0].
            tabPage.Controls.Add(control);
            return tabPage;
        }

        /// <summary>
        /// Called when the user clicks on the view assignments button
        /// </summary>
        /// <param name="sender">Button that was clickd</param>
        /// <param name="e">Arguments</param>
        private void viewAssignmentsButton_Click(object sender, EventArgs e)
        {
            //First apply the settings
            if (!Apply())
                return;
            
            // The assignment dialog receives the clone, which Apply has just refreshed from the
            // tabs when validation passed.
            AnalysisArea analysisArea = _project.GetItem<AnalysisArea>();
            IList<TreatmentUnit> treatmentUnits = new List<TreatmentUnit>();
            this.Cursor = Cursors.WaitCursor;
            // The read lock is held only while the units are gathered and is released in finally,
            // even if reading the areas throws.
            analysisArea.ReadWriteLock.EnterReadLock();
            try
            {
                // Flattens the selected treatment units of every Area into one list; ToList
                // materialises it before the lock is released.
                treatmentUnits = analysisArea.Areas.OfType<Area>().SelectMany((a) => a.SelectedTreatmentUnits).ToList();
            }
            finally
            {
                analysisArea.ReadWriteLock.ExitReadLock();
            }
            // Restored only on the normal path, after the lock is released.
            this.Cursor = Cursors.Default;

            using (ConditionalControlTablesAssignmentDialog dlg = new ConditionalControlTablesAssignmentDialog(
                _project, _conditionalControlTables, treatmentUnits))
                dlg.ShowDialog();
        }

        /// <summary>
        /// Opens the selector and adds a tab for the chosen type; a type already present in the
        /// clone's Settings is refused with a message and nothing changes.
        /// </summary>
        private void addTableToolStripButton_Click(object sender, EventArgs e)
        {
            //Pop up the ControlTableSelectorDialog to select which table to create
            ControlTableSelectorDialog dlg = new ControlTableSelectorDialog(_project, _handledTypes);
            dlg.ShowDialog();
            // Any result other than OK leaves the tabs, _handledTypes and _changed as they were.
            if (dlg.DialogResult == DialogResult.OK)
            {
                //First check so there's no other conditional control table with these settings
                if (_conditionalControlTables.Settings.ContainsKey(dlg.Result))
                {
                    MessageBox.Show(this, string.Format(Resources.ConditionalControlTablesDialog_There_already_exists_a_table_for_control_type,
                        ControlTableManager.GetDescription(dlg.Result)), Resources.ConditionalControlTablesDialog_Table_Already_Exists,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                //Keep track
                _handledTypes.Add(dlg.Result);

                //Add a tab page
                _tabControl.TabPages.Add(CreateTabPage(dlg.Result));

                //Flag that something has been changed
                _changed = true;
            }
        }

        /// <summary>
        /// Drops the selected tab's type from the clone's Settings, _handledTypes and the tab list
        /// together; with no tab selected nothing happens and no message is shown.
        /// </summary>
        private void removeTableToolStripButton_Click(object sender, EventArgs e)
        {
            if (_tabControl.SelectedTab != null)
            {
                ConditionalControlTablesControl ctl = _tabControl.SelectedTab.Controls[0] as ConditionalControlTablesControl;
                // Only the clone loses the settings; the project item still has them until Apply
                // copies the clone over it.
                _conditionalControlTables.Settings.Remove(ctl.ControlTableType);
                _handledTypes.Remove(ctl.ControlTableType);

                _tabControl.TabPages.Remove(_tabControl.SelectedTab);

                //Flag that something has been changed
                _changed = true;
            }
        }

        /// <summary>
        /// Retypes the selected tab in place, keeping its control, instead of removing it and
        /// adding a new tab; with no tab selected the user gets an error message.
        /// </summary>
        private void editTableToolStripButton_Click(object sender, EventArgs e)
        {
            if (_tabControl.SelectedTab != null)
            {
                //Pop up the ControlTableSelectorDialog to select which table to edit
                ControlTableSelectorDialog dlg = new ControlTableSelectorDialog(_project, _handledTypes);
                dlg.ShowDialog();
                if (dlg.DialogResult == DialogResult.OK)
                {
                    //First check so there's no other conditional control table with these settings
                    if (_conditionalControlTables.Settings.ContainsKey(dlg.Result))
                    {
                        // A duplicate type is refused before anything is removed, so the selected
                        // tab keeps its old type and settings.
                        MessageBox.Show(this, string.Format(Resources.ConditionalControlTablesDialog_There_already_exists_a_table_for_control_type,
                            ControlTableManager.GetDescription(dlg.Result)), Resources.ConditionalControlTablesDialog_Table_Already_Exists,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    //Get the control of the selected tab page
                    ConditionalControlTablesControl ctl = _tabControl.SelectedTab.Controls[0] as ConditionalControlTablesControl;

                    //We simply remove the current settings
                    _conditionalControlTables.Settings.Remove(ctl.ControlTableType);

                    //Now rename the tabpage
                    _tabControl.SelectedTab.Text = ControlTableManager.GetDescription(dlg.Result);

                    //Keep track
                    _handledTypes.Remove(ctl.ControlTableType);
                    // The old type's settings have already been removed from the clone, so the
                    // control now works on the new type and _handledTypes swaps the old type for
                    // the new one.
                    ctl.ControlTableType = dlg.Result;
                    _handledTypes.Add(ctl.ControlTableType);
                    
                    //Flag that something has been changed
                    _changed = true;
                }
            }
            else
                MessageBox.Show(this, Resources.ConditionalControlTablesDialog_There_is_no_table_to_edit,
                            Resources.ConditionalControlTablesDialog_Invalid_Operation,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void helpToolStripButton_Click(object sender, EventArgs e)
        {
            // Opens the help topic named by the resource string, with this dialog as owner.
            HeurekaHelp.ShowHelp(this, Resources.ConditionalControlTablesDialog_Help);
        }
    }
}
