/*
 * Declares a plugin that exposes only its name.
 */
namespace Teldevex.Heureka.BaseLayer.PluginHandling
{
    public interface IPlugin
    {
        string Name{ get; }
    }
}
