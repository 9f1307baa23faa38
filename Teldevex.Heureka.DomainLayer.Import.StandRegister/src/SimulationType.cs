/*
 * Internal enum with three simulation kinds; None is the default zero value.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    internal enum SimulationType
    {
        None,
        Trees,
        Saplings
    }
}
