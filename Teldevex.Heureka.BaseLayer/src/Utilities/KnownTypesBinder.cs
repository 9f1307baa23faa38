using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class KnownTypesBinder : ISerializationBinder
  {
    private readonly Dictionary<string, Type> _typeNameToType;
    private readonly Dictionary<Type, string> _typeToTypeName;

    public KnownTypesBinder(IEnumerable<Type> knownTypes)
    {
      var typesArray = knownTypes.ToArray();
      _typeNameToType = typesArray.ToDictionary(t => t.FullName, t => t);
      _typeToTypeName = typesArray.ToDictionary(t => t, t => t.FullName);
    }

    public Type BindToType(string assemblyName, string typeName)
    {
      if (_typeNameToType.TryGetValue(typeName, out var type))
      {
        return type;
      }
      throw new JsonSerializationException($"Type '{typeName}' is not allowed for deserialization.");
    }

    public void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
      assemblyName = null;
      typeName = _typeToTypeName.GetValueOrDefault(serializedType);
    }
  }

  /// <summary>
  /// Static class that will allow you to create a KnownTypesBinder of all the
  /// classes that implement a given interface (ok and descent on a given base
  /// class) in all of the currently loaded assemblies.
  /// </summary>
  public static class KnownTypesBinderFactory
  {
    /// <summary>
    /// Creates a new KnownTypesBinder based on all the currently loaded assemblies.
    /// </summary>
    /// <typeparam name="T">Interface type</typeparam>
    /// <returns>KnownTypesBinder</returns>
    public static KnownTypesBinder CreateBinderForDerivedTypes<T>()
    {
      var fs = AppDomain
               .CurrentDomain
               .GetAssemblies()
               .SelectMany(assembly =>
                           {
                             try
                             {
                               return assembly.GetTypes();
                             }
                             catch (ReflectionTypeLoadException ex)
                             {
                               return ex.Types.Where(t => t != null);
                             }
                           })
               .Where(t => t != null && typeof(T).IsAssignableFrom(t) && !t.IsAbstract && t.IsClass)
               .ToArray();

      return new KnownTypesBinder(fs);
    }
  }
}
