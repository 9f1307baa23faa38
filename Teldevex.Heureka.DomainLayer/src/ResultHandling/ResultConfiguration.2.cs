/*
 * Holds a project's result settings and tracks whether they have changed since the last save. The
 * settings are the target database for results, a name, a fixed identity Guid and the last
 * selected result properties. Instances are found through the project, and the property setters
 * raise property notifications and ItemChanged and set the changed flag, which SetSaved clears.
 * Serialization writes name, Guid and database through SerializationWriter and the last selected
 * properties as a separate named entry, and the private constructor reads them back in the same
 * order. A deserialized instance has no project until ProjectLoaded supplies one.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.Serialization;
using System.Security;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Job;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable, ProjectItemEditor(typeof(ResultConfigurationControl)), Description("Results")]  
    public class ResultConfiguration : UndoablePropertyChangedBase, ISerializable, IProjectItem, IDisposable
    {
        private DBInfo _targetDb;
        private string _name;
        private Guid _guid;
        private bool _isChanged;
        private IProject _project;
        private SimulationManager _simulationManager;
        private bool _disposed;
        private ResultPropertyCollection _lastSelectedResultProperties;

        /// <summary>
        /// New configurations start marked as changed, so IsChanged reports them as unsaved until
        /// SetSaved is called.
        /// </summary>
        public ResultConfiguration(IProject project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            _name = "Default";
            _guid = Guid.NewGuid();
            _isChanged = true;
            _project = project;
            _lastSelectedResultProperties = null;

        }

        /// <summary>
        /// Reads the fields in the order GetObjectData writes them: name, Guid, then the database
        /// object. The database goes through the TargetDb setter, so a non-null value can trigger
        /// InitializeDatabase and setChanged. For that reason _isChanged is reset to false at the
        /// end, so a freshly loaded item counts as saved.
        /// </summary>
        private ResultConfiguration(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                TargetDb = (DBInfo)reader.ReadObject();

                // GetValue throws when the entry is absent or cannot be read, and the catch turns
                // any such failure into a null selection instead of failing the whole load.
                try
                {
                    _lastSelectedResultProperties = (ResultPropertyCollection)info.GetValue("LastSelectedProperties", typeof(ResultPropertyCollection));
                }
                catch
                {
                    _lastSelectedResultProperties = null;
                }

            }
            _isChanged = false;
        }

        
        
        /// <summary>
        /// Returns null for a null project; otherwise returns the project's item of this type, cast
        /// directly.
        /// </summary>
        public static ResultConfiguration GetResultConfiguration(IProject project)
        {
            if (project == null)
            {
                return null;
            }
            return (ResultConfiguration)project.GetItem(typeof(ResultConfiguration));
        }

        public static ResultConfiguration GetResultConfiguration()
        {
            return ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
        }

        [Description("Target database for project results")]
        [Category("Target")]
        [DbDescriptor(false)]
        [global::System.ComponentModel.Editor(typeof(DBInfoEditor), typeof(global::System.Drawing.Design.UITypeEditor))]
        public DBInfo TargetDb
        {
            get { return _targetDb; }
            set
            {
                // The database is re-initialized and the change reported only when one side is
                // null or the connection strings differ. Example: assigning a different DBInfo
                // object with the same connection string stores the new object but raises no
                // notification and leaves the changed flag alone.
                if (_targetDb != value)
                {
                    DBInfo oldValue = this._targetDb;
                    _targetDb = value;
                    if (oldValue == null || _targetDb == null || _targetDb.ConnectionString != oldValue.ConnectionString)
                    {
                        // InitializeDatabase runs only when the result service is loaded, and it
                        // checks the database against the tables registered with that service so
                        // far.
                        if (ServiceManager.Instance.IsServiceLoaded<IResultService>())
                        {
                            Service<IResultService>.Get().InitializeDatabase(_targetDb);
                        }
                        NotifyPropertyChanged(oldValue, value, "TargetDb");
                        setChanged(true);
                    }
                }
            }
        }

        /// <summary>
        /// Created lazily from the project known at first access, so on a deserialized instance
        /// accessed before ProjectLoaded it is built with a null project.
        /// </summary>
        public SimulationManager SimulationManager
        {
            get
            {
                if (_simulationManager == null)
                {
                    _simulationManager = new SimulationManager(this._project);
                }
                return _simulationManager;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public ResultPropertyCollection LastSelectedResultProperties
        {
            get { return _lastSelectedResultProperties; }
            // This setter does not compare values, so assigning the same collection still notifies
            // and raises ItemChanged.
            set
            {
                ResultPropertyCollection old = _lastSelectedResultProperties;
                _lastSelectedResultProperties = value;
                NotifyPropertyChanged(old, value, "LastSelectedResultProperties");
                setChanged(true);
            }
        }
                
        /// <summary>
        /// Runs only once. Clearing the cached SimulationManager means a later access to that
        /// property builds a new one.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _simulationManager = null;
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// A false argument does nothing, so this never clears the flag; only SetSaved does. A true
        /// argument raises ItemChanged every time, even when the item was already changed.
        /// </summary>
        private void setChanged(bool changed)
        {
            if (!_isChanged && changed)
            {
                _isChanged = true;
            }
            if (changed)
            {
                EventHandler handler = ItemChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ItemChanged;

        #region IProjectItem Members

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // ChangeProperty's result is passed on as whether a change happened, so
                // ItemChanged is raised only when it returns true.
                setChanged(ChangeProperty(ref _name, value, "Name"));
            }
        }

        public Guid Guid
        {
            get
            {
                return _guid;
            }
        }

        public bool IsChanged()
        {
            return _isChanged;
        }

        public void SetSaved()
        {
            _isChanged = false;
        }

        public void ProjectLoaded(IProject project)
        {
            _project = project;
        }

        #endregion

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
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
