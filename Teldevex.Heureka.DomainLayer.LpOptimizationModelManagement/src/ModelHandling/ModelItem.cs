using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
	/// <summary>
	/// This is a base class for all items in the model that need indices.
	/// </summary>
	[Serializable]
	public abstract class ModelItem : UndoablePropertyChangedBase, ICloneable, ISerializable
	{
		#region Fields

        private const int CurrentVersion = 9;
        private TreePathObject _treePath;

		#endregion//Fields

		#region Constructors

		/// <summary>
		/// Creates a new ModelItem
		/// </summary>
		public ModelItem()
		{
			// The static counter is shared by every item type and never reset, so default names
			// only grow more unique across the process; the real name is fixed later by
			// GetValidName when the item is placed in a model.
			_name = _defaultName + (_suffix++);

			_indexDomain = new BindingList<string>();
			_indexDomain.ListChanged += new ListChangedEventHandler(_indexDomain_ListChanged);
            // Always true here; the deserialization constructor restores the tree path separately
            // in ReadSerializationData.
            if (_treePath == null) _treePath = new TreePathObject();
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ModelItem_PropertyChanged);
		}

        void ModelItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only formula items re-validate on every property change, because their validity
            // depends on their definition text.
            if (this is IFormulaItem)
            {
                validate();
            }
        }

        /// <summary>
        /// The path in the view tree of this item
        /// </summary>
        public void ModelItemPathChange(string treePath, bool visibleInTree)
        {
            _treePath.TreePath = treePath;
            _treePath.Visible = visibleInTree;
        }
        #endregion//Constructors

        #region Main properties

        object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Clones this object and returns a deep copy of it.
		/// </summary>
		/// <returns>A deep copy of this ModelItem</returns>
		public virtual ModelItem Clone()
		{
			return this.Clone(ParentModel);
		}

		/// <summary>
		/// Clones this object and returns a deep copy of it, but with a new parent.
		/// </summary>
		/// <returns>A deep copy of this ModelItem</returns>
		public virtual ModelItem Clone(Model parentModel)
		{
			// A deep copy is made by a binary round trip, so every field reachable from this item
			// must be serializable or Serialize throws.
			BinaryFormatter formatter = new BinaryFormatter();

			using (MemoryStream ms = new MemoryStream())
			{
				formatter.Serialize(ms, this);
				ms.Seek(0, SeekOrigin.Begin);
				ModelItem copy = null;
				// Each branch only casts to the runtime type; an item type not listed here yields
				// a null copy.
				if (this is Variable)
				{
					copy = (Variable)formatter.Deserialize(ms);
				}
				else if (this is ParameterBase)
				{
					if (this is HeurekaParameter)
					{
						copy = (HeurekaParameter)formatter.Deserialize(ms);
					}
					else if (this is FormulaParameter)
					{
						copy = (FormulaParameter)formatter.Deserialize(ms);
					}
					else if (this is SimpleParameter)
					{
						copy = (SimpleParameter)formatter.Deserialize(ms);
					}
					else if (this is HeurekaTreatmentUnitParameter)
					{
						copy = (HeurekaTreatmentUnitParameter)formatter.Deserialize(ms);
					}
				}
				else if (this is Set)
				{
					copy = (Set)formatter.Deserialize(ms);
				}
				else if (this is ConstraintHeureka)
				{
					copy = (ConstraintHeureka)formatter.Deserialize(ms);
				}

				if (copy != null)
				{
					// The parent is set on the field, not the property, so ModelChanged is not
					// raised for the copy.
					copy._parent = parentModel;
					// Renaming against the new parent gives the copy a distinct name, for example
					// "x" becomes "x_1" when "x" already exists there.
					copy._name = copy.GetValidName(parentModel, null, copy.Name);
				}
				return copy;
			}
		}

        public List<Set> GetSets()
        {
            List<Set> indexSets = new List<Set>();
            foreach (string indexString in this.IndexDomain)
            {
                // Each index string is looked up as a set, so a name with no matching set adds
                // whatever GetSet returns for it; order follows IndexDomain.
                Set setIndex = this.ParentModel.GetSet(indexString);
                indexSets.Add(setIndex);
            }
            return indexSets;
        }

		#endregion//Main properties

		#region Events

		private event EventHandler<ValidChangedEventArgs> _onValidChanged;
		/// <summary>
		/// Occurs when the item's Valid property has changed.
		/// </summary>
		public event EventHandler<ValidChangedEventArgs> ValidChanged
		{
			add
			{
				_onValidChanged += value;
				// A new subscriber is validated at once, so it learns the current state without
				// waiting for the next change.
				validate();
			}
			remove
			{
				_onValidChanged -= value;
			}
		}

		private event EventHandler<ReferenceEventArgs> _onRefChanged;

		/// <summary>
		/// Eventhandler for when the reference to this item has changed.
		/// </summary>
		public event EventHandler<ReferenceEventArgs> RefChanged
		{
			add
			{
				_onRefChanged += value;
			}
			remove
			{
				_onRefChanged -= value;
			}
		}

		#endregion//Events

		#region Public properties

		/// <summary>
		/// Value that identifies if the item is valid or not.
		/// </summary>
		[Browsable(false)]
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
		}

		/// <summary>
		/// If the item is invalid this property may contain a string describing why the item is invalid.
		/// </summary>
		[Browsable(false)]
		public string ErrorText
		{
			get
			{
				return _errorText;
			}
		}

		/// <summary>
		/// You may use this Name for identifing Items.
		/// The name must be unique and not up to the binary representing
		/// the model. The name is also used as zimplidentifier.
		/// </summary>
        [Category(_1_IDENTIFICATION)]
        [ReadOnly(false)]
        [XmlIgnore]
		[System.ComponentModel.Description("The name of this item.")]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
                // The requested name is sanitized and made unique first, so the stored name may
                // differ from the value assigned.
                value = GetValidName(ParentModel, this, value);
                string oldName = this._name;

                // Formulas and index domains are rewritten before the field changes, while the old
                // name is still known to them.
                if (isReferenced() && oldName != value)
                {
                    changeReferences(oldName, value);
                }
				if (ChangeProperty(ref _name, value, "Name"))
				{
					// RefChanged fires only when ChangeProperty reports an actual change.
					FireRefChanged(oldName, _name);
				}
			}
		}

        /// <summary>
        /// Gets the long name of the item, instead of the short name.
        /// </summary>
        [Category(_1_IDENTIFICATION)]
        [XmlIgnore]
        [System.ComponentModel.Description("The long name of this item.")]
        public virtual string LongName
        {
            get {
                StringBuilder lName = new StringBuilder();
                lName.Append(this.Name);
                if (_indexDomain != null && _indexDomain.Count > 0)
                {
                    lName.Append("[");
                    bool first = true;
                    foreach (string i in _indexDomain)
                    {
                        if (!first) { lName.Append(","); }
                        lName.Append(i);
                        first = false;
                    }
                    lName.Append("]");
                }
                return lName.ToString();
            }

        }

        /// <summary>
        /// Removes the extra part in LongName to leave only Name for truncNamed variables and constraints
        /// </summary>
        /// <param name="longName">The long name of the variable incl. 3 char rowid and index(for var)/indices(for const)</param>
        /// <returns></returns>
        public virtual string TrimLongName(string longName)
        {
            // Only indexed items carry a bracket part, so unindexed names are returned trimmed but
            // otherwise unchanged.
            if (_indexDomain != null && _indexDomain.Count > 0)
            {
                int pos = longName.IndexOf("[");
                if (pos >= 0)
                {
                    longName = longName.Substring(0, pos);
                }
            }
            return longName.Trim();
        }

        /// <summary>
        /// Checks that a string has a valid name, or otherwise gives it
        /// a valid name for this item.
        /// </summary>
        /// <param name="model">The model that this item will be placed in</param>
        /// <param name="item">The item to be validated (optional - may be null)</param>
        /// <param name="name">The name to check</param>
        /// <returns>A valid name</returns>
        public string GetValidName(Model model, ModelItem item, string name)
        {
            int suffix = 0;
            string res = RemoveSpecialCharacters(name);
            // Each retry appends a growing counter to the cleaned base name, for example "a b"
            // gives "ab", then "ab_1", "ab_2" until the name validates.
            while (ValidateName(model, item, res) != null)
            {
                suffix++;
                res = RemoveSpecialCharacters(name) + "_" + suffix;
            }
            return res;
        }

        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder realName = new StringBuilder();
            bool foundFirst = false;
            // Leading digits and any other characters are dropped until the first letter or
            // underscore; after that digits are kept, so "3x-1" becomes "x1".
            foreach (char ch in str)
            {
                if (!foundFirst)
                {
                    if ((ch >= 'a' & ch <= 'z') || (ch >= 'A' && ch <= 'Z') || ch == '_')
                    {
                        realName.Append(ch);
                        foundFirst = true;
                    }
                }
                else
                {
                    if ((ch >= 'a' & ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || ch == '_')
                    {
                        realName.Append(ch);
                    }
                }
            }

            return realName.ToString();
        }

		/// <summary>
		/// Validates a string to see if it is a valid name.
		/// </summary>
		/// <param name="model">Check that the name is unique in the model</param>
		/// <param name="item">This ModelItem will be excluded from the check (optional - may be null)</param>
		/// <param name="name">Name to validate</param>
		/// <returns>null if the name is valid, an error text otherwise</returns>
		public static string ValidateName(Model model, ModelItem item, string name)
		{
			if (name == null || name.Length == 0)
			{
				return "Empty name is not allowed.";
			}
			// Match finds the first identifier-shaped run, so comparing its length with the whole
			// name rejects any name with extra characters.
			Regex regex = new Regex(@"[a-zA-Z_][a-zA-Z0-9_]*");
			if (regex.Match(name).Length != name.Length)
			{
				return "The name is not a valid zimpl identifier.";
			}

			if (model != null)
			{
				// The item itself is passed so renaming an item to its current name is not
				// reported as a clash.
				if (model.FindItem(name, item) != null)
				{
					return "The name already exists in the model.";
				}

				if (model.FindSet(name) != null)
				{
					return "The name already exists as an index in the model.";
				}
			}

			// Reserved words are matched case-insensitively, so "Sum" is rejected as well as
			// "sum".
			foreach (string word in ReservedWords)
			{
				if (word.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return "The name is a reserved word.";
				}
			}

			return null;
		}
        [Browsable(false)]
        public string SpecialName
        {
            get
            {
                return _specialName;
            }
            internal set
            {
                _specialName = value;
            }
        }


        /// <summary>
        /// Use this Description to write down some information about the item.
        /// </summary>
        [Category(_1_IDENTIFICATION)]
        [Browsable(true)]
        [ReadOnly(false)]
		[System.ComponentModel.Description("Write your own description about this item.")]
		public string Description
		{
			get { return _description; }
			set
			{
				ChangeProperty(ref _description, value, "Description");
			}
		}

		/// <summary>
		/// Gives all indices that is used for indexing this item.
		/// </summary>
		[Browsable(false)]
		public BindingList<string> IndexDomain
		{
			get { return _indexDomain; }
		}

        /// <summary>
        /// Determines if this item should be included when writing the model
        /// 
        /// The itm should be excluded if
        ///    * It is a temporary item used for visualization puroposes
        ///    * It is a generic item that not yet has been flagged as included
        ///    * It is excluded flagged by the user
        ///    
        /// </summary>
	    [Browsable(false)]
        public bool ExcludeInSolution { 
            // An item is left out when the user excludes it or when it is not flagged for
            // inclusion in the model.
            get { return this._excludeInCurrentSolution || !this._includeInModel; }
            set { this._excludeInCurrentSolution = value; }
        }

        /// <summary>
        /// Gets/sets the parent model.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Model ParentModel
        {
            get { return this._parent; }
            set
            {
                this._parent = value;
                // Subclasses hear of every parent change, including assignment to null.
                ModelChanged();
            }
        }

        /// <summary>
        /// The path in the tree of this item
        /// </summary>
		[Browsable(false), XmlIgnore]
        public string TreePath { get { return _treePath.TreePath; } }

        /// <summary>
        /// Hides the path in the tree of this item (if invissible)
        /// </summary>
        [Browsable(false), XmlIgnore]
        public bool TreePathVisible { get { return _treePath.Visible; } }

		/// <summary>
		/// Used by derrived classes to fire the event when the item has become valid or invalid.
		/// </summary>
		/// <param name="valid">true if the syntax is valid</param>
		/// <param name="text">a description of why the item is invalid</param>
		protected void OnValidChanged(bool valid, string text)
		{
			// The event fires only when the validity flag or the error text actually changes.
			if (valid != _isValid || _errorText != text)
			{
				_isValid = valid;
				_errorText = text;
				if (_onValidChanged != null)
				{
					_onValidChanged(this, new ValidChangedEventArgs(valid, text));
				}
			}
		}

		/// <summary>
		/// Validates this item if it is also an IFormula.
		/// </summary>
		internal virtual void validate()
		{
			if (this is IFormulaItem && this is IExcludableItem)
			{
				IFormulaItem item = (IFormulaItem)this;
				// Items that are excluded are always reported valid, whatever their definition
				// holds.
				if (((IExcludableItem)this).Include && !item.Definition.Validate())
				{
					OnValidChanged(false, item.Definition.LastError);
					return;
				}
			}

			OnValidChanged(true, string.Empty);
		}

        
		internal string GetTruncatedNameShort()
		{
			if (this._truncatedName != null)
				return this._truncatedName;
			else
				return null;
		}

		internal void SetTruncatedNameShort()
		{
            // Without a parent model there is no list position to build a short name from, so the
            // cached name is left as it is.
            if (!(this.ParentModel is Model))
                return;

			// Names of at most 15 characters are used as they are.
			if (Name.Length <= 15)
				this._truncatedName = Name;
			else
			{
				int index = 0;
				if (this is Variable)
				{
					Variable foundVar = (Variable)this;
                    index = ParentModel.Variables.IndexOf(foundVar);
				}
				else if (this is Set)
				{
					Set foundVar = (Set)this;
					index = ParentModel.Sets.IndexOf(foundVar);
				}
				else if (this is ConstraintHeureka)
				{
					ConstraintHeureka foundVar = (ConstraintHeureka)this;
                    index = ParentModel.Constraints.IndexOf(foundVar);
				}
				else
					index = new Random(index).Next();

				// Longer names are prefixed with the item's list position and lose their first
				// three characters, for example position 4 and "abcdefghijklmnopq" give
				// "4_defghijklmnopq".
				this._truncatedName = index + "_" + Name.Substring(3);
			}
		}

		private bool isReferenced()
		{
			if (ParentModel == null)
				return false;

			// getReferences returns null only without a parent, which the check above already
			// excludes.
			List<IFormula> references = getReferences();

			return references.Count > 0;
		}

		/// <summary>
		/// Change all items that use this item in a formula.
		/// </summary>
		/// <param name="OldValue">the old name of the item</param>
		/// <param name="NewValue">the new name of the item</param>
		protected void changeReferences(string OldValue, string NewValue)
		{
			Model parentModel = ParentModel;
			if (parentModel == null)
				return;

			// Definitions and index domains of variables, parameters, sets and constraints are all
			// rewritten, since a renamed set may be used as an index anywhere.
			foreach (Variable variable in parentModel.Variables)
			{
				if (variable.Definition != null && variable.Definition.Definition != null)
				{
					variable.Definition.Replace(OldValue, NewValue);
				}

				for (int i = 0; i < variable.IndexDomain.Count; i++)
				{
					if (variable.IndexDomain[i] == OldValue)
						variable.IndexDomain[i] = NewValue;
				}
			}
			foreach (ParameterBase parameter in parentModel.Parameters)
			{
				// Formula parameters have their definition text rewritten; other parameters have
				// their index domain updated instead.
				if (parameter is FormulaParameter)
				{
					FormulaParameter param = (FormulaParameter)parameter;
					if (param.Definition != null && param.Definition.Definition != null)
					{
						param.Definition.Replace(OldValue, NewValue);
					}
				}
				else if (parameter != null)
				{
					for (int i = 0; i < parameter.IndexDomain.Count; i++)
					{
						if (parameter.IndexDomain[i] == OldValue)
							parameter.IndexDomain[i] = NewValue;
					}
				}

			}
			foreach (Set set in parentModel.Sets)
			{
				if (set is Set)
				{
					for (int i = 0; i < set.IndexDomain.Count; i++)
					{
						if (set.IndexDomain[i] == OldValue)
							set.IndexDomain[i] = NewValue;
					}
				}
			}
			foreach (ConstraintHeureka constraint in parentModel.Constraints)
			{
				if (constraint.Definition != null && constraint.Definition.Definition != null)
				{
					constraint.Definition.Replace(OldValue, NewValue);
				}
				for (int i = 0; i < constraint.IndexDomain.Count; i++)
				{
					if (constraint.IndexDomain[i] == OldValue)
						constraint.IndexDomain[i] = NewValue;
				}
			}
		}

		/// <summary>
		/// An event which notifies a reference change.
		/// </summary>
		/// <param name="oldValue">the old value</param>
		/// <param name="newValue">the new value</param>
		protected void FireRefChanged(string oldValue, string newValue)
		{
			if (_onRefChanged != null)
			{
				ReferenceEventArgs e = new ReferenceEventArgs(oldValue, newValue);

				_onRefChanged(this, e);
			}
		}

		private void _indexDomain_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Only changes to the number of indices refresh LongName; replacing an index in place
			// raises ItemChanged, which is not handled here.
			if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.ItemAdded
				|| e.ListChangedType == ListChangedType.ItemDeleted)
			{
				NotifyPropertyChanged("LongName");
			}
		}
		#endregion//Protected methods

		#region Public methods

        /// <summary>
        /// Serializes this object into the given serialization info. Calls WriteSeriedData where the object data 
        /// actually is serialized.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The version is written outside the writer payload so the deserialization constructor
            // can check it before reading anything else.
            info.AddValue("Version", CurrentVersion);
            using (SerializationWriter sw = SerializationWriter.GetWriter())
            {
                this.WriteSerializationData(sw);
                sw.AddToInfo(info);
            }
        }

        /// <summary>
        /// Called during serialization to write the object-specific data.
        /// </summary>
        /// <param name="sw"></param>
        protected virtual void WriteSerializationData(SerializationWriter sw)
        {
            // Field order is the stored format; reads in ReadSerializationData must follow the
            // same order, and subclasses append after the base.
            sw.Write(String.Empty); //Removed item. Kept to avoid changing version
            sw.Write(String.Empty); //Removed item. Kept to avoid changing version
            sw.Write(_description);
            sw.Write(_truncatedName);
            sw.WriteObject(_indexDomain);
            sw.Write(String.Empty); //Removed item. Kept to avoid changing version
            sw.Write(String.Empty); //Removed item. Kept to avoid changing version
            sw.Write(_name);
            sw.Write(_includeInModel);
            sw.Write(_specialName);
            sw.WriteObject(_treePath);
        }

        /// <summary>
        /// Called during deserialization. Object specific data can
        /// now be deserialized by calling the SerializationReader methods.
        /// </summary>
        /// <param name="sr">The SerializationReader object to read data from</param>
        protected virtual void ReadSerializationData(SerializationReader sr)
        {
            sr.ReadString(); //Removed item. Kept to avoid changing version
            sr.ReadString(); //Removed item. Kept to avoid changing version
            _description = sr.ReadString();
            _truncatedName = sr.ReadString();
            _indexDomain = (BindingList<string>)sr.ReadObject();

            sr.ReadString(); //Removed item. Kept to avoid changing version
            sr.ReadString(); //Removed item. Kept to avoid changing version

            _name = sr.ReadString();
            _includeInModel = sr.ReadBoolean();
            _specialName = sr.ReadString();

            // A stored null index domain is replaced so callers can always enumerate it.
            if (_indexDomain == null)
            {
                _indexDomain = new BindingList<string>();
            }

            // Data stored before version 9 has no tree path, so reading it from older data would
            // consume bytes that are not there.
            if (_version >= 9)
            {
                _treePath = (TreePathObject)sr.ReadObject();
            }

            if (_treePath == null)
            {
                _treePath = new TreePathObject();
            }
        }

        /// <summary>
        /// Gets the version number that the serialisation object was stored as.
        /// </summary>
        protected int Version { get { return _version; } }

        /// <summary>
        /// Called during deserialization to signal that all items are serialized in and it is safe to
        /// refer to other objects. That is, we cannot be sure that all items have been serialized when
        /// ReadSerializationData is called since some items might not yet have registered their object
        /// references. (Although usually it works out fine since the model is written in bottom-up fashion.)
        /// </summary>
        protected virtual void serializationComplete()
        {
        }
        #endregion//Public methods

        protected ModelItem(SerializationInfo info, StreamingContext context)
        {
            _version = info.GetInt32("Version");
            // Data newer than this code, or with a version below 1, is refused rather than read
            // with an unknown layout.
            if (Version < 1 || Version > CurrentVersion)
            {
                throw new InvalidOperationException("Unexpected version of ModelItem");
            }

            using ( SerializationReader sr = SerializationReader.GetReader( info ) )
            {
                this.ReadSerializationData( sr );
            }

            // Subscribed here because this constructor does not chain to the default one.
            _indexDomain.ListChanged += new ListChangedEventHandler(_indexDomain_ListChanged);
            PropertyChanged += new PropertyChangedEventHandler(ModelItem_PropertyChanged);
        }

        

        /// <summary>
        /// Called when the parent model has changed (both during serialization and when the parent model has changed)
        /// </summary>
        protected virtual void ModelChanged()
        {
        }

        public virtual void FixDependency(IList<IFormula> items)
        {
            foreach (IFormula item in items)
            {
                int indexThis = this.GetIndex();
                int indexOther = item.GetIndex();
                // Each referring formula is moved down by how far this item sits after it; items
                // already after this one get zero.
                int diff = indexThis - indexOther;
                if (diff < 0) diff = 0;

                item.MoveItem(diff);
            }
        }

        internal List<IFormula> getReferences()
        {
            if (this.ParentModel == null) return null;

            List<IFormula> res = new List<IFormula>();

            foreach (ModelItem item in this.ParentModel)
            {
                // Formulas of excluded items are not counted as references.
                if (!(item is IExcludableItem) || ((IExcludableItem)item).Include)
                {
                    var formulaItem = item as IFormulaItem;
                    if (formulaItem != null)
                    {
                        foreach (string identifier in formulaItem.Definition.GetIdentifiers())
                        {

                            // Identifiers match case-insensitively, consistent with the
                            // reserved-word check.
                            if (identifier.Equals(this.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                res.Add(formulaItem.Definition);
                                // Each formula is added once even when it names this item several
                                // times.
                                break;
                            }
                        }
                    }

                }
            }
            return res;
        }



        #region Private fields

        public static readonly string[] ReservedWords = new string[] {
            "if", "in", "do", ":", "|", "sum", "forall", "with", "without", "union", "inter",
			"argmin", "argmax", "then", "else", "end", "proj", "cross", "symdiff", "powerset",
			"indexset", "subsets", "mod", "exp", "and", "min", "max", "prod", "card",
			"random", "ord", "length", "floor", "ceil", "sgn", "sqrt", "log", "ln", "begin",
			"substr", "or", "xor", "startval", "priority", "as", "read"
		};
        private string _defaultName = "DefaultName";
        private bool _isValid = true;
        private string _errorText = String.Empty;
        private Model _parent;
        private string _description = String.Empty;
        private int _version = CurrentVersion;
		protected string _truncatedName;
		private string _specialName;

        protected bool _includeInModel = true;
        

		/// <summary>
		/// True if the element is excluded based upon user choice
		/// </summary>
		private bool _excludeInCurrentSolution = false;
        protected string _name = String.Empty;
        protected BindingList<string> _indexDomain;

        private static int _suffix = 0;
        protected const string _1_IDENTIFICATION = "1. Identification";
        protected const string _3_DATABINDING = "2. Data binding";
        protected const string _2_CONSTRAINTS = "3. Constraints";
        protected const string _4_MOREINFO = "4. More information";

        /// <summary>
		/// Representation of ModelItem as at zimpl piece of code.
		/// </summary>
        /// <param name="textWriter">An output writer</param>
		internal abstract void ToZimpl(TextWriter textWriter);
		
		/// <summary>
		/// Representation of ModelItem as an AMPL piece of code.
		/// </summary>
		/// <param name="textWriter">An output writer</param>
		internal abstract void ToAmpl(TextWriter textWriter);

        /// <summary>
        /// Moves this object in a list, by a given number of items.
        /// </summary>
        /// <param name="difference">Number of items to move the item.</param>
        public abstract void MoveItem(int difference);

        public abstract int GetIndex();

        public abstract IList<IFormula> CheckDependency();

        [Serializable]
        private class TreePathObject : ISerializable
        {
            public string TreePath { get; set; }
            public bool Visible { get; set; }

            public TreePathObject()
            {
            }

            protected TreePathObject(SerializationInfo info, StreamingContext context)
            {
                // The version is read so that later layouts can be told apart; version 1 holds
                // only path and visibility.
                int treeVersion = info.GetInt32("Version");
                TreePath = info.GetString("TreePath");
                Visible = info.GetBoolean("Visible");
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("Version", 1);
                info.AddValue("TreePath", TreePath);
                info.AddValue("Visible", Visible);
            }
        }

        #endregion//Private methods
    }
}
