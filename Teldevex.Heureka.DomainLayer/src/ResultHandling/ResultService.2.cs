/*
 * Plugin service that keeps a list of tables the result database must contain, checks a database
 * against them, and adds a ResultConfiguration to projects. Activate subscribes to the project
 * service's creation and active-project events, and Deactivate unsubscribes from them.
 * IncludeInNewProjects controls adding on creation, and AddToProjectsWhenMissing controls adding
 * to an active project that has none.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ResultHandling {
    [Service]
    public class ResultService : ServiceBase, IResultService {
        private List<DataTable> _requiredTables = new List<DataTable>();        
        private IProjectService _projectService;
        private bool _includeInNewProjects;

        #region Events

        private void projectCreated(object sender, ProjectEventArgs e) {
            if (e.Project != null) {
                if (_includeInNewProjects) {
                    e.Project.AddItem(new ResultConfiguration(e.Project));
                }
            }
        }
        
        private void projectChanged(object sender, EventArgs e) {
            IProject p = _projectService.ActiveProject;
            if (p != null) {
                // Adds a configuration only when the project has none, so switching back to a
                // project does not give it a second one.
                if (AddToProjectsWhenMissing) {
                    if (ResultConfiguration.GetResultConfiguration(p) == null) {
                        p.AddItem(new ResultConfiguration(p));
                    }
                }
            }
        }
        #endregion

        public DataTable[] RequiredTables {
            // ToArray returns a copy, so callers cannot alter the registered list through it.
            get { return _requiredTables.ToArray(); }
        }

        /// <summary>
        /// Tables accumulate without any check for duplicates, and only tables added before
        /// InitializeDatabase runs take part in its check.
        /// </summary>
        public void AddRequiredResultsTables(DataTable[] tables) {
            _requiredTables.AddRange(tables);            
        }

        public void InitializeDatabase(DBInfo resultDb) {
            // A null database or one of unknown type is skipped without any check.
            if (resultDb != null && resultDb.Type != DBType.Unknown) {
                ResultDb.CheckDatabaseStructure(resultDb, _requiredTables.ToArray());
            }
        }


        #region Plugin Members

        public override void Activate() {
            base.Activate();           
            _projectService = Service<IProjectService>.Get();            
            if (_projectService != null) {
                _projectService.ProjectCreated += projectCreated;
                _projectService.ActiveProjectChanged += projectChanged;
            }
        }

        public override void Deactivate() {
            base.Deactivate();
            if (_projectService != null) {
                _projectService.ProjectCreated -= projectCreated;
                _projectService.ActiveProjectChanged -= projectChanged;
            }
        }
        #endregion

        public bool IncludeInNewProjects {
            get { return _includeInNewProjects; }
            set { _includeInNewProjects = value; }
        }
        public Boolean AddToProjectsWhenMissing { get; set; }
    }
}
