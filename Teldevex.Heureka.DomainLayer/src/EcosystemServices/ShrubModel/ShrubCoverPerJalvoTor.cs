/*
 * Estimates a percentage cover for each of three shrub types in a treatment unit at a given
 * period, using the stand state either before or after that period's treatment. Each method reads
 * the unit's external cover and carbon-nitrogen ratio and returns null if either is missing. It
 * takes the starting cover from the external data in early years, or from the RecreationData
 * result stored ten years earlier. It then derives stand age, basal area and the spruce and
 * deciduous shares of basal area, clamps these inputs, and evaluates 100·exp(lower)/(1+exp(upper))
 * over two sums of centred and scaled terms. The three methods share no state, but past year ten
 * each relies on an earlier period already holding a RecreationData result.
 */
using System;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.EcosystemServices.ShrubModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.EcosystemServices.ShrubModel
{
    public static class ShrubCoverPerJalvoTor
    {
        /// <summary>
        /// Returns null instead of a cover when the unit has no external data or lacks bilberry
        /// cover or the carbon-nitrogen ratio; otherwise returns the modelled cover bounded to
        /// 0..50.
        /// </summary>
        public static double? CalculateBlueberryCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            if (treatmentUnit.TreatmentUnitExternalData == null)
            {
                return null;
            }
            var tuBilberryCover = treatmentUnit.TreatmentUnitExternalData.BilberryCover;
            var tuCarbonNitrogenRatio = treatmentUnit.TreatmentUnitExternalData.CarbonNitrogenRatio;
            if (tuBilberryCover == null || tuCarbonNitrogenRatio == null)
            {
                return null;
            }
            // The before flag picks the stand state from before or after the period's treatment,
            // and it drives every stand-based input below.
            var forestData = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);

            //Cover of blueberry %

            //year a
            var year = treatmentUnit.GetYear(period);
            //year a-10
            var tenYearsAgo = year - 10;
            // Up to year 10 the starting cover stays the external value; later it is replaced by
            // the value from the period ten years back, so each prediction builds on an earlier
            // one.
            if (year <= 10)
            {
                tuBilberryCover = treatmentUnit.TreatmentUnitExternalData.BilberryCover;
            }
            else
            {
                var tenYearsAgoPeriod = treatmentUnit.GetPeriodForYear(tenYearsAgo, false);

                // The stored cover is divided by 100 to put it on the same fraction scale as the
                // external value, which the 0.907 cap below treats as a fraction; the cast and the
                // [0] index need a RecreationData entry to exist for that period.
                tuBilberryCover = ((RecreationData)treatmentUnit.GetResult(tenYearsAgoPeriod).Treatment(typeof(RecreationData))[0]).BilBerryCover / 100;
            }
            //1. Stand age (in years)
            var meanAgeTotal = forestData.MeanAgeTotal;
            //2. Basal area of the stand (m2 ha-1)
            var basalArea = forestData.BasalArea;
            double prcSpruce = 0;
            double prcDec = 0;

            // With zero basal area both shares stay 0 and no division by zero occurs.
            if (basalArea > double.Epsilon)
            {
                //prcSpruce
                prcSpruce = forestData.SpeciesBasalArea[SpeciesGroupCode.Spruce] / basalArea;

                //PrcDec
                foreach (var species in SpeciesCodeConverter.Deciduous)
                {
                    // The deciduous share sums the basal area of every code in
                    // SpeciesCodeConverter.Deciduous before one division by the total.
                    prcDec += forestData.SpeciesBasalArea[species];
                }
                prcDec /= basalArea;
            }

            //limit the input to the range of the model
            if (tuBilberryCover > 0.907)
            {
                // Only the cover's upper end is capped; the carbon-nitrogen ratio is held within
                // 10..60 and age is capped at 250, while basal area is not limited.
                tuBilberryCover = 0.907;
            }
            if (tuCarbonNitrogenRatio > 60)
            {
                tuCarbonNitrogenRatio = 60;
            }
            if (tuCarbonNitrogenRatio < 10)
            {
                tuCarbonNitrogenRatio = 10;
            }
            if (meanAgeTotal > 250)
            {
                meanAgeTotal = 250;
            }

            // Adding 0.1 keeps the log finite at zero cover: cover 0 gives ln 0.1 ≈ -2.303, which
            // standardises to about -1.240.
            var coverBlueberryLn = Math.Log(tuBilberryCover.Value + 0.1);
            // Every bracket centres and scales one input with a fixed pair of constants; each pair
            // for age, carbon-nitrogen ratio, basal area and the two shares is the same across all
            // three methods, while the log-cover pair differs per shrub. The later products are
            // interaction terms.
            var lowerNat = -2.34642195473354
                                + 0.675754538457456 * ((coverBlueberryLn + 1.59118040037846) / 0.573627205616019)
                                + 0.761081514501667 * ((meanAgeTotal - 60.2571625819814) / 44.8181616678866)
                                + -1.23276445410805 * ((Math.Pow(meanAgeTotal, 2) - 5638.8998964446) / 7607.33847829852)
                                + 0.585683265905084 * ((Math.Pow(meanAgeTotal, 3) - 663043.056610286) / 1301118.34046039)
                                + 0.647764282438086 * ((tuCarbonNitrogenRatio.Value - 30.7366128373489) / 9.2710561585746)
                                + -0.547482406909505 * ((Math.Pow(tuCarbonNitrogenRatio.Value, 2) - 1030.66218152896) / 614.907176723873)
                                + 0.444881376395596 * ((Math.Pow(basalArea, 3) - 15888.1523583142) / 21703.2815996048)
                                + 0.550526708042728 * ((basalArea - 19.5498581758498) / 11.7581961313594)
                                + -0.980070943884832 * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466)
                                + 0.12371269906091 * ((prcSpruce - 0.339264043045476) / 0.343827390252208)
                                + -0.193541338124575 * ((Math.Pow(prcSpruce, 2) - 0.233276558399944) / 0.320197362363332)
                                + -0.051747092967414 * ((Math.Pow(prcDec, 3) - 0.11185391928749) / 0.265488481636594)
                                + -0.142367081993613 * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466) * ((prcSpruce - 0.339264043045476) / 0.343827390252208)
                                + -0.0749334697757881 * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466) * ((Math.Pow(prcDec, 3) - 0.11185391928749) / 0.265488481636594)
                                + -0.18079026951051 * ((basalArea - 19.5498581758498) / 11.7581961313594) * ((Math.Pow(prcSpruce, 2) - 0.233276558399944) / 0.320197362363332)
                                + 0.225215212727221 * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466) * ((Math.Pow(prcSpruce, 2) - 0.233276558399944) / 0.320197362363332);
            // If every bracket were zero, exp(-2.3464) ≈ 0.0957 here and exp(-8.4195) ≈ 0.00022
            // below, giving a cover of about 9.57 percent.
            var lowerNatExpBlueberry = Math.Exp(lowerNat);

            // The strong negative log-cover weight means the denominator matters mostly at low
            // starting cover: at cover 0 this sum is about -8.42 + 7.66 = -0.76 with other
            // brackets zero, so the result is divided by about 1.47; at the 0.907 cap the sum
            // falls near -25.6 and the denominator is practically 1.
            var upperNat = -8.41951041753544
                              + -6.17791528954994 * ((coverBlueberryLn + 1.59118040037846) / 0.573627205616019)
                              + -1.08763148584473 * ((tuCarbonNitrogenRatio.Value - 30.7366128373489) / 9.2710561585746)
                              + -0.271497289571307 * ((prcSpruce - 0.339264043045476) / 0.343827390252208);
            var upperNatExpBlueberry = Math.Exp(upperNat);
            // The ratio of exponentials is always positive, and the factor 100 turns it into a
            // percentage.
            var blueberry = 100 * lowerNatExpBlueberry / (1d + upperNatExpBlueberry);
            // HMath.MinMax is given the bounds 0 and 50, the range allowed for this shrub's
            // result.
            return HMath.MinMax(0, blueberry, 50);

        }
        /// <summary>
        /// Follows the same steps as CalculateBlueberryCover with cowberry cover, returning null on
        /// missing inputs and otherwise a value bounded to 0..30.
        /// </summary>
        public static double? CalculateCowberryCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            if (treatmentUnit.TreatmentUnitExternalData == null)
            {
                return null;
            }
            var tuCowberryCover = treatmentUnit.TreatmentUnitExternalData.CowberryCover;
            var tuCarbonNitrogenRatio = treatmentUnit.TreatmentUnitExternalData.CarbonNitrogenRatio;
            if (tuCowberryCover == null || tuCarbonNitrogenRatio == null)
            {
                return null;
            }
            var forestData = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);


            //year a
            var year = treatmentUnit.GetYear(period);
            //year a-10
            var tenYearsAgo = year - 10;
            // As for blueberry, the external cover is used up to year 10 and the stored cover from
            // ten years back after that.
            if (year <= 10)
            {
                tuCowberryCover = treatmentUnit.TreatmentUnitExternalData.CowberryCover;
            }
            else
            {
                var tenYearsAgoPeriod = treatmentUnit.GetPeriodForYear(tenYearsAgo, false);

                // The cast and [0] index require a RecreationData entry at that earlier period,
                // and the division by 100 returns the stored cover to a fraction.
                tuCowberryCover = ((RecreationData)treatmentUnit.GetResult(tenYearsAgoPeriod).Treatment(typeof(RecreationData))[0]).CowberryCover / 100;
            }
            //1. Stand age (in years)
            var meanAgeTotal = forestData.MeanAgeTotal;
            //2. Basal area of the stand (m2 ha-1)
            var basalArea = forestData.BasalArea;
            double prcSpruce = 0;
            double prcDec = 0;
            // A zero basal area leaves both shares at 0 instead of dividing by zero.
            if (basalArea > double.Epsilon)
            {
                //prcSpruce
                prcSpruce = forestData.SpeciesBasalArea[SpeciesGroupCode.Spruce] / basalArea;
                //prcDec
                foreach (var species in SpeciesCodeConverter.Deciduous)
                {
                    prcDec += forestData.SpeciesBasalArea[species];
                }
                prcDec /= basalArea;
            }

            //limit the input to the range of the model
            if (tuCowberryCover > 0.767)
            {
                // The cowberry cover cap is 0.767; the ratio and age limits match the other two
                // methods.
                tuCowberryCover = 0.767;
            }
            if (tuCarbonNitrogenRatio > 60)
            {
                tuCarbonNitrogenRatio = 60;
            }
            if (tuCarbonNitrogenRatio < 10)
            {
                tuCarbonNitrogenRatio = 10;
            }
            if (meanAgeTotal > 250)
            {
                meanAgeTotal = 250;
            }

            // The 0.1 offset keeps the log defined when the starting cover is zero.
            var coverCowberryLn = Math.Log(tuCowberryCover.Value + 0.1);
            // This lower sum also includes the cube of the carbon-nitrogen ratio and a linear
            // deciduous-share term, which the blueberry model does not use.
            var lowerNat = -2.78925224060896
                                + 0.475933276268356 * ((coverCowberryLn + 1.77315047063893) / 0.455047308816696)
                                + 1.92605847441411 * ((tuCarbonNitrogenRatio.Value - 30.7366128373489) / 9.2710561585746)
                                + 0.644452417633635 * ((Math.Pow(basalArea, 3) - 15888.1523583142) / 21703.2815996048)
                                + -2.72768280437732 * ((Math.Pow(tuCarbonNitrogenRatio.Value, 2) - 1030.66218152896) / 614.907176723873)
                                + 0.0709788642580545 * ((meanAgeTotal - 60.2571625819814) / 44.8181616678866)
                                + -0.0205221947582268 * ((Math.Pow(prcSpruce, 2) - 0.233276558399944) / 0.320197362363332)
                                + 1.06977825241498 * ((Math.Pow(tuCarbonNitrogenRatio.Value, 3) - 37277.2813688406) / 33870.2882414871)
                                + 0.115233632130868 * ((prcDec - 0.226595508160126) / 0.30112912464744)
                                + -0.0837345568054677 * ((prcSpruce - 0.339264043045476) / 0.343827390252208)
                                + -1.05875037192183 * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466)
                                + 0.347268800418742 * ((basalArea - 19.5498581758498) / 11.7581961313594)
                                + -0.170724247730592 * ((Math.Pow(prcDec, 3) - 0.11185391928749) / 0.265488481636594)
                                + -0.245473842863228 * ((prcSpruce - 0.339264043045476) / 0.343827390252208) * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466)
                                + -0.227157644943679 * ((Math.Pow(prcSpruce, 2) - 0.233276558399944) / 0.320197362363332) * ((basalArea - 19.5498581758498) / 11.7581961313594)
                                + 0.454018394585231 * ((Math.Pow(basalArea, 3) - 15888.1523583142) / 21703.2815996048) * ((Math.Pow(prcDec, 3) - 0.11185391928749) / 0.265488481636594)
                                + 0.35954122513915 * ((Math.Pow(prcSpruce, 2) - 0.233276558399944) / 0.320197362363332) * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466)
                                + -0.469560636935212 * ((Math.Pow(basalArea, 2) - 520.404407391438) / 511.736078756466) * ((Math.Pow(prcDec, 3) - 0.11185391928749) / 0.265488481636594);
            var lowerNatExpCranberry = Math.Exp(lowerNat);

            // As in the other models, the large negative log-cover weight makes this denominator
            // fade as starting cover grows, and here basal area and the deciduous share also enter
            // it.
            var upperNat = -6.56219444573843
                                + -5.64983975066663 * ((coverCowberryLn + 1.77315047063893) / 0.455047308816696)
                                + -0.825920520882141 * ((tuCarbonNitrogenRatio.Value - 30.7366128373489) / 9.2710561585746)
                                + 0.145977960717049 * ((basalArea - 19.5498581758498) / 11.7581961313594)
                                + 0.229126970385158 * ((prcDec - 0.226595508160126) / 0.30112912464744)
                                + 0.25937779127891 * ((prcSpruce - 0.339264043045476) / 0.343827390252208);
            var upperNatExpCranberry = Math.Exp(upperNat);
            // With every bracket zero this gives 100·exp(-2.789)/(1+exp(-6.562)), about 6.1
            // percent.
            var cranberry = 100 * lowerNatExpCranberry / (1d + upperNatExpCranberry);
            // Bounds of 0 and 30 are passed to HMath.MinMax for cowberry.
            return HMath.MinMax(0, cranberry, 30);
        }
        /// <summary>
        /// Applies the same steps to heather cover, returning null on missing inputs and otherwise
        /// a value bounded to 0..25.
        /// </summary>
        public static double? CalculateCallunaCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            if (treatmentUnit.TreatmentUnitExternalData == null)
            {
                return null;
            }
            var tuHeatherCover = treatmentUnit.TreatmentUnitExternalData.HeatherCover;
            var tuCarbonNitrogenRatio = treatmentUnit.TreatmentUnitExternalData.CarbonNitrogenRatio;
            if (tuHeatherCover == null || tuCarbonNitrogenRatio == null)
            {
                return null;
            }
            var forestData = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);

            //year a
            var year = treatmentUnit.GetYear(period);
            //year a-10
            var tenYearsAgo = year - 10;
            if (year <= 10)
            {
                tuHeatherCover = treatmentUnit.TreatmentUnitExternalData.HeatherCover;
            }
            else
            {
                var tenYearsAgoPeriod = treatmentUnit.GetPeriodForYear(tenYearsAgo, false);

                // This needs a RecreationData entry at the period ten years back; its cover is
                // divided by 100 to return it to a fraction.
                tuHeatherCover = ((RecreationData)treatmentUnit.GetResult(tenYearsAgoPeriod).Treatment(typeof(RecreationData))[0]).HeatherCover / 100;
            }
            //1. Stand age (in years)
            var meanAgeTotal = forestData.MeanAgeTotal;
            //2. Basal area of the stand (m2 ha-1)
            var basalArea = forestData.BasalArea;
            double prcSpruce = 0;
            double prcDec = 0;
            // The shares stay 0 when basal area is zero, which avoids a division by zero.
            if (basalArea > double.Epsilon)
            {
                //prcSpruce
                prcSpruce = forestData.SpeciesBasalArea[SpeciesGroupCode.Spruce] / basalArea;
                //prcDec
                foreach (var species in SpeciesCodeConverter.Deciduous)
                {
                    prcDec += forestData.SpeciesBasalArea[species];
                }
                prcDec /= basalArea;
            }

            //limit the input to the range of the model
            if (tuHeatherCover > 0.734)
            {
                // The heather cover cap is 0.734, and the limits for the ratio and for age are the
                // same as in the other methods.
                tuHeatherCover = 0.734;
            }
            if (tuCarbonNitrogenRatio > 60)
            {
                tuCarbonNitrogenRatio = 60;
            }
            if (tuCarbonNitrogenRatio < 10)
            {
                tuCarbonNitrogenRatio = 10;
            }
            if (meanAgeTotal > 250)
            {
                meanAgeTotal = 250;
            }

            //logistic part
            var coverHeatherLn = Math.Log(tuHeatherCover.Value + 0.1);
            // This lower sum has far fewer terms than the other two models, with a single
            // interaction between basal area and spruce share.
            var lowerNat = -4.01363312958631
                                + 0.409073246531293 * ((coverHeatherLn + 2.1732762193608) / 0.304192817174866)
                                + -0.521337640018451 * ((basalArea - 19.5498581758498) / 11.7581961313594)
                                + -0.153033335076283 * ((prcSpruce - 0.339264043045476) / 0.343827390252208)
                                + 0.222913520574165 * ((Math.Pow(basalArea, 3) - 15888.1523583142) / 21703.2815996048)
                                + 0.0759975532346061 * ((Math.Pow(meanAgeTotal, 2) - 5638.8998964446) / 7607.33847829852)
                                + 0.0812562818409536 * ((Math.Pow(tuCarbonNitrogenRatio.Value, 2) - 1030.66218152896) / 614.907176723873)
                                + -0.120934125798988 * ((basalArea - 19.5498581758498) / 11.7581961313594) * ((prcSpruce - 0.339264043045476) / 0.343827390252208);
            var lowerNatExpHeather = Math.Exp(lowerNat);

            // The constant here is only -0.31, so even with every bracket zero the denominator
            // stays large: exp(-0.3102) ≈ 0.733.
            var upperNat = -0.310226403109527
                                + -4.68422952043808 * ((coverHeatherLn + 2.1732762193608) / 0.304192817174866)
                                + -0.199822349991183 * ((tuCarbonNitrogenRatio.Value - 30.7366128373489) / 9.2710561585746)
                                + -0.167625057784927 * ((meanAgeTotal - 60.2571625819814) / 44.8181616678866)
                                + 0.473831859956962 * ((basalArea - 19.5498581758498) / 11.7581961313594)
                                + 0.294751819430462 * ((prcDec - 0.226595508160126) / 0.30112912464744)
                                + 0.294733720592369 * ((prcSpruce - 0.339264043045476) / 0.343827390252208);
            var upperNatExpHeather = Math.Exp(upperNat);
            // With every bracket zero: exp(-4.0136) ≈ 0.01807 and 100·0.01807/1.733 ≈ 1.04
            // percent.
            var heather = 100 * lowerNatExpHeather / (1d + upperNatExpHeather);

            // Bounds of 0 and 25 are passed to HMath.MinMax for heather.
            return HMath.MinMax(0, heather, 25);
        }
    }
}
