/*
 * Estimates bilberry cover as a percentage from stand age, total basal area, the spruce and
 * deciduous shares of basal area, and the period's carbon-nitrogen ratio. Each predictor and its
 * powers are first computed from raw values. Each is then standardised by subtracting one fixed
 * constant and dividing by another. The standardised values are combined in a polynomial with
 * interaction terms. The result is exp of that polynomial divided by one plus exp of a second
 * linear term, times 100. The period's result must already contain a CarbonAndNitrogenData entry
 * before this is called.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

using Math = System.Math;


namespace Teldevex.Heureka.DomainLayer.ShrubModel
{
    public static class ShrubCoverPerJalvoTor
    {
        
        #region Bilberry percentage coefficients & models

        /// <summary>
        /// Model to predict blueberry cover percent. 
        /// </summary>
        /// <param name="treatmentUnit">Current treatment unit</param>
        /// <param name="period">Current period</param>
        /// <param name="before">Before or after treatment block in period</param>
        /// <returns>Bilberry percent in [0,100] bounds</returns>
        public static double CalculateBlueberryCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            //Retrieve the data we need either from before-block (that is before treatment), or after.
            var data = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);
            double standAge = data.StandAge;

            double totalBasalArea = data.BasalArea;
            // Zero or negative stand age or basal area returns 0. This also guards the divisions
            // by totalBasalArea below.
            if (standAge < double.Epsilon || totalBasalArea < double.Epsilon)
                return 0;

            // Spruce share as a fraction between 0 and 1 of total basal area, not a percent.
            double relativeBasalAreaSpruce = data.SpeciesBasalArea[SpeciesGroupCode.Spruce]/totalBasalArea;

            double relativeBasalAreaDecid = 0.0;
            foreach (
                SpeciesGroupCode speciesGroupCode in SpeciesCodeConverter.Deciduous)
            {
                // Adds the basal area of every species group listed as deciduous. The sum becomes
                // a fraction once it is divided by the total below.
                relativeBasalAreaDecid += data.SpeciesBasalArea[speciesGroupCode];
            }
            relativeBasalAreaDecid /= totalBasalArea;


                //Shrub percentage cover calculation.

            double BilberryCover = 0.15;
            
                // Takes the first CarbonAndNitrogenData recorded for this period's result, with an
                // unchecked cast. If that calculation has not run yet for the period, this line
                // throws.
                double X1 = ((CarbonAndNitrogenData) (treatmentUnit.GetResult(period).Treatment(typeof(CarbonAndNitrogenData))[0])).CarbonNitrogenRatio;
            // With the fixed cover of 0.15, X2 is always ln(0.25), about -1.386. After
            // standardising it becomes about (-1.386+1.591)/0.574 ≈ 0.357.
            double X2 = Math.Log(BilberryCover + 0.1);

            // The squares and cubes must be taken from raw values here, before the variables are
            // overwritten with their standardised forms below.
            double Age2 = standAge * standAge;
            double Age3 = standAge * Age2;
            double X1_2 = X1 * X1;
            double BasalArea2 = totalBasalArea * totalBasalArea;
            double BasalArea3 = totalBasalArea * BasalArea2;
            double X6 = relativeBasalAreaSpruce;
            double X6_2 = relativeBasalAreaSpruce * relativeBasalAreaSpruce;
            double X8_3 = relativeBasalAreaDecid * relativeBasalAreaDecid * relativeBasalAreaDecid;
           

            X2 = (X2 - -1.59118040037846) / 0.573627205616019;
            // Overwrites standAge with its standardised value. An age of 60 becomes
            // (60-60.257)/44.818 ≈ -0.006. Later terms named standAge use this scaled value.
            standAge = (standAge - 60.2571625819814) / 44.8181616678866;
            Age2 = (Age2 - 5638.8998964446) / 7607.33847829852;
            Age3 = (Age3 - 663043.056610286) / 1301118.34046039;
            X1 = (X1 - 30.7366128373489) / 9.2710561585746;
            X1_2 = (X1_2 - 1030.66218152896) / 614.907176723873;
            BasalArea3 = (BasalArea3 - 15888.1523583142) / 21703.2815996048;
            // totalBasalArea is replaced in the same way. BasalArea2 and BasalArea3 were already
            // taken from the raw value.
            totalBasalArea = (totalBasalArea - 19.5498581758498) / 11.7581961313594;
            BasalArea2 = (BasalArea2 - 520.404407391438) / 511.736078756466;
            X6 = (X6 - 0.339264043045476) / 0.343827390252208;
            X6_2 = (X6_2 - 0.233276558399944) / 0.320197362363332;
            X8_3 = (X8_3 - 0.11185391928749) / 0.265488481636594;

            // Hard coded cusom script values
            double custscript= -2.32555904403384 + 0.674741503440181 * X2 + 0.451102207567082 * standAge +
                  -0.601585811280051 * Age2 + 0.268741779704479 * Age3 + 0.600632923985456 * X1 + -0.502373031819969 * X1_2 +
                  0.491545684292956 * BasalArea3 + 0.626669159287899 * totalBasalArea +
                  -1.08654689415889 * BasalArea2 + 0.125529816903502 * X6 + -0.189361610350831 * X6_2 + -0.0471666534164092 * X8_3 + -0.157245757428264 * BasalArea2 * X6 + -3.7141981838725 * Age2 * X1 +
                  1.84386815134797 * standAge * X1 + 1.85447917260143 * Age3 * X1 + -0.0695985283555928 * BasalArea2 * X8_3 + -1.60330459675076 * standAge * X1_2 +
                  -0.17239420709275 * totalBasalArea * X6_2 + 0.230065357414997 * BasalArea2 * X6_2 + -1.56692835460781 * Age3 * X1_2 + 3.16728748162216 * Age2 * X1_2;

            // This second linear term uses only the standardised X2, X1 and X6, and it forms the
            // denominator below.
            var prob = -8.490775507 + -6.212212104 * X2 + -1.091080054 * X1 + -0.274105182 * X6;

            // The ratio is not clamped. When it exceeds 1 and a debugger is attached, execution
            // pauses, and the unclamped value is still returned.
            var preddom= Math.Exp(custscript) / (1 +Math.Exp(prob));
            if (preddom > 1 && Debugger.IsAttached)
                Debugger.Break();

            // Converts the fraction to a percent.
            return preddom*100;
        }


        private enum ShrubModel
        {
            BilBerry,
            Cowberry,
            Calluna
        };

        #region ShrubCoefficients

        private enum ShrubVariable
        {
            None,
            Intercept,
            BilberryPercent,
            CowberryPercent,
            CallunaPercent,
            CarbonNitrogenRatio,
            CarbonNitrogenRatio2,
            CarbonNitrogenRatio3,
            StandAge,
            StandAge2,
            StandAge3,
            BasalAreaTotal,
            BasalAreaTotal2,
            BasalAreaTotal3,
            BasalAreaPercentBroadleaf,
            BasalAreaPercentBroadleaf2,
            BasalAreaPercentBroadleaf3,
            BasalAreaPercentSpruce,
            BasalAreaPercentSpruce2,
            BasalAreaPercentSpruce3
        }

        #endregion

        #endregion



    }
}
