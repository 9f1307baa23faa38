/*
 * A serializable set of on/off flags, one per DecayClassType value, built on
 * EnumBoolCollectionBase with every declared enum value as its keys. It can list its set flags as
 * text and can copy itself. The nested converter, an ExpandableObjectConverter, lets a property
 * grid show each enum value as its own boolean row. Attributes on the owning property choose which
 * values are shown (DecayClassTypeBoolBrowsableAttribute) and what default each row reports
 * (DecayClassTypeBoolDefaultValueAttribute). Both converter paths first resolve the real owner of
 * the property through ICustomTypeDescriptor, then look up that owner's property by name through
 * reflection.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    [Serializable()]
    [TypeConverter(typeof(DecayClassTypeBoolCollectionConverter))]
    public sealed class DecayClassTypeBoolCollection : EnumBoolCollectionBase<DecayClassType>, ICloneable
    {
        public DecayClassTypeBoolCollection() : base()
        {

        }

        /// <summary>
        /// Used only by Clone, so copies go through the base's copy constructor.
        /// </summary>
        private DecayClassTypeBoolCollection(DecayClassTypeBoolCollection original) : base(original)
        {

        }

        public DecayClassTypeBoolCollection(DecayClassType[] keys,
            bool[] values) : base(keys, values)
        {
        }

        /// <summary>
        /// Called by the serialization runtime, not by code; removing it or changing its parameters
        /// would stop instances being restored through the base's info/context path.
        /// </summary>
        private DecayClassTypeBoolCollection(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// Output follows the order of the passed list, not the collection's key order, and skips
        /// keys whose flag is false; e.g. list [A, B, C] with only C and A set gives "A; C". A key
        /// repeated in the list is printed twice, and no matches give an empty string.
        /// </summary>
        public override string ToString(IList<DecayClassType> decayClassTypes)
        {
            return String.Join("; ", decayClassTypes.Where(k => this[k]).Select(k => k.ToString()));
        }
        /// <summary>
        /// Builds a new list on every get, in Keys order, so changing the list never changes the
        /// flags.
        /// </summary>
        public List<DecayClassType> SelectedItems
        {
            get
            {
                return Keys.Where(k => this[k]).ToList<DecayClassType>();
            }
        }

        /// <summary>
        /// The explicit ICloneable.Clone below returns this same typed copy, so both entry points
        /// behave alike.
        /// </summary>
        public DecayClassTypeBoolCollection Clone()
        {
            return new DecayClassTypeBoolCollection(this);
        }
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Hands the base every declared enum value as keys.
        /// </summary>
        protected override DecayClassType[] createKeys()
        {
            return getKeys();
        }

        /// <summary>
        /// Static so the converter can list all classes without an instance; Enum.GetValues returns
        /// the values ordered by their underlying number.
        /// </summary>
        private static DecayClassType[] getKeys()
        {
            return Enum.GetValues(typeof(DecayClassType)).Cast<DecayClassType>().ToArray();
        }

        /// <summary>
        /// This attribute should be set on the property to set the default value for the
        /// TypeBoolCollection.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
        public class DecayClassTypeBoolDefaultValueAttribute : Attribute
        {
            private DecayClassType _decayClassType;
            private bool _value;
            /// <summary>
            /// True when built with the value-only constructor, meaning the value applies to every
            /// class that has no attribute of its own.
            /// </summary>
            private bool _allIndicies;

            /// <summary>
            /// Attribute constructor for a single DecayClassType.
            /// </summary>
            /// <param name="decayClassType">Used decayClassType</param>
            /// <param name="value">Value</param>
            public DecayClassTypeBoolDefaultValueAttribute(DecayClassType decayClassType, bool value)
            {
                _decayClassType = decayClassType;
                _value = value;
                _allIndicies = false;
            }

            /// <summary>
            /// Attribute constructor for all indices.
            /// </summary>
            /// <param name="value">Value</param>
            public DecayClassTypeBoolDefaultValueAttribute(bool value)
            {
                // _decayClassType keeps the enum's zero value here; the converter ignores it
                // because it checks AllIndicies first.
                _value = value;
                _allIndicies = true;
            }

            /// <summary>
            /// DecayClassType to set
            /// </summary>
            public DecayClassType DecayClassType
            {
                get
                {
                    return _decayClassType;
                }
                set
                {
                    _decayClassType = value;
                }
            }

            /// <summary>
            /// Value to set for DecayClassType
            /// </summary>
            public bool Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                }
            }

            /// <summary>
            /// Value to set for all DecayClassTypes
            /// </summary>
            public bool AllIndicies
            {
                get
                {
                    return _allIndicies;
                }
                set
                {
                    _allIndicies = value;
                }
            }
        }

        /// <summary>
        /// This converter displays the items in DecayClassTypeBoolCollection as individual properties
        /// </summary>
        public class DecayClassTypeBoolCollectionConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
               object value, Type destinationType)
            {
                // Any other target type, or an object that is not this collection, goes to the
                // base, so only string output is customized.
                DecayClassTypeBoolCollection trueItems = value as DecayClassTypeBoolCollection;
                if (trueItems == null || destinationType != typeof(string))
                    return base.ConvertTo(context, culture, value, destinationType);

                // The text lists only browsable classes that are set, so hidden classes never
                // appear even when true. Without a context every class that is set is listed.
                return trueItems.ToString(context == null
                    ? (IList<DecayClassType>)DecayClassTypeBoolCollection.getKeys()
                    : GetBrowsableItems(context));
            }

            /// <summary>
            /// Builds one EnumBoolPropertyDescriptor per browsable class. A per-class default
            /// attribute wins over an all-classes one, and with neither the default passed is null.
            /// E.g. attributes (true) and (X, false) give X a default of false and every other
            /// shown class true.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Descriptors receive a null command manager when no environment service is
                // loaded.
                CommandManager cm = ServiceManager.Instance.IsServiceLoaded<IEnvironmentService>() ?
                        Service<IEnvironmentService>.Get().CommandManager : null;

                // Expects a non-null context whose Instance and PropertyDescriptor are set. A
                // custom type descriptor may report a different owner object, and reflection must
                // look at that owner's type to find the attributes.
                object objInstance = context.Instance;
                ICustomTypeDescriptor item = context.Instance
                    as ICustomTypeDescriptor;

                if (item != null)
                {
                    PropertyDescriptor prop = item.GetProperties().Find(context.PropertyDescriptor.Name, false);
                    objInstance = item.GetPropertyOwner(prop);
                }

                var propInfo = objInstance.GetType().GetProperty(context.PropertyDescriptor.Name);

                List<PropertyDescriptor> propertyList = new List<PropertyDescriptor>();

                var attrs = Attribute.GetCustomAttributes(propInfo, typeof(DecayClassTypeBoolDefaultValueAttribute));

                // Find the default values for the properties
                // DecayClassType as the key
                Dictionary<DecayClassType, bool> defaultValues = new Dictionary<DecayClassType, bool>();
                // When several all-classes attributes exist, the one read last wins; per-class
                // duplicates also end with the last one read, because the dictionary entry is
                // overwritten.
                DecayClassTypeBoolDefaultValueAttribute allIc = null;
                foreach (var attr in attrs)
                {
                    DecayClassTypeBoolDefaultValueAttribute a = attr as DecayClassTypeBoolDefaultValueAttribute;
                    if (a != null)
                    {
                        if (a.AllIndicies)
                        {
                            allIc = a;
                        }
                        else
                        {
                            defaultValues[a.DecayClassType] = a.Value;
                        }
                    }
                }

                foreach (DecayClassType DecayClassType in GetBrowsableItems(context))
                {
                    if (defaultValues.ContainsKey(DecayClassType))
                    {
                        propertyList.Add(new EnumBoolPropertyDescriptor(DecayClassType, defaultValues[DecayClassType], cm));
                    }
                    else
                    {
                        // If no default values
                        if (allIc == null)
                        {
                            propertyList.Add(new EnumBoolPropertyDescriptor(DecayClassType, null, cm));
                        }
                        else
                        {
                            propertyList.Add(new EnumBoolPropertyDescriptor(DecayClassType, allIc.Value, cm));
                        }
                    }
                }

                // Passing every name to Sort, in build order, makes the collection keep the
                // browsable order instead of falling back to the default, usually alphabetical,
                // sort.
                string[] propNames = new string[propertyList.Count];
                PropertyDescriptorCollection coll = new PropertyDescriptorCollection(
                        propertyList.ToArray());

                for (int i = 0; i < propertyList.Count; i++)
                {
                    propNames[i] = propertyList[i].Name;
                }

                return coll.Sort(propNames);
            }

            /// <summary>
            /// Always true, so the grid calls GetProperties and shows the collection as expandable.
            /// </summary>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            /// <summary>
            /// Resolves the owner the same way as GetProperties. With no browsable attributes every
            /// enum value is shown. With any, only classes marked true are shown, in the order the
            /// attributes are read, and classes not mentioned are hidden. E.g. a single (X, false)
            /// gives an empty list, and (X, true) twice lists X twice.
            /// </summary>
            private List<DecayClassType> GetBrowsableItems(ITypeDescriptorContext context)
            {
                object objInstance = context.Instance;
                ICustomTypeDescriptor item = context.Instance
                    as ICustomTypeDescriptor;

                if (item != null)
                {
                    PropertyDescriptor prop = item.GetProperties().Find(context.PropertyDescriptor.Name, false);
                    objInstance = item.GetPropertyOwner(prop);
                }
                // Get Browsable attributes
                var attrs = Attribute.GetCustomAttributes(objInstance.GetType().
                    GetProperty(context.PropertyDescriptor.Name),
                    typeof(DecayClassTypeBoolBrowsableAttribute));

                List<DecayClassType> browsableItems = new List<DecayClassType>();

                if (attrs.Length == 0)
                {
                    var decayClassTypes = DecayClassTypeBoolCollection.getKeys();
                    browsableItems.AddRange(decayClassTypes);
                }
                else
                {
                    foreach (var attr in attrs)
                    {
                        DecayClassTypeBoolBrowsableAttribute a = attr as DecayClassTypeBoolBrowsableAttribute;
                        if (a != null && a.Browsable)
                        {
                            browsableItems.Add(a.Item);
                        }
                    }
                }

                return browsableItems;
            }
        }
    }
    /// <summary>
    /// Placed on the owning property, one per class, to pick which classes the converter exposes. A
    /// single attribute switches the converter from showing all classes to showing only those
    /// marked true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class DecayClassTypeBoolBrowsableAttribute : Attribute
    {

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="DecayClassType"></param>
        /// <param name="browsable"></param>
        public DecayClassTypeBoolBrowsableAttribute(DecayClassType DecayClassType, bool browsable)
        {
            Item = DecayClassType;
            Browsable = browsable;
        }

        /// <summary>
        /// Gets or sets the Index to set the browsable attribute
        /// </summary>
        public DecayClassType Item { get; set; }
        /// <summary>
        /// Gets or sets the Value to set the browsable attribute
        /// </summary>
        public bool Browsable { get; set; }
    }
}
