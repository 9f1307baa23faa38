/*
 * Picks the simulation whose forest data the overview shows: the result selection dialog on the
 * active project's simulations, one at a time.
 */
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class ForestDataOverviewDialog : SelectSimulationDialog
    {
        public ForestDataOverviewDialog()
            : base(((ResultConfiguration)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(ResultConfiguration))).SimulationManager)
        {
            MultiSelect = false;
        }

        public ISimulation SelectedSimulation => GetSelectedSimulation();
    }
}
