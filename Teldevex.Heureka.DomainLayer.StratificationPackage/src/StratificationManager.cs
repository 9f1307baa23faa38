/*
 * StratificationManager serves Stratification instances from a StratificationDb, either one fixed
 * by the DBInfo constructor or one that follows the active project when the service manager
 * activates it. Activate resolves the project service, subscribes to active-project changes and
 * loads the current project; Deactivate removes both subscriptions. _db is replaced whenever the
 * active project changes or its analysis area reports a different forest database, and stays null
 * while there is no project or analysis area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
  /// <summary>
  /// Service that allows retrieving of Stratification instances 
  /// from the storage.
  /// </summary>
  [Service]
  internal class StratificationManager : ServiceBase, ISampleDesignService
  {
    private StratificationDb _db;
    private IProjectService _projectService;
    private IProject _currentProject;

    /// <summary>
    /// Create an instance of the StratificationManager
    /// </summary>
    /// <param name="db">Database connection</param>
    public StratificationManager(DBInfo db)
    {
      if (db == null)
      {
        throw new ArgumentNullException("db");
      }

      _db = new StratificationDb(db);
    }

    /// <summary>
    /// Initializing constructor used when the service is activated by the Service
    /// manager
    /// </summary>
    public StratificationManager()
    {
    }

    /// <summary>
    /// List all available stratifications.
    /// </summary>
    public IList<Stratification> ListStratifications()
    {
      return _db.GetStratifications();
    }

    public Stratification GetStratification(Guid stratificationGUID)
    {
      return _db.GetStratification(stratificationGUID);
    }

    public override void Activate()
    {
      base.Activate();

      // Must be resolved before loadCurrentProject, which reads ActiveProject from it.
      _projectService = Service<IProjectService>.Get();
      _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;

      loadCurrentProject();
    }

    public override void Deactivate()
    {
      base.Deactivate();

      if (_projectService != null)
      {
        _projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
        _projectService = null;
      }

      if (_currentProject != null)
      {
        _currentProject.PropertyChanged -= _currentProject_PropertyChanged;
        _currentProject = null;
      }
    }

    private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
    {
      loadCurrentProject();
    }

    /// <summary>
    /// Unsubscribes from the previous project first so handlers do not pile up, and clears _db so a
    /// project without an AnalysisArea leaves it null.
    /// </summary>
    private void loadCurrentProject()
    {
      if (_currentProject != null)
      {
        _currentProject.PropertyChanged -= _currentProject_PropertyChanged;
      }
      _currentProject = _projectService.ActiveProject;
      _db = null;
      if (_currentProject != null)
      {
        AnalysisArea analysisArea = ProjectItemLoader<AnalysisArea>.GetItem(_currentProject);
        if (analysisArea != null)
        {
          _db = new StratificationDb(analysisArea.ForestDb);
        }
        _currentProject.PropertyChanged += _currentProject_PropertyChanged;
      }
    }

    /// <summary>
    /// Only events whose sender is an AnalysisArea are handled; the database is rebuilt when none
    /// exists or ForestDb differs from the current one by !=.
    /// </summary>
    private void _currentProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      AnalysisArea ana = sender as AnalysisArea;
      if (ana != null)
      {
        if (_db == null || ana.ForestDb != _db.DB)
        {
          _db = new StratificationDb(ana.ForestDb);
        }
      }
    }
  }
}
