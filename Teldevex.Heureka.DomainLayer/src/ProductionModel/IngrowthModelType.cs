/*
 * Ingrowth model choices with display text in Description attributes. None is 2, not zero, so the
 * default value is Deterministic.
 */
using System.ComponentModel;

using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum IngrowthModelType 
    {
        [Description("Deterministic")]
        Deterministic = 0,
        [Description("Stochastic")]
        Stochastic = 1,
        [Description("None")]
        None = 2
    }
}
