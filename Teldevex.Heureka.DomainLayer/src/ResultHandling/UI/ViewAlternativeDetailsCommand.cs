/*
 * Opens an AlternativeViewerControl in a new tab of the given TabbedGroups, with the alternatives
 * picked in one of two ways fixed by the constructor used. With one argument the user picks
 * simulation, treatment unit and alternative in a SelectAlternativeDialog. With two arguments the
 * alternatives selected in a TreatmentProgramsControl are used, one tab each. Both ways end in
 * openAlternativePage, which builds the tab title and hands OpenTabPageCommand a factory that
 * creates and loads the viewer.
 */
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ViewAlternativeDetailsCommand : CommandBase
    {
        private interface ICommandStrategy
        {
            void Do();
        }

        private class UserSelectsAlternativeStrategy : ICommandStrategy
        {
            private TabbedGroups _tabbedGroups;

            public UserSelectsAlternativeStrategy(TabbedGroups tabbedGroups)
            {
                // Null is rejected at construction, so the error surfaces where the command is
                // built rather than when it later runs.
                if (tabbedGroups == null)
                {
                    throw new ArgumentNullException("tabbedGroups");
                }
                this._tabbedGroups = tabbedGroups;
            }

            public void Do()
            {
                // The variables chosen are kept where the alternative's page reads them.
                SelectAlternativeDialog selectAlternativeDialog =
                    new SelectAlternativeDialog(false, false, false) { StoreIdentifier = "TPGResults" };
                // Cancel, or any result other than OK, opens nothing.
                if (selectAlternativeDialog.ShowDialog() != DialogResult.OK)
                    return;
                openAlternativePage(_tabbedGroups, null,
                    selectAlternativeDialog.SelectedSimulation, selectAlternativeDialog.SelectedTreatmentUnit,
                    selectAlternativeDialog.SelectedTreatmentUnitDescription, selectAlternativeDialog.SelectedAlternative);
            }
        }

        private class AlternativeFromTreatmentProgramsControlStrategy : ICommandStrategy
        {
            private TabbedGroups _tabbedGroups;
            private TreatmentProgramsControl _treatmentProgramsControl;

            public AlternativeFromTreatmentProgramsControlStrategy(TabbedGroups tabbedGroups,
                TreatmentProgramsControl treatmentProgramsControl)
            {
                if (tabbedGroups == null)
                {
                    throw new ArgumentNullException("tabbedGroups");
                }
                if (treatmentProgramsControl == null)
                {
                    throw new ArgumentNullException("treatmentProgramsControl");
                }
                this._treatmentProgramsControl = treatmentProgramsControl;
                this._tabbedGroups = tabbedGroups;
            }

            public void Do()
            {
                // The dialog is prefilled with the control's simulation and must be confirmed with
                // OK. The alternatives opened still come from the control's current selection, not
                // from what the dialog returns.
                SelectAlternativeDialog selectAlternativeDialog =
                    new SelectAlternativeDialog(true, false, false)
                    {SelectedSimulation = _treatmentProgramsControl.Simulation, StoreIdentifier = "TPGResults"};
                if (selectAlternativeDialog.ShowDialog() != DialogResult.OK)
                    return;
                foreach (var alt in _treatmentProgramsControl.GetSelectedAlternatives())
                {
                    // Every tab shares the control's simulation and treatment unit, and the
                    // control is passed as the parent control.
                    openAlternativePage(_tabbedGroups, _treatmentProgramsControl, _treatmentProgramsControl.Simulation,
                        _treatmentProgramsControl.SelectedTreatmentUnit,
                        _treatmentProgramsControl.SelectedTreatmentUnitDescription, alt);
                }
            }
        }

        /// <summary>
        /// Set once by a constructor and never replaced, so an instance always uses the same
        /// selection path.
        /// </summary>
        private ICommandStrategy _commandStrategy;

        public ViewAlternativeDetailsCommand(TabbedGroups tabbedGroups)
        {
            this._commandStrategy = new UserSelectsAlternativeStrategy(tabbedGroups);
        }

        public ViewAlternativeDetailsCommand(TabbedGroups tabbedGroups,
            TreatmentProgramsControl treatmentProgramsControl)
        {
            this._commandStrategy = new AlternativeFromTreatmentProgramsControlStrategy(tabbedGroups,
                treatmentProgramsControl);
        }

        public override void Do()
        {
            _commandStrategy.Do();
        }

        private static void openAlternativePage(TabbedGroups tabbedGroups, Control parentControl, ISimulation simulation,
            Guid guid, string description, int alternativeNo)
        {
            // The title reads, for example, "Alternative 3 for Unit X (12)". The brackets are left
            // empty for an ISimulation that is not a Simulation.
            string pageTitle = String.Format("Alternative {0} for {1} ({2})", alternativeNo, description,
                (simulation is Simulation ? ((Simulation) simulation).SimulationNo.ToString() : ""));
            new OpenTabPageCommand(tabbedGroups, pageTitle, (() =>
            {
                // The viewer is created and loaded inside the factory, so this work runs only when
                // OpenTabPageCommand invokes it, not when the title is formed.
                var control = new AlternativeViewerControl();

                control.LoadAlternative(simulation, guid, alternativeNo);
                return control;
            }), true, parentControl).Do();
        }
    }
}
