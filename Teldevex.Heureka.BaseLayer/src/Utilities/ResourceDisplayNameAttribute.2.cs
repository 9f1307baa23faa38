using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Looks up the value of a <see cref="DisplayNameAttribute"/> in resx resources.
    /// </summary>
    public class ResourceDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Creates a new <see cref="ResourceDisplayNameAttribute"/>
        /// </summary>
        /// <param name="key">The display name key</param>
        public ResourceDisplayNameAttribute(string key)
            :
            base(lookup(key))
        {
        }

        /// <summary>
        /// Gets the display name for a given key from resource files.
        /// </summary>
        /// <param name="key">The key of the display name.</param>
        /// <returns>The value of the display name resource.</returns>
        private static string lookup(string key)
        {
            // Falls back to the key when the resource is missing or lookup throws, so the grid
            // always has a name to show.
            try
            {
                // Resolved once at attribute construction using the current UI culture.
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
