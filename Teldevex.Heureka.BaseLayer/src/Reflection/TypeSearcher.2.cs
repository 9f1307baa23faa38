/*
 * Finds the types marked with attribute T in an assembly and, recursively, in referenced
 * assemblies whose full name starts with TELDEVEX, mapping each type to its attribute instance.
 * The public overload creates the name list that the private overload carries through the
 * recursion. A null assembly yields an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Reflection
{
    public static class TypeSearcher<T> where T : System.Attribute
    {
        public static Dictionary<Type, T> GetTypes(Assembly asm)
        {
            List<string> checkedAssemblies = new List<string>();
            return GetTypes(asm, checkedAssemblies);
        }

        private static Dictionary<Type, T> GetTypes(Assembly asm, List<string> checkedAssemblies)
        {
            Dictionary<Type, T> result = new Dictionary<Type, T>();
            if (asm != null)
            {
                foreach (Type type in asm.GetTypes())
                {
                    T attribute = (T)Attribute.GetCustomAttribute(type, typeof(T));

                    if (attribute != null)
                    {
                        result.Add(type, attribute);
                    }
                }

                foreach (AssemblyName assemblyName in asm.GetReferencedAssemblies())
                {
                    // ToUpper makes the prefix test case-insensitive. The name is recorded before
                    // recursing, so a cycle of references ends instead of recursing forever.
                    if (assemblyName.FullName.ToUpper().StartsWith("TELDEVEX") && !checkedAssemblies.Contains(assemblyName.FullName))
                    {
                        checkedAssemblies.Add(assemblyName.FullName);

                        Dictionary<Type, T> dict = GetTypes(Assembly.Load(assemblyName.FullName), checkedAssemblies);
                        foreach (Type key in dict.Keys)
                        {
                            // A type already found keeps its first attribute. Later duplicates are
                            // skipped because Add would throw on them.
                            if (!result.ContainsKey(key))
                                result.Add(key, dict[key]);
                        }
                    }
                }
            }
            return result;
        }
    }
}
