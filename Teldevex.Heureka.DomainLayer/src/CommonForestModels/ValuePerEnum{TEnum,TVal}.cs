/*
 * A dictionary keyed by the members of an enum type, holding at most one struct value per member.
 * It can be filled from parallel key and value arrays, or from one boxed value per member in enum
 * order. Instances compare by their key and value pairs, clone into a new instance and print as
 * values joined by semicolons. The nested descriptor exposes each member as a property named after
 * it, so a property grid can read, reset and set single values. With a CommandManager, a set runs
 * through an undoable command that raises PropertyChanged under that same name.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Collections;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels {

    /// <summary>
    /// A dictionary implementation for which that the Keys list is limited to the list of value of an specific enum type.
    /// For each possible key a value must be defined.
    /// </summary>
    /// <typeparam name="TEnum">The enum type</typeparam>
    /// <typeparam name="TVal">The type of the values</typeparam>
    public class ValuePerEnum<TEnum, TVal> : DictionarySerializable<TEnum, TVal>, ICloneable, INotifyPropertyChanged, IEquatable<ValuePerEnum<TEnum, TVal>>
        where TEnum : struct, IConvertible
        where TVal : struct, IComparable<TVal> {
        /// <summary>
        /// The number of enum members, which the object[] constructor requires values.Length to
        /// equal.
        /// </summary>
        private readonly int _enumCount = Enum.GetValues(typeof(TEnum)).Length;
        /// <summary>
        /// The members in Enum.GetValues order, which is sorted by underlying value; the object[]
        /// constructor pairs each value with the member at the same position.
        /// </summary>
        private readonly TEnum[] _enumValues = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToArray();

        /// <summary>
        /// Every public constructor and Clone chain here. The generic constraints let a non-enum
        /// struct such as int through, so this check is what rejects it.
        /// </summary>
        private ValuePerEnum() {
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException($"TEnum must be an enumerated type");
        }

        public ValuePerEnum(TEnum[] keys, TVal[] values) : this() {
            // Keys and values are paired by index, so equal lengths mean Zip uses every element.
            if (keys.Length != values.Length)
                throw new ArgumentException($"The number of keys must be equal to the number of values.");
            this.AddRange(keys.Zip(values, (key, value) => new KeyValuePair<TEnum, TVal>(key, value)));
        }

        public ValuePerEnum(object[] values) : this() {
            if (values.Length != _enumCount)
                throw new ArgumentException($"The number of values does not match the length of the enum '{nameof(TEnum)}'");
            // A value that is not a boxed TVal is dropped, and its member stays undefined. With
            // TVal double, { 1.5, null, 2 } defines only the first member, because a boxed int 2
            // is not a double.
            this.AddRange(_enumValues.Zip(values, (key, value) => (key, value))
                                     .Where(kv => kv.value is TVal)
                                     .Select(kv => new KeyValuePair<TEnum, TVal>(kv.key, (TVal)kv.value)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the value for a key. If value is not defined for key, <code>default(TVal)</code> is returned.
        /// </summary>
        /// <param name="key"><see cref="TEnum"/>For which to return value</param>
        /// <returns><see cref="TVal"/>Value for key</returns>
        public TVal GetValueOrDefault(TEnum key) {
            // An undefined member yields default(TVal), for example 0 for int, and is
            // indistinguishable from a stored 0.
            if (!TryGetValue(key, out var newVal))
                return default(TVal);
            return newVal;
        }

        /// <summary>
        /// Gets the value for a key. If value is not defined for key, <code>defaultValue</code> is returned.
        /// </summary>
        /// <param name="key"><see cref="TEnum"/>For which to return value</param>
        /// <param name="defaultValue"><see cref="TVal"/>Default value to return if value for key has not been defined</param>
        /// <returns></returns>
        public TVal GetValueOrDefault(TEnum key, TVal defaultValue) {
            if (!TryGetValue(key, out var newVal))
                return defaultValue;
            return newVal;
        }

        /// <summary>
        /// Creates a string representation of this object joining the enums specified in a string of values 
        /// corresponding to the enum values separated by semi-colons.
        /// </summary>
        /// <param name="enumList"></param>
        /// <returns></returns>
        public virtual string ToString(IList<TEnum> enumList) {
            // Members without a value print as default(TVal). With TVal int and only A = 3
            // defined, ToString([A, B]) gives "3; 0".
            return string.Join("; ", enumList.Select(e => GetValueOrDefault(e).ToString()));
        }

        public override string ToString() {
            // Prints only the defined members, in the order of Keys.
            return this.ToString(this.Keys.ToArray());
        }

        #region EquallityTest

        public bool Equals(ValuePerEnum<TEnum, TVal> other) {
            // KeyValuePair equality compares both key and value, and keys are unique. So equal
            // counts plus an empty Except mean both hold the same pairs: {A:1, B:2} equals {B:2,
            // A:1} but not {A:1, B:3}.
            return (other != null) && (Count == other.Count) && (!this.Except(other).Any());
        }

        public override bool Equals(object obj) {
            var other = obj as ValuePerEnum<TEnum, TVal>;
            return (other != null) && Equals(other);
        }

        #endregion

        /// <summary>
        /// The event's property name is the member's name, the same name the descriptor registers,
        /// so a bound view refreshes just that property.
        /// </summary>
        internal void NotifyPropertyChanged(TEnum enumVal) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(enumVal.ToString()));
        }

        public ValuePerEnum<TEnum, TVal> Clone() {
            // The private constructor adds no entries, and AddRange then copies each pair. The new
            // instance starts with no PropertyChanged subscribers.
            var clone = new ValuePerEnum<TEnum, TVal>();
            clone.AddRange(this);
            return clone;
        }

        object ICloneable.Clone() {
            return Clone();
        }

        /// <summary>
        /// A property descriptor for one enum member of a ValuePerEnum, named by the member's
        /// ToString.
        /// </summary>
        public class ValuePerEnumDescriptor : PropertyDescriptor {
            /// <summary>
            /// Null means the property has no reset value, so CanResetValue is false and ResetValue
            /// does nothing.
            /// </summary>
            private TVal? _defaultValue;
            private readonly CommandManager _commandManager;

            public ValuePerEnumDescriptor(TEnum e, TVal? defaultValue, CommandManager commandManager, Attribute[] attributes = null) : base(e.ToString(),
                attributes ?? new Attribute[0]) {
                EnumValue = e;
                _defaultValue = defaultValue;
                _commandManager = commandManager;
            }

            public ValuePerEnumDescriptor(TEnum e, TVal? defaultValue, CommandManager commandManager, TypeConverterAttribute typeConvAttr = null)
                : this(e, defaultValue, commandManager, typeConvAttr == null ? new Attribute[0] : new Attribute[] { typeConvAttr }) {
            }

            public TEnum EnumValue { get; }

            public override bool CanResetValue(object component) {
                return _defaultValue.HasValue;
            }

            public override Type ComponentType => typeof(ValuePerEnum<TEnum, TVal>);

            public override object GetValue(object component) {
                // Returns null rather than default(TVal) for an undefined member, so an empty cell
                // shows differently from a stored zero.
                return (component is ValuePerEnum<TEnum, TVal> vpe && vpe.TryGetValue(EnumValue, out var newVal)) ? (TVal?)newVal : null;
            }

            public override bool IsReadOnly => false;

            public override Type PropertyType => typeof(TVal);

            public override void ResetValue(object component) {
                if (_defaultValue.HasValue) {
                    SetValue(component, _defaultValue.Value);
                }
            }

            public override bool ShouldSerializeValue(object component) {
                var value = GetValue(component);
                if (ReferenceEquals(value, null))
                    return false;
                // The boxed value is compared with the boxed nullable default. With no default
                // this is false for any defined value, which is then serialized. With a default of
                // 0, a stored 0 is not serialized.
                return !value.Equals(_defaultValue);
            }

            public override void SetValue(object component, object value) {
                // A value of another type, such as a boxed int for a double property, is ignored
                // without error.
                if (!(value is TVal newVal)) return;
                if (!(component is ValuePerEnum<TEnum, TVal> vpe)) return;

                // Without a command manager the value goes straight through the indexer: no undo
                // entry is made and NotifyPropertyChanged is not called here.
                if (_commandManager == null) {
                    vpe[EnumValue] = newVal;
                }
                else {
                    var command = new ChangeEnumValueCommand(vpe, EnumValue, newVal);
                    _commandManager.ExecuteCommand(command);
                }
            }
        }

        private class ChangeEnumValueCommand : ICommand {
            private readonly TVal _newValue;
            private readonly TVal _oldValue;
            private readonly bool _hadOldValue;
            private readonly TEnum _enumVal;
            private readonly ValuePerEnum<TEnum, TVal> _vpe;

            /// <summary>
            /// The old state is captured when the command is built, before Do runs, so Undo returns
            /// to the state at that moment.
            /// </summary>
            public ChangeEnumValueCommand(ValuePerEnum<TEnum, TVal> vpe, TEnum enumVal, TVal newValue) {
                _vpe = vpe;
                _enumVal = enumVal;
                _newValue = newValue;
                _hadOldValue = _vpe.TryGetValue(_enumVal, out _oldValue);
            }

            public void Do() {
                _vpe[_enumVal] = _newValue;
                _vpe.NotifyPropertyChanged(_enumVal);
            }

            public void Undo() {
                // If the member was undefined, Undo removes it instead of storing default(TVal).
                // After setting 5 on a missing key, Undo makes GetValue return null again, not 0.
                if (_hadOldValue)
                    _vpe[_enumVal] = _oldValue;
                else
                    _vpe.Remove(_enumVal);
                _vpe.NotifyPropertyChanged(_enumVal);
            }

            public string GetDescription() {
                return "Change value of " + _enumVal;
            }

            public bool SupportsUndo() {
                return true;
            }
        }
    }
}
