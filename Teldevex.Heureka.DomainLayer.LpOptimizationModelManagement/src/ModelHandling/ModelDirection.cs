using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// The direction of the model
    /// </summary>
    public enum ModelDirection
    {
        /// <summary>
        /// The order matters: Minimize = 0 is the enum default, while Variable initializes the
        /// field to Maximize explicitly.
        /// </summary>
        Minimize,
        Maximize
    }
}
