/*
 * Heureka's cleaning model: per species it leaves the configured number of stems, with the mean
 * height and height variation after cleaning that HeurekaCleaningParameterCalculator gives. How the
 * saplings to remove are picked to reach those targets is not in the program, so this class is
 * a plain stand-in that lets young stands be cleaned: on each sapling plot the tallest saplings up
 * to the recommended number of stems stay, the shorter stems are cut (the crop trees of
 * CropTreeProbabilityHugin).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class HeurekaCleaningSimulator : CleaningSimulator
    {
        private readonly HeurekaCleaningConfigurationDictionary _configurations;
        private readonly CleaningRecommendedStem _recommendedStem;
        private readonly bool _deterministic;

        public HeurekaCleaningSimulator(HeurekaCleaningConfigurationDictionary configurations,
            CleaningRecommendedStem recommendedStem, bool deterministic)
        {
            _configurations = configurations;
            _recommendedStem = recommendedStem;
            _deterministic = deterministic;
        }

        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0.0)
        {
            var cleaned = new List<PredictionUnit>();
            foreach (var pu in treatmentUnit.PredictionUnits.Where(p => p.Before.PlotType.HasFlag(PlotTypes.Saplings)))
            {
                double stemsAbove = 0;
                bool cut = false;
                foreach (var sapling in pu.Trees.SaplingsOnly.OrderByDescending(t => t.Height).ToList())
                {
                    float keep = (float)Math.Max(0, Math.Min(sapling.StemsResidual, recStem - stemsAbove));
                    stemsAbove += sapling.StemsResidual;
                    if (keep < sapling.StemsResidual)
                    {
                        sapling.SetStemsResidual(keep, Tree.CutStemsDestination.None);
                        cut = true;
                    }
                }
                if (cut)
                    cleaned.Add(pu);
            }
            UpdateAfterCleaning(treatmentUnit, cleaned, recStem, yearOffset);
            return cleaned.Count > 0;
        }
    }
}
