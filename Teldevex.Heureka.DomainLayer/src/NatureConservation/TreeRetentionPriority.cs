using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Drawing.Design;

using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.NatureConservation.UI;

namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
    /// <summary>
    /// Summary description for TreeRetentionPriority.
    /// </summary>
    [Serializable]
    [Editor(typeof(TreeRetentionPriorityEditor), typeof(UITypeEditor))]
    public class TreeRetentionPriority : ICloneable, ISerializable, IEquatable<TreeRetentionPriority>
    {
        /// <summary>
        /// List order is the priority order: position 0 is priority 1, and Equals compares entry by
        /// entry in this order.
        /// </summary>
        private System.Collections.Generic.List<TreeRetentionPriorityRestriction> _restrictions = new System.Collections.Generic.List<TreeRetentionPriorityRestriction>();

        #region TreeRetentionPriority constructors

        /// <summary>
        /// Creates an instance of the TreeRetentionPriority class.
        /// </summary>
        public TreeRetentionPriority()
        {
        }

        /// <summary>
        /// Creates an instance of the TreeRetentionPriority class.
        /// </summary>
        /// <param name="defaultValues">Indicates whether the priority values should be set with default 
        /// values at initialization.</param>
        public TreeRetentionPriority(bool defaultValues)
        {
            // Without default values the list starts empty, so the indexer returns null for every
            // priority until restrictions are added.
            if (defaultValues)
            {
                SetDefaultValues();
            }
        }

        /// <summary>
        /// Sets the restrictions for the default values.
        /// </summary>
        public virtual void SetDefaultValues()
        {
            // Each call appends, so the order of these lines fixes the priority numbers: Querqus
            // is priority 1 and Picea priority 9. Calling this on a filled instance appends a
            // second set instead of replacing the first.
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.Querqus, 20));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.FagusSylvatica, 20));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.SouthernBroadleaf, 15));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.SalixCaprea, 0));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.SorbusAucuparia, 10));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.PopulusTremula, 25));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.Betula, 20));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.Pinus, 25));
            this.Add(new TreeRetentionPriorityRestriction(CommonForestModels.SpeciesCode.Picea, 25));
        }

        /// <summary>
        /// A protected constructor for the clone method to utilize.
        /// </summary>
        /// <param name="original">The original instance that should be cloned.</param>
        protected TreeRetentionPriority(TreeRetentionPriority original)
            : this()
        {
            // Each restriction is cloned so that edits to the copy, such as those made in the
            // editor dialog, leave the original list untouched.
            for (int i = 0; i < original._restrictions.Count; i++)
            {
                _restrictions.Add((original._restrictions[i]).Clone());
            }
        }

        /// <summary>
        /// A constructor that deserializes the object.
        /// </summary>
        /// <param name="info">A SerializationInfo object</param>
        /// <param name="context">A StreamingContext object</param>
        private TreeRetentionPriority(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                // The flag and count must be read in the same order GetObjectData writes them;
                // reordering either side breaks existing saved data.
                bool restrictionsExists = reader.ReadBoolean();

                if (restrictionsExists)
                {
                    int count = reader.ReadInt32();

                    for (int i = 0; i < count; i++)
                    {
                        TreeRetentionPriorityRestriction restriction =
                            (TreeRetentionPriorityRestriction)reader.ReadObject(null);
                        // Add keeps the stored order, so priorities survive a save and load
                        // unchanged.
                        this.Add(restriction);
                    }
                }
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the restriction by the given priority.
        /// </summary>
        /// <param name="priority">The priority.</param>
        public TreeRetentionPriorityRestriction this[int priority]
        {
            get
            {
                // Priorities are 1-based; 0, negative values or values past the count give null
                // instead of throwing. With nine defaults, this[1] is Querqus and this[10] is
                // null.
                if (priority < 1 || priority > _restrictions.Count)
                    return null;

                return (TreeRetentionPriorityRestriction)_restrictions[priority - 1];
            }
        }

        /// <summary>
        /// Gets the TreeRetentionPriorityRestrictionList.
        /// </summary>
        public System.Collections.Generic.List<TreeRetentionPriorityRestriction> Restrictions
        {
            // The live list is returned, so callers can reorder or change it directly and that
            // alters the priorities.
            get { return _restrictions; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a <see cref="TreeRetentionPriorityRestriction"/> to the list of restrictions.
        /// </summary>
        /// <param name="value">The TreeRetentionPriorityRestriction instance.</param>
        public void Add(TreeRetentionPriorityRestriction value)
        {
            _restrictions.Add(value);
        }

        /// <summary>
        /// Creates a copy or clone of an instance of this class.
        /// </summary>
        /// <returns>A cloned instance of this class.</returns>
        public virtual TreeRetentionPriority Clone()
        {
            return new TreeRetentionPriority(this);
        }

        /// <summary>
        /// Creates a copy or clone of an instance of this class.
        /// </summary>
        /// <returns>A cloned instance of this class.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ISerializable methods

        /// <summary>
        /// Gets the serialization data.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                // A leading flag records whether a list exists, so a null list can be told apart
                // from an empty one when reading back.
                writer.Write(_restrictions != null);

                if (_restrictions != null)
                {
                    writer.Write(_restrictions.Count);

                    foreach (TreeRetentionPriorityRestriction restriction in _restrictions)
                    {
                        writer.WriteObject(restriction);
                    }
                }

                writer.AddToInfo(info);
            }
        }

        #endregion

        #region System.Object overrides
        #region System.IEquatable<TreeRetentionPriority> Members

        /// <summary>
        /// Two instances are equal only when they hold the same restrictions in the same order; the
        /// same species in another order counts as different. A null argument throws at the count
        /// check.
        /// </summary>
        public bool Equals(TreeRetentionPriority other)
        {
            if (_restrictions.Count != other.Restrictions.Count)
                return false;

            for (int i = 0; i < _restrictions.Count; i++)
                if (!_restrictions[i].Equals(other.Restrictions[i]))
                    return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Any object that is not a TreeRetentionPriority, or is null, is unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var otherPriority = obj as TreeRetentionPriority;

            if (otherPriority == null)
                return false;

            return Equals(otherPriority);
        }
        #endregion
    }
}
