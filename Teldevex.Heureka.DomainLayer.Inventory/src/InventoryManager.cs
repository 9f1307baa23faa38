using System;
using System.Collections.Generic;
using System.ComponentModel;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Manages inventories
    /// </summary>
    /// <remarks>
    /// This class is a subclass to ServiceBase and can thereby be referenced
    /// as an interface defined in IService.
    /// <seealso cref="Teldevex.Heureka.BaseLayer.Services.ServiceBase"/>
    /// </remarks>
    [Service]
    public class InventoryManager : ServiceBase, IInventoryService
    {
        private InventoryDb _db;
        private IProjectService _projectService;
        private IProject _currentProject;

        /// <summary>
        /// All defined inventories, this value may change when activated or deactivated
        /// for filtering. Do not subscribe directly on this collection, use the InventoriesChangedEvent
        /// instead.
        /// </summary>
        /// <remarks>
        /// Do not alter object from this list!
        /// </remarks>
        private IList<Inventory> _inventories;
        /// <summary>
        /// Selected inventory guid
        /// </summary>
        Guid _selectedInventoryGuid;
        /// <summary>
        /// Triggered when all inventories are changed
        /// </summary>
        private event EventHandler _inventoriesChanged;
        /// <summary>
        /// Triggered when selected inventory is changed
        /// </summary>
        private event EventHandler _selectedInventoryChanged;
        #region Constructor and properties
        /// <summary>
        /// Constructor
        /// </summary>
        public InventoryManager()
        {
            _selectedInventoryGuid = Guid.Empty;
        }
        /// <summary>
        /// Gets and sets selected inventory
        /// </summary>
        /// <remarks>
        /// Do not alter object from this list!
        /// </remarks>
        public Inventory SelectedInventory
        {
            get
            {
                // Null until ListInventories has run at least once, so the selection cannot be
                // resolved before that and reads as null.
                if (_inventories == null)
                    return null;

                // The selection is kept as a guid, not a reference, so it survives a reload of
                // _inventories as long as an inventory with the same guid is still listed.
                foreach (Inventory inv in _inventories)
                {
                    if (inv.InventoryGuid.Equals(_selectedInventoryGuid))
                        return inv;
                }
                return null;
            }
            set
            {
                // Assigning null and clearing both store Guid.Empty, so an empty selection is a
                // single state.
                Guid newId = value == null ? Guid.Empty : value.InventoryGuid;
                // The event is raised only on a real change, so setting the same inventory twice
                // notifies nobody.
                if (newId != _selectedInventoryGuid)
                {
                    _selectedInventoryGuid = newId;
                    // Raise event
                    if (_selectedInventoryChanged != null)
                        _selectedInventoryChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Publics events
        /// <summary>
        /// Triggered when list of inventories are modified
        /// </summary>
        public event EventHandler InventoriesChanged
        {
            add { _inventoriesChanged += value; }
            remove { _inventoriesChanged -= value; }
        }
        /// <summary>
        /// Triggered when selected inventory are modified
        /// </summary>
        public event EventHandler SelectedInventoryChanged
        {
            add { _selectedInventoryChanged += value; }
            remove { _selectedInventoryChanged -= value; }
        }
        #endregion


        /// <summary>
        /// List all inventories
        /// </summary>
        /// <remarks>
        /// Do not alter object in this list!
        /// </remarks>
        public IList<Inventory> ListInventories()
        {
            // If we don't have a project, do nothing
            if (_db == null)
                return new Inventory[0];

            // Each call reloads from the database and replaces the cached list that
            // SelectedInventory searches.
            _inventories = _db.GetInventories();

            // Select inventory, if it isn't visible
            bool visible = false;
            foreach (Inventory inv in _inventories)
            {
                if (inv.InventoryGuid.Equals(_selectedInventoryGuid))
                {
                    visible = true;
                    break;
                }
            }

            // A selection whose guid is no longer listed is cleared here, which raises
            // SelectedInventoryChanged once.
            if (!visible)
                SelectedInventory = null;

            return _inventories;
        }
        /// <summary>
        /// Called when service is activated
        /// </summary>
        public override void Activate()
        {
            base.Activate ();

            // Subscribe on changes in active project
            _projectService = Service<IProjectService>.Get();
            // The handler stays attached until Deactivate removes it, so Activate and Deactivate
            // must be called in pairs.
            _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
            loadCurrentProject();
        }
        /// <summary>
        /// Deactivates the service
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            // Remove delegates declared in Activate method
            if (_projectService != null)
            {
                // Detaching here stops project switches from reaching a deactivated service.
                _projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
                _projectService = null;
            }
            // The project's PropertyChanged holds a reference to this service, so it is detached
            // before the field is dropped.
            if (_currentProject != null)
            {
                ((INotifyPropertyChanged)_currentProject).PropertyChanged -= _currentProject_PropertyChanged;
                _currentProject = null;
            }

        }

        /// <summary>
        /// Raise InventoriesChanged event
        /// </summary>
        internal void OnInventoriesChanged()
        {
            if (_inventoriesChanged != null)
                _inventoriesChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Callback for active project changes
        /// </summary>
        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            loadCurrentProject();
        }

        /// <summary>
        /// Rebinds to the active project; runs on activation and on every active project change.
        /// </summary>
        private void loadCurrentProject()
        {
            // Make sure to remove old delegates
            if (_currentProject != null)
                ((INotifyPropertyChanged)_currentProject).PropertyChanged -= _currentProject_PropertyChanged;

            // The old subscription is removed first, so switching projects never leaves two
            // handlers attached.
            _currentProject = _projectService.ActiveProject;
            // Cleared before any lookup, so a project without an AnalysisArea leaves the manager
            // with no database and ListInventories returns an empty array.
            _db = null;

            // The selection is cleared whenever the project changes, even if the new project holds
            // an inventory with the same guid.
            SelectedInventory = null;

            // Subscribe to changes in this project and get current forest db
            if (_currentProject != null)
            {
                // A project may have no AnalysisArea; the PropertyChanged subscription is still
                // added so a later ForestDb assignment can create the database.
                AnalysisArea forestEnv = ProjectItemLoader<AnalysisArea>.GetItem(_currentProject);
                if (forestEnv != null)
                    _db = new InventoryDb(forestEnv.ForestDb);

                ((INotifyPropertyChanged)_currentProject).PropertyChanged += _currentProject_PropertyChanged;
            }

            // Inform subscribers
            OnInventoriesChanged();
        }

        /// <summary>
        /// Callback for happens in current project
        /// </summary>
        private void _currentProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ForestDb change on an AnalysisArea sender is handled; other properties and
            // senders are ignored.
            if (sender is AnalysisArea && e.PropertyName == "ForestDb")
            {
                AnalysisArea fileManager = (AnalysisArea)sender;
                // The database is replaced only when ForestDb differs from the one in use, so a
                // repeated notification with the same value raises no events.
                if (_db == null || !fileManager.ForestDb.Equals(_db.DB))
                {
                    // Reset current inventory
                    SelectedInventory = null;

                    // Save new forest db and raise event
                    _db = new InventoryDb(fileManager.ForestDb);
                    OnInventoriesChanged();
                }
            }
        }


    }
}
