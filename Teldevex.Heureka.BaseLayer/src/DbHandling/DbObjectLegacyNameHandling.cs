/*
 * Holds one shared IDbObjectLegacyNameLookup and defines an attribute that lists former names for
 * a property or field. The container is a plain static slot, null until assigned and shared across
 * the whole process. The attribute is read back through its static Get.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.DbHandling;

public static class DbObjectLegacyNameLookupContainer
{
    private static IDbObjectLegacyNameLookup _dbObjectLegacyNameLookup;
    public static IDbObjectLegacyNameLookup LookupObject
    {
        get { return _dbObjectLegacyNameLookup; }
        set { _dbObjectLegacyNameLookup = value; }
    }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class DbObjectLegacyNamesAttribute : Attribute
{
    private List<string> _legacyNames;

    /// <summary>
    /// A call with one string binds to this overload, which stores just that name.
    /// </summary>
    public DbObjectLegacyNamesAttribute(string legacyName)
    {
        _legacyNames = new List<string>();
        _legacyNames.Add(legacyName);
    }
    public DbObjectLegacyNamesAttribute(params string[] legacyNames)
    {
        _legacyNames = new List<string>();
        foreach (var legacyName in legacyNames)
        {
            _legacyNames.Add(legacyName);
        }
    }
    public List<string> LegacyNames
    {
        get { return _legacyNames; }
    }

    /// <summary>
    /// Returns null when the member has no such attribute; AllowMultiple is not set, so at most one
    /// can be present.
    /// </summary>
    public static DbObjectLegacyNamesAttribute Get(MemberInfo member)
    {
        return Attribute.GetCustomAttribute(member, typeof(DbObjectLegacyNamesAttribute)) as DbObjectLegacyNamesAttribute;
    }
}
