/*
 * Lists four population modes with fixed integer values 0 to 3, so stored numbers keep their
 * meaning.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// The population mode
    /// </summary>
    public enum PopulationMode
    {
        Manual = 0,
        ManualSimple = 1,
        DataSource = 2,
        Formula = 3
    }
}
