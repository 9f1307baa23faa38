/*
 * Supplies the climate database and its scenario list, keeping the database tied to the forest
 * database of the active project's analysis area. Activate subscribes to project changes and wires
 * up the current project at once. Each project switch moves the PropertyChanged subscription from
 * the old analysis area to the new one, and a change of the area's ForestDb property creates a new
 * climate database. Every new database triggers the project's pending-reference resolution, so
 * scenarios loaded earlier can be matched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    [Service]
    public class ClimateService : ServiceBase, IClimateService
    {
        // Properties

        private IProjectService _projectService;
        private IProject _project;

        public IClimateDb ClimateDb { get; set; }

        /// <summary>
        /// Builds new ClimateScenario objects on every call, so callers compare them through Equals
        /// rather than by reference.
        /// </summary>
        public IList<ClimateScenario> GetScenarios()
        {
            if (ClimateDb == null)
            {
                throw new InvalidOperationException("Climate DB is not initialized");
            }
            List<ClimateScenario> climateScenarios = new List<ClimateScenario>();
            foreach (ScenarioEntity scenario in ClimateDb.GetScenarioDataTable())
            {
                climateScenarios.Add(new ClimateScenario(scenario));
            }
            return climateScenarios;
        }

        // This like all other services is defined according to the code pattern specified
        // by the 'ServiceBase' class - even if there is much redundancy here.

        public override void Activate()
        {
            base.Activate();

            _projectService = Service<IProjectService>.Get();
            if (_projectService != null)
            {
                _projectService.ActiveProjectChanged += new EventHandler(_projectService_ActiveProjectChanged);
                setProject(_projectService.ActiveProject);
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            if (_projectService != null)
            {
                // Removing a freshly created delegate works because delegates for the same method
                // and target compare equal.
                _projectService.ActiveProjectChanged -= new EventHandler(_projectService_ActiveProjectChanged);
            }
            setProject(null);
        }

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            setProject(_projectService?.ActiveProject);
        }

        private void setProject(IProject project)
        {
            // The old area can only be reached through _project, so it must be unhooked before
            // _project is replaced.
            AnalysisArea oldArea = _project?.GetItem<AnalysisArea>();
            if (oldArea != null)
                oldArea.PropertyChanged -= analysisArea_PropertyChanged;

            _project = project;

            AnalysisArea newArea = _project?.GetItem<AnalysisArea>();
            if (newArea != null)
            {
                newArea.PropertyChanged += analysisArea_PropertyChanged;
                setClimateDb(newArea.ForestDb);
            }
        }

        private void analysisArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is AnalysisArea area))
            {
                return;
            }
            // Only a ForestDb change leads to a new climate database; all other property changes
            // of the area are ignored.
            if (e.PropertyName == "ForestDb")
            {
                setClimateDb(area.ForestDb);
            }

        }

        private void setClimateDb(DBInfo forestDb)
        {
            // A null forest database leaves the previous ClimateDb in place.
            if (forestDb == null)
            {
                return;
            }
            ClimateDb = new ClimateDb(forestDb);

            // If a project was loaded before the database became available, resolve
            // the pending scenario reference now that the database is connected.
            if (_project is Teldevex.Heureka.DomainLayer.ProjectHandling.Project project)
            {
                project.ResolvePendingReferences();
            }
        }
    }
}
