/*
 * Tracks the selected object and tells subscribers when it changes, loads the UI culture from
 * interface settings once, and exposes the shared OutputWindow and its own CommandManager. After
 * Activate it listens for active-project changes on the project service. On each change it swaps
 * which project is registered with the command manager, clears the selection and resets the
 * manager. Deactivate removes that subscription, so no project tracking happens outside an
 * Activate/Deactivate pair.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using System;
using System.ComponentModel;
using System.Globalization;
namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling
{
	[Service]
	class EnviromentService : ServiceBase, IEnvironmentService
	{
		private CultureInfo _currentUICulture;
		private OutputWindow _outputWindow;
		private CommandManager _commandManager;
		private object _selectedObject;
		private object[] _selectedObjects;
		private event EventHandler<ObjectEventArgs> _selectedObjectChanged;
		private IUndoablePropertyChanged _currentProject;


		public EnviromentService()
		{
			_outputWindow = OutputWindow.Instance;
			_commandManager = new CommandManager();
		}


		public object SelectedObject
		{
			get { return _selectedObject; }
		}

		/// <summary>
		/// The object is stored even when nobody listens. The result is whatever the handlers left
		/// in PropertyFound after all of them ran; with no subscribers the result is false. The
		/// descriptor defaults to null.
		/// </summary>
		public bool SetSelectedObject(object obj, PropertyDescriptor pd = null)
		{
			_selectedObject = obj;
			if (_selectedObjectChanged != null)
			{
				var eventsArguments = new ObjectEventArgs(obj, pd);
				_selectedObjectChanged(this, eventsArguments);
				return eventsArguments.PropertyFound;
			}
			else
			{
				return false;
			}
		}

		public event EventHandler<ObjectEventArgs> SelectedObjectChanged
		{
			add
			{
				_selectedObjectChanged += value;
			}
			remove
			{
				_selectedObjectChanged -= value;
			}
		}

		public CommandManager CommandManager
		{
			get { return _commandManager; }
		}

		public OutputWindow OutputWindow
		{
			get { return _outputWindow; }
		}

		private bool _cultureLoaded = false;

		/// <summary>
		/// Returns true only on the first successful load. If a culture is already held it returns
		/// false without rereading settings. If the CultureInfo constructor throws, for example on
		/// an unknown culture name, it also returns false and the culture stays null, so a later
		/// call tries again.
		/// </summary>
		public bool LoadCulture()
		{
			if (_currentUICulture != null)
				return false; // already loaded

			var cultureString = AppSettingsManager.Settings<InterfaceSettings>().CultureString();
			try
			{
                _currentUICulture = new CultureInfo(cultureString);
				_cultureLoaded = true;
            }
            catch (Exception)
			{
				return false;
            }
            return true;
		}

		public bool CultureLoaded
		{
			get { return _cultureLoaded; }
		}

		public CultureInfo CurrentUICulture
		{
			get { return _currentUICulture; }
		}

		public override void Activate()
		{
			base.Activate();
			// The event fires only on later changes, so loadProject runs here once to pick up the
			// project that is already active.
			Service<IProjectService>.Get().ActiveProjectChanged += EnviromentService_ActiveProjectChanged;
			loadProject();
		}

		public override void Deactivate()
		{
			Service<IProjectService>.Get().ActiveProjectChanged -= EnviromentService_ActiveProjectChanged;
			base.Deactivate();
		}

		private void EnviromentService_ActiveProjectChanged(object sender, EventArgs e)
		{
			loadProject();
		}

		/// <summary>
		/// The old project is unregistered before the reference is overwritten, otherwise it could
		/// never be removed. The selection is cleared so nothing from the previous project stays
		/// selected. Reset runs last, after the new project is registered.
		/// </summary>
		private void loadProject()
		{
			if (_currentProject != null)
			{
				_commandManager.RemoveAutomaticCommand(_currentProject);
			}
			var newProject = Service<IProjectService>.Get().ActiveProject;
			_currentProject = newProject;
			SetSelectedObject(null);
			if (_currentProject != null)
			{
				_commandManager.AddAutomaticCommand(_currentProject);
			}
			_commandManager.Reset();
		}
	}

}
