using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// Result of cutting a stem into logs: volume shares and prices per quality, value per m3fub
    /// and stem proportions, or a blend of two such results.
    /// </summary>
    public class BuckingResult
    {
        /// <summary>
        /// Proportion of total volume per quality (0 is pulpwood, 3 is butt grade ordinary sawlog with a top)
        /// </summary>
        public double[] PropVolumePerQuality { get; set; }
        /// <summary>
        /// Timber price per quality
        /// </summary>
        public double[] TimberPrice { get; set; }
        /// <summary>
        /// The value of merchantable stem (only quality 0 to 3) per m3fub)
        /// </summary>
        public double ValuePerM3Fub { get; set; }
        /// <summary>
        /// Total volume fub (sum of the volume per quality)
        /// </summary>
        public double VolFub { get; set; }
        /// <summary>
        /// Volume fub where top diameter is at least 5 cm
        /// </summary>
        public double VolFub5cm { get; set; }
        /// <summary>
        /// Volume k0 when calculating top proportion
        /// </summary>
        public double VolSkUb { get; set; }

        /// <summary>
        /// The proportion of volume that is towards the top of the stem (Beskrivning PÅI 4.3.11)
        /// </summary>
        public double TopProportion { get; set; }

        /// <summary>
        /// High stump (defect) PÅI 2.1.4 rot
        /// </summary>
        public double PropVolumeHighStump { get; set; }

        /// <summary>
        /// Value loss due to high stump (rot)
        /// </summary>
        public double PropValueHighStump { get; set; }

        /// <summary>
        /// Relative value of last cut, lenght of last cross-cut section in relation to full length of a stem with the same top diameter
        /// </summary>
        public double RelativeLengthLastCut { get; set; }

        /// <summary>
        /// PÅI 2.1.3
        /// </summary>
        public double DeadWoodProportion { get; set; }

        public double MerchVolumeProportion { get; set; }

        public IList<CrossCutSection> Sections { get; set; }

        internal BuckingResult(double value, double pTop, double pDeadWood, double pVolumeHighStump, double pValueHighStump, double lastCut, double[] volumePerQuality,
                double[] timberPrice, double volFub5cm, double volSkUb, IList<CrossCutSection> sections=null)
        {
            TopProportion = pTop;
            RelativeLengthLastCut = lastCut;

            VolFub5cm = volFub5cm;
            VolSkUb = volSkUb;
            //FubTop5CM = sum of volume of fub reduced from the base of the stem until the top gets below 5 and volume
            //is 0 for the top cross-section.
            // if "stump" defect use FubTop5CM * (1 - pStump) instead (see documentation)
            VolFub = volumePerQuality.Sum();
            DeadWoodProportion = pDeadWood;
            PropVolumeHighStump = pVolumeHighStump;
            PropValueHighStump = pValueHighStump;
            // Zero or negative volSkUb gives 0 here instead of dividing by it.
            MerchVolumeProportion = volSkUb>0?VolFub5cm/volSkUb:0;

            // Arrays are sized by the quality count, not by the input length, so inputs longer
            // than QualityTypeCount would overflow them.
            PropVolumePerQuality = new double[CrossCutter.QualityTypeCount];
            TimberPrice = new double[CrossCutter.QualityTypeCount];
            if (VolFub5cm > 0)
            {
                for (int i = 0; i<volumePerQuality.Length; i++)
                {
                    // Shares are divided by volFub5cm, not VolFub, so they sum to 1 only when the
                    // two volumes agree; for example 2 and 3 m3 over 5 m3 gives 0.4 and 0.6.
                    PropVolumePerQuality[i] = volumePerQuality[i] / volFub5cm;
                    TimberPrice[i] = timberPrice[i];
                }
            }
            else
            {
                // With no merchantable volume to 5 cm, all volume is put in quality 4, and prices
                // stay 0.
                PropVolumePerQuality[4] = 1;
            }


            // A stem with no volume to 5 cm is valued at 0 per m3fub rather than dividing by zero.
            ValuePerM3Fub = VolFub5cm > 0 ? value / VolFub5cm : 0;
            if (sections != null)
            {
                Sections = sections;
            }
        }

        /// <summary>
        /// Constructor to use when there are no more logs or timber value on a log.
        /// </summary>
        /// <param name="volFub5Cm">Volume over bark until 5 cm</param>
        /// <param name="volSkUb">Volume over bark</param>
        /// <param name="pTop">Proportion of value corresponding to quality 3 in this case (top)</param>
        /// <param name="sections">List of corss-cut sections so that there is information about the top-cut</param>
        internal BuckingResult(double volFub5Cm, double volSkUb, double pTop,  IList<CrossCutSection> sections = null)
        {
            // Quality shares, prices and value are left at 0 here, since the stem gives no timber
            // value.
            TopProportion = pTop;
            //FubTop5CM = sum of volume of fub reduced from the base of the stem until the top gets below 5 and volume
            //is 0 for the top cross-section.
            // if "stump" defect use FubTop5CM * (1 - pStump) instead (see documentation PÅI)
            MerchVolumeProportion = volSkUb>0 ? volFub5Cm / volSkUb : 0;
            VolFub5cm = volFub5Cm;
            VolSkUb = volSkUb;
            PropVolumePerQuality = new double[CrossCutter.QualityTypeCount];
            TimberPrice = new double[CrossCutter.QualityTypeCount];
            if (sections != null)
            {
                Sections = sections;
            }
        }

        internal BuckingResult()
        {
        }

        #region Constructors

        /// <summary>
        /// The blend factor is year over nbYearsValue2, capped at 1; for example year 3 of 5 gives
        /// 0.6, and year 7 of 5 gives 1. nbYearsValue2 must not be 0.
        /// </summary>
        public BuckingResult(BuckingResult value1, BuckingResult value2, double year, double nbYearsValue2)
            : this(value1, value2, Math.Min(year, nbYearsValue2) / nbYearsValue2)
        {
        }

        public BuckingResult(BuckingResult value1, BuckingResult value2, double xDiff)
        {

            ValuePerM3Fub = HMath.InterpolateLinear(value1.ValuePerM3Fub, value2.ValuePerM3Fub, xDiff, true);
            PropVolumePerQuality = new double[CrossCutter.QualityTypeCount];
            TimberPrice = new double[CrossCutter.QualityTypeCount];
            // Every quality, pulpwood included, gets a blended share; prices are kept for qualities 0 to 3.
            for (int i = 0; i < CrossCutter.QualityTypeCount; i++)
            {
                PropVolumePerQuality[i] = HMath.InterpolateLinear(value1.PropVolumePerQuality[i], value2.PropVolumePerQuality[i], xDiff, true);
                //Use maximum timber price during thinning period
                if(i<4)
                    TimberPrice[i] = Math.Max(value1.TimberPrice[i], value2.TimberPrice[i]);

            }
            TopProportion = HMath.InterpolateLinear(value1.TopProportion, value2.TopProportion, xDiff, true);
            DeadWoodProportion = HMath.InterpolateLinear(value1.DeadWoodProportion, value2.DeadWoodProportion, xDiff, true);
            RelativeLengthLastCut = HMath.InterpolateLinear(value1.RelativeLengthLastCut, value2.RelativeLengthLastCut, xDiff, true);
            PropVolumeHighStump = HMath.InterpolateLinear(value1.PropVolumeHighStump, value2.PropVolumeHighStump, xDiff, true);
            PropValueHighStump = HMath.InterpolateLinear(value1.PropValueHighStump, value2.PropValueHighStump, xDiff, true);
            MerchVolumeProportion = HMath.InterpolateLinear(value1.MerchVolumeProportion, value2.MerchVolumeProportion, xDiff, true);
            VolFub5cm = HMath.InterpolateLinear(value1.VolFub5cm, value2.VolFub5cm, xDiff, true);
            VolSkUb = HMath.InterpolateLinear(value1.VolSkUb, value2.VolSkUb, xDiff, true);
        }
        #endregion
    }
}
