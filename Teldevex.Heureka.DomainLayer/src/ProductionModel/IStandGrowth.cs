/*
 * A whole-stand growth model that calibrates the single-tree growth of a prediction unit to the
 * stand's growth. PreparePeriod lets a model read all units of a period first.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public interface IStandGrowth : IPlugin
    {
        bool IsApplicable(PredictionUnit pUnit);

        void AdjustTreeGrowth(PredictionUnit pUnit);

        void AdjustTreeGrowth(PredictionUnit pUnit, Tree t);

        void PreparePeriod(int period, IEnumerable<TreatmentUnit> treatmentUnits);
    }
}
