/*
 * Attaches a result configuration to projects and checks the result database against the tables
 * that other components register. Activate subscribes to project creation and to changes of the
 * active project, and Deactivate removes the same handlers, so the handlers run only between those
 * two calls. Each handler adds a configuration only when its own switch property is on.
 */
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using System;
using System.Collections.Generic;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

[Service]
public class ResultService : ServiceBase, IResultService
{
    private IProjectService _projectService;

    private bool _includeInNewProjects;

    private readonly List<DataTable> _requiredTables = [];

    public DataTable[] RequiredTables => _requiredTables.ToArray();

    private void projectCreated(object sender, ProjectEventArgs e)
    {
        if (e.Project != null && IncludeInNewProjects)
        {
            e.Project.AddItem(new ResultConfiguration(e.Project));
            // Where the result views keep the variables the user last chose to see.
            e.Project.AddItem(new ProjectHandling.ProjectConfiguration());
        }
    }

    private void projectChanged(object sender, EventArgs e)
    {
        var project = _projectService.ActiveProject;
        // The lookup stops an opened project that already has a configuration from getting a
        // second one.
        if (project != null && AddToProjectsWhenMissing && ResultConfiguration.GetResultConfiguration(project) == null)
        {
            project.AddItem(new ResultConfiguration(project));
        }
        if (project != null && AddToProjectsWhenMissing && project.GetItem<ProjectHandling.ProjectConfiguration>() == null)
        {
            project.AddItem(new ProjectHandling.ProjectConfiguration());
        }
    }

    /// <summary>
    /// Tables pile up across calls with no duplicate check. They must be registered before
    /// InitializeDatabase to be part of the structure check.
    /// </summary>
    public void AddRequiredResultsTables(DataTable[] tables)
    {
        _requiredTables.AddRange(tables);
    }

    public void InitializeDatabase(DBInfo resultDb)
    {
        // A null database, or one whose provider is None, is skipped.
        if (resultDb is { Provider: not DbProvider.Unknown })
        {
            ResultDb.CheckDatabaseStructure(resultDb, _requiredTables.ToArray());
        }
    }

    public override void Activate()
    {
        base.Activate();
        _projectService = Service<IProjectService>.Get();
        if (_projectService != null)
        {
            _projectService.ProjectCreated += projectCreated;
            _projectService.ActiveProjectChanged += projectChanged;
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (_projectService != null)
        {
            _projectService.ProjectCreated -= projectCreated;
            _projectService.ActiveProjectChanged -= projectChanged;
        }
    }

    public bool IncludeInNewProjects
    {
        get { return _includeInNewProjects; }
        set { _includeInNewProjects = value; }
    }

    public bool AddToProjectsWhenMissing { get; set; }

}
