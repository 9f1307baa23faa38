using Teldevex.Heureka.BaseLayer.PluginHandling;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Picks which documentation site a help link points to.
    /// </summary>
    public enum HelpPageType
    {
        /// <summary>
        /// Use this when building a link to the Heureka Help Pages
        /// </summary>
        Help,

        /// <summary>
        /// Use this when building a link to the Heureka Wiki Pages
        /// </summary>
        Wiki,
    }
}
