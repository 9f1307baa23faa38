/*
 * Plugin contract for a solver's settings UI: it supplies a Control and loads or saves its values
 * through a ConfigurationStore.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    interface ISolverSettingsControl : IPlugin
    {
        Control CustomSettingsControl { get; }

        void LoadSettings(ConfigurationStore config);

        void SaveSettings(ConfigurationStore config);
    }
}
