/*
 * Holds one project's result settings (the target database, a lazily built simulation manager and
 * the result properties last picked) and tracks whether they need saving. Setting the target
 * database asks the result service, when it is loaded, to initialize that database, then raises a
 * property-change notice and sets the unsaved-changes flag. Renaming and picking properties set
 * the same flag. The flag is cleared only by SetSaved or at the end of deserialization. Name, Guid
 * and target database go through the project's serialization writer, and the selected properties
 * are stored as a separate named entry.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using System.Drawing.Design;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Represents the result configuration of a project, holding the target
    /// database for results and the last selected result properties.
    /// </summary>
    [Description("Results"), Serializable]
    [ProjectItemEditor(typeof(ResultConfigurationControl))]
    public class ResultConfiguration : UndoablePropertyChangedBase, ISerializable, IProjectItem, IDisposable
    {

        private DBInfo _targetDb;
        private string _name;
        private Guid _guid;
        private bool _isChanged;
        private IProject _project;
        private SimulationManager _simulationManager;

        /// <summary>
        /// Creates a new ResultConfiguration object
        /// </summary>
        /// <param name="project"></param>
        public ResultConfiguration(IProject project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            _name = "Default";
            _guid = Guid.NewGuid();
            // A new configuration starts with unsaved changes, while a deserialized one starts
            // without.
            _isChanged = true;
            _project = project;
            _lastSelectedResultProperties = null;
        }

        /// <summary>
        /// Used by serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private ResultConfiguration(SerializationInfo info, StreamingContext context)
        {
            // Reads name, Guid and target database in the same order GetObjectData writes them, so
            // both sides must change together or saved projects no longer load.
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                // Goes through the TargetDb setter, not the field, so a non-null stored database
                // is passed to the result service if it is loaded and the changed flag gets set;
                // that flag is cleared again at the end of this constructor.
                TargetDb = (DBInfo)reader.ReadObject();
                if (TargetDb != null)
                {
                    // Every loaded target database is marked as MSSQL, whatever type it was saved
                    // with.
                    TargetDb.DbType = BaseLayer.Database.Common.DatabaseType.ResultDb;
                }
                try
                {
                    // SerializationInfo.GetValue throws when the entry is missing or can't be
                    // read, and any such failure leaves the selection null instead of failing the
                    // whole load.
                    _lastSelectedResultProperties = (ResultPropertyCollection)info.GetValue("LastSelectedProperties", typeof(ResultPropertyCollection));
                }
                catch
                {
                    _lastSelectedResultProperties = null;
                }
            }
            // Without this, loading a project that has a target database would report unsaved
            // changes straight away.
            _isChanged = false;
        }

        /// <summary>
        /// Retrieves the result configuration registered with given project.  Used by service locator.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static ResultConfiguration GetResultConfiguration(IProject project)
        {
            if (project == null)
                return null;
            return project.GetItem<ResultConfiguration>();
        }

        /// <summary>
        /// Will always return null if no active project exists.
        /// </summary>
        /// <returns></returns>
        public static ResultConfiguration GetResultConfiguration()
        {
            // Returns null when the project service has no active project, because the overload
            // above returns null for a null project.
            return GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
        }

        /// <summary>
        /// Gets or sets the database where the result is stored
        /// </summary>
        [Category("Target"), Description("Target database for project results"), Editor(typeof(DBInfoEditor), typeof(UITypeEditor)), DbDescriptor(false)]
        public DBInfo TargetDb
        {
            get
            {
                return _targetDb;
            }
            set
            {
                if (_targetDb != value)
                {
                    DBInfo oldInfo = _targetDb;
                    _targetDb = value;
                    // Only a switch to or from null, or a different connection string, counts as a
                    // change. Example: replacing one DBInfo with another object holding the same
                    // connection string stores the new reference but skips initialization,
                    // notification and the changed flag.
                    if (oldInfo == null || _targetDb == null || _targetDb.ConnectionString != oldInfo.ConnectionString)
                    {
                        // The result service is called only when it is already loaded, so this
                        // setter also works before that service exists.
                        if (ServiceLocator.GetServiceManager().IsServiceLoaded<IResultService>())
                        {
                            Service<IResultService>.Get().InitializeDatabase(_targetDb);
                        }
                        NotifyPropertyChanged(oldInfo, value, "TargetDb");
                        setChanged(true);
                    }
                }
            }
        }

        /// <summary>
        /// Built on first access with whatever project is stored at that moment; ProjectLoaded
        /// later replaces the stored project but not an already built manager.
        /// </summary>
        public SimulationManager SimulationManager
        {
            get
            {
                if (_simulationManager == null)
                {
                    _simulationManager = new SimulationManager(_project);
                }
                return _simulationManager;
            }
        }

        /// <summary>
        /// Disposes the result configuration
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //Save last selected properties in result config
        private ResultPropertyCollection _lastSelectedResultProperties;
        public ResultPropertyCollection LastSelectedResultProperties
        {
            get { return _lastSelectedResultProperties; }
            set
            {
                // Unlike TargetDb, this setter notifies and marks the configuration changed even
                // when the same collection is assigned again.
                var oldValue = _lastSelectedResultProperties;
                _lastSelectedResultProperties = value;
                NotifyPropertyChanged(oldValue, value, "LastSelectedResultProperties");
                this.setChanged(true);
            }
        }
        #region Dispose functionality
        /// <summary>
        /// Repeated calls return at once. Disposing only drops the simulation manager reference,
        /// and the getter builds a new one on the next access.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _simulationManager = null;
            }
            _disposed = true;
        }
        private bool _disposed;
        #endregion

        /// <summary>
        /// The flag is only ever raised here, never cleared, so passing false does nothing.
        /// ItemChanged fires on every true call, even when the flag was already set.
        /// </summary>
        private void setChanged(bool changed)
        {
            if (!_isChanged & changed)
                _isChanged = true;
            if (changed && ItemChanged != null)
                ItemChanged(this, EventArgs.Empty);
        }

        #region IProjectItem Members

        /// <summary>
        /// Occurs if target db for this config is changed or the configuration has changed.
        /// </summary>
        public event EventHandler ItemChanged;

        /// <summary>
        /// Name of the itemn (project specific)
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The result of ChangeProperty decides whether the item is marked changed and
                // whether ItemChanged fires.
                setChanged(ChangeProperty(ref _name, value, "Name"));
            }
        }

        /// <summary>
        /// Guid of the itemn (always unique)
        /// </summary>
        public Guid Guid
        {
            get { return _guid; }
        }

        /// <summary>
        /// Indicated if the item has unsaved changes
        /// </summary>
        public bool IsChanged()
        {
            return _isChanged;
        }

        /// <summary>
        /// Called when the item has been saved
        /// </summary>
        public void SetSaved()
        {
            // Apart from the deserializing constructor, this is the only place that clears the
            // unsaved-changes flag.
            _isChanged = false;
        }

        /// <summary>
        /// Called after the project has been loaded and after the event
        /// </summary>
        /// <param name="project"></param>
        public void ProjectLoaded(IProject project)
        {
            _project = project;
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Used by serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The writer's output goes into info through AddToInfo, and the selection is added
            // afterwards as its own named entry, which is why the constructor reads it from info
            // directly.
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(_name);
                writer.Write(_guid);
                writer.WriteObject(_targetDb);
                writer.AddToInfo(info);
                info.AddValue("LastSelectedProperties", _lastSelectedResultProperties, typeof(ResultPropertyCollection));
            }
        }
        #endregion
    }
}
