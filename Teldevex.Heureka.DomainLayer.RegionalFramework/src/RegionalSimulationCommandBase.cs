/*
 * Runs a regional simulation in a fixed sequence while the subclass supplies each step. Do calls
 * the subclass's price-list, result-configuration and user-settings checks, saves the project if
 * needed, asks for a controller and shows it in a ProgressForm, reporting each outcome through the
 * optional status delegate. The project and analysis area are captured once in the constructor.
 * The price list is read again on every Do before the checks, so PriceListIsValid and later steps
 * see the current one through Pricelist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Base command of the regional simulations: checks the price list, the result database and the
    /// user's settings, in that order, then runs the simulation controller that the subclass makes
    /// in a modal progress dialog. A cancelled or failed run has its simulation deleted.
    /// </summary>
    public abstract class RegionalSimulationCommandBase : CommandBase
    {
        /// <summary>
        /// May be null; every status report uses ?.Invoke, so a command with no status sink still
        /// runs.
        /// </summary>
        private readonly SetText _updateStatus;

        protected RegionalSimulationCommandBase(SetText updateStatus)
        {
            // The command stays bound to the project that was active when it was created.
            Project = Service<IProjectService>.Get().ActiveProject;
            if (Project == null)
            {
                throw new InvalidOperationException("Cannot run a regional simulation if there is no active project");
            }
            // An explicit cast passes null through, so AnalysisArea is null when the project
            // returns no such item.
            AnalysisArea = (AnalysisArea)Project.GetItem(typeof(AnalysisArea));
            _updateStatus = updateStatus;
        }

        protected IProject Project { get; }

        protected AnalysisArea AnalysisArea { get; }

        /// <summary>The price list of the default control category, read when the command runs.</summary>
        protected Pricelist Pricelist { get; private set; }

        protected IList<Type> SelectedTypes { get; set; }

        protected IDictionary<Type, IList<ResultProperty>> SelectedProperties { get; set; }

        protected bool VerboseOutput { get; set; }

        protected abstract bool PriceListIsValid(Pricelist pricelist);

        protected abstract bool SetResultConfiguration();

        protected abstract bool SetSimulationSettingsFromUserInput();

        /// <summary>Returns null when there is nothing to run.</summary>
        protected abstract ILongRunningOperation GetSimulationController();

        protected abstract void DeleteSimulation();

        public override void Do()
        {
            try
            {
                Pricelist = ControlCategory.GetDefault(Project, ControlCategoryType.ControlCategory).GetPricelist(TreatmentType.Cleaning, false);
                // The checks short-circuit in this order, so a false from one skips the rest, and
                // the command returns without any status message.
                if (!PriceListIsValid(Pricelist) || !SetResultConfiguration() || !SetSimulationSettingsFromUserInput())
                {
                    return;
                }

                var project = Project as Project;
                // The save applies only to a concrete Project that is changed and not read-only,
                // and it runs before the controller is requested.
                if (project != null && project.IsChanged() && !project.ReadOnly)
                {
                    new SaveProjectCommand(project).Do();
                }

                var controller = GetSimulationController();
                if (controller == null)
                {
                    return;
                }

                // The timer starts before the dialog opens, so the elapsed time includes time
                // spent in the dialog. Ticks are 100 ns units, so a difference of 600,000,000
                // prints as 00:01:00.
                long start = DateTime.Now.Ticks;
                using (var progress = new ProgressForm(controller))
                {
                    // Only Cancel and Abort delete the simulation; any other result, OK included,
                    // is reported as completed.
                    switch (progress.ShowDialog())
                    {
                        case DialogResult.Cancel:
                            _updateStatus?.Invoke("Regional Simulation Cancelled");
                            DeleteSimulation();
                            break;
                        case DialogResult.Abort:
                            _updateStatus?.Invoke("Regional Simulation Failed");
                            new ErrorDialog(progress.Error, true).ShowDialog();
                            DeleteSimulation();
                            break;
                        default:
                            _updateStatus?.Invoke("Regional Simulation Completed, time elapsed: " + new TimeSpan(DateTime.Now.Ticks - start));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from any earlier step end here, including the checks and the save;
                // this path shows the error but does not call DeleteSimulation.
                _updateStatus?.Invoke("Regional Simulation Failed");
                new ErrorDialog(e, true).ShowDialog();
            }
        }
    }
}
