/*
 * Estimates how likely a treatment unit is to get a final felling, a thinning or some other
 * felling, and stores the result as priorities on a TreatmentClass. CommonData reads site, owner,
 * stand and treatment-history values from the unit, sums diameter-limited stem, basal area and
 * volume totals over its prediction units, and derives squares and products from them.
 * AssignPriority passes these predictors through a north or south linear model for each treatment,
 * combines the three results into one score per treatment with GetPFunction, and turns the scores
 * into multinomial-logit probabilities against a baseline of 1.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class RegionalCuttingPrioritizer2014
    {
        public class CommonData
        {
            private TreatmentUnit _treatmentUnit;

            /// <summary>
            /// Chooses between the north and south coefficient sets in every model below.
            /// </summary>
            internal bool IsNorthCounty { get; private set; }

            #region Common data

            internal double DG { get; private set; }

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

            internal double Thinning1 { get; private set; }

            internal double MeanSIPineSISpruce { get; private set; }

            internal double BasalArea { get; private set; }

            internal double BasalArea5 { get; private set; }

            internal double BasalArea52 { get; private set; }

            internal double BasalArea102 { get; private set; }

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

			internal double Stems10 { get; private set; }

			internal double Dry { get; private set; }

			internal double Volume0 { get; private set; }

			internal double Volume5 { get; private set; }

			internal double Volume52 { get; private set; }

			internal double VolumeBasalArea5 { get; private set; }

			internal double Herbs { get; private set; }
			#endregion Common data

            /// <summary>
            /// The ordinal of each member is the index of that value in the array taken by
            /// CommonData(double[]), so reordering or inserting members shifts that mapping.
            /// </summary>
            internal enum CommonDataFields
            {
                IsNorthCounty,
                DistanceToCoast,
                Ald60,
                ProportionDeciduous,
                Bald,
                Bald2,
                OtherFelling,
                Position,
                Thinning2,
                Thinning3,
                Thinning12,
                BasalArea5,
                BasalArea52,
                BasalAreaAld,
                BasalAreaAld2,
                Altitude,
                MeanHeight,
                MeanHeight2,
                NorthCoord,
                PrivateOwner,
                Cleaned25,
                MeanSI,
                MeanSIAld60,
                MeanSIBald,
                MeanSIBasalArea5,
                MeanSIMeanHeight,
                Stems,
                Stems5,
                Dry,
                Volume0,
                Volume5,
                Volume52,
                VolumeBasalArea5,
                Herbs,
            }

            /// <summary>
            /// Position types handed to Exists when the Position indicator is set.
            /// </summary>
            private readonly System.Collections.Generic.List<PositionType> searchedPositions = new System.Collections.Generic.List<PositionType> {
            PositionType.Edge,
            PositionType.Corner,
            PositionType.Concav,
            PositionType.Convex,
            PositionType.Concav
            };
            /// <summary>
            /// Reads everything from tc.TreatmentUnit and its Before state, so the unit must have
            /// site data, prediction units and a treatment history. Later properties reuse earlier
            /// ones, so Bald must be set before Bald2, BasalAreaAld and the MeanSI products, and
            /// MeanSI before its products.
            /// </summary>
            public CommonData(TreatmentClass tc)
            {
                TreatmentUnit treatmentUnit = tc.TreatmentUnit;
                _treatmentUnit = treatmentUnit;

                #region Common data

                // Counties whose numeric code is 12 or lower count as north.
                IsNorthCounty = (int)treatmentUnit.SiteData.County <= 12;

                // A missing distance to coast becomes 0 instead of failing.
                DistanceToCoast = treatmentUnit.SiteData.DistanceToCoast.HasValue ? treatmentUnit.SiteData.DistanceToCoast.Value : 0.0;

                Position = treatmentUnit.SiteData.GetPositions().Exists(searchedPositions, 100) ? 1.0 : 0.0;

                Altitude = treatmentUnit.SiteData.Altitude;

                // Scaled down by 1000, so a coordinate of 7 000 000 becomes 7000, and a missing
                // coordinate becomes 0.
                NorthCoord = treatmentUnit.SiteData.NorthCoordinate.HasValue ? treatmentUnit.SiteData.NorthCoordinate.Value / 1000.0 : 0.0;

                PrivateOwner = treatmentUnit.OwnerType == OwnerType.Private ? 1.0 : 0.0;

                Dry = treatmentUnit.SiteData.SoilMoistCode == SoilMoistureType.D50_150cm ? 1.0 : 0.0;

                // Vegetation codes 1 to 6 inclusive give 1, any other code gives 0.
                Herbs = (int)treatmentUnit.SiteData.VegetationTypeCode >= 1 && (int)treatmentUnit.SiteData.VegetationTypeCode <= 6 ? 1.0 : 0.0;

                ProportionDeciduous = tc.GetDeciduousProportionExclOverstorey();

                DG = treatmentUnit.Before.MeanDiameterDgExclOverstorey * 10.0;

                // Distance in years from 60, so a mean age of 45 or 75 both give 15.
                Ald60 = Math.Abs(treatmentUnit.Before.MeanAgeTotalExclOverstorey - 60.0);

                Bald = treatmentUnit.Before.MeanAgeTotalExclOverstorey;

                Bald2 = Bald * Bald;

                double stemsOver5;
                double stemsOver10;
                double basalAreaOver5;
                double basalAreaOver10;
                double volumeOver5;

                getCalculationsOnTrees(treatmentUnit, out stemsOver5, out stemsOver10, out basalAreaOver5, out basalAreaOver10, out volumeOver5);

                BasalArea = treatmentUnit.Before.BasalArea;

                BasalArea5 = basalAreaOver5;

                // Squared and divided by 100, so a basal area of 20 gives 4.
                BasalArea52 = BasalArea5 * BasalArea5 / 100.0;

                BasalArea102 = basalAreaOver10 * basalAreaOver10;

                // Adding 1 keeps the division defined when the mean age is 0, e.g. basal area 12
                // and age 39 give 0.3.
                BasalAreaAld = BasalArea5 / (Bald + 1.0);

                BasalAreaAld2 = BasalAreaAld * BasalAreaAld;

                MeanHeight = treatmentUnit.Before.MeanHeightExclOverstorey;

                MeanHeight2 = MeanHeight * MeanHeight;

                MeanSI = (treatmentUnit.SiteData.SiteIndexPine + treatmentUnit.SiteData.SiteIndexSpruce) / 2.0;

                MeanSIAld60 = MeanSI * Ald60;

                MeanSIBald = MeanSI * Bald;

                MeanSIBasalArea5 = MeanSI * BasalArea5;

                MeanSIMeanHeight = MeanSI * MeanHeight;

                MeanSIPineSISpruce = (treatmentUnit.Before.SiteIndexPine + treatmentUnit.Before.SiteIndexSpruce) / 2.0;

                Stems = treatmentUnit.Before.NoOfStems;

                Stems5 = stemsOver5;

                Stems10 = stemsOver10;

                Volume0 = treatmentUnit.Before.VolumeExclOverstorey;

                Volume5 = volumeOver5;

                // Squared and divided by 1000, so a volume of 200 gives 40.
                Volume52 = Volume5 * Volume5 / 1000.0;

                // The added 0.1 keeps the ratio finite when no tree passes the diameter limit, so
                // zero volume and zero basal area give 0.
                VolumeBasalArea5 = Volume5 / (BasalArea5 + 0.1);

                // Find returns an index, with -1 when nothing matches, so any match sets the
                // indicator to 1.
                OtherFelling = treatmentUnit.Treatments.Find(treatmentUnit.CurrentPeriod, TreatmentType.PreAction, TreatmentType.Biodiversity | TreatmentType.None) > -1 ? 1.0 : 0.0;

                // ix comes from the search with the extra argument 3 and feeds Thinning2,
                // Thinning12 and Thinning1, while iy comes from the search without it and feeds
                // only Thinning3.
                int ix = treatmentUnit.Treatments.Find(TreatmentType.Thinning, 3, TreatmentType.Biodiversity | TreatmentType.None);
                int iy = treatmentUnit.Treatments.Find(TreatmentType.Thinning, TreatmentType.Biodiversity | TreatmentType.None);

                Thinning2 = ix == 2 ? 1.0 : 0.0;
                Thinning3 = iy >= 3 ? 1.0 : 0.0;
                // Results 0, 1 and 2 all set Thinning12; e.g. ix = 1 gives Thinning12 = 1,
                // Thinning1 = 1 and Thinning2 = 0.
                Thinning12 = ix > -1 && ix <= 2 ? 1.0 : 0.0;

                Thinning1 = ix == 1 ? 1.0 : 0.0;

                Cleaned25 = treatmentUnit.Treatments.Find(TreatmentType.Cleaning, 6, TreatmentType.Biodiversity | TreatmentType.None) > -1 ? 1.0 : 0.0;

                #endregion Common data
            }

            /// <summary>
            /// Rebuilds the predictors from an array indexed by CommonDataFields ordinals, so it
            /// needs at least 34 entries or indexing throws. Properties with no enum member, such
            /// as DG, BasalArea, BasalArea102, Stems10 and MeanSIPineSISpruce, are not assigned
            /// here and keep the default 0.
            /// </summary>
            internal CommonData(double[] values)
            {
                // Any value above 0.999, such as 1.0, means north and anything else means south.
                IsNorthCounty = values[0] > 0.999;
                DistanceToCoast = values[1];
                Position = values[7];
                Altitude = values[15];
                NorthCoord = values[18];
                PrivateOwner = values[19];
                Dry = values[28];
                Herbs = values[33];
                ProportionDeciduous = values[3];
                Ald60 = values[2];
                Bald = values[4];
                Bald2 = values[5];
                BasalArea5 = values[11];
                BasalArea52 = values[12];
                BasalAreaAld = values[13];
                BasalAreaAld2 = values[14];
                MeanHeight = values[16];
                MeanHeight2 = values[17];
                MeanSI = values[21];
                MeanSIAld60 = values[22];
                MeanSIBald = values[23];
                MeanSIBasalArea5 = values[24];
                MeanSIMeanHeight = values[25];
                Stems = values[26];
                Stems5 = values[27];
                Volume0 = values[29];
                Volume5 = values[30];
                Volume52 = values[31];
                VolumeBasalArea5 = values[32];
                OtherFelling = values[6];
                Thinning2 = values[8];
                Thinning3 = values[9];
                Thinning12 = values[10];
                Cleaned25 = values[20];
            }

            /// <summary>
            /// Each total starts at 0, so a unit without prediction units or valid trees yields all
            /// zeros.
            /// </summary>
            private void getCalculationsOnTrees(TreatmentUnit treatmentUnit, out double stemsOver5, out double stemsOver10, out double basalAreaOver5, out double basalAreaOver10, out double volumeOver5)
            {
                volumeOver5 = 0;
                basalAreaOver5 = 0;
                basalAreaOver10 = 0;
                stemsOver5 = 0;
                stemsOver10 = 0;

                // Calc values: BasalArea( DBH > 5), StemsDBH > 5, BasalArea(DBH > 10), StemsDBH > 10, Volume(DBH > 5)
                // Årsbestånd sumera över alla provytor
                foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
                {
                    double yearlyVolumeOver5 = 0;
                    double yearlyBasalAreaOver5 = 0;
                    double yearlyBasalAreaOver10 = 0;
                    double yearlyStemsOver5 = 0;
                    double yearlyStemsOver10 = 0;

                    foreach (Tree tree in pu.Trees.Valid)
                    {
                        double stems = tree.Stems;

                        // The 5 limit is strict but the 10 limit is inclusive, so a tree of
                        // exactly 10 counts in both groups and one of exactly 5 in neither.
                        if (tree.Diameter > 5.0f)
                        {
                            yearlyStemsOver5 += stems;
                            // Per-tree volume and basal area are multiplied by the stem count and
                            // scaled by 0.001 and 0.0001 before summing.
                            yearlyVolumeOver5 += tree.Volume * stems * 0.001;
                            yearlyBasalAreaOver5 += tree.BasalArea * stems * 0.0001;
                        }
                        if (tree.Diameter >= 10.0f)
                        {
                            yearlyStemsOver10 += stems;
                            yearlyBasalAreaOver10 += tree.BasalArea * stems * 0.0001;
                        }
                    }

                    // Each prediction unit's sums are scaled by its own expansion factor times its
                    // weight before being added, e.g. sums of 3 with factor 25 and weight 0.5 add
                    // 37.5.
                    double factor = pu.TreeExpansionFactor * pu.Weight;

                    stemsOver5 += yearlyStemsOver5 * factor;
                    stemsOver10 += yearlyStemsOver10 * factor;
                    basalAreaOver5 += yearlyBasalAreaOver5 * factor;
                    basalAreaOver10 += yearlyBasalAreaOver10 * factor;
                    volumeOver5 += yearlyVolumeOver5 * factor;
                }
            }
        }

        /// <summary>
        /// Selects the coefficient row in GetPFunction, where any value other than FinalFelling or
        /// Thinning uses the OtherFelling row.
        /// </summary>
        internal enum PriorityTreatment
        {
            FinalFelling,
            Thinning,
            OtherFelling,
        }

        /// <summary>
        /// All three region models are evaluated first because each treatment score in GetPFunction
        /// uses all three of their results.
        /// </summary>
        public void AssignPriority(TreatmentClass treatmentClass)
        {
            var cd = new CommonData(treatmentClass);
            double volumeFinalFelling = cd.IsNorthCounty ? GetVolumeFinalFellingNorth(cd) : GetVolumeFinalFellingSouth(cd);
            double volumeThinning = cd.IsNorthCounty ? GetVolumeThinningNorth(cd) : GetVolumeThinningSouth(cd);
            double volumeOther = cd.IsNorthCounty ? GetVolumeOtherFellingNorth(cd) : GetVolumeOtherFellingSouth(cd);

            var fFelling = GetPFunction(PriorityTreatment.FinalFelling, cd.IsNorthCounty, volumeFinalFelling, volumeThinning, volumeOther);
            var thinning = GetPFunction(PriorityTreatment.Thinning, cd.IsNorthCounty, volumeFinalFelling, volumeThinning, volumeOther);
            var oFelling = GetPFunction(PriorityTreatment.OtherFelling, cd.IsNorthCounty, volumeFinalFelling, volumeThinning, volumeOther);
            // A single shared divisor makes the three priorities and the baseline share 1/divisor
            // add up to 1.
            double priorityDivisor = GetPriorityDivisor(fFelling, thinning, oFelling);

            var priorityFelling = GetPriority(fFelling, priorityDivisor);
            var priorityThinning = GetPriority(thinning, priorityDivisor);
            var priorityOther = GetPriority(oFelling, priorityDivisor);
            // Half of the other-felling probability goes to each of felling and thinning, so the
            // two stored values add up to the sum of all three computed probabilities. With all
            // scores 0 the divisor is 4, each probability is 0.25, and the stored values are
            // 0.375, 0.375 and 0.
            priorityFelling = priorityFelling + priorityOther * 0.5;
            priorityThinning = priorityThinning + priorityOther * 0.5;
            priorityOther = 0;
            treatmentClass.PrecalculatedPriorities =
                new TreatmentClass.TreatmentPriorities(priorityFelling, priorityThinning, priorityOther);
        }

        /// <summary>
        /// Returns a linear score in the three model outputs, with the intercept and weights chosen
        /// by treatment and region.
        /// </summary>
        internal static double GetPFunction(PriorityTreatment treatment, bool isNorthCounty, double volFinalFelling, double volThinning, double volOther)
        {
                double[] parameters;
                switch (treatment)
                {
                    case PriorityTreatment.FinalFelling:
                        parameters = isNorthCounty ? new double[] { 0.5514, 0.9704, 0.077, 0.0723 } : new double[] { 0.9222, 0.9917, 0.1116, 0.1772 };
                        break;
                    case PriorityTreatment.Thinning:
                        parameters = isNorthCounty ? new double[] { 0.593, 0.0055, 0.9593, 0.1671 } : new double[] { 0.5369, 0.0046, 0.9692, 0.1654 };
                        break;
                    default:
                        parameters = isNorthCounty ? new double[] { 0.3104, -0.0272, 0.0223, 1.0811 } : new double[] { 0.3889, 0.05, 0.0162, 0.9932 };
                        break;
                }

                return parameters[0] + parameters[1] * volFinalFelling + parameters[2] * volThinning + parameters[3] * volOther;
        }

        /// <summary>
        /// The leading 1 is the baseline outcome's share. Scores of 0, 0 and 0 give 4, and any
        /// score above about 709 makes Math.Exp, and so the divisor, positive infinity.
        /// </summary>
        internal static double GetPriorityDivisor(double y1, double y2, double y3)
        {
            return 1 + Math.Exp(y1) + Math.Exp(y2) + Math.Exp(y3);
        }

        /// <summary>
        /// A score of 0 with divisor 4 gives 0.25; an infinite divisor gives 0, and an infinite
        /// numerator over an infinite divisor gives NaN.
        /// </summary>
        internal static double GetPriority(double x, double divisor)
        {
            return Math.Exp(x) / divisor;
        }

        /// <summary>
        /// The two absolute-age terms are distances from 40 and from 50 years, giving the age
        /// effect kinks at both points. The volume-to-basal-area ratio uses the same 0.1 guard as
        /// VolumeBasalArea5, but over all trees.
        /// </summary>
        internal static double GetVolumeFinalFellingNorth(CommonData cd)
        {
            double[] parameters = { -7.47910, -0.44540, 0.07288, -0.00023550, 0.15790, 0.16890, -0.08541, -0.69490 };
            return parameters[0] + parameters[1] * cd.PrivateOwner + parameters[2] * cd.MeanHeight + parameters[3] * cd.Bald2 + parameters[4] * Math.Abs(cd.Bald - 40.0) + parameters[5] * cd.Volume0 / (cd.BasalArea + 0.1) + parameters[6] * Math.Abs(cd.Bald - 50.0) + parameters[7] * 0;
        }

        /// <summary>
        /// The indicator term adds a fixed step once Bald exceeds 39, on top of the kink at 40
        /// given by the absolute term.
        /// </summary>
        internal static double GetVolumeFinalFellingSouth(CommonData cd)
        {
            double[] parameters = { -10.2314, 0.2778, -0.004802, -0.0002552, 0.0003932, -0.003594, 0.0565, 0.7488, 0.3857 };
            return parameters[0] + parameters[1] * cd.MeanHeight + parameters[2] * cd.MeanHeight2 + parameters[3] * cd.Bald2 + parameters[4] * cd.BasalArea102 + parameters[5] * cd.Volume0 + parameters[6] * Math.Abs(cd.Bald - 40.0) + parameters[7] * (cd.Bald > 39.0 ? 1 : 0) + parameters[8] * cd.Volume0 / (cd.BasalArea + 0.1);
        }

        internal static double GetVolumeThinningNorth(CommonData cd)
        {
            double[] parameters = { -1.38236, -0.02130, -0.00187, -0.0009445, 0.7954, -0.02187, 0.0008656, -0.02654, -1.1185 };
            // NorthCoord already holds the coordinate divided by 1000 and is divided by 1000 again
            // here, so 7 000 000 enters as 7.
            return parameters[0] + parameters[1] * cd.ProportionDeciduous + parameters[2] * cd.Altitude + parameters[3] * cd.NorthCoord / 1000.0 + parameters[4] * cd.MeanHeight + parameters[5] * cd.MeanHeight2 + parameters[6] * cd.Stems10 + parameters[7] * Math.Abs(cd.Bald - 40.0) + parameters[8] * cd.Thinning1;
        }

        internal static double GetVolumeThinningSouth(CommonData cd)
        {
            double[] parameters = { - 6.6954, -0.008964, 0.4567, -0.01215, 0.002519, - 0.00007560, -0.05254, 0.001195, -0.5131};
            // The squared Stems10 term is divided by 100, so 300 stems contribute 900 times its
            // weight. The age term is a distance from 20 years.
            return parameters[0] + parameters[1] * cd.ProportionDeciduous + parameters[2] * cd.MeanHeight + parameters[3] * cd.MeanHeight2 + parameters[4] * cd.Stems10 + parameters[5] * cd.Stems10 * cd.Stems10 / 100.0 + parameters[6] * Math.Abs(cd.Bald - 20.0) + parameters[7] * cd.MeanSIPineSISpruce * cd.Bald + parameters[8] * cd.Thinning1;
        }

        internal static double GetVolumeOtherFellingNorth(CommonData cd)
        {
            double[] parameters = { 3.72920, -0.00269500, 0.59470, -0.001093, 0.003351, 0.03539, -0.003355};
            // NorthCoord is again divided by 1000 here, as in the north thinning model, and DG
            // enters with its tenfold scaling from the constructor.
            return parameters[0] + parameters[1] * cd.Altitude + parameters[2] * cd.PrivateOwner + parameters[3] * cd.NorthCoord / 1000.0 + parameters[4] * cd.DG + parameters[5] * cd.BasalArea + parameters[6] * cd.Volume0;
        }

        internal static double GetVolumeOtherFellingSouth(CommonData cd)
        {
            double[] parameters = { -5.47250, 0.36670, 0.04318, 0.003435, -0.0004135, 0.4822, 0.07736 };
            // MeanSIPineSISpruce enters both alone and multiplied by Bald, so the site-index
            // effect changes with age.
            return parameters[0] + parameters[1] * cd.PrivateOwner + parameters[2] * cd.MeanHeight + parameters[3] * cd.DG + parameters[4] * cd.MeanSIPineSISpruce * cd.Bald + parameters[5] * cd.Thinning1 + parameters[6] * cd.MeanSIPineSISpruce;
        }
    }
}
