/*
 * Picks a dominant species group either from a ForestData summary or directly from the trees of a
 * prediction unit, and both methods apply the same rule. Each species gets a share of a total:
 * volume, or basal area for a unit, when the plot has trees, and sapling stems otherwise, falling
 * back to all stems when that total is not positive. If the conifer stem count reaches max(1,
 * coniferCriteria) or conifers hold at least half the share, only conifers compete; otherwise all
 * species do, and the largest share wins.
 */
using System;
using System.Linq;

using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public static class DominantSpecies
    {
        public static SpeciesGroupCode GetDominantSpecies(ForestData forestData, int coniferCriteria)
        {
            SpeciesCollection speciesValue = null;
            SpeciesCollection numberOfStems = null;
            double total = 0;
            if ((forestData.PlotTypes & PlotTypes.Trees) > 0)
            {
                total = forestData.VolumeExclOverstorey;
                // speciesValue is scaled in place by Multiply below, so it is taken through Clone,
                // while numberOfStems is only read.
                speciesValue = forestData.SpeciesVolumeExclOverstorey.Clone();
                numberOfStems = forestData.SpeciesNoOfStems;
            }
            else
            {
                total = forestData.NoOfStemsMainSaplings;
                speciesValue = forestData.SpeciesNoOfStemsMainSaplings.Clone();
                // For sapling plots the same sapling stems serve as both the share and the stem
                // count.
                numberOfStems = forestData.SpeciesNoOfStemsMainSaplings;
            }
            // A trees plot without volume, or a plot without main saplings, falls back to the
            // stems of all categories.
            if (total <= 0)
            {
                total = forestData.NoOfStems;
                speciesValue = forestData.SpeciesNoOfStems.Clone();
                numberOfStems = forestData.SpeciesNoOfStems;
            }
            // When there is still no positive total, for example on an empty plot, the result is
            // Unknown.
            if (total <= 0)
                return SpeciesGroupCode.Unknown;

            speciesValue.Multiply(1 / total);

            // stemSum is an absolute stem count, not a share, so coniferCriteria is compared with
            // counts while 0.5 is compared with the conifer share.
            double stemSum = 0;
            foreach (SpeciesGroupCode sp in SpeciesCodeConverter.Conifers)
            {
                stemSum += numberOfStems[sp];
            }

            double conVolumeSum = 0;
            foreach (SpeciesGroupCode sp in SpeciesCodeConverter.Conifers)
            {
                conVolumeSum += speciesValue[sp];
            }

            double max = 0;
            SpeciesGroupCode dominantSpecies = SpeciesGroupCode.Unknown;

            // Example: take shares of spruce 0.3, pine 0.1 and another group 0.6, with 40 conifer
            // stems. With coniferCriteria 50 neither test holds and the other group wins; with 30
            // only conifers compete and spruce wins.
            foreach (SpeciesGroupCode sp in (stemSum >= Math.Max(1, coniferCriteria) || conVolumeSum >= 0.5 ? SpeciesCodeConverter.Conifers : SpeciesCodeConverter.All))
            {
                // The strict > keeps the first species in enumeration order on a tie, and when
                // every share is 0 the result is Unknown.
                if (speciesValue[sp] > max)
                {
                    dominantSpecies = sp;
                    max = speciesValue[sp];
                }
            }
            return dominantSpecies;
        }

        public static SpeciesGroupCode GetDominantSpeciesFromPredictionUnit(PredictionUnit pUnit, int coniferCriteria)
        {
            SpeciesCollection speciesValue = new SpeciesCollection();
            SpeciesCollection nrStems = new SpeciesCollection();
            double total = 0;
            if ((pUnit.Before.PlotType & PlotTypes.Trees) > 0)
            {
                // Only non-overstorey trees count here, each weighted by its basal area times its
                // stems.
                foreach (Tree t in pUnit.Trees.Where(t => !t.IsOverstoreyTree()))
                {
                    double basalArea = BasalAreaConverter.DiameterToBasalArea(t.Diameter) * t.Stems;
                    total += basalArea;
                    speciesValue[t.SpeciesGroup] += basalArea;
                    nrStems[t.SpeciesGroup] += t.Stems;
                }
            }
            else
            {
                foreach (Tree t in pUnit.Trees.SaplingsOnly)
                {
                    total += t.Stems;
                    speciesValue[t.SpeciesGroup] += t.Stems;
                    nrStems[t.SpeciesGroup] += t.Stems;
                }
            }
            // The fallback starts from fresh collections and includes every tree, overstorey trees
            // too, weighted by stems.
            if (total <= 0)
            {
                speciesValue = new SpeciesCollection();
                nrStems = new SpeciesCollection();
                foreach (Tree t in pUnit.Trees)
                {
                    total += t.Stems;
                    speciesValue[t.SpeciesGroup] += t.Stems;
                    nrStems[t.SpeciesGroup] += t.Stems;
                }
            }

            if (total <= 0)
                return SpeciesGroupCode.Unknown;

            speciesValue.Multiply(1 / total);

            double stemSum = 0;
            foreach (SpeciesGroupCode sp in SpeciesCodeConverter.Conifers)
            {
                stemSum += nrStems[sp];
            }

            double conVolumeSum = 0;
            foreach (SpeciesGroupCode sp in SpeciesCodeConverter.Conifers)
            {
                conVolumeSum += speciesValue[sp];
            }

            double max = 0;
            SpeciesGroupCode dominantSpecies = SpeciesGroupCode.Unknown;

            foreach (SpeciesGroupCode sp in (stemSum >= Math.Max(1, coniferCriteria) || conVolumeSum >= 0.5 ? SpeciesCodeConverter.Conifers : SpeciesCodeConverter.All))
            {
                if (speciesValue[sp] > max)
                {
                    dominantSpecies = sp;
                    max = speciesValue[sp];
                }
            }
            return dominantSpecies;
        }
    }
}
