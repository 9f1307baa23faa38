using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Drawing.Design;

using Teldevex.Heureka.BaseLayer.CommandHandling;

using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
	/// <summary>
	/// This is the base class for all sets
	/// </summary>
	[Serializable()]
	[System.ComponentModel.TypeConverter(typeof(GridConverter))]
	public abstract class Set : ModelItem, ISerializable, ICloneable
	{

		#region Private Fields
		private bool _isCompoundSet = false;
		private string _defaultIndex = String.Empty;
		private List<string> _alternativeIndices = new List<string>();
		private bool _notifyIndicesChanges = true;
		#endregion //Private Fields

		#region Constructors

		/// <summary>
		/// The constructor
		/// </summary>
		protected Set() : base() { }

		#endregion//Constructors

		#region Serialization

		/// <summary>
		/// deserializes an object
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected Set(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		/// <summary>
		/// Used when serializing the object.
		/// </summary>
		/// <param name="sw">The SerializationWriter object used for serialization</param>
		protected override void WriteSerializationData(SerializationWriter sw)
		{
			base.WriteSerializationData(sw);
			sw.Write(_isCompoundSet);
			sw.WriteObject(_alternativeIndices);
		}

		/// <summary>
        /// Used in deserialization to deserialize all data
		/// </summary>
        /// <param name="sr">The SerializationReader object to read object data from.</param>
        protected override void ReadSerializationData(SerializationReader sr)
		{
            base.ReadSerializationData(sr);
            // Version 1 data held an extra flag that is read and discarded to keep the stream
            // aligned.
            if (this.Version == 1)
				sr.ReadBoolean();
			// Each field is read only from the version that introduced it, so older data keeps the
			// field defaults.
			if (this.Version >= 8)
				_isCompoundSet = sr.ReadBoolean();
			if (this.Version >= 5)
				_alternativeIndices = (List<string>)sr.ReadObject();
		}

		/// <summary>
		/// Unlike ModelItem.Clone, this copy keeps the original name and parent.
		/// </summary>
		object ICloneable.Clone()
		{
			BinaryFormatter Formatter = new BinaryFormatter();
			MemoryStream ms = new MemoryStream();
			Formatter.Serialize(ms, this);
			ms.Seek(0, SeekOrigin.Begin);

			return (Set)Formatter.Deserialize(ms);
		}

		#endregion//Serialization

		#region Methods
        /// <summary>
        /// Move this item in a list, by a given number of times.
        /// </summary>
        /// <param name="difference">Number of times to move the item.</param>
        public override void MoveItem(int difference)
        {
            // Sets of type HeurekaSet never move in the list.
            if (this.ParentModel == null || this is HeurekaSet) return;
            this.ParentModel.Sets.Move(this, difference);
        }

        public override int GetIndex()
        {
            if (this.ParentModel == null) return -1; 
            return this.ParentModel.Sets.IndexOf(this);
        }

        public override IList<IFormula> CheckDependency()
        {
            if (this.ParentModel == null) return null;
            IList<IFormula> formulas = this.getReferences();
            IList<IFormula> dependencies = new List<IFormula>();

            if (formulas == null) return null;

            foreach (IFormula formula in formulas)
            {

                int index = formula.GetIndex();

                // Only formulas that belong to another set and come before this one are reported
                // as dependencies.
                int ownerSetIndex = (formula.ModelItem is Set) ? this.ParentModel.Sets.IndexOf((Set)formula.ModelItem) : -1;
                if (index < this.GetIndex() && ownerSetIndex >= 0)
                {
                    dependencies.Add(formula);
                }

            }
            return dependencies;
        }
		#endregion //Methods

		#region Properties

		/// <summary>
		/// The default index for this set
		/// </summary>
        [Category(_1_IDENTIFICATION)]
		[ReadOnly(false)]
        [System.ComponentModel.Description("The default index for this set")]
        public string DefaultIndex
		{
			get
			{
				return _defaultIndex;
			}
			set
			{
				string indexName = checkUniqueIndex(value);
				// The first index is accepted only when no other set already uses it.
				if (indexName == null && _alternativeIndices.Count == 0)
				{
					_alternativeIndices.Add(value);
					_defaultIndex = value;
				}
				else if (indexName != null && indexName != this.Name)
				{
					return;
				}
				else if (_defaultIndex != value)
				{
					string oldIndex = _defaultIndex;
					// References are rewritten before the default index changes, because
					// indexReferenced searches for the current value.
					if (indexReferenced())
					{
						changeIndexReferences(oldIndex, value);
					}
					// The old default is swapped for the new one in the alternative list, keeping
					// one entry per index.
					if (!_alternativeIndices.Contains(value))
					{
						_alternativeIndices.Remove(oldIndex);
						_alternativeIndices.Add(value);
					}
					_defaultIndex = value;
					FireRefChanged(oldIndex, value);
					if (_notifyIndicesChanges)
						NotifyPropertyChanged(oldIndex, value, "DefaultIndex");
				}
			}
		}

		/// <summary>
		/// True if an element is a tuple with more than 1 dimension
		/// </summary>
        [Category(_4_MOREINFO)]
		[ReadOnly(false)]
        [System.ComponentModel.Description("True if an element is a tuple with more than 1 dimension")]
        public bool IsCompoundSet
		{
			get
			{
				return _isCompoundSet;
			}
			set
			{
				bool oldValue = _isCompoundSet;
				ChangeProperty(ref _isCompoundSet, value, "IsCompoundSet");
				if (oldValue != _isCompoundSet)
				{
					// Toggling the compound flag always turns change notification back on.
					this.NotifyIndicesChanges = true;
				}
			}
		}

		/// <summary>
		/// Sets if changes to indices of this set should notify change event or not..
		/// </summary>
		[Browsable(false)]
		public bool NotifyIndicesChanges
		{
			get
			{
				return _notifyIndicesChanges;
			}
			set
			{
				_notifyIndicesChanges = value;
			}
		}


		private void changeIndexReferences(string OldValue, string NewValue)
		{
			Model parentModel = ParentModel;

			// Only variable and parameter index domains are rewritten; formula text is left as it
			// is.
			foreach (Variable variable in parentModel.Variables)
			{
				for (int i = 0; i < variable.IndexDomain.Count; i++)
				{
					if (variable.IndexDomain[i] == OldValue)
						variable.IndexDomain[i] = NewValue;
				}
			}
			foreach (ParameterBase parameter in parentModel.Parameters)
			{
				for (int i = 0; i < parameter.IndexDomain.Count; i++)
				{
					if (parameter.IndexDomain[i] == OldValue)
						parameter.IndexDomain[i] = NewValue;
				}
			}

		}

		private bool indexReferenced()
		{
			Model parentModel = ParentModel;
			if (parentModel == null)
				return false;

			foreach (Variable variable in parentModel.Variables)
			{
				for (int i = 0; i < variable.IndexDomain.Count; i++)
				{
					if (variable.IndexDomain[i] == this.DefaultIndex)
						return true;
				}
				if (variable.Definition != null && variable.Definition.Definition != null)
				{
					// Only whole index tokens inside brackets count, for example "[i]", "[i," or
					// ",i]", so "i" inside another name does not match.
					if (variable.Definition.Definition.IndexOf("[" + this.DefaultIndex + "]") >= 0
						|| variable.Definition.Definition.IndexOf("[" + this.DefaultIndex + ",") >= 0
						|| variable.Definition.Definition.IndexOf("," + this.DefaultIndex + "]") >= 0)
						return true;
				}
			}
			foreach (ParameterBase parameter in parentModel.Parameters)
			{
				for (int i = 0; i < parameter.IndexDomain.Count; i++)
				{
					if (parameter.IndexDomain[i] == this.DefaultIndex)
						return true;
				}
			}
			return false;
		}

		/// <summary>
        /// Gets an extended version of Name that also shows the names of indices
		/// </summary>
		public override string LongName
		{
			get
			{
				StringBuilder lName = new StringBuilder();
				lName.Append(this.Name).Append(" (indices = [").Append(this.DefaultIndex).Append("]");
				// The default index is listed first and not repeated, for example "S (indices =
				// [i], j)".
				foreach (string i in AlternativeIndices)
				{
					if (i != this.DefaultIndex)
						lName.Append(", ").Append(i);
				}
				lName.Append(")");
				return lName.ToString();
			}
		}

		public override string TrimLongName(string longName)
		{
			// Everything from the first parenthesis on is dropped, which strips the index list
			// LongName adds.
			int pos = longName.IndexOf("(");
			if (pos >= 0)
			{
				longName = longName.Substring(0, pos);
			}
			return longName.Trim();
		}

		/// <summary>
		/// Gets a friendly name for a column to be used in the data grid (such as region names)
		/// </summary>
		public virtual string GetFriendlyDataName(string truncName)
		{
			return null;
		}

		/// <summary>
		/// Forces an update of the displayed extended name.
		/// </summary>
		public void ForceNotifyIndicesChanged()
		{
			NotifyPropertyChanged("LongName");
		}

		/// <summary>
		/// Add an index to the available indices for this set
		/// </summary>
		/// <param name="indexToAdd">the new index</param>
		/// <returns>true if index has been added, otherwise false</returns>
		public bool AddIndex(string indexToAdd)
		{
			string indexName = checkUniqueIndex(indexToAdd);
			if (indexName != null)
				return false;
			_alternativeIndices.Add(indexToAdd);
			NotifyPropertyChanged("AlternativeIndices");
			return true;

		}

		/// <summary>
		/// Removes an index from the list of possible indices for this set
		/// </summary>
		/// <param name="indexToRemove">the index to remove</param>
		/// <returns>True if index has been removed, otherwise false</returns>
		public bool RemoveIndex(string indexToRemove)
		{
			if (!_alternativeIndices.Contains(indexToRemove))
			{
				return false;
			}
			// The last remaining index is never removed, so a set always keeps at least one.
			if (_alternativeIndices.Count < 2)
				return false;
			// Removing the default first promotes another index, so references move over before
			// the old one is dropped.
			if (indexToRemove == DefaultIndex)
			{
				foreach (string n in _alternativeIndices)
				{
					if (n != indexToRemove)
					{
						DefaultIndex = n;
						break;
					}
				}
			}
			_alternativeIndices.Remove(indexToRemove);
			return true;
		}

		/// <summary>
		/// Resets indices to default, but allows user to set new index.
		/// </summary>
		/// <param name="defaultIndexToReset">The new default index</param>
		/// <returns></returns>
		public bool ResetIndices(string defaultIndexToReset)
		{
			string indexName = checkUniqueIndex(defaultIndexToReset);
			// An index already owned by this set itself is allowed.
			if (indexName != Name && indexName != null)
			{
				return false;
			}
			_alternativeIndices.Clear();
			_alternativeIndices.Add(defaultIndexToReset);
			_defaultIndex = defaultIndexToReset;
			return true;
		}

		/// <summary>
		/// Gets all the available indices for this set
		/// </summary>
        [Category(_1_IDENTIFICATION)]
        [ReadOnly(false)]
		[System.ComponentModel.Editor(typeof(SetIndexEditor), typeof(UITypeEditor))]
		[System.ComponentModel.Description("All indices that is used for indexing this set, including the default index")]
		public List<string> AlternativeIndices
		{
			get
			{
				// A copy is returned, so callers must use AddIndex and RemoveIndex to change the
				// list.
				List<string> result = new List<string>();
				foreach (string alt in _alternativeIndices)
				{
					result.Add(alt);
				}
				return result;
			}
		}

		/// <summary>
		/// Help method that gets a unique name of the index by appending a number to name if needed.
		/// </summary>
		/// <param name="index">the name to analyze</param>
		/// <returns>A string that uniquely identifies this set</returns>
		protected string GetUniqueIndex(string index)
		{
            string indexName = checkUniqueIndex(index);
            int i = 1;
            string res = index;

            // Digits are appended without a separator, for example "i" becomes "i1", then "i2".
            while (indexName != null)
			{
                res = index + i;
                indexName = checkUniqueIndex(res);
                i++;
            }

			return res;
		}

		/// <summary>
		/// Help method that checks if an index is unique.
		/// </summary>
		/// <param name="indexName">The name to check</param>
		/// <returns>If index is unique, null will be returned, otherwise the set which uses the index will be returned.</returns>
		private string checkUniqueIndex(string indexName)
		{
            Model model = this.ParentModel;
			
            // Without a parent model every index counts as unique.
            if (model != null)
			{
				Set indexSet = model.FindSet(indexName);
				if (indexSet != null)
				{
					return indexSet.Name;
				}
			}
			return null;
		}
		#endregion //Properties
	}
}
