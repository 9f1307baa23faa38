using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;


namespace Teldevex.Heureka.BaseLayer
{
    /// <summary>
    /// Class implementing a custom type that exposes an indexed container of 
    /// properties as objects.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GenericPropertyArray<T> : UndoablePropertyChangedBase, ICustomTypeDescriptor, ISerializable, ICloneable
    {
       //! Storage for the lower data array
        private T[] _list;
       //! Storage for the default values of each property
        private T[] _defValues;
       //! Storage for Label topperperty
        private string _label;
       //! string array with property labels for each property
        private string [] _propertyLabel;
        private string[] _descriptions;
        private PropertyDescriptorCollection _lastGenerated = null;

        public string Debug { get; set; }
        /// <summary>
        /// Contructor
        /// </summary>
        public GenericPropertyArray()
        {
        }

        /// <summary>
        /// Contructor with an of values of the same type of the collection
        /// Label and propertyLabels will be generic
        /// </summary>
        /// <param name="values">Arrays of values of a certain type (e.g. double)</param>
        public GenericPropertyArray(T[] values)
            :this(null, "", values)            
        {
        }
        public GenericPropertyArray(string label, T[] values, T[] defaultValues = null)
            :this(label, "", values, defaultValues)

        {

        }
       /// <summary>
        /// Contructor with an of values of the same type of the collection
        /// Label will be given. and PropertyLabels will be generic
       /// </summary>
       /// <param name="label">The name of the group of properties(A name is needed in case of using it as a property in a parameterGroup)</param>
       /// <param name="values">Arrays of values of a certain type (e.g. double)</param>
        public GenericPropertyArray(string label, string propertyLabel, T[] values, T[] defaultValues)
        {
            this._label = label;
            this._list = values;
            // The values array is stored, not copied, so the caller and this object share it. A
            // null array throws here when its length is read.
            _propertyLabel = new string[_list.Length];
            for (int i = 0; i < _propertyLabel.Length; i++)
            {
                // Labels are the prefix plus the index; with an empty prefix they are "0", "1",
                // "2"; with "Age" they are "Age0", "Age1".
                _propertyLabel[i] = propertyLabel + i;
            }
            // Without explicit defaults, a shallow copy of the starting values becomes the
            // default, so later edits to the value array do not move the defaults. Reference-type
            // elements are still shared.
            _defValues = defaultValues ?? (T[])values.Clone();
        }
        public GenericPropertyArray(string label, string[] propertyLabel, T[] values)
            :this(label, propertyLabel, values, null)
        {

        }
      /// <summary>
      /// Contructor with an of values of the same type of the collection
      /// Label and propertyLabels will be given. 
      /// </summary>
      /// <param name="label">The name of the group of properties(A name is needed in case of using it as a property in a parameterGroup)</param>
      /// <param name="propertyLabel"></param>
      /// <param name="values">Arrays of values of a certain type (e.g. double)</param>
        public GenericPropertyArray(string label, string propertyLabel, T[] values)
            : this(label, propertyLabel, values, null)
        {

        }
        public GenericPropertyArray(string label, string [] propertyLabel, T[] values, T[] defaultValues)
        {            
            _label = label;
            // The label array is stored as given, with no check that its length matches the
            // values; GetProperties indexes it by value position.
            _propertyLabel = propertyLabel;
            this._list = values;
            _defValues = defaultValues ?? (T[])values.Clone();
        }
        public GenericPropertyArray(string label, T[] values, T defaultValue)
            :this(label, "", values, defaultValue)
        {

        }
        public GenericPropertyArray(string label, string propertyLabel, T[] values, T defaultValue)
        {
            this._label = label;
            this._list = values;
            _propertyLabel = new string[_list.Length];
            for (int i = 0; i < _propertyLabel.Length; i++)
            {
                _propertyLabel[i] = propertyLabel + i;
            }
            // Every position receives the same single default value.
            _defValues = new T[_list.Length];
            for (int i = 0; i < _defValues.Length; i++)
            {
                _defValues[i] = defaultValue;
            }
        }
        public GenericPropertyArray(string label, string[] propertyLabel, T[] values, T defaultValue)
        {
            this._label = label;
            this._list = values;
            _propertyLabel = propertyLabel;            
            _defValues = new T[_list.Length];
            for (int i = 0; i < _defValues.Length; i++)
            {
                _defValues[i] = defaultValue;
            }
        }
        public GenericPropertyArray(string label, string propertyLabel, string[] descriptions, T[] values, T defaultValue) 
        {
            this._label = label;
            this._list = values;
            _propertyLabel = new string[_list.Length];
            for (int i = 0; i < _propertyLabel.Length; i++)
            {
                _propertyLabel[i] = propertyLabel + i;
            }
            _defValues = new T[_list.Length];
            for (int i = 0; i < _defValues.Length; i++)
            {
                _defValues[i] = defaultValue;
            }
            // Descriptions are only used by the grid when their count equals the value count.
            this.Descriptions = descriptions;
        }
        public GenericPropertyArray(string label, string[] propertyLabel, string[] descriptions, T[] values, T defaultValue)
        {
            this._label = label;
            this._list = values;
            _propertyLabel = propertyLabel;
            _defValues = new T[_list.Length];
            for (int i = 0; i < _defValues.Length; i++)
            {
                _defValues[i] = defaultValue;
            }
            this.Descriptions = descriptions;
        }

        public GenericPropertyArray(string label, string[] propertyLabel, string[] descriptions, T[] values)
            : this(label, propertyLabel, descriptions, values, null)
        {

        }
        public GenericPropertyArray(string label, string[] propertyLabel, string[] descriptions, T[] values, T[] defaultValues)
        {
            this._label = label;
            this._propertyLabel = propertyLabel;
            this._list = values;
            _defValues = defaultValues ?? (T[])values.Clone();
            this.Descriptions = descriptions;
        }
        public GenericPropertyArray(string label, string propertyLabel, string[] descriptions, T[] values)
            :this(label, propertyLabel, descriptions, values, null)
        {

        }
        public GenericPropertyArray(string label, string propertyLabel, string[] descriptions, T[] values, T[] defaultValues)
        {
            this._label = label;
            this._list = values;
            _propertyLabel = new string[_list.Length];
            for (int i = 0; i < _propertyLabel.Length; i++)
            {
                _propertyLabel[i] = propertyLabel + i;
            }
            _defValues = defaultValues ?? (T[])values.Clone();
            this.Descriptions = descriptions;
        }



       /// <summary>
       /// Gets the value of the array at the given index
       /// </summary>
       /// <param name="index"> Index into the of the value list</param>
       /// <returns>A value from the value list</returns>
        public T GetValue(int index)
        {
            return _list[index];
        }

        public void SetValue(int index, T value)
        {
            // Goes through ChangeProperty on the base class with a reference to the array slot, so
            // the indexers and SetValue share its change and undo handling.
            this.ChangeProperty(ref (_list[index]), value);
        }
        public int Count { get { return _list.Length; } }

        /// <summary>
        /// Indexer
        /// </summary>
        public T this[int i]
        {
            get { return GetValue(i); }
            set { SetValue(i, value); }
        }

        public T this[string label]
        {
            get 
            {
                int i = indexOf(label);
                if (i >= 0)
                    return this[i];
                // Unknown labels throw rather than returning default(T), so callers can tell a
                // missing entry from a stored default.
                throw new KeyNotFoundException(label);
            }
            set
            {
                int i = indexOf(label);
                if (i >= 0)
                    this[i] = value;
                else
                    throw new KeyNotFoundException(label);
            }
        }
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(_label))
                return _label;

