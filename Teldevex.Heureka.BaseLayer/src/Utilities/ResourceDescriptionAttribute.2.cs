using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Looks up the value of a <see cref="DescriptionAttribute"/> in resx resources.
    /// </summary>
    public class ResourceDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Creates a new <see cref="ResourceDescriptionAttribute"/>
        /// </summary>
        /// <param name="key">The description key</param>
        public ResourceDescriptionAttribute(string key)
            :
            base(lookup(key))
        {
        }

        /// <summary>
        /// Gets the description for a given key from resource files.
        /// </summary>
        /// <param name="key">The key of the description.</param>
        /// <returns>The value of the description resource.</returns>
        private static string lookup(string key)
        {
            // Falls back to the key when the resource is missing or lookup throws, so a
            // description always shows.
            try
            {
                // Resolved at attribute construction, so later culture changes do not update the
                // text.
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
