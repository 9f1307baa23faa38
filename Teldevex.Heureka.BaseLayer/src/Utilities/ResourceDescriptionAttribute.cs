/*
 * Builds a DescriptionAttribute whose text comes from Resource1.ResourceManager. The key is
 * resolved when the attribute instance is constructed, and the resolved text is passed to the base
 * DescriptionAttribute.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// This describes an attribute that looks up the current resource key whenever used to describe a property, constructor parameter, or whatever. Until a proper multi language approach is picked
    /// this attribute displays the current resource as defined in the Resources/Resource.resx
    /// </summary>
    /// <see cref="DescriptionAttribute"/>
    public class ResourceDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Creates a new instance of the ResourceDescriptionAttribute
        /// </summary>
        /// <param name="key">The name of the resource, for example "Heureka.States.Persisted"</param>
        public ResourceDescriptionAttribute(string key) 
            : base(lookup(key))
        {
        }

        private static string lookup(string key)
        {
            try
            {
                // The lookup follows the current UI culture. When the key is missing, GetString
                // returns null and the key is used as the description.
                return Resource1.ResourceManager.GetString(key) ?? key;
            }
            catch
            {
                // Any exception from the resource lookup falls back to the raw key, so building
                // the attribute does not fail because of a lookup error.
                return key;
            }
        }
    }
}
