using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Computes a multiplicative growth boost from recent thinnings. The result is exp of a linear
    /// model on the log scale, floored so it never drops below 1.
    /// </summary>
    public class ThinningEffectElfving
    {
        double _thinningEffect;
        PredictionUnit _pUnit;
        
        #region public methods

        /// <summary>
        /// constructor
        /// </summary>
        public ThinningEffectElfving()
        {
            _pUnit = null;
        }

        /// <summary>
        /// constructor - thinning effects are calculated for the predictionUnit if the doCalculation flag is true
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="doCalculation"></param>
        public ThinningEffectElfving(PredictionUnit pUnit, bool doCalculation = false)
        {
            _pUnit = pUnit;
            if (doCalculation)
                CalculateThinningEffect();
        }

        /// <summary>
        /// The calculated thinning effect, at least 1
        /// </summary>
        public double ThinningEffect { get { return _thinningEffect; } }

        public void CalculateThinningEffect()
        {
            if (_pUnit == null)
            {
                throw new NullReferenceException("Prediction Unit null in ThinningEffectElfving");
            }
            CalculateThinningEffect(_pUnit, true);
        }

        public void CalculateThinningEffect(PredictionUnit pUnit, bool ignoreThinningForm = true)
        {
            // fetch the last thinning period
            int lastThinningPeriod = getNumberOfPeriodsSinceThinning(pUnit, pUnit.TreatmentUnit.CurrentPeriod);
            // -1 means no thinning was found in the search window. The effect is then neutral (log
            // 0, factor 1).
            if (lastThinningPeriod == -1)
            {
                _thinningEffect = 1.0; return;
            }
            // the last thinning period
            lastThinningPeriod = pUnit.TreatmentUnit.CurrentPeriod - lastThinningPeriod;
            // the intensity of that thinning
            double thinningIntensity = ThinningDescriptionPredictionUnit.GetThinningIntensity(pUnit, lastThinningPeriod);
            // thinning effects of thinnings before the last thinning
            double remainingEffectOfPreviousThinnings = getRemainingEffectOfPreviousThinnings(pUnit, lastThinningPeriod);
            // years since the last thinning
            double numberOfYearsSinceThinning = getNumberOfYearsSinceThinning(pUnit, lastThinningPeriod);
            
            double logRawThinningEffect = 0.0;
            // check if the predictionUnit is dominated by spruce
            if (pUnit.Trees.After.SpeciesBasalArea[SpeciesGroupCode.Spruce] / pUnit.Trees.After.BasalArea >= 0.5)
            {
                logRawThinningEffect = calculateThinningEffectSpruce(thinningIntensity, remainingEffectOfPreviousThinnings, numberOfYearsSinceThinning);
            }
            else
            {
                double hasLastThinningHappenedWithinFiveYears = numberOfYearsSinceThinning < 4 ? 1.0 : 0.0;
                double thinnedFromAboveIndicator = ignoreThinningForm ? 0.0 : getThinnedFromAboveIndicator(pUnit, lastThinningPeriod) * thinningIntensity;
                logRawThinningEffect = calculateThinningEffectPine(thinningIntensity, remainingEffectOfPreviousThinnings,
                                                                      numberOfYearsSinceThinning, 
                                                                      hasLastThinningHappenedWithinFiveYears, 
                                                                      thinnedFromAboveIndicator);
            }
            // The log effect is clamped at 0, so exp gives at least 1. For example, the spruce
            // model with intensity 0.3, no earlier thinnings and 7.5 years gives 0.0589 + 0.2543 -
            // 0.0749 = 0.2383, which is a factor of about 1.269. A negative sum gives exactly 1.
            logRawThinningEffect = Math.Max(0, logRawThinningEffect);
            _thinningEffect = Math.Exp(logRawThinningEffect);
        }
        #endregion

        #region calculation thinning effect
        /// <summary>
        /// Pine log effect. gd is intensity, gdr the remaining earlier effect, teg years since
        /// thinning, nyg the recent-thinning indicator, and hoggd the from-above indicator times
        /// intensity. The gd*teg term makes the boost fade with time.
        /// </summary>
        double calculateThinningEffectPine(double gd, double gdr, double teg, double nyg, double hoggd)
        {
            double[] b = { 0.0585, 0.4617, 0.2843, -0.01832, -0.0943, 0.1172 };
            double gdteg = gd * teg;
            return b[0] + b[1] * gd + b[2] * gdr + b[3] * gdteg + b[4] * nyg + b[5] * hoggd;
        }
       
        /// <summary>
        /// Spruce log effect, the same as pine without the recency and thinning-form terms.
        /// </summary>
        double calculateThinningEffectSpruce(double gd, double gdr, double teg)
        {
            double[] b = { 0.0589, 0.8478, 0.4821, -0.0333 };
            double gdteg = gd * teg;
            return b[0] + b[1] * gd + b[2] * gdr + b[3] * gdteg;
        }
        #endregion

        #region get methods

        /// <summary>
        /// The look-back window is 6 periods when searching from the current period. It shrinks by
        /// one for each period the start lies back, never below 1. The regeneration and cleaning
        /// types are passed as a separate type set to the search.
        /// </summary>
        static int getNumberOfPeriodsSinceThinning(PredictionUnit pUnit, int startPeriod)
        {
            // we are looking at the last thinning
            // => set the last thinning ambition to 6 years and allow period to be from the start period and forward
            int lastThinningAmbition = Math.Max(1, 6 + startPeriod - pUnit.TreatmentUnit.CurrentPeriod);

            return pUnit.PreviousTreatments.Find(startPeriod,
                                                    TreatmentType.Thinning | TreatmentType.Selection,
                                                     lastThinningAmbition,
                                                     TreatmentType.NaturalRegeneration | TreatmentType.Planting | TreatmentType.Sowing | TreatmentType.Cleaning | TreatmentType.ExtensiveRegeneration,
                                                     false);
        }

        double getNumberOfYearsSinceThinning(PredictionUnit pUnit, int thinningPeriod)
        {
            // Adds 2.5 to the raw year count between the two periods.
            return pUnit.TreatmentUnit.Treatments.GetYearsSince(pUnit.CurrentPeriod, thinningPeriod) + 2.5;
        }

        /// <summary>
        /// Recursively sums the decayed intensity of each earlier thinning. Each one loses 0.0333
        /// of its intensity per year; for example, intensity 0.2 after 12.5 years leaves 0.2 *
        /// 0.584 = 0.117. The recursion stops past 30 years, at period 0, or when no earlier
        /// thinning is found.
        /// </summary>
        double getRemainingEffectOfPreviousThinnings(PredictionUnit pUnit, int lastThinningPeriod)
        {
            // if more than thirty years have passed the thinning is omitted
            if (getNumberOfYearsSinceThinning(pUnit, lastThinningPeriod) > 30)
            {
                return 0.0;
            }
            int penultiThinningPeriod = lastThinningPeriod - 1;
            if (penultiThinningPeriod < 0)
            {
                return 0.0;
            }
            // this problem is layered and since we need to know the intensity of penultiThinning and that is much better described at / by his subspecies we need to go down one. 
            // we need to get the number of years since penulti thinning

            int nYearsPenultiThinningPeriod = getNumberOfPeriodsSinceThinning(pUnit, penultiThinningPeriod);
            if (nYearsPenultiThinningPeriod == -1) { return 0.0; }
            // Converts the returned period offset into the absolute period of the earlier
            // thinning.
            penultiThinningPeriod = penultiThinningPeriod - nYearsPenultiThinningPeriod;

            double penultiThinningIntensity = ThinningDescriptionPredictionUnit.GetThinningIntensity(pUnit, penultiThinningPeriod);
            double numberOfYearsSinceThinning = getNumberOfYearsSinceThinning(pUnit, penultiThinningPeriod);
            return penultiThinningIntensity * (1.0 - 0.0333 * numberOfYearsSinceThinning) +
                    getRemainingEffectOfPreviousThinnings(pUnit, penultiThinningPeriod);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        double getThinnedFromAboveIndicator(PredictionUnit pUnit, int period)
        {
            double rv = 0.0;
            // Maps thinning form 1.0 to 0 and 1.1 to 1 linearly, then clamps to [0, 1].
            rv = (ThinningDescriptionPredictionUnit.GetThinningForm(pUnit, period) - 1.0) / (1.1 - 1.0);
            return HMath.MinMax(0.0, rv, 1.0);
        }
        #endregion
    }
}
