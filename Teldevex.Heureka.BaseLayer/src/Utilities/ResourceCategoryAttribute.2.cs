using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Looks up the value of a <see cref="CategoryAttribute"/> in resx resources.
    /// </summary>
    public class ResourceCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Creates a new <see cref="ResourceCategoryAttribute"/>
        /// </summary>
        /// <param name="key">The category key</param>
        public ResourceCategoryAttribute(string key)
            :
            base(lookup(key))
        {
        }

        /// <summary>
        /// Gets the category for a given key from resource.
        /// </summary>
        /// <param name="key">The key of the category.</param>
        /// <returns>The value of the category resource.</returns>
        private static string lookup(string key)
        {
            // Falls back to the key itself when there is no resource or the lookup fails, so the
            // category is never null.
            try
            {
                // Runs once when the attribute is constructed, so the text follows the UI culture
                // at that moment.
                var value = Resource1.ResourceManager.GetString(key);
                return value ?? key;
            }
            catch
            {
                return key;
            }
        }
    }
}
