/*
 * Adds a new AnalysisArea to each newly created project, but only while IncludeInNewProjects is
 * set. It does this by subscribing to the project service's ProjectCreated event in Activate and
 * unsubscribing in Deactivate; each new project also gets the default forest domain template.
 * Stand object data is not built here; each request creates a
 * ForestManager for the given database and passes the register id on.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [Service]
    public class ForestService : ServiceBase, IForestService
    {
        IProjectService _projectService;
        public override void Activate()
        {
            base.Activate();
            _projectService = Service<IProjectService>.Get();

            // Without a project service there is no subscription, and Deactivate checks the same
            // field, so both steps are skipped together.
            if (_projectService != null)
                _projectService.ProjectCreated += projectCreated;
        }
        public override void Deactivate()
        {
            base.Deactivate();
            if (_projectService != null)
                _projectService.ProjectCreated -= projectCreated;
        }

        private void projectCreated(object sender, ProjectEventArgs e)
        {
            // The flag is read each time a project is created, not at subscription, so changing it
            // after Activate affects later projects.
            if(e.Project != null && _includeInNewProjects)
            {
                AnalysisArea aa = new();
                e.Project.AddItem(aa);
            }
            // Every new project gets the default forest domain template, which simulations use.
            if (e.Project != null)
                ForestDomainHandling.ForestDomainTemplate.CreateDefaultTemplate(e.Project);
        }

        bool _includeInNewProjects;
        public bool IncludeInNewProjects { get { return _includeInNewProjects; } set { _includeInNewProjects = value; } }

        /// <summary>
        /// Method to get data about stands on objects as input to forest matching
        /// </summary>
        /// <param name="db">Database access information.</param>
        /// <param name="standRegisterId">For example project Id.</param>
        /// <returns>Object data about stands.</returns>
        public IList<StandObjectData> GetStandObjects(DBInfo db, int standRegisterId)
        {
            return new ForestManager(db).GetStandObjects(standRegisterId);
        }

        /// <summary>
        /// The stand registers of the database.
        /// </summary>
        public dsForest.StandRegisterDataTable GetStandRegisters(DBInfo db)
        {
            return new ForestManager(db).GetStandRegisters();
        }
    }
}
