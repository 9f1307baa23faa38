using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.PluginHandling;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Default stand growth model.
    /// </summary>
    /// <remarks>
    /// Adjust the growth of individual trees to stand level growth predictions and is based on the Elfving function.
    /// </remarks>
    [HiddenPlugin]
    public class StandGrowthDefault : StandGrowthBase
    {
        /// <summary>
        /// Name of the stand growth model.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Default";
            }
        }

        
        /// <summary>
        /// All behaviour comes from StandGrowthBase. This class only adds the name.
        /// </summary>
        public StandGrowthDefault(ProductionModelControlTable prodConfig) : base(prodConfig) { }
    }
}
