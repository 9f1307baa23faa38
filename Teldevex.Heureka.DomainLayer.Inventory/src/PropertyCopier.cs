using System;
using System.Collections.Generic;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
	/// <summary>
	/// Enables copy properties between an argbitrary number of objects, and assign properties
	/// to default values when copied property has null value.
	/// </summary>
	public class PropertyCopier
	{

		/// <summary>
		/// The four lists are parallel: index i across all of them describes one property to copy,
		/// so every add must append to each list.
		/// </summary>
		List<String> srcPropertyNames = new List<string>();
		List<String> dstPropertyNames = new List<string>();
		List<String> defPropertyNames = new List<string>();

		List<Object> defaultValues = new List<Object>();

		Object _sourceObject;
		Object _destinationObject;
		Object _defaultObject;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sourceObject">Object with property to copy</param>
		/// <param name="destinationObject">Object where property will be copied to</param>
		/// <param name="defaultObject">Object to acquire default values from when source property is null </param>
		/// <exception cref="ArgumentException">Thrown when source or destinationObject is null</exception>
		public PropertyCopier(Object sourceObject, Object destinationObject, Object defaultObject)
		{
			// The default object is optional; without it no default property name may be given, or
			// Copy throws.
			if (sourceObject == null || destinationObject == null)
				throw new ArgumentException("Neither source nor destination object can be null.");

			_sourceObject = sourceObject;
			_destinationObject = destinationObject;
			_defaultObject = defaultObject;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sourceObject">Object with property to copy</param>
		/// <param name="destinationObject">Object where property will be copied to</param>
		/// <exception cref="ArgumentException">Thrown when source or destinationObject is null</exception>
		public PropertyCopier(Object sourceObject, Object destinationObject)
			: this (sourceObject, destinationObject, null)
		{}

		/// <summary>
		/// Add property to copy, no default value
		/// </summary>
		/// <param name="propName">Property name</param>
		public void AddProperty(String propName)
		{
			// No default property and no fixed default, so a null source value leaves the
			// destination property unchanged.
			AddProperty(propName, propName, null, null);
		}

		/// <summary>
		/// Add property to copy, no default value
		/// </summary>
		/// <param name="srcPropName">Source property name</param>
		/// <param name="dstPropName">Destination property name</param>
		public void AddProperty(String srcPropName, String dstPropName)
		{
			AddProperty(srcPropName, dstPropName, null, null);
		}

		/// <summary>
		/// Add property to copy, same source and destination name
		/// </summary>
		/// <param name="propName">Source property name</param>
		public void AddPropertyWithDefault(String propName)
		{
			// Requires a default object that has a property with the same name; otherwise Copy
			// throws.
			AddProperty(propName, propName, propName, null);
		}

		/// <summary>
		/// Add property to copy, same source and destination name
		/// </summary>
		/// <param name="propName">Source property name</param>
		/// <param name="defaultValue">Default value</param>
		public void AddPropertyWithDefault(String propName, Object defaultValue)
		{
			AddProperty(propName, propName, _defaultObject != null ? propName : null, defaultValue);
		}

		/// <summary>
		/// Add property to copy, same default value name as source
		/// </summary>
		/// <param name="srcPropName">Source property name</param>
		/// <param name="dstPropName">Destination prop</param>
		/// <param name="defPropName">Default value property name</param>
		public void AddPropertyWithDefault(String srcPropName, String dstPropName, String defPropName)
		{
			AddProperty(srcPropName, dstPropName, defPropName, null);
		}

		/// <summary>
		/// Add property to copy
		/// </summary>
		/// <param name="srcPropName">The name of source property</param>
		/// <param name="dstPropName">The name of destination property</param>
		/// <param name="defPropName">Default value property name. May be null.</param>
		/// <param name="defaultValue">Default value. May be null.</param>
		public void AddProperty(String srcPropName, String dstPropName, String defPropName, Object defaultValue)
		{
			// Names are not checked here; a missing property is reported only when Copy runs, and
			// entries added before it may already have been written.
			srcPropertyNames.Add(srcPropName);
			dstPropertyNames.Add(dstPropName);
			defPropertyNames.Add(defPropName);
			defaultValues.Add(defaultValue);
		}

		/// <summary>
		/// Copy properties to destination object.
		/// </summary>
		/// <remarks>If source property is null, default property (if set/exists) will be used, otherwise
		/// hard coded default value will be used.</remarks>
		/// <returns>PropertyCopierReport object.</returns>
		/// <exception cref="ArgumentException">Thrown when some property can't be found.</exception>
		public PropertyCopierReport Copy()
		{
			PropertyCopierReport report = new PropertyCopierReport();

			// Properties are handled in the order they were added, and an exception stops the loop
			// with the earlier ones already set on the destination.
			for (int i = 0; i < dstPropertyNames.Count; i++)
			{
				String srcPropName = srcPropertyNames[i];
				String dstPropName = dstPropertyNames[i];
				String defPropName = defPropertyNames[i];

				Type srcObjType = _sourceObject.GetType();
				Type dstObjType = _destinationObject.GetType();

				Type defObjType = null;
				if (_defaultObject != null)
					defObjType = _defaultObject.GetType();

				PropertyInfo srcPropInfo = null;
				PropertyInfo dstPropInfo = null;
				PropertyInfo defPropInfo = null;

				if (srcPropName != null)
					srcPropInfo = srcObjType.GetProperty(srcPropName);

				if (dstPropName != null)
					dstPropInfo = dstObjType.GetProperty(dstPropName);

				if (defPropName != null && defObjType != null)
					defPropInfo = defObjType.GetProperty(defPropName);

				// Validate
				if (srcPropInfo == null)
					throw new ArgumentException(srcObjType.Name + " has no property named " + srcPropName + ".");

				if (dstPropInfo == null)
					throw new ArgumentException(dstObjType.Name + " has no property named " + dstPropName + ".");

				// A default property name with no default object, or one the default object lacks,
				// is an error even when the source value is not null.
				if (defPropName != null && defPropInfo == null)
				{
					if (defObjType == null)
						throw new ArgumentException("Can't provide a default property if default property object is null.");
					throw new ArgumentException(defObjType.Name + " has no property named " + defPropName + ".");
				}

				// Get value to copy
				object copy = srcPropInfo.GetValue(_sourceObject, null);

				// The lookup order is source value, then default object property, then fixed
				// default value; each property is counted in at most one report list.
				if (copy != null)
					report.AddValueCopied(dstPropName);

				// Get default property
				if (copy == null && defPropInfo != null)
				{
					copy = defPropInfo.GetValue(_defaultObject, null);

					if (copy != null)
						report.AddDefaultObjectValueAssigned(dstPropName);
				}

				// Get hard coded default
				if (copy == null)
				{
					copy = defaultValues[i];

					if (copy != null)
						report.AddDirectDefaultValueAssigned(dstPropName);
				}

				// When all three sources give null nothing is written, so the destination keeps
				// its current value.
				if (copy != null) // Copier else don't set value, destination object may have initial values
					dstPropInfo.SetValue(_destinationObject, ChangeType(copy, dstPropInfo.PropertyType), null);
			}

			return report;

		}

		/// <summary>
		/// Change type of value, e.g. from double to int
		/// </summary>
		/// <param name="value">Value</param>
		/// <param name="conversionType">New type</param>
        /// <remarks>If value is of Nullable type (e.g. int?) it's automatically converted to underlying type (e.g. int)</remarks>
		/// <returns>Value of new type</returns>
		private object ChangeType(object value, Type conversionType)
		{
  			// Convert.ChangeType cannot target Nullable types, so for int? the value is converted
  			// to int and boxed, which assigns to an int? property.
  			if (conversionType.IsGenericType && conversionType.GetGenericTypeDefinition().Equals(typeof(System.Nullable<>)))
			{
  				if (value == null)
  				{
  					return null;
  				}
  
  				System.ComponentModel.NullableConverter nullableConverter = new System.ComponentModel.NullableConverter(conversionType);
				conversionType = nullableConverter.UnderlyingType;
			}
		
			// Narrowing numbers round instead of truncating, for example 2.5 becomes 2 and 3.5
			// becomes 4; a value that does not fit or does not implement IConvertible throws.
			return Convert.ChangeType(value, conversionType);
		}
	}

	/// <summary>
	/// Represents a report from PropertyCopier.
	/// </summary>
	public class PropertyCopierReport
	{

		/// <summary>
		/// Add value, by hard coded default
		/// </summary>
		/// <param name="value">Property name</param>
		public void AddDirectDefaultValueAssigned(String value)
		{
			_directDefaultValuesAssigned.Add(value);
		}

		/// <summary>
		/// Add value, by an instance object (default object).
		/// </summary>
		/// <param name="value">Property name</param>
		public void AddDefaultObjectValueAssigned(String value)
		{
			_defaultObjectValuesAssigned.Add(value);
		}

		/// <summary>
		/// Add value by copying (from source object).
		/// </summary>
		/// <param name="value">Property name</param>
		public void AddValueCopied(String value)
		{
			_propertiesCopied.Add(value);
		}

		/// <summary>
		/// Gets the names of properties that have got it's value from hard coded default value.
		/// </summary>
		public List<String> DirectDefaultValuesAssigned {
			get {
				return _directDefaultValuesAssigned;
			}
		}

		/// <summary>
		/// Gets the names of properties that have got it's value from the default object.
		/// </summary>
		public List<String> DefaultObjectValuesAssigned {
			get {
				return _defaultObjectValuesAssigned;
			}
		}

		/// <summary>
		/// Gets the names of properties that have values that are copied from source object.
		/// </summary>
		public List<String> PropertiesCopied {
			get {
				return _propertiesCopied;
			}
		}

		/// <summary>
		/// Gets the total number of assigned values (by copy, default, or default values)
		/// </summary>
		public int ValuesAssigned {
			// Equals the number of properties that were actually written by Copy.
			get {
				return _defaultObjectValuesAssigned.Count + _directDefaultValuesAssigned.Count + _propertiesCopied.Count;
			}
		}

		List<String> _directDefaultValuesAssigned = new List<String>();

		List<String> _defaultObjectValuesAssigned = new List<String>();

		List<String> _propertiesCopied = new List<String>();
	}
}
