/*
 * Maps each loadable type that carries attribute T to its attribute instance. The search covers
 * the given assembly and, recursively, each referenced assembly whose full name starts with
 * TELDEVEX, compared upper-cased. The public overload starts a shared list of visited names, which
 * the recursion fills so reference cycles end. A null assembly yields an empty dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Reflection;
public static class TypeSearcher<T> where T : System.Attribute
{
    #region Methods (2)

    public static Dictionary<System.Type, T> GetTypes(Assembly asm)
    {
        List<string> checkedAssemblies = new List<string>();
        return GetTypes(asm, checkedAssemblies);
    }

    #endregion Methods

    #region Utilities (2)

    private static Dictionary<System.Type, T> GetTypes(Assembly asm, List<string> checkedAssemblies)
    {
            Dictionary<System.Type, T> retvals = new Dictionary<System.Type, T>();
            if (asm != null)
            {
                IEnumerable<System.Type> tps = getLoadableTypes(asm);
                foreach (System.Type tp in tps)
                {
                    // GetCustomAttribute throws AmbiguousMatchException if a type carries more
                    // than one T.
                    T attrObj = (T) System.Attribute.GetCustomAttribute(tp, typeof(T));
                    if (attrObj != null)
                    {
                        retvals.Add(tp, attrObj);
                    }
                }
                AssemblyName[] assemblyNames = asm.GetReferencedAssemblies();
                foreach (AssemblyName assemblyName in assemblyNames)
                {
                    if (assemblyName.FullName.ToUpper().StartsWith("TELDEVEX") && !checkedAssemblies.Contains(assemblyName.FullName))
                    {
                        checkedAssemblies.Add(assemblyName.FullName);
                        // Only FileNotFoundException is swallowed; other load errors reach the
                        // caller. A skipped name stays in the checked list and is not retried.
                        try
                        {
                            Dictionary<System.Type, T> types = GetTypes(Assembly.Load(assemblyName.FullName), checkedAssemblies);
                            foreach (System.Type tp in types.Keys)
                            {
                                // Entries already found are kept, so an earlier result wins over a
                                // duplicate from deeper recursion.
                                if (!retvals.ContainsKey(tp))
                                {
                                    retvals.Add(tp, types[tp]);
                                }
                            }

                        }
                        catch (System.IO.FileNotFoundException)
                        {
                        }
                    }
                }
            }
            return retvals;
        }

    private static IEnumerable<System.Type> getLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // If some types fail to load, the ones that loaded are still searched; failed types
            // show up as null entries and are filtered out.
            return ex.Types.Where(t => t != null)!;
        }
    }
    #endregion Utilities
}
