namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    using System;
    using System.Runtime.Serialization;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Teldevex.Heureka.DomainLayer.TreatmentModel.Design;
    using Teldevex.Heureka.BaseLayer.CommandHandling;

    /// <summary>
    /// Holds one regeneration height per RegenerationType value. Every instance always has an entry
    /// for every key in Keys, so the indexer never misses for a defined enum value.
    /// </summary>
    [Serializable]
    [Editor(typeof(RegenerationHeightEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class RegenerationHeight : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<RegenerationHeight>
    {
        /// <summary>
        /// This is the definitive list of supported regeneration type keys
        /// </summary>
        public static ReadOnlyCollection<RegenerationType> Keys = initKeys();

        /// <summary>
        /// Initialize all keys supported
        /// </summary>
        /// <returns></returns>
        private static ReadOnlyCollection<RegenerationType> initKeys()
        {
            // Copied into a list so the published collection cannot change under callers. Its
            // order is the enum's value order, which is also the order used for the serialized
            // entry names.
            List<RegenerationType> l = new List<RegenerationType>();

            //We have to make a copy of the values because the returning 
            //ReadOnlyCollection is not readonly but just a read only wrapper 
            //around the array maintained by the Enum
            foreach (RegenerationType rt in Enum.GetValues(typeof(RegenerationType)))
                l.Add(rt);

            // Keys is a public static field that can still be reassigned. Serialization and the
            // constructors depend on it keeping the same contents and order.
            return l.AsReadOnly();
        }//initKeys

        /// <summary>
        /// Construct a new instance with all supported index intialized to 2 m
        /// </summary>
        public RegenerationHeight()
        {
            // Every key starts at 2, so a new instance is complete even before any height is set.
            _schema = new Dictionary<RegenerationType, double>();

            foreach (RegenerationType p in Keys)
                _schema.Add(p, 2d);
        }//ctor

        /// <summary>
        /// Construct a copy of another instance
        /// </summary>
        /// <param name="original">original to copy</param>
        private RegenerationHeight(RegenerationHeight original)
        {
            _schema = new Dictionary<RegenerationType, double>();

            // Copies value by value through Keys, so the clone shares no dictionary with the
            // original and later edits stay separate.
            foreach (RegenerationType p in Keys)
                _schema.Add(p, original[p]);

        }//ctor

        #region Serialization

        /// <summary>
        /// Private construutor for restoring state from serialized data
        /// FxCop suggests that I should provide this ctor
        /// </summary>
        /// <param name="info">Serialized data container</param>
        /// <param name="context">Streaming context</param>
        private RegenerationHeight(SerializationInfo info, StreamingContext context)
            : this()
        {
            // Stored data is only used when its entry count equals the current number of keys.
            // Otherwise all heights stay at the 2 m defaults from this(), so a file written with a
            // different enum size loads with defaults instead of failing.
            if (info != null && info.MemberCount == Keys.Count)
            {
                SerializationInfoEnumerator en = info.GetEnumerator();
                while (en.MoveNext())
                {
                    SerializationEntry entry = en.Current;
                    int intKey;
                    // Entry names are positions in Keys, not enum names. Entry "3" is restored
                    // into Keys[3]. Names that are not integers are skipped.
                    if (Int32.TryParse(entry.Name, out intKey))
                    {
                        //int is the name
                        _schema[Keys[intKey]] = info.GetDouble(entry.Name);
                    }
                }
            }
        }//ctor

        /// <summary>
        /// Store the state of this instance into the serialized data
        /// FxCop wants me to provide this member marked with permissions
        /// </summary>
        /// <param name="info">Serialized data container</param>
        /// <param name="context">Streaming context</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {            
            if (info != null)
            {
                for (int i = 0; i < Keys.Count; i++)
                {
                    // Each value is written under its index in Keys as a string, "0", "1" and so
                    // on. Reordering or inserting enum values changes which type a stored height
                    // is restored to.
                    info.AddValue(i.ToString(), _schema[Keys[i]]);
                }
            }
        }//GetObjectData

        #endregion Serialization

        /// <summary>
        /// Allow get and set indexing by RegenerationType
        /// </summary>
        public double this[RegenerationType regenerationType]
        {
            get
            {
                return _schema[regenerationType];
            }
            set
            {
                // Zero and negative heights are rejected before the old value is read, so a failed
                // set leaves the schema unchanged.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("Height must be > 0");

                double oldValue = _schema[regenerationType];
                _schema[regenerationType] = value;
                //Only mark this as dirty if something has changed
                if (oldValue != value)
                {
                    // The change is only reported, and so only recorded for undo, when the value
                    // really changes. Setting the same height again adds no undo step.
                    NotifyPropertyChanged(oldValue, value, "Item");
                }
            }
        }//indexer

        /// <summary>
        /// Create a type safe clone of this instance
        /// </summary>
        /// <returns>cloned regenerationheight</returns>
        public RegenerationHeight Clone()
        {
            return new RegenerationHeight(this);
        }//Clone

        /// <summary>
        /// Clone of the concrete implementation using the ICloneable pattern
        /// </summary>
        /// <returns>cloned regeneration height</returns>
        object ICloneable.Clone()
        {
            return Clone();
        }//Clone

        /// <summary>
        /// Check if provided instance has the same elements as this instance
        /// </summary>
        /// <param name="obj">instance to compare with</param>
        /// <returns>true if all values for all regeneration type keys are the same</returns>
        public override bool Equals(object obj)
        {
            RegenerationHeight other = obj as RegenerationHeight;

            if (other == null)
            {
                return false;
            }
            else
            {
                return this.Equals(other);
            }
        }//Equals

        /// <summary>
        /// Check if provided instance has the same elements as this instance
        /// </summary>
        /// <param name="other">instance to compare with</param>
        /// <returns>true if all values for all regeneration type keys are the same</returns>
        public bool Equals(RegenerationHeight other)
        {
            // A differing entry count is checked first. The loop then needs only one direction of
            // lookup to prove the two key sets are equal.
            if (object.ReferenceEquals(other, null) || other._schema.Count != this._schema.Count)
            {
                return false;
            }
            else
            {
                foreach (KeyValuePair<RegenerationType, double> values in _schema)
                {
                    double thatValue;
                    if (other._schema.TryGetValue(values.Key, out thatValue))
                    {
                        // Double.Equals is used, so NaN equals NaN here. 0.0 and -0.0 also count
                        // as equal.
                        if (values.Value.Equals(thatValue))
                        { continue; }
                    }

                    return false;
                }
                return true;
            }
        }//Equals

        /// <summary>
        /// Description for output 
        /// </summary>
        /// <returns>text formatted string</returns>
        public override string ToString()
        {
            // Returns the dictionary's type name, not the heights.
            return _schema.ToString();
        }//ToString

        /// <summary>Regeneration schema with regeneration height by regeneration type</summary>
        private Dictionary<RegenerationType, double> _schema;
    }
}
