using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// This class is providing static methods for manipulating treatmentUnits/treatmentUnits/PredictionUnits/trees
    /// </summary>
    public static class UnitOrganizer
    {
        /// <summary>
        /// Check if the provided treeUnits contains both plot types. If so, split the treatment units
        /// NOTE: Check that this method works regarding area factor and impediment for the created treatment units before using it 
        /// </summary>
        /// <returns>empty collection if only one plot type present</returns>
        [Obsolete("Check that this method works regarding area factor and impediment for the created treatment units before using it")]
        public static TreatmentUnitCollection SplitTreatmentUnits(TreatmentUnit tUnit)
        {
            // Counts prediction units by plot type; units of any other type are counted as neither
            // and later dropped.
            bool treesPresent = false;
            bool saplingsPresent = false;

            int treesOnly = 0;
            int saplingsOnly = 0;
            int neither = 0;

            foreach (PredictionUnit p in tUnit.PredictionUnits)
            {
                switch (p.Before.PlotType)
                {
                    case PlotTypes.Trees:
                        treesPresent = true;
                        treesOnly++;
                        break;
                    case PlotTypes.Saplings:
                        saplingsPresent = true;
                        saplingsOnly++;
                        break;
                    default:
                        neither++;
                        break;
                }
            }
            TreatmentUnitCollection splitedUnits = new TreatmentUnitCollection();

            if (saplingsPresent && treesPresent)
            {
                // Held as double so the area ratios below are not truncated by integer division.
                double numberOfPredictionUntis = tUnit.PredictionUnits.Count;

                // Each new area is the share of its plot type scaled down by the share of dropped
                // units, e.g. area 100, 10 units with 4 saplings, 4 trees and 2 neither gives 100
                // * 4/10 * 0.8 = 32 for each.
                double areaSaplingsOnly = tUnit.Area * saplingsOnly / numberOfPredictionUntis * (1-(neither / numberOfPredictionUntis));
                double areaNoPlotOnly = tUnit.Area * treesOnly / numberOfPredictionUntis * (1-(neither / numberOfPredictionUntis));

                TreatmentUnit t1 = new TreatmentUnit(tUnit.MaxPeriod, areaSaplingsOnly, tUnit.Description + "_1");
                TreatmentUnit t2 = new TreatmentUnit(tUnit.MaxPeriod, areaNoPlotOnly, tUnit.Description + "_2");

                foreach (PredictionUnit predictionUnit in tUnit.PredictionUnits)
                {
                    switch (predictionUnit.Before.PlotType)
                    {
                        case PlotTypes.Trees:
                            // Each unit is cloned against its new owner so the source treatment
                            // unit keeps its own prediction units.
                            t2.PredictionUnits.Add(predictionUnit.Clone(t2));
                            break;
                        case PlotTypes.Saplings:
                            t1.PredictionUnits.Add(predictionUnit.Clone(t1));
                            break;
                        default: break;
                    }
                }

                // Weights are reassigned because each new unit now holds only part of the original
                // prediction units.
                t2.ReassignWeights();
                t1.ReassignWeights();

                splitedUnits.Add(t1);
                splitedUnits.Add(t2);
            }

            return splitedUnits;
        }
        
        /// <summary>
        /// Takes a proportion of prediction units as a random sample to use to increase performance if the number of predictionunits are many
        /// </summary>
        /// <param name="t"></param>
        /// <param name="proportion"></param>
        /// <param name="max">Maximum number of pu in key. Minimum 1. </param>
        public static void SelectPredictionUnitsByRandom(TreatmentUnit t, double proportion, int max)
        {
        	// Target count is the proportion of the current count, truncated, then clamped between
        	// 1 and max, e.g. 25 units at 0.1 with max 10 keeps 2.
        	int max_select=HMath.MinMax(1, (int)(t.PredictionUnits.Count * proportion), max);

            // A new unseeded Random per call, so the selection differs between runs.
            System.Random r = new Random();
            // Removal works on the treatment unit's own collection, so discarded prediction units
            // are lost from it.
            PredictionUnitCollection myC = t.PredictionUnits;
            while (myC.Count>max_select)
            {
                //Random choice
                int index=r.Next(myC.Count);
                myC.RemoveAt(index);            	
            }
            // Remaining units must have their weights renormalised after the removals.
            t.ReassignWeights();
        }
        /// <summary>
        /// Takes a proportion of prediction units from a collection of Treatment Units
        /// </summary>
        /// <param name="tCol"></param>
        /// <param name="proportion"></param>
        /// <param name="max">Maximum number of pu in key. Minimum 1. If proportion is too small</param>
        public static void SelectPredictionUnitsByRandom(IList<TreatmentUnit> tCol, double proportion, int max)
        {
            foreach (TreatmentUnit treatmentUnit in tCol)
            {
                SelectPredictionUnitsByRandom(treatmentUnit, proportion, max);
            }
            
        }


    }
}
