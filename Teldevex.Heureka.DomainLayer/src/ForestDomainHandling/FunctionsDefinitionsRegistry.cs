/*
 * Builds, once and on first lookup, a map from function name keys to function definitions and
 * answers lookups against it. The entries come from attributed public static fields of
 * FunctionRules plus the entries of FunctionDefinitionAttributeDefs.Fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public static class FunctionsDefinitionsRegistry
    {
        /// <summary>
        /// Lazy defers the reflection scan until the first GetFunctionDefinition call; with its
        /// default mode, an exception thrown by the scan is cached and rethrown on later calls.
        /// </summary>
        private static Lazy<Dictionary<FunctionNames, FunctionDefinition>> _functionDefinitions =
            new Lazy<Dictionary<FunctionNames, FunctionDefinition>>(() =>
            {
                var type = typeof(FunctionRules);
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);

                var result = new Dictionary<FunctionNames, FunctionDefinition>();

                foreach (var field in fields)
                {
                    if (!typeof(FunctionDefinition).IsAssignableFrom(field.FieldType))
                        continue;

                    var prop = field;
                    // Because of the break, only the first DelegationTypeKeyValueAttribute on a
                    // field is used; fields without one add nothing.
                    foreach (var attrib in prop.GetCustomAttributes(typeof(DelegationTypeKeyValueAttribute), true))
                    {
                        var keyValue = attrib as DelegationTypeKeyValueAttribute;

                        if (keyValue == null)
                            continue;

                        if (result.ContainsKey(keyValue.Key))
                            throw new Exception("Duplicate key found!");

                        result.Add(keyValue.Key, keyValue.CreateDelegationType(field.GetValue(null) as FunctionDefinition));

                        break;
                    }
                }

                // Dictionary.Add throws if one of these keys was already registered from a field.
                foreach (var field in FunctionDefinitionAttributeDefs.Fields)
                    result.Add(field.Key, field.Value);

                return result;
            }
            );

        public static FunctionDefinition GetFunctionDefinition(FunctionNames key)
        {
            // Returns null when the key was never registered.
            FunctionDefinition value = null;
            _functionDefinitions.Value.TryGetValue(key, out value);
            return value;
        }
    }
}
