/*
 * Supplies flag collections keyed by species group and by soil moisture class, plus property-grid
 * support that decides which moisture flags are shown and what defaults they carry. Attributes on
 * the owning property drive this: SoilMoistBoolBrowsableAttribute picks the visible classes and
 * SoilMoistBoolDefaultValueAttribute sets defaults per class or for all classes.
 * SoilMoistBoolCollectionConverter reads both through reflection on the property named in the
 * descriptor context. It builds one EnumBoolPropertyDescriptor per visible class and renders the
 * collection as a "; "-separated list of the classes that are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

namespace Teldevex.Heureka.DomainLayer.Forest {
	/// <summary>
	/// Applied once per class on a property; when a property carries none, every class except
	/// Unknown is shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class SoilMoistBoolBrowsableAttribute : Attribute {
		public SoilMoistBoolBrowsableAttribute(SoilMoistureType soilMoistureType, bool browsable) {
			Item = soilMoistureType; Browsable = browsable;
		}

		public SoilMoistureType Item { get; set; }
		public bool Browsable { get; set; }
	}

	[Serializable]
	[TypeConverter(typeof(SpeciesCollectionConverter<bool>))]
	public sealed class SpeciesBoolCollection : SpeciesCollectionBase<bool>, ICloneable {
		public SpeciesBoolCollection() { }
		/// <summary>
		/// Sets every species key to the same flag, so true selects all species and false selects
		/// none.
		/// </summary>
		public SpeciesBoolCollection(bool allSpecies) {
			foreach (SpeciesGroupCode sp in Keys) {
				this[sp] = allSpecies;
			}
		}

		private SpeciesBoolCollection(SpeciesBoolCollection original) : base(original) { }

		public SpeciesBoolCollection(SpeciesGroupCode[] species, bool[] values) : base(species, values) { }
		private SpeciesBoolCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Joins all selected species with "; " in key order; the passed group list does not limit
		/// the output.
		/// </summary>
		public override string ToString(IList<SpeciesGroupCode> speciesGroups) {
			return string.Join("; ", SelectedSpecies);
		}

		public List<SpeciesGroupCode> SelectedSpecies {
			get {
				return Keys.Where(k => this[k]).ToList();
			}
		}

		public SpeciesBoolCollection Clone() {
			return new SpeciesBoolCollection(this);
		}
	}


	[Serializable]
	[TypeConverter(typeof(SoilMoistBoolCollection.SoilMoistBoolCollectionConverter))]
	public sealed class SoilMoistBoolCollection : EnumBoolCollectionBase<SoilMoistureType>, ICloneable {
		/// <summary>
		/// The constructor taking only a value applies to every class without its own attribute; a
		/// per-class attribute takes precedence over it.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
		public class SoilMoistBoolDefaultValueAttribute : Attribute {
			private SoilMoistureType _soilMoistureType;
			private bool _value;
			private bool _allIndices;
			public SoilMoistBoolDefaultValueAttribute(SoilMoistureType soilMoistureType, bool value) { _soilMoistureType = soilMoistureType; _value = value; _allIndices = false; }
			public SoilMoistBoolDefaultValueAttribute(bool value) { _value = value; _allIndices = true; }

			public SoilMoistureType SoilMoistureType { get { return _soilMoistureType; } set { _soilMoistureType = value; } }
			public bool Value { get { return _value; } set { _value = value; } }
			public bool AllIndices { get { return _allIndices; } set { _allIndices = value; } }
		}

		public SoilMoistBoolCollection() { }

		private SoilMoistBoolCollection(SoilMoistBoolCollection original) : base(original) { }

		public SoilMoistBoolCollection(SoilMoistureType[] keys, bool[] values) : base(keys, values) { }
		private SoilMoistBoolCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Lists only the given types that are set, in the order of the given list.
		/// </summary>
		public override string ToString(IList<SoilMoistureType> soilMoistureTypes) {
			return string.Join("; ", soilMoistureTypes.Where(k => this[k]).Select(k => k.ToString()));
		}

		public class SoilMoistBoolCollectionConverter : ExpandableObjectConverter {
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
				 object value, Type destinationType) {
				var c = value as SoilMoistBoolCollection;
				// Any conversion other than this collection to string is left to the base
				// converter.
				if (c == null || destinationType != typeof(string))
					return base.ConvertTo(context, culture, value, destinationType);
				// Without a context every class that is set is listed, except Unknown.
				return c.ToString(context == null ? getKeys().Where(k => k != SoilMoistureType.Unknown).ToList() : GetBrowsableItems(context));
			}

			public override PropertyDescriptorCollection
				 GetProperties(ITypeDescriptorContext context, object value,
					  Attribute[] attributes) {
				// Null when no environment service is loaded; it is passed unchanged to each
				// descriptor.
				var commandMngr = ServiceManager.Instance.IsServiceLoaded<IEnvironmentService>() ? Service<IEnvironmentService>.Get().CommandManager : null;
				object browsedInstance = context.Instance;
				// When the instance is a custom type descriptor, the real owner of the property is
				// looked up so that its attributes, not the wrapper's, are read.
				var elementType = context.Instance as System.ComponentModel.ICustomTypeDescriptor;

				if (elementType != null) {
					PropertyDescriptor theElementTypePropDesc = elementType.GetProperties().Find(context.PropertyDescriptor.Name, false);
					browsedInstance = elementType.GetPropertyOwner(theElementTypePropDesc);
				}
 
				// Reflection by name needs a public property on the owner with the descriptor's
				// name; GetBrowsableItems repeats this same lookup.
				var pi = browsedInstance.GetType().GetProperty(context.PropertyDescriptor.Name);

				var properties = new List<PropertyDescriptor>();
				var attrs = Attribute.GetCustomAttributes(pi, typeof(SoilMoistBoolDefaultValueAttribute));
				var defaultValues = new Dictionary<SoilMoistureType, bool>();
				SoilMoistBoolDefaultValueAttribute overAllAttr = null;
				// If several all-classes attributes are present, the last one read wins; a
				// repeated per-class attribute likewise overwrites the earlier value.
				foreach (var attr in attrs) {
					var s = attr as SoilMoistBoolDefaultValueAttribute;
					if (s != null) {
						if (s.AllIndices) {
							overAllAttr = s; ;
						} else {
							defaultValues[s.SoilMoistureType] = s.Value;
						}

					}
				}
				// Precedence per class is its own default, else the all-classes default, else null
				// for no default. For example, with a per-class attribute (X, true) and an
				// all-classes attribute (false), X defaults to true and each other shown class to
				// false.
				foreach (var i in GetBrowsableItems(context)) {
					if (defaultValues.ContainsKey(i)) {
						properties.Add(new EnumBoolPropertyDescriptor(i, defaultValues[i], commandMngr));
					} else if ( overAllAttr == null) {
						properties.Add(new EnumBoolPropertyDescriptor(i, null, commandMngr));
					} else {
						properties.Add(new EnumBoolPropertyDescriptor(i, overAllAttr.Value, commandMngr));
					}
				}

				// Sorting by the names in insertion order keeps the grid in the order returned by
				// GetBrowsableItems instead of alphabetical order.
				string[] propertyOrder = new string[properties.Count];
				var descriptors = new PropertyDescriptorCollection(properties.ToArray());
				for (int i = 0; i < properties.Count; i++) {
					propertyOrder[i] = properties[i].Name;
				}
				return descriptors.Sort(propertyOrder);
			}

			public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
				return true;
			}

			/// <summary>
			/// With no browsable attribute, returns every enum value except Unknown in declaration
			/// order. Otherwise it returns only the classes whose attribute says true, so an entry
			/// with false simply leaves its class out.
			/// </summary>
			private List<SoilMoistureType> GetBrowsableItems(ITypeDescriptorContext context) {
				object browsedInstance = context.Instance;
				var elementType = context.Instance as System.ComponentModel.ICustomTypeDescriptor;

				if (elementType != null) {
					PropertyDescriptor theElementTypePropDesc = elementType.GetProperties().Find(context.PropertyDescriptor.Name, false);
					browsedInstance = elementType.GetPropertyOwner(theElementTypePropDesc);
				}

				var pi = browsedInstance.GetType().GetProperty(context.PropertyDescriptor.Name);

				var attrs = Attribute.GetCustomAttributes(pi, typeof(SoilMoistBoolBrowsableAttribute));

				var browsables = new List<SoilMoistureType>();
				if (attrs.Length == 0) {
					var keys = getKeys();
					browsables.AddRange(keys.Where(k => k != SoilMoistureType.Unknown)); // Do not include "Unknown"
				} else {
					foreach (var attr in attrs) {
						SoilMoistBoolBrowsableAttribute s = attr as SoilMoistBoolBrowsableAttribute;
						if (s != null) {
							if (s.Browsable) {
								browsables.Add(s.Item);
							}
						}
					}
				}
				return browsables;
			}
		}

		/// <summary>
		/// Supplies every SoilMoistureType value, Unknown included, as the collection's keys.
		/// </summary>
		protected override SoilMoistureType[] createKeys() {
			return getKeys();
		}

		static private SoilMoistureType[] getKeys() {
			return Enum.GetValues(typeof(SoilMoistureType)).Cast<SoilMoistureType>().ToArray();
		}

		/// <summary>
		/// Lists the set classes in key order, including Unknown if it is set.
		/// </summary>
		public List<SoilMoistureType> SelectedItems {
			get {
				return Keys.Where(k => this[k]).ToList();
			}
		}

		public SoilMoistBoolCollection Clone() {
			return new SoilMoistBoolCollection(this);
		}

		/// <summary>
		/// The explicit ICloneable form delegates to the typed Clone.
		/// </summary>
		object ICloneable.Clone() {
			return Clone();
		}
	}

}
