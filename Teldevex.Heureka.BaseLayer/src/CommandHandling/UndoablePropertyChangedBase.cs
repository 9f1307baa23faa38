using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Reflection;
using System.Runtime.CompilerServices;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.BaseLayer.CommandHandling
{
    /// <summary>
    /// One of the base classes for the command hanling undo/redo system. 
    /// Handles notification of properties being changed and has methods to 
    /// reapply a previous change. 
    /// Besides this and INotifyPropertyChanged, UndoablePropertyChangedBase implements
    /// ICustomTypeDescriptor for UI visibility filtering and ISupportInitialize for
    /// storing up and aggregating change notifications during an initialization phase.
    /// </summary>
    [Serializable]
    public abstract class UndoablePropertyChangedBase : MarshalByRefObject, IUndoablePropertyChanged, INotifyPropertyChanged, ICustomTypeDescriptor, ISupportInitialize
    {
        bool _undoing;
        [NonSerialized]
        Dictionary<IUndoablePropertyChanged, List<ExtendedPropertyChangedEventArgs>> _extendedChangeEventsDuringInitialization;
        [NonSerialized]
        Dictionary<object, List<string>> _propertiesChangedDuringInitialization;

        /// <summary>
        /// Sets a flag so that value changed notifications are not sent out during undo operations.
        /// </summary>
        public void BeginUndo()
        {
            _undoing = true;
        }

        /// <summary>
        /// Resets the undo flag.
        /// </summary>
        public void EndUndo()
        {
            _undoing = false;
        }

        /// <summary>
        /// The extended property changed event implements the command hanling system. Is uses the extended event
        /// handler delegate which in addition to all the arguments from Properychanged also contains the previous property 
        /// value.
        /// </summary>
        [field: NonSerialized]
        public event ExtendedPropertyChangedEvent ExtendedPropertyChanged;

        /// <summary>
        /// The standard PropertyChanged event used in the Heureka codebase.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Required.
        /// The clone method will return an object that implements IUndoablePropertyChanged and is the base class for the command hanling system.
        /// </summary>
        /// <returns></returns>
        public object MemberwiseClone()
        {
            return base.MemberwiseClone() as UndoablePropertyChangedBase;
        }

        /// <summary>
        /// Names of properties that shall not be visible in the UI.
        /// </summary>
        /// <returns>The property names to hide.</returns>
        protected virtual IList<string> GetPropertyNamesToHide()
        {
            return new string[0];
        }

        /// <summary>
        /// Names of categories whose properties shall not be visible in the UI.
        /// </summary>
        /// <returns>The category names to hide.</returns>
        protected virtual IList<string> GetCategoryNamesToHide()
        {
            return new string[0];
        }

        /// <summary>
        /// Names of properties that shall be shown as read only in the UI.
        /// </summary>
        /// <returns>The read only property names.</returns>
        protected virtual IList<string> GetReadonlyProperties()
        {
            return new string[0];
        }

        /// <summary>
        /// When this flag is true the object should not be changed by normal methods and after this flag is cleared the object is in a consistent state.
        /// </summary>
        protected bool Initializing { get; private set; }

        /// <summary>
        /// A flag that shows if the object has been changed since it has been read.
        /// When composite document file saves an image file it doesn't have to rewrite the whole file if nothing was actually changed.
        /// This flag should also be set to true when the file is created.
        /// </summary>
        protected bool Changed { get; set; }

        /// <summary>
        /// Removes all subscribers of the change events.
        /// </summary>
        protected void ClearEventHandlers()
        {
            PropertyChanged = null;
            ExtendedPropertyChanged = null;
        }

        /// <summary>
        /// Sends a standard change notification for the given property.
        /// </summary>
        /// <param name="propertyName">The name of the property, by default the calling member.</param>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                NotifyPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Stops forwarding the change events of a child object.
        /// </summary>
        /// <param name="childObject">The child object.</param>
        protected void StopListeningForChangeEvents(object childObject)
        {
            if (childObject != null)
            {
                if (childObject is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)childObject).PropertyChanged -= NotifyPropertyChanged;
                }
                if (childObject is IUndoablePropertyChanged)
                {
                    ((IUndoablePropertyChanged)childObject).ExtendedPropertyChanged -= NotifyExtendedPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Starts forwarding the change events of a child object.
        /// </summary>
        /// <param name="childObject">The child object.</param>
        protected void StartListeningForChangeEvents(object childObject)
        {
            if (childObject != null)
            {
                if (childObject is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)childObject).PropertyChanged += NotifyPropertyChanged;
                }
                if (childObject is IUndoablePropertyChanged)
                {
                    ((IUndoablePropertyChanged)childObject).ExtendedPropertyChanged += NotifyExtendedPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Getter and setter implementations need to call this when changes are made to object and they shall be notified.
        /// The property name is taken from the calling member if it isn't given.
        /// Generates two events - first the ExtendedPropertyChanged event which in addition to the property name also contains 
        /// the previous value. ExtendedPropertyChanged is the base for the command handling system.
        /// Second, it generates a standard event with the new property value for binding. 
        /// </summary>
        /// <param name="oldValue">Previous value of the property being notified.</param>
        /// <param name="newValue">New value of the property</param>
        /// <param name="propertyName">The name of the property.</param>
        protected void NotifyPropertyChanged(object oldValue, object newValue, [CallerMemberName] string propertyName = null)
        {
            try
            {
                StopListeningForChangeEvents(oldValue);
                sendNotifyPropertyChanged(oldValue, newValue, propertyName);
            }
            finally
            {
                StartListeningForChangeEvents(newValue);
            }
        }

        private void sendNotifyPropertyChanged(object oldValue, object newValue, string propertyName)
        {
            NotifyExtendedPropertyChanged(this, new ExtendedPropertyChangedEventArgs(propertyName, oldValue, newValue));
            NotifyPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This basically sends on the extended changed event when it happens in a child object.
        /// </summary>
        /// <param name="sender">The child object that triggered the event and now rethrows it.</param>
        /// <param name="eventArgs">Arguments describing which property was changed and also the previous value.</param>
        protected void NotifyExtendedPropertyChanged(IUndoablePropertyChanged sender, ExtendedPropertyChangedEventArgs eventArgs)
        {
            ExtendedPropertyChangedEvent handler = ExtendedPropertyChanged;
            if (handler != null && _undoing == false)
            {
                if (Initializing == true)
                {
                    if (_extendedChangeEventsDuringInitialization.ContainsKey(sender) == false)
                    {
                        _extendedChangeEventsDuringInitialization.Add(sender, new List<ExtendedPropertyChangedEventArgs>());
                    }
                    _extendedChangeEventsDuringInitialization[sender].Add(eventArgs);
                }
                else
                {
                    handler(sender, eventArgs);
                }
            }
        }

        /// <summary>
        /// This basically sends on the change notification when it happens in a child object.
        /// </summary>
        /// <param name="sender">The child object</param>
        /// <param name="eventArgs">Argument describing which property was changed.</param>
        protected void NotifyPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                if (Initializing == true)
                {
                    if (_propertiesChangedDuringInitialization.ContainsKey(sender) == false)
                    {
                        _propertiesChangedDuringInitialization.Add(sender, new List<string>());
                    }
                    List<string> properties = _propertiesChangedDuringInitialization[sender];
                    if (!properties.Contains(eventArgs.PropertyName))
                    {
                        properties.Add(eventArgs.PropertyName);
                    }
                }
                else
                {
                    handler(sender, eventArgs);
                }
            }
        }

        /// <summary>
        /// Used by setters to detect changes in properties and generate an event describing it to any listeners.
        /// </summary>
        /// <param name="value">A reference to the property value so that it can be changed.</param>
        /// <param name="newValue">The new value to set</param>
        /// <param name="propertyName">The name of the property is set to be the name of the method that called this method. If the methof is called from a property this gets the name of the property.</param>
        /// <returns>True if the value was actually changed.</returns>
        protected bool ChangeProperty(ref int value, int newValue, [CallerMemberName] string propertyName = null)
        {
            if (value != newValue)
            {
                Changed = true;
                int oldValue = value;
                value = newValue;
                NotifyPropertyChanged(oldValue, newValue, propertyName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Used by setters to detect changes in properties and generate an event describing it to any listeners.
        /// </summary>
        /// <param name="value">A reference to the property value so that it can be changed.</param>
        /// <param name="newValue">The new value to set</param>
        /// <param name="propertyName">The name of the property is set to be the name of the method that called this method. If the methof is called from a property this gets the name of the property.</param>
        /// <returns>True if the value was actually changed.</returns>
        protected bool ChangeProperty(ref string value, string newValue, [CallerMemberName] string propertyName = null)
        {
            if (value != newValue)
            {
                Changed = true;
                string oldValue = value;
                value = newValue;
                NotifyPropertyChanged(oldValue, newValue, propertyName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Used by setters to detect changes in properties and generate an event describing it to any listeners.
        /// </summary>
        /// <param name="value">A reference to the property value so that it can be changed.</param>
        /// <param name="newValue">The new value to set</param>
        /// <param name="propertyName">The name of the property is set to be the name of the method that called this method. If the methof is called from a property this gets the name of the property.</param>
        /// <returns>True if the value was actually changed.</returns>
        protected bool ChangeProperty(ref bool value, bool newValue, [CallerMemberName] string propertyName = null)
        {
            if (value != newValue)
            {
                Changed = true;
                bool oldValue = value;
                value = newValue;
                NotifyPropertyChanged(oldValue, newValue, propertyName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Used by setters to detect changes in properties and generate an event describing it to any listeners.
        /// </summary>
        /// <param name="value">A reference to the property value so that it can be changed.</param>
        /// <param name="newValue">The new value to set</param>
        /// <param name="propertyName">The name of the property is set to be the name of the method that called this method. If the methof is called from a property this gets the name of the property.</param>
        /// <returns>True if the value was actually changed.</returns>
        protected bool ChangeProperty(ref double value, double newValue, [CallerMemberName] string propertyName = null)
        {
            if (Math.Abs(value - newValue) > Double.Epsilon || Double.IsNaN(value) != Double.IsNaN(newValue))
            {
                Changed = true;
                double oldValue = value;
                value = newValue;
                NotifyPropertyChanged(oldValue, newValue, propertyName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Used by setters to detect changes in properties and generate an event describing it to any changes.
        /// </summary>
        /// <typeparam name="T">Type of property, i.e any object reference object. For value types or strings use the specific versions where no unboxing is necessary. (eg. ChangeProperty(ref int value, int newValue))</typeparam>
        /// <param name="value">A reference to the property value so that it can be changed.</param>
        /// <param name="newValue">The new value to set</param>
        /// <param name="propertyName">The name of the property is set to be the name of the method that called this method. If the methof is called from a property this gets the name of the property.</param>
        /// <returns>True if the value was actually changed.</returns>
        protected bool ChangeProperty<T>(ref T value, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (value == null && newValue == null) { return false; }
            bool actuallyChanged = value == null ||
                                   newValue == null ||
                                   value.Equals(newValue) == false;
            if (actuallyChanged)
            {
                Changed = true;
            }
            T oldValue = value;
            value = newValue;
            if (actuallyChanged)
            {
                NotifyPropertyChanged(oldValue, newValue, propertyName);
                return actuallyChanged;
            }
            else
            {
                StopListeningForChangeEvents(oldValue);
                StartListeningForChangeEvents(newValue);
                return actuallyChanged;
            }
        }

        /// <summary>
        /// Helper method to send event to subscribers of the event for plain change notification. This is most useful in the command handling mechanism when the source of an event 
        /// need to be accessible because we cannot use the event delegate arguments for that.
        /// </summary>
        /// <param name="eventArgs">The arguments describing the event.</param>
        protected void onPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, eventArgs);
            }
        }


        /// <summary>
        /// Called at the start of out initialization phase. Derived classes can override this method
        /// to add initialization code. Remember to also call the base class version of this method
        /// from your implementation.
        /// </summary>
        protected virtual void StartInitialize()
        {
        }

        /// <summary>
        /// Called at the end of out initialization phase. Derived classes can override this method
        /// to add initialization code. Remember to also call the base class version of this method
        /// from your implementation.
        /// </summary>
        protected virtual void EndInitialize()
        {
        }

        #region Implementation of ICustomTypeDescriptor


        /// <summary>
        /// Gets the class GetClassName used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>A string that is the name of this class.</returns>
        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Gets all attributes of this class used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>A collection of all attribute information for this class.</returns>
        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Gets the GetComponentName used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>The name of this component.</returns>
        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Gets the GetConverter used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>A type converter that is used to convert full strings of this class to a property value.</returns>
        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Gets the GetDefaultEvent used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>An event descriptor that has the default event for this assembly.</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Gets the GetDefaultProperty used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>A property descriptor that has the default property for this assembly.</returns>
        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Gets the GetEditor used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <param name="editorBaseType">The base type.</param>
        /// <returns>An editor object based on a specified base type.</returns>
        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Gets the Events used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <param name="attributes">An array of attributes used to filter properties for this method.</param>
        /// <returns>All events.</returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Gets the Events used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>A collection of the events defined in this class.</returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Gets the GetPropertyOwner used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <param name="pd">The property description.</param>
        /// <returns>A pointer to the object that implements the properties described.</returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Gets the properties used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <param name="attributes">An array of attributes used to filter properties for this method.</param>
        /// <returns>All properties that match the attribute filter provided.</returns>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

            foreach (PropertyDescriptor prop in GetProperties())
            {
                AttributeCollection attrs = prop.Attributes;
                if (PropertyAttributesMatchAttributesFilter(attributes, attrs))
                {
                    properties.Add(prop);
                }
            }
            return properties;
        }

        /// <summary>
        /// Gets the properties used by ICustomTypeDescriptor interface.
        /// </summary>
        /// <returns>A collection of properties for this class.</returns>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);
            IList<string> propertyNamesToHide = GetPropertyNamesToHide();
            IList<string> categoryNamesToHide = GetCategoryNamesToHide();
            IList<string> readonlyProperties = GetReadonlyProperties();

            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.CanRead)
                {
                    HeurekaPropertyDescriptor propertyDescriptor = new HeurekaPropertyDescriptor(property,
                        Attribute.GetCustomAttributes(property));

                    // Hide by property name:
                    if (propertyNamesToHide.Count > 0 && propertyNamesToHide.Contains(property.Name))
                        continue;

                    // Hide by category name:                    
                    if (categoryNamesToHide.Count > 0 && categoryNamesToHide.Contains(propertyDescriptor.Category))
                        continue;

                    // Readonly
                    if (readonlyProperties.Contains(property.Name))
                        propertyDescriptor.SetReadOnly();

                    // Add to collection:
                    properties.Add(propertyDescriptor);
                }
            }
            return properties;
        }


        /// <summary>
        /// Matches attributes of an instance of this class with a PropertyDescriptor.
        /// </summary>
        /// <param name="attributesFilter">An array of attributes used to filter properties for this method.</param>
        /// <param name="propertyAttributes">A PropertyDescriptor object containing the attributes against which to compare this Attribute.</param>
        public static bool PropertyAttributesMatchAttributesFilter(
              Attribute[] attributesFilter,
              AttributeCollection propertyAttributes)
        {
            bool atLeastOneAttributeSpecified = false;
            if (attributesFilter != null)
            {
                foreach (Attribute filterAttribute in attributesFilter)
                {
                    foreach (Attribute propertyAttribute in propertyAttributes)
                    {

                        if (propertyAttribute.TypeId == filterAttribute.TypeId) atLeastOneAttributeSpecified = true;
                        if (propertyAttribute.Match(filterAttribute)) return true;
                    }
                }
            }
            if (attributesFilter == null || attributesFilter.Length == 0) return true;
            if (atLeastOneAttributeSpecified) return false;
            foreach (Attribute filterAttribute in attributesFilter)
            {
                if (filterAttribute.IsDefaultAttribute()) return true;
            }
            return false;
        }
        #endregion

        #region Implementation of ISupportInitialize

        /// <summary>
        /// Signals the object that initialization is starting.
        /// </summary>
        public void BeginInit()
        {
            if (Initializing == false)
            {
                Initializing = true;
                _extendedChangeEventsDuringInitialization = new Dictionary<IUndoablePropertyChanged, List<ExtendedPropertyChangedEventArgs>>();
                _propertiesChangedDuringInitialization = new Dictionary<object, List<string>>();
                StartInitialize();
            }
        }

        /// <summary>
        /// Signals the object that initialization is complete.
        /// </summary>
        public void EndInit()
        {
            if (Initializing == true)
            {
                try
                {
                    PropertyChangedEventHandler changeHandler = PropertyChanged;
                    if (changeHandler != null)
                    {
                        foreach (KeyValuePair<object, List<string>> keyValuePair in _propertiesChangedDuringInitialization)
                        {
                            foreach (string propertyName in keyValuePair.Value)
                            {
                                changeHandler(keyValuePair.Key, new PropertyChangedEventArgs(propertyName));
                            }
                        }
                    }
                    ExtendedPropertyChangedEvent extendedChangeHandler = ExtendedPropertyChanged;
                    if (extendedChangeHandler != null)
                    {
                        foreach (KeyValuePair<IUndoablePropertyChanged, List<ExtendedPropertyChangedEventArgs>> keyValuePair in _extendedChangeEventsDuringInitialization)
                        {
                            foreach (ExtendedPropertyChangedEventArgs eventArgs in keyValuePair.Value)
                            {
                                extendedChangeHandler(keyValuePair.Key, eventArgs);
                            }
                        }
                    }
                }
                finally
                {
                    Initializing = false;
                    _extendedChangeEventsDuringInitialization = null;
                    _propertiesChangedDuringInitialization = null;
                    EndInitialize();
                }
            }
        }

        #endregion
    }
}
