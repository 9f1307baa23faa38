using System;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// The normal storage is the cumulative production up to stand age R (Relative age) by the generalized ATSE growth model 
    /// corrected for earlier cumulative thinning proportion (c). 
    /// S(T, R, site er, species) = A(site er, species) * (1 - exp(-B(site er, species)*R))^C(site er, species) * 
    /// mean annual increment max (sitte er, species)*(1-c*exp(T))
    /// The exponentiated variable (c) is the thinning proportion of the normal production that will be taken out during the planned thinning of the stand.
    /// The actual cumulative thinning proportion (C) thus becomes this fraction of the total normal production
    /// C = c * S(T, R, site er, species)
    /// where R is a function of height at breast height age: R = 0.1 * Tb13.
    /// </summary>
    public class NormalProduction
    {
        #region Variables

        private double[] _accThinningPercentage;
        private SimulationControlTable _configuration;

        #endregion

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="configuration"></param>
        public NormalProduction(SimulationControlTable configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException();
            }

            _configuration = configuration;
            _accThinningPercentage = configuration.ThinningDistribution.ThinningDistribution;
        }

        /// <summary>
        /// Calculates the normal storage for a specific age for a stand
        /// </summary>
        /// <param name="tClass"></param>
        /// <returns></returns>
        public double GetNormalStorage(TreatmentClass tClass)
        {

            // A treatment class whose unit has no prediction units has no standing volume, so 0 is
            // returned before any model terms are evaluated.
            if (tClass.TreatmentUnit.PredictionUnits.Count == 0)
            {
                return 0.0;
            }
            double relativeAge = tClass.RelativeAge;
            const double DATASCALER = 0.01;

            double siteFertility = tClass.SiteFertility;
            // The exponent is negative, so with Beta above 1 the term tends to 1 as relative age
            // grows, and at relative age 0 it is 0, giving zero storage.
            double xFunction = 1 - Math.Pow(_configuration.ReferenceProduction.Beta, -relativeAge);
            xFunction = Math.Pow(xFunction, _configuration.ReferenceProduction.Gamma);
            // DATASCALER turns Alfa from a percentage into a fraction. The storage is reduced by
            // the accumulated thinning share at this relative age times the class's thinning
            // proportion of total production.
            return _configuration.ReferenceProduction.Alfa * xFunction * DATASCALER * tClass.AgeMaxMAI * siteFertility * (1 - tClass.ThinningProportionOfTotalProduction * getAccThinningProportion(relativeAge));
        }
        
        public double GetThinningProportion(double siteFertility)
        {
            // Thinning proportion = Alfa + Beta * siteFertility^Gamma. For example, Alfa 0.1, Beta
            // 0.2, Gamma 1 and fertility 1.5 give 0.4.
            return _configuration.ThinningVolumeProportionFunction.Alfa + 
                _configuration.ThinningVolumeProportionFunction.Beta * Math.Pow(siteFertility, _configuration.ThinningVolumeProportionFunction.Gamma);
        }

        /// <summary>
        /// When a thinning will be made the normal production will be decreased by the percentage the thinning will take.
        /// </summary>
        /// <param name="tClass">TreatmentClass</param>
        /// <param name="periodLength">Period length for each period</param>
        /// <returns>Returns the cumulative thinning proportion for the same period</returns>
        public double GetThinningVolumeNormalProduction(TreatmentClass tClass, System.Collections.Generic.List<double> periodLength)
        {
            // Once a stand has reached the relative age of maximum mean annual increment, it is
            // not credited with further thinning volume.
            if (tClass.RelativeAge >= 1.0)
            {
                return 0.0;
            }
            // This is the relative age at the end of the current period, so the difference of the
            // two accumulated shares is the thinning share falling inside this period.
            var relativeAge1 = (tClass.TreatmentUnit.Before.MeanAgeTotalExclOverstorey + periodLength[tClass.CurrentPeriod]) / tClass.AgeMaxMAI;
            var accThinningProportion = getThinningProportionCurrentPeriod(tClass.RelativeAge, relativeAge1);
            // Site fertility is scaled by 0.75 here.
            var thinningOffSet = (1-0.25) *tClass.SiteFertility;
            return tClass.ThinningProportionOfTotalProduction * tClass.AgeMaxMAI * accThinningProportion * thinningOffSet; 
        }

        public void InitNormalProduction(TreatmentClassCollection aTCCollection, int currentPeriod, double periodLength)
        {
            // In period 0 there is no previous period to difference against, so period 1 minus
            // period 0 is used and stored under period 0.
            int proposedPeriod = currentPeriod == 0 ? 1 : currentPeriod;
            foreach (TreatmentClass aTC in aTCCollection)
            {
                 var normStor = aTC.SRCollection[proposedPeriod].NormStorage;
                 var prevNormStor = aTC.SRCollection[proposedPeriod - 1].NormStorage; //For check
                 // Yearly production is the storage gain over the period divided by its length.
                 // For example, storages 120 and 100 over a 5-year period give 4 per year.
                 aTC.SRCollection[currentPeriod].NormalProduction = (normStor - prevNormStor) / periodLength;
            }
        }

        #region private help functions

        private double getAccThinningProportion(double relativeAge)
        {
            return getInterpolated(relativeAge, _accThinningPercentage);
        }

        private double getThinningProportionCurrentPeriod(double relativeAge1, double relativeAge2)
        {
            var val1 = getAccThinningProportion(relativeAge1); 
            var val2 = getAccThinningProportion(relativeAge2); 
            return val2 - val1;
        }

        private static int getAgeClass(double relativeAge, double? classWidth, int? nbClasses)
        {
            // Age class width, default 10
            double width = classWidth == null ? 10.0 : classWidth.Value;
            width = width > 0 ? width : 10.0;
            // Number of age classes, => default 10;
            int number = (nbClasses == null) ? 10 : nbClasses.Value;
            number = (number > 0) ? number : 10;
            // relative Age [0.0, ...]
            int ageClass = (int)Math.Truncate(width * relativeAge - double.Epsilon);
            // The class is clamped into 0..number-1, so ages past the last class use the last
            // class.
            return HMath.MinMax(0, ageClass, number - 1);
        }

        private static double getInterpolated(double x, double[] y)
        {
            double width = 10.0;
            // Zero or negative ages return the first table value without interpolating.
            if (x < double.Epsilon)
            {
                return y[0];
            }
            double stepRelAge = 0.1;
            int idxLow = getAgeClass(x, width, y.Length);
            int idxUpp = idxLow + 1;
            // At the last table entry there is no upper neighbour, so the value is held constant
            // beyond it.
            if (idxUpp > y.Length - 1)
            {
                return y[idxLow];
            }
            double yLow = y[idxLow];
            double yUpp = y[idxUpp] - y[idxLow];
            double agLow = idxLow * stepRelAge;
            // The table is sampled every 0.1 of relative age. For example, y = [0, 0.2, 0.5] at x
            // = 0.15 gives 0.2 + (0.3 / 0.1) * 0.05 = 0.35.
            return yLow + (yUpp / stepRelAge * (x - agLow));
        }

        #endregion
    }
}
