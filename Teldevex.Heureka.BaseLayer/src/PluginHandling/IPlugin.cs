/*
 * Minimal plugin contract that requires nothing but a readable name.
 */
namespace Teldevex.Heureka.BaseLayer.PluginHandling
{
    public interface IPlugin
    {
        string Name { get; }
    }
}