            // With no label, the values themselves are shown, for example "1; 2; 3".
            return string.Join("; ", _list);
        }

        public bool CanReset()
        {
            // A missing or shorter default array means no reset, which avoids indexing past its
            // end below.
            if (_defValues == null || _defValues.Length < _list.Length)
                return false;
            // Reset is possible when any value differs from its default at the same position.
            // Equals is called on the current value, so a null element of a reference type throws
            // here. Example: values {1, 2} with defaults {1, 3} gives true.
            return _list.Where((t, i) => !(t.Equals(_defValues[i]))).Any();
        }

       /// <summary>
       /// The name of this property group
       /// </summary>
        public string Label
        {
            get { return _label; } set { _label = value; }
        }

	     
	 
	 /// <summary>
     /// The lables for each property in the list
	 /// </summary>
        public string[] PropertyLabels { get { return _propertyLabel; } set { _propertyLabel = value; } }

        public T[] Values { get { return _list; } set { _list = value;} }
        public T[] DefaultValues { get { return _defValues; } set { _defValues = value; } }
        public string[] Descriptions { get { return _descriptions; } set { _descriptions = value;} }
        private int indexOf(string label)
        {
            for (int i = 0; i < PropertyLabels.Length; i++)
            {
                // The first matching label wins, so duplicate labels make later entries
                // unreachable by name. A null label in the array throws here.
                if (PropertyLabels[i].Equals(label))
                    return i;
            }
            return -1;
        }

        #region Serialize
        /// <summary>
        /// Descriptions are not written by GetObjectData, so a deserialized instance always has
        /// null descriptions, and its descriptor cache starts empty.
        /// </summary>
        public GenericPropertyArray(SerializationInfo info, StreamingContext context)
        {
            _list = (T[])info.GetValue("values", typeof(T[]));
            _defValues = (T[])info.GetValue("defaultValues", typeof(T[]));
            this._label = ((String)info.GetValue("label", typeof(string)));
            this._propertyLabel = ((string[])info.GetValue("propertyLabel", typeof(string[])));
        }

        /// <summary>
        /// The key names here must match those read in the deserialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("values", _list);
            info.AddValue("defaultValues", _defValues);
            info.AddValue("label",_label);
            info.AddValue("propertyLabel",_propertyLabel);
        }
        #endregion
        #region Custom Type Serialize                  
        /// <summary>
        /// Returns the collection of custom attributes for this instance of a component, using the default attributes.
        /// </summary>
        /// <returns>
        /// An System.ComponentModel.AttributeCollection containing the custom attributes for this object.
        /// </returns>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        /// <summary>Returns the class name of this instance of a component, using the default type descriptor.</summary>
        /// <returns>The class name of this object.</returns>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }
        /// <summary>Returns the name of this instance of a component, using the default type descriptor.</summary>
        /// <returns>The name of the object.This can return null.</returns>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }
        /// <summary>Returns a type converter for this instance of a component, using the default type descriptor.</summary>
        /// <returns>A System.ComponentModel.TypeConverter that is the converter for this object, or null if there is no System.ComponentModel.TypeConverter for this object.</returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }
        /// <summary>Returns the default event for this instance of a component, using the default type descriptor.</summary>
        /// <returns>An System.ComponentModel.EventDescriptor that represents the default
        /// event for this object, or null if this object does not have events.</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        /// <summary>Returns the default property for this instance of a component, using the default type descriptor.</summary>
        /// <returns>A System.ComponentModel.PropertyDescriptor that represents the
        /// default property for this object, or null if this object does not have properties.</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        /// <summary>Returns an editor of the specified type for this instance of a component, using the default type descriptor.</summary>
        /// <param name="editorBaseType">A System.Type that represents the editor for this object.</param>
        /// <returns>An System.Object of the specified type that is the editor for this
        /// object, or null if the editor cannot be found.</returns>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        /// <summary>
        /// Returns the events for this instance of a component using the specified
        /// attribute array as a filter, using the default type descriptor.
        /// </summary>
        /// <param name="attributes">An array of type System.Attribute that is used as a filter.</param>
        /// <returns>An System.ComponentModel.EventDescriptorCollection that represents the
        /// filtered events for this component instance.</returns>

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        /// <summary>
        /// Returns the events for this instance of a component, using the default type descriptor.
        /// </summary>
        /// <returns>An System.ComponentModel.EventDescriptorCollection that represents the events for this component instance.</returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        /// <summary>
        /// Returns the properties for this instance of a component using the attribute array as a filter, using the default type descriptor.
        /// </summary>
        /// <param name="attributes">An array of type System.Attribute that is used as a filter.</param>
        /// <returns>
        /// A System.ComponentModel.PropertyDescriptorCollection that represents the
        /// filtered properties for this component instance.
        /// </returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The descriptor collection is built once and then reused, so later changes to Values,
            // DefaultValues, PropertyLabels or Descriptions are not reflected in the grid for this
            // instance. The cached descriptors still write into whatever array GetPropertyOwner
            // returns at call time.
            if (_lastGenerated != null)
                return _lastGenerated;
            PropertyDescriptorCollection PDC = new PropertyDescriptorCollection(null);
            for (int i = 0; i < _list.Length; i++)
            {
                GenericPropertyDescriptor gpd;
                List<Attribute> Attris = new List<Attribute>();
                // The DefaultValue and Description attributes are only attached when the arrays
                // line up one-to-one with the values; a length mismatch leaves every entry without
                // them rather than failing.
                if (_defValues != null
                    && _defValues.Length > 0
                    && _defValues.Length == _list.Length)
                {
                    Attris.Add(new DefaultValueAttribute(_defValues[i]));
                }
                if (_descriptions != null
                    && _descriptions.Length > 0
                    && _descriptions.Length == _list.Length)
                {
                    Attris.Add(new DescriptionAttribute(_descriptions[i]));
                }
                // A missing, empty or shorter default array leaves the entry without a default
                // value; otherwise the else branch indexes _defValues[i].
                if (_defValues == null
                    || _defValues.Length == 0
                    || _defValues.Length < _list.Length)
                {
                    gpd = new GenericPropertyDescriptor(
                        PropertyLabels[i],
                        i,
                        Attris.ToArray()
                    );
                }
                else
                {
                    gpd = new GenericPropertyDescriptor(
                    PropertyLabels[i],
                    i,
                     _defValues[i], Attris.ToArray()
                );
                }
                // Edits made through the grid raise the descriptor's event, which is forwarded
                // here so listeners of this container see a change notification.
                gpd.PropertyChanged += propDesc_PropertyChanged;
                PDC.Add(gpd);
            }
            _lastGenerated = PDC;
            return PDC;
        }

        private void propDesc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Returns the properties for this instance of a component. This method uses the default type descriptor.
        /// </summary>
        /// <returns>A System.ComponentModel.PropertyDescriptorCollection that represents the properties for this component instance.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        /// <summary>Returns an object that contains the property described by the specified property descriptor, using the default type descriptor.</summary>
        /// <param name="pd">A System.ComponentModel.PropertyDescriptor that represents the property whose owner is to be found.</param>
        /// <returns>
        /// An System.Object that represents the
        /// owner of the specified property.
        /// </returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The property grid passes this raw array, not this object, to the descriptors;
            // GetValue and SetValue cast the component to T[] and return null or do nothing for
            // anything else.
            return this._list;
        }

        //! Describes one item of the value array as a property
        private class GenericPropertyDescriptor : PropertyDescriptor
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private int _valueIndex;
            private T _defaultValue;
            private bool _defaultSet;
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="name">The name of a variable in the value class</param>
            public GenericPropertyDescriptor(string name, int valueIndex, Attribute[] attri = null)
                : base(name, attri ?? new Attribute[] { })
            {
                _valueIndex = valueIndex;
                _defaultSet = false;
            }
            public GenericPropertyDescriptor(string name, int valueIndex, T defaultValue, Attribute[] attri = null)
                : base(name, attri ?? new Attribute[] { })
            {
                _valueIndex = valueIndex;
                _defaultValue = defaultValue;
                _defaultSet = true;
            }
            /// <summary> Gets the type of the component this property is bound to.</summary>
            public override Type ComponentType
            {
                get { return typeof(GenericPropertyArray<T>); }
            }
	       /// <summary>Gets the current value of the property on a component.</summary>
	       /// <param name="component">The component with the property for which to retrieve the value.</param>
            public override object GetValue(object component)
            {
                T[] values = component as T[];
                if (values == null || _valueIndex >= values.Length)
                    return null;
                return values[_valueIndex];
            }
	       /// <summary>Gets a value indicating whether this property is read-only.</summary>
            public override bool IsReadOnly
            {
                get { return false; }
            }

	       /// <summary>Gets the type of the property.</summary>
            public override Type PropertyType
            {
                get { return typeof(T); }
            }

	       /// <summary> Resets the value for this property of the component to the default value.</summary>
	       /// <param name="component">The component with the property value that is to be reset to the default value.</param>
            public override void ResetValue(object component)
            {
                if (_defaultSet)
                {
                    this.SetValue(component, _defaultValue);
                }
            }
	       /// <summary> Indicates whether reset will change the value of the component.</summary>
	       /// <param name="component">The component with the property to be reset.</param>
            public override bool CanResetValue(object component)
            {
                if (!_defaultSet)
                    return false;
                object current = this.GetValue(component);
                // Object.Equals is used so boxed value types compare by value; with both null this
                // gives true and reset is not offered.
                return !Equals(current, _defaultValue);
            }
   
	       /// <summary>Sets the value of the component to a different value.</summary>
	       /// <param name="component">The component with the property value that is to be set.</param>
	       /// <param name="value">The new value.</param>
            public override void SetValue(object component, object value)
            {
                        
                // Writes go straight into the array and bypass ChangeProperty, so grid edits do
                // not take the path used by SetValue on the container; only the forwarded
                // notification is raised.
                T[] values = component as T[];
                // An index past the end is ignored silently, which covers an owner array that was
                // replaced by a shorter one after the descriptors were cached.
                if (values == null || _valueIndex >= values.Length)
                    return;
                values[_valueIndex] = (T)value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(this.Name));                
            }

	       /// <summary>Determines a value indicating whether the value of this property needs to be persisted. </summary>
	       /// <param name="component">The component with the property to be examined for persistence.</param>
		  
            public override bool ShouldSerializeValue(object component)
            {
                // Only values that differ from the default are persisted, so an entry without a
                // default is never serialized by the designer.
                return this.CanResetValue(component);
            }
        }
        #endregion
        #region clone functions
        public GenericPropertyArray<T> Clone()
        {
            T[] list = cloneArray(_list);
            T[] defValues = cloneArray(_defValues);
            // Strings are immutable, so this keeps the same label text either way.
            string label = _label == null ? null : (string)_label.Clone();
            string[] propLabels = cloneArray(_propertyLabel);
            string[] descriptions = cloneArray(_descriptions);
            // The new instance shares nothing with this one at array level, and its descriptor
            // cache is empty, so the grid rebuilds descriptors for it.
            return new GenericPropertyArray<T>(label, propLabels, list, defValues){Descriptions = descriptions};
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        private TB[] cloneArray<TB>(TB[] array)
        {
            // A null array stays null, which keeps optional defaults and descriptions absent in
            // the copy.
            if (array == null)
                return null;
            TB[] retArray = new TB[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Elements that implement ICloneable are cloned one by one; others, including
                // value types and strings, are copied as they are.
                if (array[i] is ICloneable)
                {
                    retArray[i] = (TB)((ICloneable)array[i]).Clone();
                }
                else
                {
                    retArray[i] = array[i];
                }
            }
            return retArray;
        }
        #endregion
    }
}
