/*
 * Models a length correction entry keyed by a diameter and an optional quality, holding an ordered
 * list of integer length classes that is edited in place. LengthCorrection acts as its own type
 * descriptor: next to its ordinary properties it reports one LengthClassPropertyDescriptor per
 * list entry. Each descriptor reads and writes the list slot at its fixed index, so the classes
 * appear as separate editable fields. Entries are ordered by diameter and then quality, compared
 * by value, cloned with an independent list, and serialized in a fixed field order that the
 * serialization constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class LengthClassPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The list position this descriptor stands for. It is fixed at creation, so it is only
        /// valid while the list has more entries than this index.
        /// </summary>
        private int _index;

        /// <summary>
        /// The name is LengthClass_ plus the index, for example LengthClass_2 for the third entry.
        /// </summary>
        public LengthClassPropertyDescriptor(int index)
            : base("LengthClass_" + index,  new Attribute[0])
        {
            _index = index;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override object GetValue(object component)
        {
            // Any component that is not a LengthCorrection, including null, yields null.
            var correction = component as LengthCorrection;
            if (correction == null)
                return null;

            // An index at or past the list count makes the List indexer throw
            // ArgumentOutOfRangeException.
            return correction.LengthCorrectionClasses[_index];
        }

        public override void ResetValue(object component)
        {
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void SetValue(object component, object value)
        {
            var correction = component as LengthCorrection;
            if (correction == null)
                return;

            // Only a boxed int is kept; null or a value of another type, such as the string "5" or
            // a long, is stored as 0.
            correction.LengthCorrectionClasses[_index] = (value as int?).GetValueOrDefault();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return typeof(LengthCorrection); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return typeof(int); }
        }
    }

    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class LengthCorrection : IComparable<LengthCorrection>, ICustomTypeDescriptor, ICloneable, ISerializable, IEquatable<LengthCorrection>
    {
        private int _diameter;
        private int? _quality;
        /// <summary>
        /// Always a private List&lt;int&gt; copy made by a constructor. Readonly fixes only the
        /// reference; the contents change through the methods below, the property and the
        /// descriptors.
        /// </summary>
        private readonly IList<int> _lengthCorrectionClasses;

        public LengthCorrection(int diameter)
            : this(diameter, new List<int>())
        { }

        public LengthCorrection(int diameter, IList<int> lengthClasses)
        {
            _diameter = diameter;
            // Copies the caller's list, so later changes to either list do not affect the other.
            _lengthCorrectionClasses = new List<int>(lengthClasses);
        }

        public LengthCorrection(int diameter, int quality, IList<int> lengthClasses)
        {
            _diameter = diameter;
            _quality = quality;
            _lengthCorrectionClasses = new List<int>(lengthClasses);
        }

        public LengthCorrection(SerializationInfo info, StreamingContext context)
        {
            // Reads in the order GetObjectData writes: diameter, quality as an object, entry
            // count, then that many values.
            using (var reader = SerializationReader.GetReader(info, null))
            {
                _diameter = reader.ReadInt32();
                _quality = (int?)reader.ReadObject(null);
                var count = reader.ReadInt32();
                _lengthCorrectionClasses = new List<int>();
                for (int i = 0; i < count; i++)
                {
                    _lengthCorrectionClasses.Add(reader.ReadInt32());
                }
            }
        }

        public int Diameter
        {
            get { return _diameter; }
            set { _diameter = value; }
        }

        public bool HasQuality
        {
            get { return _quality.HasValue; }
        }

        public int? Quality
        {
            get { return _quality; }
            set { _quality = value; }
        }

        /// <summary>
        /// Returns the internal list itself, so callers and the descriptors edit this entry
        /// directly.
        /// </summary>
        public IList<int> LengthCorrectionClasses
        {
            get
            {
                return _lengthCorrectionClasses;
            }
        }

        public void RemoveLenghtCorrectionClassAt(int index)
        {
            _lengthCorrectionClasses.RemoveAt(index);
        }

        public void InsertLengthCorrectionClassAt(int index, int val)
        {
            _lengthCorrectionClasses.Insert(index, val);
        }

        public void ClearLengthCorrectionClasses()
        {
            _lengthCorrectionClasses.Clear();
        }

        public void MoveLengthCorrectionClass(int from, int to)
        {
            var count = _lengthCorrectionClasses.Count;
            // Indexes at or past the count leave the list unchanged.
            if (from >= count || to >= count)
                return;

            var val = _lengthCorrectionClasses[from];
            // Because the value is removed first, to is a position in the final list. For [10, 20,
            // 30], moving 0 to 2 gives [20, 30, 10], and moving 2 to 0 gives [30, 10, 20].
            _lengthCorrectionClasses.RemoveAt(from);
            _lengthCorrectionClasses.Insert(to, val);
        }

        #region IComparable<LengthCorrection> Members

        public int CompareTo(LengthCorrection other)
        {
            // A missing quality counts as 0. Diameter 20 with quality 3 against diameter 18 with
            // quality 5 gives 2*1000 + 3 - 5 = 1998, so the first sorts later. Diameter decides
            // first only while quality differences stay below 1000.
            return (Diameter - other.Diameter) * 1000 + Quality.GetValueOrDefault(0) - other.Quality.GetValueOrDefault(0);
        }

        #endregion

        #region ICustomTypeDescriptor Members

        public AttributeCollection GetAttributes()
        {
            // Each standard member delegates to TypeDescriptor with noCustomTypeDesc set to true,
            // which skips this object's own descriptor and so avoids calling back into these
            // methods.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var toReturn = new PropertyDescriptorCollection(null);

            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, attributes, true))
            {
                toReturn.Add(pd);
            }

            // Length class descriptors are added whatever the attribute filter, and they are
            // rebuilt on every call so their count matches the list at that moment.
            for (int i = 0; i < _lengthCorrectionClasses.Count; i++)
			{
			     toReturn.Add(new LengthClassPropertyDescriptor(i));
			}

            return toReturn;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #region ICloneable Members

        public LengthCorrection Clone()
        {
            // The constructor copies the list, so the clone's classes are independent; quality
            // goes through the private field because that constructor takes none.
            return new LengthCorrection(_diameter, _lengthCorrectionClasses) { _quality = _quality };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(_diameter);
                // Written as an object because the quality may be null.
                writer.WriteObject(_quality);
                writer.Write(_lengthCorrectionClasses.Count);
                foreach (var val in _lengthCorrectionClasses)
                {
                    writer.Write(val);
                }
                writer.AddToInfo(info, null);
            }
        }

        #endregion

        #region IEquatable<LengthCorrection> Members

        public bool Equals(LengthCorrection other)
        {
            // The nullable comparison treats two missing qualities as equal and a missing one as
            // unequal to any value.
            if ((_diameter != other.Diameter) || 
                (_quality != other.Quality) ||
                (_lengthCorrectionClasses.Count != other.LengthCorrectionClasses.Count))
                return false;

            // Entries are compared in order, so the same classes in a different order are unequal.
            for (int i = 0; i < _lengthCorrectionClasses.Count; i++)
            {
                if (_lengthCorrectionClasses[i] != other.LengthCorrectionClasses[i])
                    return false;
            }

            return true;
        }

        #endregion
    }
}
