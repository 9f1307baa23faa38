/*
 * Builds a DisplayNameAttribute whose name is the Resource1.ResourceManager text for the given
 * key. The text is resolved while the attribute instance is constructed and is then handed to the
 * base class unchanged.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// This describes an attribute that looks up the current resource key whenever used to describe a property, constructor parameter, or whatever. Until a proper multi language approach is picked
    /// this attribute displays the current resource as defined in the Resources/Resource.resx
    /// </summary>
    /// <see cref="DisplayNameAttribute"/>
    public class ResourceDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Creates a new instance of the ResourceDisplayNameAttribute
        /// </summary>
        /// <param name="key">The name of the resource, for example "Heureka.States.Persisted"</param>
        public ResourceDisplayNameAttribute(string key)
            : base(lookup(key))
        {
        }

        private static string lookup(string key)
        {
            try
            {
                // GetString reads the entry for the current UI culture. It returns null for an
                // unknown key, which leaves the key as the display name.
                return Resource1.ResourceManager.GetString(key) ?? key;
            }
            catch
            {
                // A failing lookup also yields the raw key, so constructing the attribute never
                // throws because of the resources.
                return key;
            }
        }
    }
}
