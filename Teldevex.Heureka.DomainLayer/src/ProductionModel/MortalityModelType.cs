using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using log4net;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Specify mortality calculations when doing forest production.
    /// </summary>
    public enum MortalityModelType
    {
        /// <summary>
        /// Determinsitic calculations, following the Fridman-Stahl process.
        /// </summary>
        [Description("Deterministic")]
        Deterministic,

        /// <summary>
        /// Stochastic calculations prbably with an additional stochastic
        /// increment as descibed by Fridman-Stahl process.
        /// </summary>
        [Description("Stochastic")]
        Stochastic,

        /// <summary>
        /// No mortality calculated at all.
        /// </summary>
        [Description("None")]
        None
    }
}
