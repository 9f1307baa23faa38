/*
 * Stores one value of a struct type T for each member of the SpeciesGroupCode enum, in an array
 * indexed by each code's underlying integer value. The array is sized once from the enum's member
 * count and never grows or shrinks, so the list interface is fixed-size. Values can be read and
 * written directly through the indexers, exposed as named properties through
 * SpeciesPropertyDescriptor, or changed through ChangeSpeciesValueCommand, which records the old
 * value for undo and raises PropertyChanged. Custom serialization writes the element count
 * followed by each value, and the deserializing constructor reads them back in that same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public abstract class SpeciesCollectionBase<T> : IList<T>, ISerializable, INotifyPropertyChanged, ICloneable, IEquatable<SpeciesCollectionBase<T>> where T : struct
    {
        /// <summary>
        /// Holds exactly SpeciesCount slots once construction finishes; the slot for a species is
        /// (int)code.
        /// </summary>
        protected T[] Values;
        public static readonly int SpeciesCount = Enum.GetValues(typeof(SpeciesGroupCode)).Length;

        /// <summary>
        /// Enum.GetValues returns members sorted by underlying value, so Keys lists species in the
        /// same order as the Values slots.
        /// </summary>
        public static readonly SpeciesGroupCode[] Keys = createKeys();

        public static readonly SpeciesGroupCode[] KeysWithoutUnknown = createKeysWithoutUnknown();

        private static SpeciesGroupCode[] createKeys()
        {
            return Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>().ToArray();
        }

        private static SpeciesGroupCode[] createKeysWithoutUnknown()
        {
            // the first species is unknown and it would generally be removed from keys everywhere
            return SpeciesCollectionBase<T>.createKeys().Skip(1).ToArray();
        }

        protected SpeciesCollectionBase()
        {
            Values = new T[SpeciesCount];
        }

        protected SpeciesCollectionBase(T value)
        {
            Values = new T[SpeciesCount];

            for (int i = 0; i < SpeciesCount; i++)
            {
                Values[i] = value;
            }
        }

        protected SpeciesCollectionBase(SpeciesGroupCode[] species, T[] values)
        {
            if (species.Length != values.Length)
                throw new HeurekaConfigurationErrorException("Default values for species does not match");
            // Species missing from the arguments keep default(T). If a species appears twice, the
            // later value overwrites the earlier one.
            Values = new T[SpeciesCount];
            for (int i = 0; i < species.Length; i++)
            {
                // For example, species [A] with values [5] sets Values[(int)A] to 5 and leaves all
                // other slots at default.
                Values[(int)species[i]] = values[i];
            }
        }

        protected SpeciesCollectionBase(SpeciesCollectionBase<T> original)
        {
            // Because T is a struct, cloning the array copies the element values, so the new
            // collection shares no storage with the original.
            Values = (T[])original.Values.Clone();
        }

        protected SpeciesCollectionBase(SerializationInfo info, StreamingContext context)
            : this()
        {
            var r = SerializationReader.GetReader(info, null);
            // The count stored in the stream is clamped to the slot count. A stream that recorded
            // 12 entries, read into an enum with 10 members, fills 10 slots and leaves the rest
            // unread.
            int count = Math.Min(r.ReadInt32(), Values.Length);
            for (int i = 0; i < count; i++)
            {
                var o = r.ReadObject();
                // Entries that are not a boxed T are skipped, so their slots keep the default
                // value set by this().
                if (o is T)
                {
                    Values[i] = (T)o;
                }
            }
        }

        public virtual string ToString(IList<SpeciesGroupCode> speciesGroups)
        {
            // Values are joined in the order the species are given, for example "1; 0; 3" for
            // three species.
            return String.Join("; ", speciesGroups.Select(k => this[k].ToString()));
        }

        public bool Equals(SpeciesCollectionBase<T> other)
        {
            // The cast to object keeps the null test from calling any overloaded == operator.
            if ((object)other == null)
            {
                return false;
            }

            // Both arrays have SpeciesCount slots, so the comparison is done slot by slot with T's
            // Equals.
            for (int i = 0; i < SpeciesCount; i++)
            {
                if (!other.Values[i].Equals(Values[i]))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            return ToString(Keys);
        }

        public override bool Equals(object obj)
        {
            var c = obj as SpeciesCollectionBase<T>;
            if (c == null)
                return false;
            return Equals(c);
        }


        #region INotifyPropertyChanged Members

        /// <summary>
        /// The public event forwards subscriptions to this private field, which
        /// NotifyPropertyChanged invokes.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// The property name raised is the species name, the same string SpeciesPropertyDescriptor
        /// uses as its Name, so bound views can match the two. The indexer setters do not call
        /// this; within this class, only ChangeSpeciesValueCommand does.
        /// </summary>
        internal void NotifyPropertyChanged(SpeciesGroupCode species)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(species.ToString()));

        }

        #endregion

        #region Indexer handling
        public T this[SpeciesGroupCode s]
        {
            get { return Values[(int)s]; }
            set { Values[(int)s] = value; }
        }

        public T this[int i]
        {
            get { return Values[i]; }
            set { Values[i] = value; }
        }


        #endregion

        #region IList<T>
        public bool IsReadOnly
        {
            get { return false; }
        }

        T IList<T>.this[int index]
        {
            get
            {
                // Casting the index to SpeciesGroupCode and back to int reaches the same slot as
                // this[int].
                return this[(SpeciesGroupCode)index];
            }
            set
            {
                this[(SpeciesGroupCode)index] = value;
            }
        }

        public void RemoveAt(int index)
        {
            // Adding, inserting and removing would change the slot count, which must stay equal to
            // SpeciesCount, so these operations throw.
            throw new NotSupportedException();
        }

        public void Insert(int index, T value)
        {
            throw new NotSupportedException();
        }

        public bool Remove(T value)
        {
            throw new NotSupportedException();
        }

        public bool Contains(T value)
        {
            // Array.IndexOf uses T's default equality and returns -1 when nothing matches, so
            // Contains is false in that case.
            return Array.IndexOf(Values, value) >= 0;
        }

        public void Clear()
        {
            // The array is replaced with a new one of the same length, so Count is unchanged and
            // every slot reads default(T).
            Values = new T[SpeciesCount];
        }

        public int IndexOf(T value)
        {
            return Array.IndexOf(Values, value);
        }

        public void Add(T value)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IList
        public bool IsFixedSize
        {
            get { return true; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get
            {
                return SpeciesCount;
            }
        }

        public void CopyTo(T[] array, int index)
        {
            // Array.CopyTo throws if the target has fewer than SpeciesCount elements free from
            // index onward.
            Values.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return null; }
        }
        #endregion

        #region IEnumerable
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<T> GetEnumerator()
        {
            // Enumeration uses the array's own enumerator, yielding values in slot order.
            return ((IEnumerable<T>)(Values)).GetEnumerator();
        }
        #endregion

        #region Enumerator
        /// <summary>
        /// The index starts at -1 before the first element and ends at SpeciesCount after the last.
        /// Current throws at either position, and MoveNext throws if it is called again after it
        /// has returned false.
        /// </summary>
        private class SpeciesCollectionEnumerator : IEnumerator
        {
            private int _currIndex;
            private SpeciesCollectionBase<T> _col;

            public SpeciesCollectionEnumerator(SpeciesCollectionBase<T> col)
            {
                _currIndex = -1;
                _col = col;
            }

            public object Current
            {
                get
                {
                    if (_currIndex == -1 || _currIndex == SpeciesCount)
                    {
                        throw new InvalidOperationException();
                    }
                    return _col[(SpeciesGroupCode)_currIndex];
                }
            }

            public bool MoveNext()
            {
                if (_currIndex == SpeciesCount)
                {
                    throw new InvalidOperationException();
                }
                _currIndex++;
                if (_currIndex == SpeciesCount)
                {
                    return false;
                }
                return true;
            }

            public void Reset()
            {
                _currIndex = -1;
            }
        }
        #endregion


        #region ISerializable
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var w = SerializationWriter.GetWriter();
            // The length is written first because the deserializing constructor reads it to know
            // how many objects follow.
            w.Write(Values.Length);
            for (int i = 0; i < Values.Length; i++)
            {
                w.WriteObject(Values[i]);
            }
            w.AddToInfo(info);
        }
        #endregion

        #region "PropertyDescriptor classes"

        /// <summary>
        /// Exposes a single species slot of a collection as an editable property of type T, named
        /// after the species.
        /// </summary>
        public class SpeciesPropertyDescriptor : PropertyDescriptor
        {
            private readonly SpeciesGroupCode _species;
            private readonly T? _defaultValue;
            private readonly CommandManager _commandManager;

            public SpeciesPropertyDescriptor(SpeciesGroupCode species, T? defaultValue, CommandManager commandManager, Attribute[] attributes = null)
                : base(species.ToString(), attributes ?? new Attribute[] { })
            {
                _species = species;
                _defaultValue = defaultValue;
                _commandManager = commandManager;
            }

            public SpeciesPropertyDescriptor(SpeciesGroupCode species, T? defaultValue, CommandManager commandManager, TypeConverterAttribute typeConvAttr = null)
                : this(species, defaultValue, commandManager, typeConvAttr == null ? new Attribute[] { } : new Attribute[] { typeConvAttr } )
            {
            }

            public SpeciesGroupCode Species
            {
                get
                {
                    return _species;
                }
            }

            public override bool CanResetValue(object component)
            {
                // Resetting is offered only when a default value was supplied.
                return _defaultValue.HasValue;
            }

            public override Type ComponentType
            {
                get { return typeof(SpeciesCollectionBase<T>); }
            }

            public override object GetValue(object component)
            {
                var c = component as SpeciesCollectionBase<T>;
                if (c == null)
                    return null;

                return c[_species];
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return typeof(T); }
            }

            public override void ResetValue(object component)
            {
                if (!_defaultValue.HasValue)
                    return;
                SetValue(component, _defaultValue.Value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                var v = GetValue(component);
                if (v == null)
                    return false;
                // Boxing a T? that has a value gives a boxed T, so the value is compared with the
                // default. When there is no default, the default boxes to null, Equals returns
                // false, and the value is always reported as needing serialization.
                return !v.Equals(_defaultValue);
            }

            public override void SetValue(object component, object value)
            {
                // Values of the wrong type, or components that are not this collection type, are
                // silently ignored.
                if (!(value is T))
                    return;
                if (!(component is SpeciesCollectionBase<T>))
                    return;

                // Without a command manager, the value is written directly, with no undo and no
                // PropertyChanged notification.
                if (_commandManager == null)
                {
                    ((SpeciesCollectionBase<T>)component)[_species] = (T)value;
                }
                else
                {
                    // Routing the change through a command records it for undo and raises
                    // PropertyChanged for this species.
                    _commandManager.ExecuteCommand(new ChangeSpeciesValueCommand((SpeciesCollectionBase<T>)component, _species, (T)value));
                }
            }
        }

        class ChangeSpeciesValueCommand : ICommand
        {
            private readonly T _newValue;
            private readonly T _oldValue;
            private readonly SpeciesGroupCode _species;
            private readonly SpeciesCollectionBase<T> _collection;

            public ChangeSpeciesValueCommand(SpeciesCollectionBase<T> collection, SpeciesGroupCode species, T newValue)
            {
                _collection = collection;
                _species = species;
                _newValue = newValue;
                // The old value is captured at construction, so the command must be built just
                // before it runs. Otherwise, Undo would restore whatever value the slot held at
                // that earlier time.
                _oldValue = (T)_collection[_species];
            }

            #region ICommand Members

            public void Do()
            {
                _collection[_species] = _newValue;
                _collection.NotifyPropertyChanged(_species);
            }

            public void Undo()
            {
                _collection[_species] = _oldValue;
                _collection.NotifyPropertyChanged(_species);
            }

            public string GetDescription()
            {
                return "Change value of " + _species;
            }

            public bool SupportsUndo()
            {
                return true;
            }

            #endregion
        }

        #endregion


        #region ICloneable Members

        public SpeciesCollectionBase<T> Clone()
        {
            // MemberwiseClone also copies the event's backing delegate, so the clone keeps the
            // same PropertyChanged subscribers as the source.
            SpeciesCollectionBase<T> clone = this.MemberwiseClone() as SpeciesCollectionBase<T>;
            // A fresh array replaces the copied reference so that edits to the clone do not change
            // the source.
            clone.Values = new T[SpeciesCollectionBase<T>.SpeciesCount];
            for (int i = 0; i < SpeciesCollectionBase<T>.SpeciesCount; i++)
            {
                clone.Values[i] = this.Values[i];
            }
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
