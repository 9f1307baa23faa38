using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
	/// <summary>
	/// Implemented by configuration classes that must read old serialised values whose property no
	/// longer exists.
	/// </summary>
	public interface IModifiedControlTable
	{
		/// <summary>
		/// Called when the configuration class has an unknown value (typically a removed property).
		/// </summary>
		/// <param name="oldPropName">The name of the property.</param>
		/// <param name="oldValue">The value of the property.</param>
		/// <param name="oldVersion">The os class version number.</param>
		/// <returns>True if the migration/conversion succeeded. It's treated as valid.</returns>
		/// <remarks>
		/// A couple of example on how to use our custom serialization can be found in
		/// <see cref="IModifiedProperties.GetSerializationInfo"/>.
		/// </remarks>
		bool ModifiedPropertyValue(string oldPropName, object oldValue, int oldVersion);
	}

	/// <summary>
	/// Implemented by classes that write their own SerializationInfo; the values placed there must
	/// match existing property names so they can be restored as strings.
	/// </summary>
	public interface IModifiedProperties
	{
		/// <summary>
		/// Gets the serializationinfo for a specific class.
		/// </summary>
		/// <returns>The serializationinfo with the values to serialize.</returns>
		/// <remarks>
		/// <see cref="O:SerializationInfo.SetValue"/> add an identifier and a value. The value can
		/// at runtime deserialized with <see cref="O:SerializationInfo.GetValue(string, Type)"/>.
		/// Take care to use a value that already exists in the class, to be able to use
		/// <see cref="ConfigurationProperty.SetValueAsString"/>. Note that
		/// the value types should not implement ISerializable. This results in an infinite loop.
		/// Extra information is normally added since it can't be recreated at a later time.
		/// A class can manually update the property value with
		/// <see cref="O:ConfigurationProperty.SetValue"/>.
		/// </remarks>
		SerializationInfo GetSerializationInfo();
	}
}
