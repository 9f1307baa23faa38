using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;
using Teldevex.Heureka.BaseLayer;


namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Represents a single stakeholder.
	/// </summary>
	/// <remarks>It will probably be idetified by data in the database not included with this toolkit.</remarks>
	[Serializable]
	public class Stakeholder : UndoablePropertyChangedBase, ISerializable, IStakeholder
	{
		private string _name;
		private bool _include;
        private bool _useAsMaster = true;

        private Guid _group;
		/// <summary>
		/// The master stakeholder is identified by the empty guid, so any stakeholder with that
		/// guid counts as master.
		/// </summary>
		private static readonly Guid _masterStakeholderGuid = Guid.Empty;
		/// <summary>
		/// Lazily created singleton that is shared across all models in the process; deserializing
		/// a stakeholder with the master guid replaces it.
		/// </summary>
		private static Stakeholder _masterStakeholder;
        private static Stakeholder _aggregatedStakeholder;
		private readonly HashSet<Guid> _includedNodes;
		private int _weight;

		#region IStakeholder Members

		public Guid Guid { get; set; }

		public bool Include
		{
			get { return _include; }
			set { ChangeProperty(ref _include, value, "Include"); }
		}

		public int Weight
		{
			get { return _weight; }
			set { ChangeProperty(ref _weight, value, "Weight"); }
		}

        public bool MasterOverrideWeights
        {
            get { return _useAsMaster; }
            set
            {
                // Set directly, so no change notification or undo entry is raised.
                _useAsMaster = value;   
            }
        }

		/// <summary>
		/// Is this the master stakeholder?
		/// </summary>
		public bool IsMasterStakeholder()
		{
			return Guid == _masterStakeholderGuid;
		}
        /// <summary>
        /// Group guid this stakeholder should be grouped into
        /// </summary>
        public Guid Group
        {
            get { return _group; }
            set
            {
                ChangeProperty<Guid>(ref _group, value, "Group");
            }
        }
        /// <summary>
        /// Is this the artificial aggregate stakeholder?
        /// </summary>
        public bool IsAggregateStakeholder()
        {
            // Reference comparison with the process-wide aggregate instance.
            return this == AggregateStakeholder;
        }

		#endregion
		#region Static methods

		/// <summary>
		/// Factory method to get hold of the master stakeholder
		/// </summary>
		public static Stakeholder MasterStakeholder
		{
			get
			{
				if (_masterStakeholder == null)
				{
					_masterStakeholder = new Stakeholder() { Guid = _masterStakeholderGuid };
				}
				return _masterStakeholder;
			}
		}

       

        /// <summary>
        /// What type of stakeholder is this
        /// </summary>
        public virtual StakeholderType StakeholderType
        {
            get { return StakeholderType.Local; }
        }
     
        /// <summary>
        /// Factory method to get hold of an aggregate stakeholder
        /// </summary>
        public static Stakeholder AggregateStakeholder
        {
            get
            {
                if (_aggregatedStakeholder == null)
                {
                    // Gets a new random guid once per process, so it is never equal to a stored
                    // stakeholder guid and should not be persisted.
                    _aggregatedStakeholder = new Stakeholder() { Guid = Guid.NewGuid(), Name = Resources.Stakeholder_All };
                }
                return _aggregatedStakeholder;
            }
        }
        #endregion


        public string Name
        {
            get
            {
                // For the master the stored _name is ignored and the localized master name is
                // returned.
                if (Guid == _masterStakeholderGuid)
                    return Resources.Stakeholder_Master_Stakeholder;
                else
                    return _name;
            }
            set { ChangeProperty(ref _name, value, "Name"); }
        }
     

		#region Constructors

		public Stakeholder()
		{
			_name = string.Empty;
			_include = true;
			_includedNodes = new HashSet<Guid>();
            _group = Guid.Empty;
            // A new stakeholder never matches the master guid, because NewGuid does not return the
            // empty guid.
            Guid = Guid.NewGuid();
		}

		private Stakeholder(SerializationInfo info, StreamingContext context)
		{
            // Reads stream versions 1 to 3: version 1 has no guid, weight or nodes, and version 3
            // adds MasterOverrideWeights.
            int version = info.GetInt32("Version");
			if (version < 1 || version > 3)
				throw new InvalidOperationException("Wrong version of Stakeholder");
			_includedNodes = new HashSet<Guid>();
			using (SerializationReader reader = SerializationReader.GetReader(info, null))
			{
				_include = reader.ReadBoolean();
				_name = reader.ReadString();
				if (version == 1) //Create a guid 
					Guid = Guid.NewGuid();
				if (version >= 2) //Has guid and included nodes
				{
					Guid = reader.ReadGuid();
					if (Guid == _masterStakeholderGuid)
						_masterStakeholder = this;
					// Goes through the Weight setter, so a property change is raised during
					// deserialization.
					Weight = reader.ReadInt32();
                    if (version >= 3)
                    {
                        // Versions below 3 keep the field default of true.
                        MasterOverrideWeights = reader.ReadBoolean();
                    }
                    // A count is read first, then that many guids; a count of zero or less reads
                    // none.
                    for (int n = reader.ReadInt32(); n > 0; --n)
					{
						Guid guid = reader.ReadGuid();
						_includedNodes.Add(guid);
					}
				}
			}
		}

		#endregion
		#region ISerializable Membmers

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            // The field order here must match the version 3 branch of the reader.
            info.AddValue("Version", 3);
			using (SerializationWriter writer = SerializationWriter.GetWriter())
			{
				writer.Write(_include);
				writer.Write(_name);
				writer.Write(Guid);
				writer.Write(_weight);
                writer.Write(_useAsMaster);

                writer.Write(_includedNodes.Count);
				foreach (Guid guid in _includedNodes)
					writer.Write(guid);
				writer.AddToInfo(info, null);
			}
		}

		#endregion
		#region Public Methods and Properties
		/// <summary>
		/// All nodes included by this stakeholder
		/// </summary>
		/// <remarks>This property can be empty signifying that all nodes are included.</remarks>
        public IEnumerable<Guid> IncludedNodes
        {
            // Returns a copy, so callers cannot change the set through it.
            get { return _includedNodes.ToList(); }
			set
			{
				// Assigning the property's own value works because the getter returns a copy; a
				// null value throws after the set has already been cleared.
				_includedNodes.Clear();
				foreach (Guid guid in value)
					_includedNodes.Add(guid);
                NotifyPropertyChanged("IncludedNodes");
			}
		}

		/// <summary>
		/// Add node to the set of included nodes
		/// </summary>
		public void AddIncludedNode(Guid g)
		{
			// Duplicates are ignored and raise no notification.
			if (!_includedNodes.Contains(g))
			{
				_includedNodes.Add(g);
                NotifyPropertyChanged("IncludedNodes");
            }
		}

		#endregion
	}
}
