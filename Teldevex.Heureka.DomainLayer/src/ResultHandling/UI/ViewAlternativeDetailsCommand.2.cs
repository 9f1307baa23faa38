/*
 * Opens viewer tabs for simulation alternatives, picking one of two behaviours when the command is
 * constructed. Do hands off to the chosen strategy, and both strategies end in
 * openAlternativePage. One strategy takes the simulation, treatment unit and alternative from a
 * SelectAlternativeDialog. The other takes them from a TreatmentProgramsControl and opens one tab
 * for each alternative selected there. Each tab gets a caption and a factory that builds an
 * AlternativeViewerControl when OpenTabPageCommand runs.
 */
using System;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Controls;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.UICommands;


namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ViewAlternativeDetailsCommand : CommandBase
    {
        public ViewAlternativeDetailsCommand(TabbedGroups tabbedGroups)
        {
            _commandStrategy = new UserSelectsAlternativeStrategy(tabbedGroups);
        }

        public ViewAlternativeDetailsCommand(TabbedGroups tabbedGroups, TreatmentProgramsControl treatmentProgramsControl)
        {
            _commandStrategy = new AlternativeFromTreatmentProgramsControlStrategy(tabbedGroups, treatmentProgramsControl);
        }

        public override void Do()
        {
            _commandStrategy.Do();
        }

        private interface ICommandStrategy
        {
            void Do();
        }

        /// <summary>
        /// Assigned only in the constructors, so it is never null and fixes the behaviour that Do
        /// runs.
        /// </summary>
        private ICommandStrategy _commandStrategy;

        private class UserSelectsAlternativeStrategy : ICommandStrategy
        {
            private TabbedGroups _tabbedGroups;

            public UserSelectsAlternativeStrategy(TabbedGroups tabbedGroups)
            {
                // Rejecting null here makes a bad argument fail when the command is built rather
                // than on the first Do.
                if (tabbedGroups == null) throw new ArgumentNullException("tabbedGroups");
                this._tabbedGroups = tabbedGroups;
            }
            public void Do()
            {
                SelectAlternativeDialog dlg = new SelectAlternativeDialog(false, false, false);
                // Anything other than OK opens no tab.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // No parent control is passed on this path, so the tab is opened with a null
                    // parent.
                    openAlternativePage(_tabbedGroups, null, dlg.SelectedSimulation, dlg.SelectedTreatmentUnit, dlg.SelectedTreatmentUnitDescription, dlg.SelectedAlternative);
                }
            }
        }

        private class AlternativeFromTreatmentProgramsControlStrategy : ICommandStrategy
        {
            private TabbedGroups _tabbedGroups;
            private TreatmentProgramsControl _treatmentProgramsControl;

            public AlternativeFromTreatmentProgramsControlStrategy(TabbedGroups tabbedGroups, TreatmentProgramsControl treatmentProgramsControl)
            {
                if (tabbedGroups == null) throw new ArgumentNullException("tabbedGroups");
                if (treatmentProgramsControl == null) throw new ArgumentNullException("treatmentProgramsControl");
                this._treatmentProgramsControl = treatmentProgramsControl;
                this._tabbedGroups = tabbedGroups;
            }
            public void Do()
            {
                // The dialog starts with the control's simulation already set.
                SelectAlternativeDialog dlg = new SelectAlternativeDialog(true, false, false)
                {
                    SelectedSimulation = _treatmentProgramsControl.Simulation
                };
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The alternatives come from the control, not from the dialog, which only
                    // gates the action. An empty array opens no tabs.
                    int[] selectedAlternatives = _treatmentProgramsControl.GetSelectedAlternatives();
                    foreach (int alternative in selectedAlternatives)
                    {
                        // Every tab shares the control's simulation and treatment unit and differs
                        // only in the alternative number.
                        openAlternativePage(_tabbedGroups, _treatmentProgramsControl, _treatmentProgramsControl.Simulation, _treatmentProgramsControl.SelectedTreatmentUnit, _treatmentProgramsControl.SelectedTreatmentUnitDescription, alternative);
                    }
                }
            }
        }

        /// <summary>
        /// A caption example: alternative 3, description "Unit A" and a Simulation whose
        /// SimulationNo is 12 give "Alternative 3 for Unit A (12)". Any other ISimulation gives
        /// "Alternative 3 for Unit A ()".
        /// </summary>
        private static void openAlternativePage(TabbedGroups tabbedGroups,
            Control parentControl,
            ISimulation simulation,
            Guid guid,
            string description,
            int p)
        {
            // Create new tab
            string tabCaption = string.Format("Alternative {0} for {1} ({2})", p, description,
                (simulation is Simulation) ? ((Simulation)simulation).SimulationNo.ToString() : "");
            new OpenTabPageCommand(tabbedGroups, tabCaption,
                () =>
                {
                    // The factory captures this call's own simulation, guid and p, so tabs opened
                    // in one loop stay distinct.
                    AlternativeViewerControl c = new AlternativeViewerControl();
                    c.LoadAlternative(simulation, guid, p);
                    return c;
                },
                true, 
                parentControl).Do();
        }
    }
}
