/*
 * Turns a resource key into the text of a CategoryAttribute. The constructor resolves the key
 * through Resource1.ResourceManager before calling the base constructor, so the category holds the
 * looked-up text and not the key itself, and the lookup runs each time the attribute instance is
 * built.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// This describes an attribute that looks up the current resource key whenever used to describe a property, constructor parameter, or whatever. Until a proper multi language approach is picked
    /// this attribute displays the current resource as defined in the Resources/Resource.resx
    /// </summary>
    /// <see cref="CategoryAttribute"/>
    public class ResourceCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Creates a new instance of the ResourceCategoryAttribute
        /// </summary>
        /// <param name="key">The name of the resource, for example "Heureka.States.Persisted"</param>
        public ResourceCategoryAttribute(string key)
            : base(lookup(key))
        {
        }

        private static string lookup(string key)
        {
            try
            {
                // GetString uses the current UI culture. A missing key returns null, so the key
                // itself becomes the category.
                return Resource1.ResourceManager.GetString(key) ?? key;
            }
            catch 
            {
                return key;
            }
        }
    }
}
