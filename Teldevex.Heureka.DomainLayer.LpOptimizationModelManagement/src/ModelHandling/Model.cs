using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ErrorHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
	/// <summary>
	/// correspond to the model in AMPL.
	/// Contains all the necessary element for the optimization model.
	/// Represents one optimization model.
	/// </summary>
	[Serializable]
	[DefaultProperty("Model")]
	public class Model : UndoablePropertyChangedBase, ISerializable, ICloneable, IDeserializationCallback, IEnumerable<ModelItem>
	{
		#region Private data

		private ExtendedBindingList<Set> _sets;
		private ExtendedBindingList<Variable> _variables; // name of the variables in the AMPL model.
		private ExtendedBindingList<ParameterBase> _parameters;
		private ExtendedBindingList<ConstraintHeureka> _constraints;
		private List<Folder> _folders;
		private List<SolverResult> _solverResults;
		private ModelStatus _state; // state in the process of execution in AMPL.
		private bool _caseSensitive = false;
		private const string _1_MODEL_INFO = "2. Model Information";
		private const string _2_COLLECTIONS = "3. Variables & Constrains";
		private const string _4_MOREINFO = "4. More information";
		private bool _comments = true;
		private Guid _guid;
		private IList<Simulation> _simulations;
		private CompositeHash _simulationHash;
		private string _filename;
		private bool _isValid = false;
		private bool _validating = false;
		private event EventHandler<ValidChangedEventArgs> _onValidChanged;
		private event EventHandler _itemChanged;
		private string _appVersion = string.Empty;
		private string _description = string.Empty;
		private string _zimplFile;
		private ModelingLanguage _modelingLanguage = ModelingLanguage.Zimpl;
		private bool _readonly;
		#endregion Private data

		/// <summary>
		/// Creates a new model.
		/// </summary>
		/// <param name="createEmptyModel">true, if no default variables, constraints and parameters should be added. false by default</param>
		public Model(bool createEmptyModel = false)
		{
			// Every new model gets its own Guid. Deserialized models restore theirs.
			_guid = Guid.NewGuid();

			Changed = true;
			State = ModelStatus.Started;

			// Initialize collections
			_sets = new ExtendedBindingList<Set>(true);
			_variables = new ExtendedBindingList<Variable>(true); // init the names of the needed variables in the AMPL model.
			_parameters = new ExtendedBindingList<ParameterBase>(true);
			_constraints = new ExtendedBindingList<ConstraintHeureka>(true);

			_folders = new List<Folder>();

			_solverResults = new List<SolverResult>();

			addListEventHandlers();
			createFolders();

			if (string.IsNullOrEmpty(_appVersion))
			{
				FileInfo asmInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
				_appVersion = "Version: " + Application.ProductVersion + Environment.NewLine +
						"Build Date: " + asmInfo.CreationTime.ToShortDateString() + " " + asmInfo.CreationTime.ToShortTimeString();
			}

			// An empty model skips the defaults and the initial validation, so IsValid stays false
			// until something triggers Validate.
			if (createEmptyModel)
				return;

			// adds default variable, constraints and parameters
			var optManager = Service<IOptimizationService>.Get() as ModelManager;
			// This cast requires the registered IOptimizationService to be a ModelManager.
			optManager.CreateDefaultIOptimizationModel(this);
			Validate();
		}

		/// <summary>
		/// Triggered when the model or any of its components' valid state changed.
		/// </summary>
		public event EventHandler<ValidChangedEventArgs> ValidChanged
		{
			// A new subscriber triggers Validate, so it immediately receives the current valid
			// state.
			add
			{
				_onValidChanged += value;
				Validate();
			}
			remove
			{
				_onValidChanged -= value;
			}
		}

		/// <summary>
		/// Only additions and deletions matter here. A new set is adopted, its ParentModel set and
		/// its events subscribed, and a removed set is detached. Either way the model is marked
		/// changed.
		/// </summary>
		void _sets_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
			{
				if (e.ListChangedType == ListChangedType.ItemAdded)
				{
					// accepted value.
					Set set = _sets[e.NewIndex];
					set.ParentModel = this;
					startListeningForEvents(set);
				}
				else
				{
					Set removedItem = _sets.GetRemovedItem();
					if (removedItem != null)
						stopListeningForEvents(removedItem);
				}
				Changed = true;
				NotifyPropertyChanged("Sets");
				notifyItemChanged();

			}
		}

		void parameters_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
			{
				if (e.ListChangedType == ListChangedType.ItemAdded)
				{
					// accepted value.
					ParameterBase parameter = _parameters[e.NewIndex];
					parameter.ParentModel = this;
					startListeningForEvents(parameter);
				}
				else
				{
					ParameterBase removedItem = _parameters.GetRemovedItem();
					if (removedItem != null)
						stopListeningForEvents(removedItem);
				}
				Changed = true;
				NotifyPropertyChanged("Parameters");
				notifyItemChanged();
			}
		}

		void variables_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
			{
				if (e.ListChangedType == ListChangedType.ItemAdded)
				{
					// accepted value.
					Variable var = _variables[e.NewIndex];
					var.ParentModel = this;
					startListeningForEvents(var);
				}
				else
				{
					Variable removedItem = _variables.GetRemovedItem();
					if (removedItem != null)
						stopListeningForEvents(removedItem);
				}
				Changed = true;
				NotifyPropertyChanged("Variables");
				notifyItemChanged();
			}
		}

		void constraints_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
			{
				if (e.ListChangedType == ListChangedType.ItemAdded)
				{
					// accepted value.
					ConstraintHeureka constraint = _constraints[e.NewIndex];
					constraint.ParentModel = this;
					startListeningForEvents(constraint);
				}
				else
				{
					ConstraintHeureka removedItem = _constraints.GetRemovedItem();
					if (removedItem != null)
						stopListeningForEvents(removedItem);
				}
				Changed = true;
				NotifyPropertyChanged("Constraints");
				notifyItemChanged();
			}
		}

		/// <summary>
		/// Renames, objective changes and Include toggles can change the validity of other items,
		/// so they revalidate. Any other property only marks the model changed.
		/// </summary>
		void modelItemChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is ModelItem && e.PropertyName == "Name")
			{
				Validate();
			}
			if (sender is Variable && e.PropertyName == nameof(Variable.Objective))
			{
				Validate();
			}
			if (e.PropertyName == "Include")
			{
				Validate();
			}

			Changed = true;
			// Any edit sends the model back to Started, the state a model begins in.
			State = ModelStatus.Started;

			NotifyPropertyChanged(sender, e);
		}

		[Browsable(false)]
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
		}

		/// <summary>
		/// Tries to find an item with the given name, regardless of type
		/// </summary>
		/// <param name="name">The name to search for</param>
		/// <returns>The model item or null if not found</returns>
		public ModelItem FindItem(string name)
		{
			return FindItem(name, null);
		}

		/// <summary>
		/// Tries to find an item with the given name, regardless of type
		/// </summary>
		/// <param name="name">The name to search for</param>
		/// <param name="itemToSkip">The item to skip</param>
		/// <returns>The model item or null if not found</returns>
		internal ModelItem FindItem(string name, ModelItem itemToSkip)
		{
			if (name == null)
				return null;
			name = name.ToLower();
			foreach (ModelItem item in this)
			{
				if (item.Name.ToLower() == name && item != itemToSkip)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Tries to find a set containing the given index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		internal Set FindSet(string index)
		{
			foreach (var set in Sets)
			{
				foreach (var name in set.AlternativeIndices)
				{
					if (index.Equals(name))
						return set;
				}
			}
			return null;
		}

		[Browsable(false)]
		public IList<Simulation> Simulations
		{
			get { return _simulations; }
			// The hash combines each simulation's Guid hash. It is null whenever the list is null.
			set
			{
				_simulations = value;
				if (_simulations != null)
				{
					_simulationHash = new CompositeHash();
					foreach (Simulation sim in _simulations)
						_simulationHash.AddHashCode(sim.SimulationGuid.GetHashCode());
				}
				else
					_simulationHash = null;
			}
		}

		[Browsable(false)]
		public CompositeHash SimulationHash
		{
			get { return _simulationHash; }
		}

		#region IOptimizationModel Members

		[Category(_1_MODEL_INFO)]
		[Description("The name of the model")]
		public string Name
		{
			// The name is the file name without folder or extension, e.g. "C:\plans\forest.mdl"
			// gives "forest". It is null until a file name is set.
			get
			{
				if (_filename == null)
					return null;
				return Path.GetFileNameWithoutExtension(_filename);
			}
		}

		[Category(_1_MODEL_INFO)]
		[Description("True if model is opened readonly")]
		public bool ReadOnly { get { return _readonly; } }

		[Category(_1_MODEL_INFO)]
		[Description("The description of this model")]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (base.ChangeProperty(ref _description, value, "Description"))
					notifyItemChanged();
			}
		}
		#endregion IOptimizationModel Members

		#region Public properties

		[Category(_4_MOREINFO)]
		[ReadOnly(true)]
		[Description("The application version this model was created with.")]
		public string ApplicationVersion { get { return _appVersion; } }

		[Category(_1_MODEL_INFO)]
		[DefaultValue(true)]
		[Description("True, if the description should be included as comments when exporting to file, otherwise false")]
		public bool Comments
		{
			get
			{
				return _comments;
			}
			set
			{
				if (base.ChangeProperty(ref _comments, value, "Comments"))
					notifyItemChanged();
			}
		}

		[Category(_1_MODEL_INFO)]
		[DefaultValue(false)]
		[Description("True, if the formulas and name of the variables should be case sensitive. false by default")]
		public bool CaseSensitive {  get { return false; }}

		[Category(_1_MODEL_INFO)]
		[DefaultValue(false)]
		[Description("The modeling language of the model. Affects parsing, validation and model building.")]
		public ModelingLanguage ModelingLanguage
		{
			get
			{
				return _modelingLanguage;
			}
			set
			{
				if (ChangeProperty(ref _modelingLanguage, value, nameof(ModelingLanguage)))
					notifyItemChanged();
			}
		}

		[Browsable(false)]
		public List<SolverResult> SolverResults { get { return _solverResults; } }

		[Browsable(false)]
		public SolverResult LastResult
		{
			get
			{
				// The newest result is the last one in the list. An empty list gives null.
				if (_solverResults != null && _solverResults.Count > 0)
				{
					return _solverResults[_solverResults.Count - 1];
				}
				else
					return null;
			}
		}

		[Category(_4_MOREINFO)]
		[Description("The state of the model.")]
		[Browsable(true)]
		[ReadOnly(true)]
		public ModelStatus State
		{
			get { return _state; }
			set
			{
				_state = value;
				NotifyPropertyChanged("State");
			}
		}

		[Browsable(false)]
		internal string ZimplFile
		{
			get
			{
				return _zimplFile;
			}
			set
			{
				_zimplFile = value;
			}
		}

		[Category(_1_MODEL_INFO)]
		[ReadOnly(true)]
		[Description("The filename of the model")]
		public string FileName
		{
			get { return _filename; }
			internal set
			{
				_filename = value;
			}
		}

		/// <summary>
		/// Returns the list of folders in the model.
		/// </summary>
		[Browsable(false)]
		public IList<Folder> Folders
		{
			get
			{
				return _folders;
			}
		}

		/// <summary>
		/// Returns the constraints of the model.
		/// </summary>
		[Browsable(false)]
		public ExtendedBindingList<ConstraintHeureka> Constraints
		{
			get
			{
				return _constraints;
			}
		}

		/// <summary>
		/// Returns the sets of the model.
		/// </summary>
		[Browsable(false)]
		public ExtendedBindingList<Set> Sets
		{
			get
			{
				return _sets;
			}
		}

		/// <summary>
		/// Returns the parameters of the model.
		/// </summary>
		[Browsable(false)]
		public ExtendedBindingList<ParameterBase> Parameters
		{
			get
			{
				return _parameters;
			}
		}

		/// <summary>
		/// Returns the variables of the model.
		/// </summary>
		[Browsable(false)]
		public ExtendedBindingList<Variable> Variables
		{
			get
			{
				return _variables;
			}
		}

		#endregion Public properties

		#region Static methods

		/// <summary>
		/// Opens the given file from path
		/// </summary>
		/// <param name="path">The path to open</param>
		/// <returns>The created agent</returns>
		/// <exception cref="HeurekaIOErrorException">Exception if not able to open</exception>
		[Obsolete]
		public static Model Load(string path)
		{
			return Load(path, false);
		}

		/// <summary>
		/// Opens the given file from path
		/// </summary>
		/// <param name="path">The path to open</param>
		/// <param name="onlyRead">True if agent is only to be read</param>
		/// <returns>The created agent</returns>
		/// <exception cref="HeurekaIOErrorException">Exception if not able to open</exception>
		public static Model Load(string path, bool onlyRead)
		{
			Model agent = null;
			try
			{
				// The path is made absolute before opening so that FileName, and the Name derived
				// from it, never depend on the current directory.
				path = Path.GetFullPath(path); // to be sure that the path is absolute and not relative
				// FileShare.ReadWrite lets other processes keep or open the same file while it is
				// loaded. A read-only open requests only read access.
				using (var fs = new FileStream(path, FileMode.Open, onlyRead ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					agent = SerializeManager<Model>.Load(path, fs);
					// The file name and read-only flag are not part of the serialized data, so
					// they are set here after loading.
					agent._filename = path;
					agent._readonly = onlyRead;
				}
				return agent;
			}
			catch (Exception e)
			{
				throw new HeurekaIOErrorException("Unable to open the model.", e).SetHelpLink("Unable_to_open_optimization_model");
			}
		}

		#endregion Static methods

		#region Public methods

		/// <summary>
		/// Saves the file to the current FileName
		/// </summary>
		public void Save()
		{
			if (_filename == null || _filename.Length == 0)
				throw new InvalidOperationException("Filename has not been set");
			Save(_filename);
		}

		/// <summary>
		/// Saves the file
		/// </summary>
		/// <param name="filename">The filename</param>
		public void Save(string filename)
		{
			FileInfo fileInfo = new FileInfo(filename);
			if (!fileInfo.Directory.Exists)
				fileInfo.Directory.Create();
			// Saving under a new name makes the model writable and renames it, so Name listeners
			// are notified only in that case.
			bool changeName = _filename != filename;
			_filename = filename;
			using (var fs = new FileStream(filename, FileMode.OpenOrCreate, _readonly && !changeName ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite))
			{
				SerializeManager<Model>.Save(this, filename, fs);
			}
			// Changed is cleared only after the stream is written and closed. A failed write
			// leaves the model marked as changed.
			Changed = false;
			if (changeName)
			{
				_readonly = false;
				NotifyPropertyChanged(this, new PropertyChangedEventArgs("Name"));
			}
			NotifyPropertyChanged(this, new PropertyChangedEventArgs("IsChanged"));
		}

		/// <summary>
		/// Look the given ModelItem in all the model items.
		/// </summary>
		/// <param name="name">the name of the model item to look for.</param>
		/// <returns>the given ModelItem if it is found in the model, null otherwise.</returns>
		public ModelItem GetModelItem(string name)
		{
			foreach (ModelItem modelItem in this)
			{
				if (String.Equals(name, modelItem.Name, StringComparison.InvariantCultureIgnoreCase))
					return modelItem;
			}
			return null;
		}

		/// <summary>
		/// Adds the given item to the collections of this model.
		/// </summary>
		/// <param name="item"></param>
		public void AddItem(ModelItem item)
		{
			if (item is Variable)
				_variables.Add(item as Variable);
			else if (item is ConstraintHeureka)
				_constraints.Add(item as ConstraintHeureka);
			else if (item is ParameterBase)
				_parameters.Add(item as ParameterBase);
			else if (item is Set)
				_sets.Add(item as Set);
		}

		/// <summary>
		/// Removes an item from the model.
		/// </summary>
		/// <param name="item">the item to remove</param>
		/// <returns>true if successful</returns>
		public bool RemoveItem(ModelItem item)
		{
			if (item == null)
				return false;

			// Only sets are guarded, and only against variables and parameters that index over one
			// of the set's AlternativeIndices. The user sees the list of referencing items and
			// nothing is removed.
			if (item is Set)
			{
				// check for dependencies
				var references = getReferences(item as Set);
				if (references.Count > 0)
				{
					StringBuilder list = new StringBuilder();
					foreach (var reference in references)
						list.AppendLine(reference.Name);
					MessageBox.Show(Properties.Resources.Model_Cannot_delete_set + list, Properties.Resources.Model_Cannot_delete_set_title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			removeItem(item);
			Validate();
			return true;
		}

		/// <summary>
		/// Listeners are detached before the item leaves its list. This helper does no reference
		/// check and no validation. Callers do both when needed.
		/// </summary>
		private void removeItem(ModelItem item)
		{
			stopListeningForEvents(item);

			if (item is Variable)
				_variables.Remove(item as Variable);
			else if (item is ParameterBase)
				_parameters.Remove(item as ParameterBase);
			else if (item is Set)
				_sets.Remove(item as Set);
			else if (item is ConstraintHeureka)
				_constraints.Remove(item as ConstraintHeureka);
		}

		/// <summary>
		/// Adds or replaces an item in the model (based on name)  
		/// </summary>
		/// <param name="item"></param>
		public void AddOrReplaceItem(ModelItem item)
		{
			// Matching is by case-insensitive name across all item types, so an item of another
			// type with the same name is replaced too. A replaced set bypasses the reference check
			// in RemoveItem.
			ModelItem existing = FindItem(item.Name);
			if (existing != null)
				removeItem(existing);
			AddItem(item);
			Validate();
		}

		/// <summary>
		/// Returns all model items referencing the given item. 
		/// </summary>
		/// <param name="item">Set to search for</param>
		/// <returns>All model items referencing the given set</returns>
		private IList<ModelItem> getReferences(Set item)
		{
			var result = new List<ModelItem>();

			// Search variables
			var variables = from m in _variables
							where m.Sets.Any(s => item.AlternativeIndices.Contains(s))
							select m;
			result.AddRange(variables);

			// Search parameters
			var parameters = from m in _parameters
							 where m.Sets.Any(s => item.AlternativeIndices.Contains(s))
							 select m;
			result.AddRange(parameters);

			return result;
		}

		/// <summary>
		/// Returns the variable to be used as objective variable in optiziation.
		/// </summary>
		/// <returns>the variable named as objective.</returns>
		public Variable GetObjectiveVariable()
		{
			if (_variables == null || _variables.Count == 0)
				throw new NullReferenceException("There are no Variables in this model");
			foreach (Variable var in _variables)
			{
				if (var.Objective == true)
					return var;
			}
			return null;
		}

		/// <summary>
		/// Returns the variable with the given name
		/// </summary>
		/// <param name="name">The name of the variable</param>
		/// <returns>The variable found</returns>
		public Variable GetVariable(string name)
		{
			if (_variables == null || _variables.Count == 0)
				throw new NullReferenceException("There are no Variables in this model");
			Variable retVar = null; // return null by default
			foreach (Variable var in _variables)
			{
				string varName = var.Name;
				if (!CaseSensitive)
					varName = varName.ToLower();
				if (name == varName)
				{
					retVar = var;
					break;
				}
			}
			return retVar;
		}

		/// <summary>
		/// Returns the Set object defined by the given index.
		/// </summary>
		/// <param name="index">the index of the set</param>
		/// <returns></returns>
		public Set GetSet(string index)
		{
			if (_sets == null)
				throw new NullReferenceException("The list of set is null in this model");

			if (_sets.Count <= 0)
			{
				throw new Exception("There are no sets in this model!");
			}
			foreach (var set in _sets)
			{
				if (index == set.DefaultIndex || set.AlternativeIndices.Contains(index))
					return set;
			}
			throw new Exception("Can not find the set with index " + index + " in this model.");
		}

		/// <summary>
		/// Deep copy through BinaryFormatter, which goes through GetObjectData and the
		/// deserialization constructor. Only the values written there are carried over. File name,
		/// read-only flag, simulations and solver results start fresh in the copy.
		/// </summary>
		public Model Clone()
		{
			var memstream = new MemoryStream();
			var formatter = new BinaryFormatter();
			formatter.Serialize(memstream, this);
			memstream.Position = 0;
			return (Model)formatter.Deserialize(memstream);
		}

		#endregion Public methods
		/// <summary>
		/// Only items that are included and have a formula definition are checked. The first
		/// failing definition returns false.
		/// </summary>
		internal bool CheckDefinitions()
		{
			foreach (ModelItem item in this)
			{
				IFormulaItem formulaItem = item as IFormulaItem;
				IExcludableItem excableItem = (item as IExcludableItem);
				if (excableItem != null && excableItem.Include && formulaItem != null && !formulaItem.Definition.Validate())
					return false;
			}
			return true;
		}
		#region private methods
		private void addListEventHandlers()
		{
			_sets.ListChanged += new ListChangedEventHandler(_sets_ListChanged);
			_variables.ListChanged += new ListChangedEventHandler(variables_ListChanged);
			_parameters.ListChanged += new ListChangedEventHandler(parameters_ListChanged);
			_constraints.ListChanged += new ListChangedEventHandler(constraints_ListChanged);
			_sets.StartListeningForEvents();
			_variables.StartListeningForEvents();
			_parameters.StartListeningForEvents();
			_constraints.StartListeningForEvents();
		}
		/// <summary>
		/// One folder per item type, in the same order as the enumerator.
		/// </summary>
		private void createFolders()
		{
			_folders.Add(new Folder("Sets", this, typeof(Set)));
			_folders.Add(new Folder("Parameters", this, typeof(ParameterBase)));
			_folders.Add(new Folder("Variables", this, typeof(Variable)));
			_folders.Add(new Folder("Constraints", this, typeof(ConstraintHeureka)));
		}

		private void OnValidChanged(bool valid, string text)
		{
			_isValid = valid;
			if (_onValidChanged != null)
				_onValidChanged(this, new ValidChangedEventArgs(valid, text));
		}

		/// <summary>
		/// _isValid starts true, and each invalid item included in the solution calls
		/// OnValidChanged(false). Listeners may therefore get several false notifications in one
		/// pass. Items with ExcludeInSolution are validated but never make the model invalid.
		/// </summary>
		internal void Validate()
		{
			_isValid = true;
			foreach (var item in this)
			{
				item.validate();
				if (!item.ExcludeInSolution && !item.IsValid)
				{
					OnValidChanged(false, "One or more model items are invalid");
				}
			}
			// The objective check runs only when all items are valid, so at most one failure
			// reason follows the item checks.
			if (!_isValid)
				return; // stop if invalid
			// A model with valid items but no variable whose Objective is true is still invalid.
			if (_variables.Find(nameof(Variable.Objective), true) == null)
			{
				OnValidChanged(false, "Objective function is not defined");
				return;
			}
			OnValidChanged(true, string.Empty);
		}


		private void notifyItemChanged()
		{
			if (_itemChanged != null)
				_itemChanged(this, EventArgs.Empty);
		}

		private void startListeningForEvents(ModelItem m)
		{
			m.ExtendedPropertyChanged += NotifyExtendedPropertyChanged;
			m.PropertyChanged += modelItemChanged;
			m.ValidChanged += modelItemValidChanged;
		}

		/// <summary>
		/// _validating blocks re-entry: Validate calls item.validate, which may raise ValidChanged
		/// again. Without the flag this handler could recurse. The item's own event is still
		/// forwarded to the model's subscribers.
		/// </summary>
		void modelItemValidChanged(object sender, ValidChangedEventArgs e)
		{
			if (!_validating)
			{
				try
				{
					_validating = true;
					Validate();
				}
				finally
				{
					_validating = false;
				}
			}
			if (_onValidChanged != null)
				_onValidChanged(sender, e);
		}

		private void stopListeningForEvents(ModelItem m)
		{
			m.ExtendedPropertyChanged -= NotifyExtendedPropertyChanged;
			m.PropertyChanged -= modelItemChanged;
			m.ValidChanged -= modelItemValidChanged;
		}


		#region ISerializable Members

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("CaseSensitive", _caseSensitive);
			info.AddValue("Comments", _comments);
			info.AddValue("Guid", _guid);
			info.AddValue("ModelingLanguage", _modelingLanguage);
			if (_sets != null)
				info.AddValue("Sets", _sets);
			if (_constraints != null)
				info.AddValue("Constraints", _constraints);
			if (_variables != null)
				info.AddValue("Variables", _variables);
			if (_parameters != null)
				info.AddValue("Parameters", _parameters);
			if (_appVersion != null)
				info.AddValue("AppVersion", _appVersion);
			if (_description != null)
				info.AddValue("Description", _description);
		}
		/// <summary>
		/// Deserialization constructor. Absent keys are detected first, because
		/// SerializationInfo.GetValue throws for a missing entry and older files may lack some of
		/// them.
		/// </summary>
		private Model(SerializationInfo info, StreamingContext context)
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();
			List<string> keys = new List<string>();
			while (enumerator.MoveNext())
				keys.Add(enumerator.Name);

			// CaseSensitive and Comments are read without a key check, so every stored model must
			// contain them.
			_caseSensitive = info.GetBoolean("CaseSensitive");
			_comments = info.GetBoolean("Comments");
			if (keys.Contains("Sets"))
				_sets = info.GetValue("Sets", typeof(ExtendedBindingList<Set>)) as ExtendedBindingList<Set>;
			if (keys.Contains("Constraints"))
				_constraints = info.GetValue("Constraints", typeof(ExtendedBindingList<ConstraintHeureka>)) as ExtendedBindingList<ConstraintHeureka>;
			if (keys.Contains("Variables"))
				_variables = info.GetValue("Variables", typeof(ExtendedBindingList<Variable>)) as ExtendedBindingList<Variable>;
			if (keys.Contains("Parameters"))
				_parameters = info.GetValue("Parameters", typeof(ExtendedBindingList<ParameterBase>)) as ExtendedBindingList<ParameterBase>;
			if (keys.Contains("AppVersion"))
				_appVersion = info.GetString("AppVersion");
			if (keys.Contains("Description"))
				_description = info.GetString("Description");

			// When the key is absent, the field initializer keeps Zimpl. A stored None is also
			// mapped to Zimpl.
			if (keys.Contains("ModelingLanguage"))
			{
				_modelingLanguage = (ModelingLanguage)info.GetValue("ModelingLanguage", typeof(ModelingLanguage));
				if (_modelingLanguage == ModelingLanguage.None)
					_modelingLanguage = ModelingLanguage.Zimpl; // default
			}

			// Files without a stored Guid get a fresh one. A cloned model keeps the Guid of its
			// source.
			if(keys.Contains("Guid"))
				_guid = (Guid)info.GetValue("Guid", typeof(Guid));
			else
				_guid = Guid.NewGuid();
			_solverResults = new List<SolverResult>();
			_folders = new List<Folder>();
			createFolders();
			// After loading, every ItemChanged revalidates the model. Models built with the public
			// constructor do not subscribe this.
			ItemChanged += OnItemChanged;
		}

		private void OnItemChanged(object sender, EventArgs eventArgs)
		{
			Validate();
		}
		#endregion ISerializable Members		

		#region ICloneable Members
		/// <summary>
		/// Same deep copy as Clone, exposed through ICloneable.
		/// </summary>
		object ICloneable.Clone()
		{
			// do a deep copy of the model using serialization and deserialization
			BinaryFormatter BF = new BinaryFormatter();
			MemoryStream memoryStream = new MemoryStream();
			BF.Serialize(memoryStream, this);
			memoryStream.Seek(0, SeekOrigin.Begin);
			Model cln = (Model)BF.Deserialize(memoryStream);
			memoryStream.Close();
			return cln;
		}

		#endregion ICloneable Members

		#region IDeserializationCallback Members
		/// <summary>
		/// Runs once the whole object graph is deserialized. The list handlers are attached
		/// after the sets are re-added below, so that they listen to the new set list.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			var tempSets = _sets;
			_sets = new ExtendedBindingList<Set>(true);
			foreach (var s in tempSets)
				_sets.Add(s);
			addListEventHandlers();

			// Parameters, variables and constraints do not go through a list handler here, so
			// their ParentModel is assigned directly.
			foreach (var item in this)
			{
				item.ParentModel = this;
			}

			foreach (ModelItem m in this)
			{
				startListeningForEvents(m);
			}
			// The model is validated only after every item has its parent and listeners, because
			// item validation may look up other items through the model.
			Validate();
		}
		#endregion IDeserializationCallback Members

		public event EventHandler ItemChanged
		{
			add
			{
				_itemChanged += value;
			}
			remove
			{
				_itemChanged -= value;
			}
		}

		public Guid Guid { get { return _guid; } }

		public bool IsChanged()
		{
			return Changed;
		}

		public void SetSaved()
		{
			Changed = false;
		}

		public void ProjectLoaded(IProject collection)
		{
			// notthing to do
		}

		/// <summary>
		/// Check circular dependency of ModelItems within this model
		/// </summary>
		/// <returns></returns>
		public bool CheckDependency()
		{
			foreach (var item in this)
			{
				var foundReferences = item.CheckDependency();
				if (foundReferences != null && foundReferences.Count > 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Try to resolve all circular dependencies
		/// </summary>
		/// <param name="maximumAttempts">The number of attempts to do</param>
		internal void FixDependency(int maximumAttempts)
		{
			// check bounds
			if (maximumAttempts <= 0)
				return;
			maximumAttempts--;

			// store dependency
			bool foundDependency = false;
			// The collections are copied to arrays first, so the loops are unaffected if
			// FixDependency changes the item lists.
			Set[] sets = new Set[Sets.Count];
			ParameterBase[] parameters = new ParameterBase[Parameters.Count];
			Variable[] variables = new Variable[Variables.Count];
			ConstraintHeureka[] constraints = new ConstraintHeureka[Constraints.Count];
			Sets.CopyTo(sets, 0);
			Parameters.CopyTo(parameters, 0);
			Constraints.CopyTo(constraints, 0);
			Variables.CopyTo(variables, 0);

			// fix all circular dependency
			foreach (var set in sets)
			{
				var foundReferences = set.CheckDependency();
				if (foundReferences != null && foundReferences.Count > 0)
				{
					if (maximumAttempts <= 0)
						throw new HeurekaOptimizationModelError("Circular behaviour in model between: " + set.Name + " AND: " + namesToString(foundReferences));
					foundDependency = true;
					set.FixDependency(foundReferences);
				}
			}
			foreach (var parameter in parameters)
			{
				var foundReferences = parameter.CheckDependency();
				if (foundReferences != null && foundReferences.Count > 0)
				{
					if (maximumAttempts <= 0)
						throw new HeurekaOptimizationModelError("Circular behaviour in model between: " + parameter.Name + " AND: " + namesToString(foundReferences));
					foundDependency = true;
					parameter.FixDependency(foundReferences);
				}
			}
			foreach (var variable in variables)
			{
				var foundReferences = variable.CheckDependency();
				if (foundReferences != null && foundReferences.Count > 0)
				{
					if (maximumAttempts <= 0)
						throw new HeurekaOptimizationModelError("Circular behaviour in model between: " + variable.Name + " AND: " + namesToString(foundReferences));
					foundDependency = true;
					variable.FixDependency(foundReferences);
				}
			}
			foreach (var constraint in constraints)
			{
				var foundReferences = constraint.CheckDependency();
				if (foundReferences != null && foundReferences.Count > 0)
				{
					if (maximumAttempts <= 0)
						throw new HeurekaOptimizationModelError("Circular behaviour in model between: " + constraint.Name + " AND: " + namesToString(foundReferences));
					foundDependency = true;
					constraint.FixDependency(foundReferences);
				}
			}

			// test if something was fixed
			if (foundDependency)
			{
				if (maximumAttempts > 0)
					FixDependency(maximumAttempts);
				else
					throw new HeurekaOptimizationModelError("Circular behaviour in model");
			}
		}

		/// <summary>
		/// Joins formula names with a comma and a space, e.g. a, b, c gives "a, b, c". An empty
		/// list gives an empty string.
		/// </summary>
		private string namesToString(IList<IFormula> list)
		{
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (IFormula formulaReference in list)
			{
				if (first)
				{
					sb.Append(formulaReference.Name);
					first = false;
				}
				else
				{
					sb.Append(", ");
					sb.Append(formulaReference.Name);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Gets all ModelItems in model.
		/// </summary>
		/// <returns></returns>
		public IEnumerator<ModelItem> GetEnumerator()
		{
			foreach (var item in _sets)
				yield return item as ModelItem;
			foreach (var item in _parameters)
				yield return item as ModelItem;
			foreach (var item in _variables)
				yield return item as ModelItem;
			foreach (var item in _constraints)
				yield return item as ModelItem;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion private methods
	}
}
