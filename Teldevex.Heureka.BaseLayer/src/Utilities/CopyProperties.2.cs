/*
 * Copies every public instance property with both getter and setter, found on the source's runtime
 * type, onto a target that must be that type or derived from it. Otherwise it throws
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class CopyProperties
    {
        public static IEnumerable<string> Copy(object from, object to)
        {
            List<string> notCopiedProps = new List<string>();
            if(!from.GetType().IsAssignableFrom(to.GetType()))
                throw new ArgumentException("Parameter 'to' is not an instance of 'from's type", "to");

            // Any property that throws on get or set is skipped and its name goes into the
            // returned list. This includes indexers, which need index arguments.
            foreach (PropertyInfo prop in from.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanRead && x.CanWrite))
            {
                try
                {
                    object val = prop.GetValue(from, null);
                    prop.SetValue(to, val, null);
                }
                catch
                {
                    notCopiedProps.Add(prop.Name);
                }
            }

            return notCopiedProps;
        }
    }
}
