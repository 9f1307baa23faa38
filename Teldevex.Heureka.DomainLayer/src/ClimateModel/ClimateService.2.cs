/*
 * Supplies climate scenarios from a climate database that it rebuilds whenever the active
 * project's analysis area gets a forest database. Activate subscribes to active-project changes,
 * and SetProject moves a PropertyChanged subscription from the old project's analysis area to the
 * new one's. When the ForestDb property changes, or a project is set, a new ClimateDb is built
 * around that forest database and pending references on the project are resolved. GetScenarios
 * needs the database to be set first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Events;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ClimateModel.DB;
using Teldevex.Heureka.DomainLayer.ForestModel.Derivation;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    [ServiceAttribute]
    class ClimateService : ServiceBase, IClimateService
    {
        #region IClimateService Members

        IClimateDb _climateDb;
        public IClimateDb ClimateDb
        {
            get { return _climateDb; }
            set { _climateDb = value; }
        }

        /// <summary>
        /// Builds new ClimateScenario objects on each call, so callers receive fresh instances that
        /// compare equal by description and version. A null version column becomes 1.
        /// </summary>
        public IList<ClimateScenario> GetScenarios()
        {
            if (_climateDb == null)
            {
                throw new InvalidOperationException("Climate DB is not initialized");
            }
            List<ClimateScenario> projects = new List<ClimateScenario>();
            foreach (ScenarioDataSet.ScenarioRow row in _climateDb.GetScenarioDataTable().Rows)
            {
                projects.Add(new ClimateScenario(row.ScenarioGuid, row.Description, row.CreatedDate, row.CreatedBy, row.IsVersionNull() ? 1 : row.Version));
            }
            return projects;
        }

        #endregion

        public override void Activate()
        {
            base.Activate();

            _projectService = Service<IProjectService>.Get();
            if (_projectService != null)
            {
                _projectService.ActiveProjectChanged += new EventHandler(_projectService_ActiveProjectChanged);
                // Applies the project that is already active, since the change event only reports
                // later switches.
                SetProject(_projectService.ActiveProject);
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            if (_projectService != null)
                _projectService.ActiveProjectChanged -= new EventHandler(_projectService_ActiveProjectChanged);
            // Unhooks the analysis area handler but leaves _climateDb as it was.
            SetProject(null);
        }

        private IProjectService _projectService;

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            SetProject(_projectService.ActiveProject);
        }

        private IProject _project;

        private void SetProject(IProject project)
        {
            // Unsubscribes from the previous project's analysis area first, so an old area no
            // longer replaces the database.
            if (_project != null)
            {
                DomainLayer.Forest.AnalysisArea analysisArea = (Forest.AnalysisArea)_project.GetItem(typeof(Forest.AnalysisArea));
                if (analysisArea != null)
                    analysisArea.PropertyChanged -= analysisArea_PropertyChanged;
            }

            _project = project;
            if (_project != null)
            {
                DomainLayer.Forest.AnalysisArea analysisArea = (Forest.AnalysisArea)_project.GetItem(typeof(Forest.AnalysisArea));
                if (analysisArea != null)
                {
                    analysisArea.PropertyChanged += analysisArea_PropertyChanged;

                    // Only a project with an analysis area sets the database; otherwise the
                    // previous database stays in place.
                    setClimateDb(analysisArea.ForestDb);
                }
            }
        }

        private void analysisArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Forest.AnalysisArea analysisArea = sender as Forest.AnalysisArea;
            if (analysisArea == null)
                return;

            if(e.PropertyName == "ForestDb")
            {
                setClimateDb(analysisArea.ForestDb);
            }
        }

        private void setClimateDb(DBInfo forestDb)
        {
            // A null forest database keeps the current climate database instead of clearing it.
            if (forestDb == null)
                return;

            _climateDb = new ClimateDb(forestDb);

            Project project = _project as Project;
            if(project!=null)
            {
                // Runs after _climateDb is replaced, and only when the project is the concrete
                // Project type.
                project.ResolvePendingReferences();
            }
        }
    }
}
