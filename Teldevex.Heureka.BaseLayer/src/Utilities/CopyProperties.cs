using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities;

/// <summary>
/// Copy properties from one object to another.
/// </summary>
public class CopyProperties
{
    /// <summary>
    /// Copies all readable and writable properties of 'from' to 'to'.  Will try it's darndest to do it, but if it has to fail
    /// on a particular property, it will (silently).  If you need to know which properties errored out, this will return
    /// those properties in a List.
    /// </summary>
    public static IEnumerable<string> Copy(object from, object to)
    {
        var lstItemsThatErrored = new List<string>();

        if (!from.GetType().IsAssignableFrom(to.GetType()))
            throw new ArgumentException("Parameter 'to' is not an instance of 'from's type", nameof(to));

        var props = from.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.CanRead && x.CanWrite);
        foreach (PropertyInfo x in props)
        {
            try
            {
                var propValue = x.GetValue(from, null);
                x.SetValue(to, propValue, null);
            }
            catch
            {
                lstItemsThatErrored.Add(x.Name);
            }
        }

        return lstItemsThatErrored;
    }
}
