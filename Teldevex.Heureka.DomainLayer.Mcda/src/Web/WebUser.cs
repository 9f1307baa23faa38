/*
 * Models a web stakeholder whose Name, Include and Weight change through ChangeProperty, alongside
 * plain Guid, Email and Group values and a set of included node guids. GetObjectData writes a
 * version number, lets PropertySerializer store the properties, then appends the node set as a
 * count followed by each guid through a SerializationWriter. The deserialization constructor reads
 * these back in the same order and rebuilds the set through AddIncludedNode. Equality and hashing
 * both rest on Guid and Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.Mcda.Web
{
    [Serializable]
    public class WebUser : UndoablePropertyChangedBase, IStakeholder, ISerializable, IEquatable<IStakeholder>
    {
        /// <summary>
        /// Holds each included node guid once. It is created in the default constructor, which the
        /// deserialization constructor also chains to, so it is never null.
        /// </summary>
        protected readonly HashSet<Guid> _includedNodes;

        public WebUser()
        {
            _includedNodes = new HashSet<Guid>();
        }

        /// <summary>
        /// Build a stakeholder from serialization data.
        /// </summary>
        public WebUser(SerializationInfo info, StreamingContext context)
            : this()
        {
            // The set already exists at this point because of the chained default constructor, and
            // AddIncludedNode below relies on that.
            int version = info.GetInt32("Version");
            PropertySerializer.Deserialize(this, info);

            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                // Reads the count and then the guids in exactly the order GetObjectData writes
                // them. A saved count of 0 leaves the set empty.
                int size = reader.ReadInt32();
                for (int i = 0; i < size; i++)
                {
                    Guid guid = reader.ReadGuid();
                    AddIncludedNode(guid);
                }
            }
            // Reset after loading so the restored object starts out unchanged despite the values
            // just assigned to it.
            Changed = false;
        }

        public Guid Guid { get; set; }
        private int _weight;
        private bool _include;
        private string _name;
        /// <inheritdoc/>
        public virtual string Name
        {
            get { return _name; }
            set {
                ChangeProperty(ref _name, value, "Name");
            }
        }

        private System.Guid _groupGuid;
        public string Email { get; set; }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public virtual bool Include
        {
            get { return _include; }
            set {
                ChangeProperty(ref _include, value, "Include");
            }
        }
        /// <inheritdoc/>
        public virtual int Weight
        {
            get { return _weight; }
            set {
                ChangeProperty(ref _weight, value, "Weight");
            }
        }

        public bool IsAggregateStakeholder()
        {
            return false;
        }

        public Guid Group { 
            get => _groupGuid;
            set => _groupGuid = value;
        }

        /// <inheritdoc/>
        /// <remarks>Do not modify the returned collection</remarks>
        [SerializableProperty(false)]
        public IEnumerable<Guid> IncludedNodes
        {
            get { return _includedNodes; }
            set
            {
                // Replaces rather than merges: the set is emptied first, and duplicate guids in
                // value collapse to a single entry.
                _includedNodes.Clear();
                foreach (Guid guid in value)
                {
                    _includedNodes.Add(guid);
                }
            }
        }

        public void AddIncludedNode(Guid g)
        {
            if (!_includedNodes.Contains(g))
                _includedNodes.Add(g);
        }

        public bool IsMasterStakeholder()
        {
            return false;
        }

        public virtual StakeholderType StakeholderType
        {
            get { return StakeholderType.Web; }
        }

        /// <inheritdoc/>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The constructor reads this value back under the same key.
            info.AddValue("Version", 1);
            PropertySerializer.Serialize(this, info);

            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(_includedNodes.Count);
                foreach (Guid guid in _includedNodes)
                {
                    writer.Write(guid);
                }

                writer.AddToInfo(info);
            }
        }

        public bool Equals(IStakeholder other)
        {
            // Both Guid and Name must match, so two stakeholders with the same Guid but different
            // names are not equal.
            return other != null && other.Guid == this.Guid && other.Name == this.Name;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is IStakeholder item))
                return false;
            return Equals(item);
        }

        public override int GetHashCode()
        {
            // Combines the same two values that Equals compares, so equal stakeholders hash alike.
            return (this.Guid.ToString() + Name).GetHashCode();
        }
    }

}
