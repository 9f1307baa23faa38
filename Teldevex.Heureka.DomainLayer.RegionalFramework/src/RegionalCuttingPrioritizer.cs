/*
 * Turns a treatment class into three cutting priorities (final felling, thinning, other felling)
 * using regional regression models. CommonData reads the predictors from the treatment unit once,
 * and AssignPriority chooses north or south coefficients, plus a mean-age split at 40 for other
 * felling. Three linear predictors are fed into three P functions, which a logistic-style
 * normalisation exp(P)/(1+Σexp) turns into shares. The other-felling share is then split equally
 * onto the other two, and the result is written to the class's PrecalculatedPriorities. The class
 * holds no state between calls, so treatment classes can be processed in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework {
    /// <summary>
    /// Each AssignPriority call builds its own CommonData, so the prioritizer can be reused across
    /// treatment classes without resetting anything.
    /// </summary>
    public class RegionalCuttingPrioritizer {
        /// <summary>
        /// Assign priority (the PrecalculatedPriorities attribute of the TreatmentClass)
        /// </summary>
        /// <param name="treatmentClass"></param>
        public void AssignPriority(TreatmentClass treatmentClass) {
            // Retrieve common data in an object
            var cd = new CommonData(treatmentClass);

            // Calculate the functions v(j) or V(j) for each treatment class (Vi)
            double volFinalFelling = cd.IsNorthCounty 
                ? GetVolumeFinalFellingNorth(cd)
                : GetVolumeFinalFellingSouth(cd);
            // The region flag picks one of two coefficient sets for every step, so a stand is
            // always scored wholly with north or wholly with south coefficients.
            double volThinning = cd.IsNorthCounty
                ? GetVolumeThinningNorth(cd)
                : GetVolumeThinningSouth(cd);
            // Other felling also depends on mean age: a stand of exactly 40 years uses the UpTo40
            // function, and 40.1 uses Over40.
            double volOtherFelling;
            if (cd.IsNorthCounty) {
                volOtherFelling = cd.Bald <= 40
                    ? GetVolumeOtherFellingNorthUpTo40(cd)
                    : GetVolumeOtherFellingNorthOver40(cd);
            } else {
                volOtherFelling = cd.Bald <= 40
                    ? GetVolumeOtherFellingSouthUpTo40(cd)
                    : GetVolumeOtherFellingSouthOver40(cd);
            }

            // Calculate the functions P(j) for each treatment class (Pi)
            double pFinalFelling = GetPFunction(PriorityTreatment.FinalFelling, cd.IsNorthCounty, volFinalFelling, volThinning, volOtherFelling);
            // Every P function takes all three linear predictors, so a change in one predictor
            // moves all three priorities.
            double pThinning = GetPFunction(PriorityTreatment.Thinning, cd.IsNorthCounty, volFinalFelling, volThinning, volOtherFelling);
            double pOtherFelling = GetPFunction(PriorityTreatment.OtherFelling, cd.IsNorthCounty, volFinalFelling, volThinning, volOtherFelling);

            // Calculate control number... a common denominator
            var priorityDivisor = GetPriorityDivisor(pFinalFelling, pThinning, pOtherFelling);

            // Calculate what comes out of the model: the priorities for each treatment class
            double priorityFinalFelling = GetPriority(pFinalFelling, priorityDivisor);
            // All three priorities share one divisor, so they are comparable shares. For example,
            // P values of 0, 0 and 0 give a divisor of 4 and priorities of 0.25 each.
            double priorityThinning = GetPriority(pThinning, priorityDivisor);
            double priorityOtherFelling = GetPriority(pOtherFelling, priorityDivisor);

            // Split Otherfelling 50/50 on final felling and thinning
            priorityFinalFelling = priorityFinalFelling + 0.5 * priorityOtherFelling;
            // Their sum stays unchanged, so it still equals the three-way sum from before the
            // split. In the example above, the split gives 0.375 for final felling, 0.375 for
            // thinning and 0 for other felling.
            priorityThinning = priorityThinning + 0.5 * priorityOtherFelling;
            priorityOtherFelling = 0;

            // And collect the three priorities in our result variable 
            treatmentClass.PrecalculatedPriorities = new TreatmentClass.TreatmentPriorities(priorityFinalFelling, priorityThinning, priorityOtherFelling);
        }

        /// <summary>
        /// P-function = priority function, identified in the regional analysis
        /// </summary>
        /// <param name="treatment"></param>
        /// <param name="isNorthCounty"></param>
        /// <param name="volFinalFelling"></param>
        /// <param name="volThinning"></param>
        /// <param name="volOther"></param>
        /// <returns></returns>
        internal enum PriorityTreatment { FinalFelling, Thinning, OtherFelling };
        /// <summary>
        /// The coefficients are ordered as intercept, then final felling, thinning and other
        /// felling predictor weights. The weight on a treatment's own predictor is close to 1, and
        /// the cross weights are small. Example (north, final felling, predictors 1, 0, 0): 0.584 +
        /// 0.9885·1 = 1.5725.
        /// </summary>
        internal static double GetPFunction(PriorityTreatment treatment, bool isNorthCounty, double volFinalFelling, double volThinning, double volOther) {
            double b0, b1, b2, b3;
            if (treatment == PriorityTreatment.FinalFelling) {
                double[] vals = isNorthCounty
                    ? new double[] { 0.584, 0.9885, 0.0608, 0.0717 }
                    : new double[] { 0.6806, 1.049, 0.393, -0.2007 };
                b0 = vals[0]; b1 = vals[1]; b2 = vals[2]; b3 = vals[3];
            } else if (treatment == PriorityTreatment.Thinning) {
                double[] vals = isNorthCounty
                    ? new double[] { 0.4182, 0.0303, 0.9854, 0.0515 }
                    : new double[] { 0.3614, 0.0022, 0.9877, 0.0757 };
                b0 = vals[0]; b1 = vals[1]; b2 = vals[2]; b3 = vals[3];
            } else {
                // Other felling
                double[] vals = isNorthCounty
                    ? new double[] { 0.3717, 0.0006, 0.0456, 1.0170 }
                    : new double[] { 0.4030, 0.0362, -0.0005, 1.0158 };
                b0 = vals[0]; b1 = vals[1]; b2 = vals[2]; b3 = vals[3];
            }
            // P is a plain linear combination and is unbounded in either sign. GetPriority maps it
            // into the range (0, 1).
            var P = b0 + b1 * volFinalFelling + b2 * volThinning + b3 * volOther;
            return P;
        }

        /// <summary>
        /// The common divisor for the priority function
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <param name="y3"></param>
        /// <returns></returns>
        internal static double GetPriorityDivisor(double y1, double y2, double y3) {
            // The constant 1 is the baseline term, so each priority is strictly between 0 and 1
            // and the three together sum to less than 1. For very large P, Math.Exp returns
            // positive infinity, and GetPriority then yields NaN (infinity divided by infinity).
            var control = 1 + Math.Exp(y1) + Math.Exp(y2) + Math.Exp(y3);
            return control;
        }

        /// <summary>
        /// The formulae calculating the resulting priorities
        /// </summary>
        /// <param name="x"></param>
        /// <param name="divisor"></param>
        /// <returns></returns>
        internal static double GetPriority(double x, double divisor) {
            // This is the logistic share of one treatment: exp of its P over the common divisor.
            return Math.Exp(x) / divisor;
        }

        /// <summary>
        /// Volume functions for final felling. For calculating each priority.
        /// </summary>
        /// <param name="cd"></param>
        /// <returns></returns>
        internal static double GetVolumeFinalFellingNorth(CommonData cd) {
            // Constants
            double[] w = { -15.7382, 0.0503, -0.07839, 0.3972, -0.003911, -2.4056, 0.6003, -0.001752, -5.9305, 0.01347, 0.05999, 1.3504, -0.4288 };
            // Compute
            double y = w[0] + w[1] * cd.MeanHeight + w[2] * cd.Volume5 + w[3] * cd.BasalArea5 + w[4] * cd.DistanceToCoast + w[5] * cd.ProportionDeciduous + w[6] * cd.Thinning3 + w[7] * cd.MeanSIMeanHeight
                        + w[8] * cd.BasalAreaAld2 + w[9] * cd.MeanSIBasalArea5 + w[10] * cd.Volume52 + w[11] * cd.VolumeBasalArea5 + w[12] * cd.BasalArea52;
            return y;
        }

        /// <summary>
        /// The south final-felling predictor uses the deciduous proportion, site index times age,
        /// the Thinning2 dummy, stems over 5 cm scaled by 1/100, and age squared.
        /// </summary>
        internal static double GetVolumeFinalFellingSouth(CommonData cd) {
            // Constants
            double[] w = { -8.4061, -2.8743, 0.003208, 1.0168, 0.06722, -0.0002203 };
            // Compute
            double y = w[0] + w[1] * cd.ProportionDeciduous + w[2] * cd.MeanSIBald + w[3] * cd.Thinning2 + w[4] * (cd.Stems5 / 100) + w[5] * cd.Bald2;
            return y;
        }

        /// <summary>
        /// The north thinning predictor combines height (linear and squared), total volume, volume
        /// over 5 cm (linear and scaled squared), deciduous proportion, the dry-soil dummy, and the
        /// age-60 distance terms.
        /// </summary>
        internal static double GetVolumeThinningNorth(CommonData cd) {
            // Constants
            double[] b = { -7.522, 0.06786, -0.0001766, -0.09807, 0.1123, -0.022669, -1.7548, -0.001466, 0.9212, -0.0735, 0.003797 };
            // Compute
            double y = b[0] + b[1] * cd.MeanHeight + b[2] * cd.MeanHeight2 + b[3] * cd.Volume0 + b[4] * cd.Volume5 + b[5] * cd.Volume52 + b[6] * cd.ProportionDeciduous + b[7] * cd.MeanSIBald + b[8] * cd.Dry
                        + b[9] * cd.Ald60 + b[10] * cd.MeanSIAld60;
            return y;
        }

        /// <summary>
        /// The south thinning predictor is the only predictor that uses the scaled north
        /// coordinate. It also uses the age-scaled basal area terms and the Thinning12 dummy.
        /// </summary>
        internal static double GetVolumeThinningSouth(CommonData cd) {
            // Constants
            double[] b = { -1.5059, -0.001695, 0.08172, -0.0002072, 0.072, -1.0326, 8.1174, -3.8976, -0.80338, -0.001775 };
            // Compute
            double y = b[0] + b[1] * cd.NorthCoord + b[2] * cd.MeanHeight + b[3] * cd.MeanHeight2 + b[4] * cd.MeanSI + b[5] * cd.ProportionDeciduous + b[6] * cd.BasalAreaAld + b[7] * cd.BasalAreaAld2
                        + b[8] * cd.Thinning12 + b[9] * cd.MeanSIBasalArea5;
            return y;
        }

        /// <summary>
        /// This function is used only for north stands with mean age ≤ 40. Stem count is divided by
        /// 100 before weighting, so 2500 stems contribute 0.004414·25.
        /// </summary>
        internal static double GetVolumeOtherFellingNorthUpTo40(CommonData cd) {
            // Constants
            double[] b = { 9.0898, -0.03181, 1.9495, -0.002129, 1.1391, 0.004414, -1.7636, 0.247 };
            // Compute
            double y = b[0] + b[1] * cd.Bald + b[2] * cd.PrivateOwner + b[3] * cd.NorthCoord + b[4] * cd.Position + b[5] * (cd.Stems / 100d) + b[6] * cd.Herbs + b[7] * cd.VolumeBasalArea5;
            return y;
        }

        /// <summary>
        /// This function is used for south stands with mean age ≤ 40. It is the only predictor that
        /// uses the Cleaned25 dummy.
        /// </summary>
        internal static double GetVolumeOtherFellingSouthUpTo40(CommonData cd) {
            // Constants
            double[] b = { -13.888, 0.8504, -0.1407, 0.3881, -0.03259, 0.005727, 1.5492, -1.1875 };
            // Compute
            double y = b[0] + b[1] * cd.Bald + b[2] * cd.MeanHeight + b[3] * cd.MeanSI + b[4] * cd.MeanSIBald + b[5] * cd.MeanSIMeanHeight + b[6] * cd.ProportionDeciduous + b[7] * cd.Cleaned25;
            return y;
        }

        /// <summary>
        /// This function is used for north stands with mean age &gt; 40. The OtherFelling dummy
        /// enters here, so a recorded other felling in the current period raises the predictor by
        /// 1.1161.
        /// </summary>
        internal static double GetVolumeOtherFellingNorthOver40(CommonData cd) {
            // Constants
            double[] b = { -8.9983, -0.005189, 1.2, 0.0098, 0.1893, 0.008502, 1.4014, 1.1161, 0.000779, 4.4585, 0.8487, -0.003854 };
            // Compute
            double y = b[0] + b[1] * cd.Altitude + b[2] * cd.PrivateOwner + b[3] * (cd.Stems / 100d) + b[4] * cd.MeanSI + b[5] * cd.DistanceToCoast + b[6] * cd.Dry
                + b[7] * cd.OtherFelling + b[8] * cd.MeanSIBald + b[9] * cd.BasalAreaAld + b[10] * cd.Thinning12 + b[11] * cd.MeanSIBasalArea5;
            return y;
        }

        /// <summary>
        /// This function is used for south stands with mean age &gt; 40. The ownership,
        /// OtherFelling and Position dummies enter as fixed additive shifts.
        /// </summary>
        internal static double GetVolumeOtherFellingSouthOver40(CommonData cd) {
            // Constants
            double[] b = { -3.9355, 0.005719, -0.07802, 0.00852, 0.007052, 1.2848, 0.7497, 0.9875 };
            // Compute
            double y = b[0] + b[1] * cd.Volume5 + b[2] * cd.BasalArea5 + b[3] * (cd.Stems / 100d) + b[4] * cd.DistanceToCoast + b[5] * cd.PrivateOwner + b[6] * cd.OtherFelling
                            + b[7] * cd.Position;
            return y;
        }

        /// <summary>
        /// Holds every predictor used by the regression functions. The values are fixed once
        /// construction finishes because all setters are private.
        /// </summary>
        public class CommonData {
            public CommonData(TreatmentClass tc) {
                var tu = tc.TreatmentUnit;
                _treatmentUnit = tu;
                var searchedPositions = new List<PositionType> { PositionType.BarrierPosition, PositionType.NearKeyBiotope25m, PositionType.KeyBiotope,
                    PositionType.KeyHabitat };

                // Initialize member variables
                IsNorthCounty = (int)tu.SiteData.County <= 12;
                // A missing distance to coast counts as 0.
                DistanceToCoast = tu.SiteData.DistanceToCoast ?? 0;
                // Set to 1 when the site's positions report a match for any of the four listed
                // position types through Exists with the argument 100, and 0 otherwise.
                Position = tu.SiteData.GetPositions().Exists(searchedPositions, 100) ? 1 : 0;
                Altitude = tu.SiteData.Altitude;
                // The coordinate is divided by 1000, and a missing coordinate gives 0.
                NorthCoord = tu.SiteData.NorthCoordinate != null ? tu.SiteData.NorthCoordinate.Value / 1000d : 0;
                PrivateOwner = tu.OwnerType == OwnerType.Private ? 1 : 0;
                Dry = tu.SiteData.SoilMoistCode == SoilMoistureType.Dry ? 1 : 0;
                // This relies on the enum ordering: every vegetation code from
                // DryHeatherWithBilberry through Grasses inclusive counts as 1.
                Herbs = tu.SiteData.VegetationTypeCode >= VegetationType.DryHeatherWithBilberry && tu.SiteData.VegetationTypeCode <= VegetationType.Grasses ? 1 : 0;
                ProportionDeciduous = tc.GetDeciduousProportionExclOverstorey();
                // Ald60 is the distance of mean age from 60 in either direction, so ages 45 and 75
                // both give 15.
                Ald60 = Math.Abs(tu.Before.MeanAgeTotalExclOverstorey - 60);
                Bald = tu.Before.MeanAgeTotalExclOverstorey;
                Bald2 = Bald * Bald;

                // Calculate with tree data
                getCalculationsOnTrees(tu, out double stemsOver5, out double basalAreaOver5, out double volumeOver5);
                BasalArea5 = basalAreaOver5;
                // The square is scaled by 1/100, so 20 m² gives 4.
                BasalArea52 = BasalArea5 * BasalArea5 / 100d;
                // Adding 1 to age avoids a division by zero for age 0. For example, basal area 20
                // at age 39 gives 0.5.
                BasalAreaAld = BasalArea5 / (Bald + 1d);
                BasalAreaAld2 = BasalAreaAld * BasalAreaAld;
                // Mean height is multiplied by 10 before use, so every height weight applies to
                // the scaled value.
                MeanHeight = tu.Before.MeanHeightExclOverstorey * 10d;
                MeanHeight2 = MeanHeight * MeanHeight;
                // MeanSI is the plain average of the pine and spruce site indices. The four
                // products after it use it as a multiplier.
                MeanSI = (tu.SiteData.SiteIndexPine + tu.SiteData.SiteIndexSpruce) / 2d;
                MeanSIAld60 = MeanSI * Ald60;
                MeanSIBald = MeanSI * Bald;
                MeanSIBasalArea5 = MeanSI * BasalArea5;
                MeanSIMeanHeight = MeanSI * MeanHeight;
                Stems = tu.Before.NoOfStems;
                Stems5 = stemsOver5;
                Volume0 = tu.Before.VolumeExclOverstorey;
                Volume5 = volumeOver5;
                // The square is scaled by 1/1000, so a volume of 200 gives 40.
                Volume52 = Volume5 * Volume5 / 1000d;
                // Adding 0.1 keeps the ratio finite when basal area is 0. In that case volume over
                // 5 cm is also 0, so the ratio is 0.
                VolumeBasalArea5 = Volume5 / (BasalArea5 + 0.1);

                // Dummies from the treatments
                OtherFelling = tu.Treatments.Find(tu.CurrentPeriod, TreatmentType.OtherFelling, TreatmentType.AreaDependentTreatments) > -1 ? 1 : 0;
                int iFirstThinning = tu.Treatments.Find(TreatmentType.Thinning, 3, TreatmentType.AreaDependentTreatments);
                int iLastThinning = tu.Treatments.Find(TreatmentType.Thinning, TreatmentType.AreaDependentTreatments);
                // Thinning2 is 1 only when iFirstThinning is exactly 2.
                Thinning2 = iFirstThinning == 2 ? 1 : 0;
                Thinning3 = iLastThinning >= 3 ? 1 : 0;
                // Thinning12 is 1 when iFirstThinning is 0, 1 or 2. It is 0 when there is no match
                // (-1) or the index is above 2.
                Thinning12 = iFirstThinning > -1 && iFirstThinning <= 2 ? 1 : 0;
                Cleaned25 = tu.Treatments.Find(TreatmentType.Undergrowing, 6, TreatmentType.AreaDependentTreatments) > -1 ? 1 : 0;
            }

            /// <summary>
            /// Builds the predictors directly from an array indexed by CommonDataFields, which
            /// needs at least 34 entries. Derived values such as Bald2 are taken as given rather
            /// than recomputed, and _treatmentUnit stays null.
            /// </summary>
            internal CommonData(double[] values) {
                // Only a value of exactly 1 means north. Any other value, including 0.5, means
                // south.
                IsNorthCounty = values[(int)CommonDataFields.IsNorthCounty] == 1;
                DistanceToCoast = values[(int)CommonDataFields.DistanceToCoast];
                Position = values[(int)CommonDataFields.Position];
                Altitude = values[(int)CommonDataFields.Altitude];
                NorthCoord = values[(int)CommonDataFields.NorthCoord];
                PrivateOwner = values[(int)CommonDataFields.PrivateOwner];
                Dry = values[(int)CommonDataFields.Dry];
                Herbs = values[(int)CommonDataFields.Herbs];
                ProportionDeciduous = values[(int)CommonDataFields.ProportionDeciduous];
                Ald60 = values[(int)CommonDataFields.Ald60];
                Bald = values[(int)CommonDataFields.Bald];
                Bald2 = values[(int)CommonDataFields.Bald2];
                BasalArea5 = values[(int)CommonDataFields.BasalArea5];
                BasalArea52 = values[(int)CommonDataFields.BasalArea52];
                BasalAreaAld = values[(int)CommonDataFields.BasalAreaAld];
                BasalAreaAld2 = values[(int)CommonDataFields.BasalAreaAld2];
                MeanHeight = values[(int)CommonDataFields.MeanHeight];
                MeanHeight2 = values[(int)CommonDataFields.MeanHeight2];
                MeanSI = values[(int)CommonDataFields.MeanSI];
                MeanSIAld60 = values[(int)CommonDataFields.MeanSIAld60];
                MeanSIBald = values[(int)CommonDataFields.MeanSIBald];
                MeanSIBasalArea5 = values[(int)CommonDataFields.MeanSIBasalArea5];
                MeanSIMeanHeight = values[(int)CommonDataFields.MeanSIMeanHeight];
                Stems = values[(int)CommonDataFields.Stems];
                Stems5 = values[(int)CommonDataFields.Stems5];
                Volume0 = values[(int)CommonDataFields.Volume0];
                Volume5 = values[(int)CommonDataFields.Volume5];
                Volume52 = values[(int)CommonDataFields.Volume52];
                VolumeBasalArea5 = values[(int)CommonDataFields.VolumeBasalArea5];

                // Dummies from the treatments
                OtherFelling = values[(int)CommonDataFields.OtherFelling];
                Thinning2 = values[(int)CommonDataFields.Thinning2];
                Thinning3 = values[(int)CommonDataFields.Thinning3];
                Thinning12 = values[(int)CommonDataFields.Thinning12];
                Cleaned25 = values[(int)CommonDataFields.Cleaned25];
            }

            /// <summary>
            /// For each prediction unit, this method sums stems, volume and basal area over valid
            /// trees with a diameter strictly above 5 and converts the units. It then scales those
            /// sums by TreeExpansionFactor·Weight and adds them to the stand totals. Example: one
            /// tree with 10 stems, 200 l and 50 cm², in a unit with factor 2 and weight 1, adds 20
            /// stems, 4 m³ and 0.1 m².
            /// </summary>
            private void getCalculationsOnTrees(TreatmentUnit treatmentUnit, out double stemsOver5, out double basalAreaOver5, out double volumeOver5) {
                volumeOver5 = 0;
                basalAreaOver5 = 0;
                stemsOver5 = 0;
                foreach (PredictionUnit pu in treatmentUnit.PredictionUnits) {
                    #region Temporary variables for the calculations in metric unit
                    // These per-unit sums are reset for each prediction unit because each unit has
                    // its own expansion factor.
                    double volPerStem = 0, basalAreaPerStem = 0, stemsPerEffectiveAreaHa = 0;
                    #endregion
                    foreach (var tree in pu.Trees.Valid) {
                        double stemsPerEffectiveAreaHaPerTree = tree.Stems;
                        // Calculated on trees over 5 cm
                        if (tree.Diameter > 5) {
                            stemsPerEffectiveAreaHa += stemsPerEffectiveAreaHaPerTree;
                            volPerStem += tree.Volume * stemsPerEffectiveAreaHaPerTree * 0.001;             // from l to m3
                            basalAreaPerStem += tree.BasalArea * stemsPerEffectiveAreaHaPerTree * 0.0001;  // from cm2 to m2
                        }
                    }
                    // The expansion is applied after summing, so it multiplies every qualifying
                    // tree in the unit equally.
                    var nTreesPerPlot = pu.TreeExpansionFactor * pu.Weight;
                    stemsOver5 += stemsPerEffectiveAreaHa * nTreesPerPlot;
                    basalAreaOver5 += basalAreaPerStem * nTreesPerPlot;
                    volumeOver5 += volPerStem * nTreesPerPlot;
                }
            }

            #region Construction properties
            /// <summary>
            /// The member order fixes the array positions read by the array constructor, from
            /// IsNorthCounty = 0 to Herbs = 33. Reordering or inserting members shifts every later
            /// index, so any code that fills such arrays must change in step.
            /// </summary>
            internal enum CommonDataFields {
                IsNorthCounty=0, DistanceToCoast, Ald60, ProportionDeciduous, Bald, Bald2, OtherFelling, Position, Thinning2, Thinning3, Thinning12, BasalArea5, BasalArea52, BasalAreaAld,
                BasalAreaAld2, Altitude, MeanHeight, MeanHeight2, NorthCoord, PrivateOwner, Cleaned25, MeanSI, MeanSIAld60, MeanSIBald, MeanSIBasalArea5, MeanSIMeanHeight, Stems, Stems5, Dry,
                Volume0, Volume5, Volume52, VolumeBasalArea5, Herbs
            };

            internal bool IsNorthCounty { get; private set; }
            internal double DistanceToCoast { get; private set; }
            internal double Ald60 { get; private set; }
            internal double ProportionDeciduous { get; private set; }
            internal double Bald { get; private set; }
            internal double Bald2 { get; private set; }
            internal double OtherFelling { get; private set; }
            internal double Position { get; private set; }
            internal double Thinning2 { get; private set; }
            internal double Thinning3 { get; private set; }
            internal double Thinning12 { get; private set; }
            internal double BasalArea5 { get; private set; }
            internal double BasalArea52 { get; private set; }
            internal double BasalAreaAld { get; private set; }
            internal double BasalAreaAld2 { get; private set; }
            internal double Altitude { get; private set; }
            internal double MeanHeight { get; private set; }
            internal double MeanHeight2 { get; private set; }
            internal double NorthCoord { get; private set; }
            internal double PrivateOwner { get; private set; }
            internal double Cleaned25 { get; private set; }
            internal double MeanSI { get; private set; }
            internal double MeanSIAld60 { get; private set; }
            internal double MeanSIBald { get; private set; }
            internal double MeanSIBasalArea5 { get; private set; }
            internal double MeanSIMeanHeight { get; private set; }
            internal double Stems { get; private set; }
            internal double Stems5 { get; private set; }
            internal double Dry { get; private set; }
            internal double Volume0 { get; private set; }
            internal double Volume5 { get; private set; }
            internal double Volume52 { get; private set; }
            internal double VolumeBasalArea5 { get; private set; }
            internal double Herbs { get; private set; }

            /// <summary>
            /// Only the TreatmentClass constructor sets this field.
            /// </summary>
            private TreatmentUnit _treatmentUnit;
            #endregion
        }
    }
}
