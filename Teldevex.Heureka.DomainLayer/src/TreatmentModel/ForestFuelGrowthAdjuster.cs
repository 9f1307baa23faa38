/*
 * Slows tree growth for a few periods after a thinning. The constructor sets a window that runs
 * from the period after the treatment to three periods later, cut off at the unit's last period.
 * For example, a thinning in period 5 with MaxPeriod 7 gives periods 6 to 7. In each period of
 * that window, AdjustGrowth keeps 95% of each valid tree's basal-area increment, rebuilds the
 * diameter and stored growth from it, and re-sorts the trees. Clone returns a shallow copy.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public class ForestFuelGrowthAdjuster : TreatmentUnit.IGrowthAdjuster, ICloneable
    {
        private readonly bool _finalFelling;
        private readonly bool _thinning;
        private readonly int _activationPeriod;
        private readonly int _endOfActivationPeriod;

        public ForestFuelGrowthAdjuster(TreatmentUnit tUnit, TreatmentType treatment, int currentPeriod)
        {
            if (TreatmentCollection.IsFinalFelling(treatment)) this._finalFelling = true;
            if (TreatmentCollection.IsThinning(treatment)) this._thinning = true;
            this._activationPeriod = currentPeriod + 1;
            this._endOfActivationPeriod = this._activationPeriod + 3;
            if (this._endOfActivationPeriod > tUnit.MaxPeriod)
            {
                this._endOfActivationPeriod = tUnit.MaxPeriod;
            }
        }

        public bool AdjustGrowth(TreatmentUnit tUnit)
        {
            bool someGrowthAdjustment = false;
            if (this._thinning)
            {
                int period = tUnit.CurrentPeriod;
                if (period >= this._activationPeriod &&
                    period <= this._endOfActivationPeriod)
                {
                    // Array slot for the previous period's values; the increment is measured from
                    // there to the tree's current basal area.
                    int growthIndex = period - 1;
                    foreach (PredictionUnit pu in tUnit.PredictionUnits)
                    {
                        foreach (Tree t in pu.Trees.Valid)
                        {
                            float basalArea = t.BasalAreaArray[growthIndex];
                            // Keeps 95% of the increment: going from 0.020 to 0.030 gives 0.020 +
                            // 0.95 × 0.010 = 0.0295.
                            float basalAreaLower = basalArea + (0.95f * (t.BasalArea - basalArea));
                            t.Diameter = (float)CommonForestModelCalculator.BasalAreaToDiameter(basalAreaLower);
                            // Growth is rewritten so it still equals the new diameter minus the
                            // previous period's diameter.
                            t.GrowthArray[growthIndex] = t.Diameter - t.DiameterArray[growthIndex];
                        }
                        // Diameters have just changed, so the trees are re-sorted before the next
                        // prediction unit.
                        pu.Trees.Sort(TreeCollection.SortType.Before, false);
                    }
                    someGrowthAdjustment = true;
                }
            }
            return someGrowthAdjustment;
        }

        public bool BeforeTreatment { get { return true; } }

        #region ICloneable Members

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
