/*
 * Holds one process-wide lookup object, and defines an attribute that tags fields or properties
 * with one or more legacy names, read back through reflection with Get.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public static class DbObjectLegacyNameLookupContainer
    {
        /// <summary>
        /// Null until a caller assigns it; reads and writes take no lock.
        /// </summary>
        private static IDbObjectLegacyNameLookup _dbObjectLegacyNameLookup = null;

        public static IDbObjectLegacyNameLookup LookupObject
        {
            get => _dbObjectLegacyNameLookup;

            set => _dbObjectLegacyNameLookup = value;
        }
    }
	
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DbObjectLegacyNamesAttribute : Attribute
    {
        private List<string> _legacyNames;
        /// <summary>
        /// A single string argument binds to this overload rather than the params one.
        /// </summary>
        public DbObjectLegacyNamesAttribute(string legacyName)
        {
            _legacyNames = new List<string>();
            _legacyNames.Add(legacyName);
        }

        /// <summary>
        /// Passing no names gives an empty list; a null array makes the foreach throw.
        /// </summary>
        public DbObjectLegacyNamesAttribute(params string[] legacyNames)
        {
            _legacyNames = new List<string>();
            foreach (var name in legacyNames)
            {
                _legacyNames.Add(name);
            }
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by a caller show in this attribute
        /// instance.
        /// </summary>
        public List<string> LegacyNames => _legacyNames;

        public static DbObjectLegacyNamesAttribute Get(MemberInfo member)
        {
            // Yields null when the member has no such attribute; AttributeUsage leaves
            // AllowMultiple false, so at most one can be applied.
            return Attribute.GetCustomAttribute(member, typeof(DbObjectLegacyNamesAttribute)) as DbObjectLegacyNamesAttribute;
        }
    }
}
