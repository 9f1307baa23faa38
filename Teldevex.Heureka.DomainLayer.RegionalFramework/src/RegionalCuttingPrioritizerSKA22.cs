/*
 * Estimates, for one treatment unit, how likely final felling, thinning and other felling are, and
 * stores the result on the treatment class as precalculated priorities. Stand inputs are gathered
 * into a CommonData instance, either derived from a TreatmentClass, copied from a TestData row, or
 * read from a short array. AssignPriority then passes that data through three steps in a fixed
 * order: region-specific linear predictors (GetFFunction), a second region-specific linear mix of
 * those three predictors (GetPFunction), and an exponential normalisation (GetPriorityDivisor and
 * GetPriority). The region of the CommonData instance selects every coefficient set, and a region
 * outside the four handled cases yields 0 at each linear step.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Stateless apart from its nested types: every calculation method is static, and the two
    /// AssignPriority instance methods only write to the TreatmentClass they are given.
    /// </summary>
    internal class RegionalCuttingPrioritizerSKA22
    {
        /// <summary>
        /// The three outcomes that get their own predictor and probability; a fourth, implicit
        /// outcome is the reference term 1 in GetPriorityDivisor.
        /// </summary>
        internal enum PriorityTreatment { FinalFelling, Thinning, OtherFelling }

        /// <summary>
        /// Holds one row of region-specific input columns as doubles. The constructor fills it by
        /// fixed index positions, and CommonData(TestData) maps part of it onto CommonData.
        /// </summary>
        public class TestData
        {

            /// <summary>
            /// Set before the per-region parser runs, and later copied into CommonData, where it
            /// picks the coefficient sets.
            /// </summary>
            internal RegionCode2022 RegionCode2022 { get; set; }


            // Identifiers
            internal double Taxar { get; set; }
            internal double TraktNr { get; set; }
            internal double PalslagNr { get; set; }
            internal double DelytaNr { get; set; }
            internal double TaxarPeriod2 { get; set; }

            // Site Variables
            internal double Alov { get; set; }
            internal double Mhjd { get; set; }
            internal double DG0 { get; set; }
            internal double St100 { get; set; }
            internal double NyGalF1 { get; set; }
            internal double SIM { get; set; }
            internal double ALD30 { get; set; }
            internal double MHJD2 { get; set; }
            internal double IALD40 { get; set; }
            internal double IALD60 { get; set; }
            internal double IALD80 { get; set; }
            internal double VOLgGRY0 { get; set; }
            internal double ALD10 { get; set; }
            internal double SIMxBALD { get; set; }
            internal double SIMxHJD { get; set; }
            internal double ROJP23 { get; set; }
            internal double ROTSt0 { get; set; }
            internal double PRIV { get; set; }
            internal double GRYgALD { get; set; }
            internal double Gry02 { get; set; }

            // Probability of Felling Variables
            internal double FS { get; set; }
            internal double FG { get; set; }
            internal double FD { get; set; }
            internal double FR { get; set; }
            internal double ATG { get; set; }
            internal double DIV1 { get; set; }
            internal double FD1 { get; set; }
            internal double GRY1002 { get; set; }

            // Predicted Probability Variables
            internal double testS { get; set; }
            internal double testG { get; set; }
            internal double testD { get; set; }
            internal double testR { get; set; }
            internal double fS { get; set; }
            internal double fG { get; set; }
            internal double fD { get; set; }
            internal double efS { get; set; }
            internal double efG { get; set; }
            internal double efD { get; set; }
            internal double sum_plus_1 { get; set; }
            internal double P_S { get; set; }
            internal double P_G { get; set; }
            internal double P_D { get; set; }
            internal double P_Roj { get; set; }

            /// <summary>
            /// These properties are filled only by the region layouts that contain them, and stay 0
            /// for the other regions.
            /// </summary>
            internal double Bald { get; set; }
            internal double NyTeldevexF2 { get; set; }
            internal double ALD40 { get; set; }
            internal double ST1002_div_100 { get; set; }
            internal double BALD2 { get; set; }
            internal double ITorr { get; set; }
            internal double GamFD { get; set; }
            internal double Akust { get; set; }
            internal double VOL0 { get; set; }
            internal double ALD50 { get; set; }
            internal double NyTeldevexF1 { get; set; }
            internal double NORDg1000 { get; set; }
            internal double ORT { get; set; }


            /// <summary>
            /// The region chooses which column layout is applied to parameters. Each layout reads
            /// fixed indexes, so an array shorter than the highest index of its layout throws
            /// IndexOutOfRangeException. The Mid layout needs 49 entries, South needs 50, and both
            /// Norrland layouts need 43.
            /// </summary>
            public TestData(double[] parameters, RegionCode2022 regionCode2022)
            {
                RegionCode2022 = regionCode2022;
                switch (regionCode2022)
                {
                    case RegionCode2022.NorrlandNorth: NorrlandNorthParameters(parameters); break;

                    case RegionCode2022.NorrlandSouth: NorrlandSouthParameters(parameters); break;

                    case RegionCode2022.Mid: MidSwedenParameters(parameters); break;

                    case RegionCode2022.South: SouthSwedenParameters(parameters); break;
                    // For any other region code no column is read, so every property except
                    // RegionCode2022 keeps its default 0.
                    default: break;
                }
            }

            /// <summary>
            /// Column layout for RegionCode2022.Mid, with the highest index read being 48. The same
            /// property can sit at different indexes in different regions; for example, St100 is
            /// column 25 here, 27 for South and 10 for NorrlandSouth. The index lists therefore
            /// must not be shared between regions.
            /// </summary>
            private void MidSwedenParameters(double[] parameters)
            {
                Taxar = parameters[0];
                TraktNr = parameters[1];
                PalslagNr = parameters[2];
                DelytaNr = parameters[3];
                TaxarPeriod2 = parameters[4];
                Alov = parameters[5];
                Mhjd = parameters[6];
                DG0 = parameters[7];

                NyGalF1 = parameters[9];
                SIM = parameters[10];

                ALD30 = parameters[11];
                MHJD2 = parameters[12];
                IALD40 = parameters[13];
                IALD60 = parameters[14];
                IALD80 = parameters[15];

                VOLgGRY0 = parameters[16];
                ALD10 = parameters[17];
                SIMxBALD = parameters[18];
                SIMxHJD = parameters[19];
                ROJP23 = parameters[20];
                ROTSt0 = parameters[21];
                PRIV = parameters[22];
                GRYgALD = parameters[23];
                Gry02 = parameters[24];
                St100 = parameters[25];

                FS = parameters[26];
                FG = parameters[27];
                FD = parameters[28];
                FR = parameters[29];
                ATG = parameters[30];
                DIV1 = parameters[31];
                FD1 = parameters[32];
                GRY1002 = parameters[33];

                testS = parameters[34];
                testG = parameters[35];
                testD = parameters[36];
                testR = parameters[37];

                fS = parameters[38];
                fG = parameters[39];
                fD = parameters[40];

                efS = parameters[41];
                efG = parameters[42];
                efD = parameters[43];

                sum_plus_1 = parameters[44];
                P_S = parameters[45];
                P_G = parameters[46];
                P_D = parameters[47];
                P_Roj = parameters[48];
            }

            /// <summary>
            /// Column layout for RegionCode2022.South. There is no DelytaNr column, so TaxarPeriod2
            /// moves to index 3, and the final P_Roj column is index 49.
            /// </summary>
            private void SouthSwedenParameters(double[] parameters)
            {
                Taxar = parameters[0];
                TraktNr = parameters[1];
                PalslagNr = parameters[2];
                TaxarPeriod2 = parameters[3];
                Alov = parameters[4];
                Bald = parameters[5];
                Mhjd = parameters[6];
                DG0 = parameters[7];

                NyTeldevexF2 = parameters[9];
                NyGalF1 = parameters[10];
                SIM = parameters[11];

                ALD30 = parameters[12];
                ALD40 = parameters[13];
                ALD50 = parameters[14];
                MHJD2 = parameters[15];
                ST1002_div_100 = parameters[16];
                BALD2 = parameters[17];
                IALD40 = parameters[18];
                IALD60 = parameters[19];

                VOLgGRY0 = parameters[20];
                ALD10 = parameters[21];
                SIMxBALD = parameters[22];
                SIMxHJD = parameters[23];
                ROTSt0 = parameters[24];
                PRIV = parameters[25];
                ITorr = parameters[26];
                St100 = parameters[27];
                ATG = parameters[32];
                DIV1 = parameters[33];
                FD1 = parameters[34];

                FS = parameters[35];
                FG = parameters[36];
                FD = parameters[37];
                FR = parameters[38];

                fS = parameters[39];
                fG = parameters[40];
                fD = parameters[41];

                efS = parameters[42];
                efG = parameters[43];
                efD = parameters[44];

                sum_plus_1 = parameters[45];
                P_S = parameters[46];
                P_G = parameters[47];
                P_D = parameters[48];
                P_Roj = parameters[49];
            }

            /// <summary>
            /// Column layout for RegionCode2022.NorrlandSouth. It reads Akust, Bald and VOL0
            /// columns, which the Mid layout does not have, and it has no test columns before fS.
            /// </summary>
            private void NorrlandSouthParameters(double[] parameters)
            {
                Taxar = parameters[0];
                TraktNr = parameters[1];
                PalslagNr = parameters[2];
                DelytaNr = parameters[3];
                TaxarPeriod2 = parameters[4];
                Akust = parameters[5];
                Alov = parameters[6];
                Bald = parameters[7];
                Mhjd = parameters[8];
                VOL0 = parameters[9];
                St100 = parameters[10];
                ALD40 = parameters[11];
                ALD50 = parameters[12];
                MHJD2 = parameters[13];
                BALD2 = parameters[14];
                VOLgGRY0 = parameters[15];
                NyTeldevexF1 = parameters[16];
                NyGalF1 = parameters[17];
                ALD10 = parameters[18];
                SIMxBALD = parameters[19];
                ROJP23 = parameters[20];
                NORDg1000 = parameters[21];
                ROTSt0 = parameters[22];
                PRIV = parameters[23];
                ITorr = parameters[24];
                FS = parameters[25];
                FG = parameters[26];
                FD = parameters[27];
                FR = parameters[28];
                ATG = parameters[29];
                DIV1 = parameters[30];
                FD1 = parameters[31];

                fS = parameters[32];
                fG = parameters[33];
                fD = parameters[34];

                efS = parameters[35];
                efG = parameters[36];
                efD = parameters[37];

                sum_plus_1 = parameters[38];
                P_S = parameters[39];
                P_G = parameters[40];
                P_D = parameters[41];
                P_Roj = parameters[42];
            }

            /// <summary>
            /// Column layout for RegionCode2022.NorrlandNorth. It is the only layout that fills
            /// ORT, which becomes CommonData.Ort for the NorrlandNorth and other region functions.
            /// </summary>
            private void NorrlandNorthParameters(double[] parameters)
            {
                Taxar = parameters[0];
                TraktNr = parameters[1];
                PalslagNr = parameters[2];
                DelytaNr = parameters[3];
                TaxarPeriod2 = parameters[4];
                Akust = parameters[5];
                Alov = parameters[6];
                Mhjd = parameters[7];
                VOL0 = parameters[8];
                DG0 = parameters[9];
                NyGalF1 = parameters[10];
                ALD40 = parameters[11];
                ALD50 = parameters[12];
                MHJD2 = parameters[13];
                BALD2 = parameters[14];

                ALD10 = parameters[15];
                SIMxBALD = parameters[16];
                ORT = parameters[17];
                NORDg1000 = parameters[18];
                ROTSt0 = parameters[19];
                PRIV = parameters[20];
                FS = parameters[21];
                FG = parameters[22];
                FD = parameters[23];
                FR = parameters[24];
                ATG = parameters[25];
                DIV1 = parameters[26];
                FD1 = parameters[27];

                testS = parameters[28];
                testG = parameters[29];
                testD = parameters[30];
                testR = parameters[31];

                fS = parameters[32];
                fG = parameters[33];
                fD = parameters[34];

                efS = parameters[35];
                efG = parameters[36];
                efD = parameters[37];

                sum_plus_1 = parameters[38];
                P_S = parameters[39];
                P_G = parameters[40];
                P_D = parameters[41];
                P_Roj = parameters[42];
            }
        }

        /// <summary>
        /// The covariate set used by the GetFFunction variants. All properties have private
        /// setters, so each value is fixed by whichever of the three constructors built the
        /// instance. A property that a constructor does not assign stays 0, and in the linear
        /// predictors that drops its term.
        /// </summary>
        public class CommonData
        {
            internal double Ald10 { get; private set; }
            internal double Ald30 { get; private set; }
            internal double Ald40 { get; private set; }
            internal double Ald50 { get; private set; }
            internal double Akust { get; private set; }
            internal double Alov { get; private set; }
            internal double Bald { get; private set; }
            internal double Bald2 { get; private set; }
            internal double DG0 { get; private set; }
            internal double GalPer1 { get; private set; }
            internal double Gry02 { get; private set; }
            internal double Gry1002 { get; private set; }
            internal double IALD40 { get; private set; }
            internal double IALD60 { get; private set; }
            internal double IALD80 { get; private set; }
            internal double Mhjd { get; private set; }
            internal double Mhjd2 { get; private set; }
            internal double Nord_1000 { get; private set; }
            internal double Ort { get; private set; }
            internal double PRIV { get; private set; }
            internal double RojP23 { get; private set; }
            internal double RotSt0 { get; private set; }
            internal double SIM { get; private set; }
            internal double Simbald { get; private set; }
            internal double Simhjd { get; private set; }
            internal double TeldevexPer1 { get; private set; }
            internal double TeldevexPer2 { get; private set; }
            internal double St100 { get; private set; }
            internal double St1002_100 { get; private set; }
            internal double Torr { get; private set; }
            internal double Vol0 { get; private set; }
            internal double VolgGry0 { get; private set; }
            internal RegionCode2022 RegionCode2022 { get; private set; }

            /// <summary>
            /// Assigned only by the TreatmentClass constructor; the other two constructors leave it
            /// null.
            /// </summary>
            TreatmentUnit _treatmentUnit;

            /// <summary>
            /// Derives every covariate from the treatment unit's state before treatment, its site
            /// data and its tree lists. The region comes from the site's county, so the chosen
            /// coefficients follow the unit's location.
            /// </summary>
            public CommonData(TreatmentClass tc)
            {
                var treatmentUnit = tc.TreatmentUnit;
                _treatmentUnit = treatmentUnit;

                // The three returned periods are compared later only with the values 1, 2 and 3 to
                // build indicator covariates.
                int cleaningPeriod = treatmentUnit.Treatments.Find(TreatmentType.Cleaning, 4, TreatmentType.FinalFelling | TreatmentType.PostBroadleaf);
                int thinningPeriod = treatmentUnit.Treatments.Find(TreatmentType.Thinning, 3, TreatmentType.FinalFelling | TreatmentType.PostBroadleaf);
                int finalFellingPeriod = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling, 3, TreatmentType.FinalFelling | TreatmentType.PostBroadleaf);

                // Computed once, because both St100 and Gry1002 come from the same pass over all
                // prediction units.
                var treesResults = GetCalculationsOnTrees(treatmentUnit);

                // These are absolute distances from fixed ages; for a mean age of 35, the values
                // are Ald10 = 25, Ald30 = 5, Ald40 = 5 and Ald50 = 15.
                Ald10 = Math.Abs(treatmentUnit.Before.MeanAgeTotalExclOverstorey - 10);
                Ald30 = Math.Abs(treatmentUnit.Before.MeanAgeTotalExclOverstorey - 30);
                Ald40 = Math.Abs(treatmentUnit.Before.MeanAgeTotalExclOverstorey - 40);
                Ald50 = Math.Abs(treatmentUnit.Before.MeanAgeTotalExclOverstorey - 50);
                // When no distance to the coast is recorded, Akust is 0, so that term adds
                // nothing.
                Akust = treatmentUnit.SiteData.DistanceToCoast.HasValue ? treatmentUnit.SiteData.DistanceToCoast.Value : 0;
                Alov = tc.GetDeciduousProportionExclOverstorey();
                Bald = treatmentUnit.Before.MeanAgeTotalExclOverstorey;
                Bald2 = Bald * Bald;
                // Scales the mean diameter by 10 before it enters the Mid and South predictors.
                DG0 = treatmentUnit.Before.MeanDiameterDgExclOverstorey * 10.0;
                // A 0/1 indicator that is 1 only when the thinning period found above is exactly
                // 1.
                GalPer1 = thinningPeriod == 1 ? 1 : 0;
                var basalArea = treatmentUnit.Before.BasalAreaExclOverstorey;
                Gry02 = basalArea * basalArea;
                {
                    // The braces only limit the scope of the local ba; Gry1002 is the square of
                    // the basal area summed over trees with diameter above 10.
                    var ba = treesResults.basalAreaOver10;
                    Gry1002 = ba * ba;
                }
                // These are nested step indicators using strict comparisons: age 40 gives all
                // three 0, age 65 gives 1, 1, 0, and age 85 gives 1, 1, 1.
                IALD40 = Bald > 40.0 ? 1 : 0;
                IALD60 = Bald > 60.0 ? 1 : 0;
                IALD80 = Bald > 80.0 ? 1 : 0;
                Mhjd = treatmentUnit.Before.MeanHeightExclOverstorey;
                Mhjd2 = Mhjd * Mhjd;
                // The north coordinate is divided by 1000; a missing coordinate gives 0 rather
                // than an exception.
                Nord_1000 = treatmentUnit.SiteData.NorthCoordinate.HasValue ? treatmentUnit.SiteData.NorthCoordinate.Value / 1000.0 : 0;
                // Casts the vegetation type code to int and gives 1 only when it lies in the range
                // 1 to 6, inclusive of both ends.
                Ort = (int)treatmentUnit.SiteData.VegetationTypeCode >= 1 && (int)treatmentUnit.SiteData.VegetationTypeCode <= 6 ? 1 : 0;
                PRIV = treatmentUnit.OwnerType == OwnerType.Private ? 1 : 0;
                // 1 when the cleaning period found above is 2 or 3, otherwise 0.
                RojP23 = (cleaningPeriod == 2 || cleaningPeriod == 3) ? 1 : 0;
                {
                    var stems = treatmentUnit.Before.NoOfStems;
                    // Guarded so that zero or negative stem counts give 0 rather than the NaN that
                    // Math.Sqrt returns for a negative argument.
                    RotSt0 = stems > 0.0 ? Math.Sqrt(stems) : 0.0;
                }
                // The arithmetic mean of the pine and spruce site indices; Simbald and Simhjd are
                // its products with age and height.
                SIM = (treatmentUnit.SiteData.SiteIndexPine + treatmentUnit.SiteData.SiteIndexSpruce) / 2.0;
                Simbald = SIM * Bald;
                Simhjd = SIM * Mhjd;
                // Two mutually exclusive indicators for the final felling period being 1 or 2; any
                // other period leaves both at 0.
                TeldevexPer1 = finalFellingPeriod == 1 ? 1 : 0;
                TeldevexPer2 = finalFellingPeriod == 2 ? 1 : 0;
                St100 = treesResults.stemsOver10;
                // The squared stem count divided by 100; for St100 = 500 this gives 2500.
                St1002_100 = St100 * St100 / (double)100;
                Torr = treatmentUnit.SiteData.SoilMoistCode == SoilMoistureType.Dry ? 1 : 0;
                Vol0 = treatmentUnit.Before.VolumeExclOverstorey;
                // Volume per unit of basal area. A basal area of 0 or less gives 0 instead of the
                // infinity or NaN that double division would return.
                VolgGry0 = basalArea > 0 ? Vol0 / basalArea : 0;

                // This must be set for the instance to be used, because GetFFunction and
                // GetPFunction switch on it.
                RegionCode2022 = treatmentUnit.SiteData.County.ToRegionCode2022();
            }

            /// <summary>
            /// Reads 11 values at fixed positions 0 to 10. Together they cover the covariates of
            /// the NorrlandSouth final-felling and thinning functions, and every other property
            /// stays 0.
            /// </summary>
            public CommonData(double[] parameters, RegionCode2022 regionCode2022)
            {
                RegionCode2022 = regionCode2022;
                Mhjd = parameters[0];
                Ald50 = parameters[1];
                Bald2 = parameters[2];
                Mhjd2 = parameters[3];
                VolgGry0 = parameters[4];
                Akust = parameters[5];
                Alov = parameters[6];
                PRIV = parameters[7];
                St100 = parameters[8];
                RojP23 = parameters[9];
                Ald40 = parameters[10];
                // Bald is recovered from its square, so it is always non-negative whatever the
                // sign behind parameters[2].
                Bald = Math.Sqrt(Bald2);
            }

            /// <summary>
            /// Copies input columns one to one from a parsed TestData row; a value the row's region
            /// layout did not fill arrives here as 0.
            /// </summary>
            public CommonData(TestData data)
            {
                Ald10 = data.ALD10;
                Ald30 = data.ALD30;
                Ald40 = data.ALD40;
                Ald50 = data.ALD50;
                Akust = data.Akust;
                Alov = data.Alov;
                Bald = data.Bald;
                Bald2 = data.BALD2;
                DG0 = data.DG0;
                // These mappings are where TestData column names differ from CommonData names;
                // NyGalF1 feeds the GalPer1 indicator, and the two final-felling period flags come
                // from the two columns numbered 1 and 2.
                GalPer1 = data.NyGalF1;
                Gry02 = data.Gry02;
                Gry1002 = data.GRY1002;
                IALD40 = data.IALD40;
                IALD60 = data.IALD60;
                IALD80 = data.IALD80;
                Mhjd = data.Mhjd;
                Mhjd2 = data.MHJD2;
                Nord_1000 = data.NORDg1000;
                Ort = data.ORT;
                PRIV = data.PRIV;
                RojP23 = data.ROJP23;
                RotSt0 = data.ROTSt0;
                SIM = data.SIM;
                Simbald = data.SIMxBALD;
                Simhjd = data.SIMxHJD;
                TeldevexPer1 = data.NyTeldevexF1;
                TeldevexPer2 = data.NyTeldevexF2;
                St100 = data.St100;
                St1002_100 = data.ST1002_div_100;
                Torr = data.ITorr;
                Vol0 = data.VOL0;
                VolgGry0 = data.VOLgGRY0;
                RegionCode2022 = data.RegionCode2022;
            }

            /// <summary>
            /// Sums stems and basal area for valid trees with diameter above 10 in each prediction
            /// unit. Each unit's sums are then scaled by its expansion factor times its weight
            /// before the results are added across units. With no prediction units, or no
            /// qualifying trees, both totals are 0.
            /// </summary>
            private OnTreesResults GetCalculationsOnTrees(TreatmentUnit treatmentUnit)
            {
                double stemsOver10 = 0.0;
                double basalAreaOver10 = 0.0;

                foreach (var pred in treatmentUnit.PredictionUnits)
                {
                    double stemsOver10Pred = 0.0;
                    double basalAreaOver10Pred = 0.0;
                    foreach (var tree in pred.Trees.Valid)
                    {
                        double stems = tree.Stems;
                        // The comparison is strict, so a tree with a diameter of exactly 10 is
                        // left out of both sums.
                        if (tree.Diameter > 10f)
                        {
                            stemsOver10Pred += stems;
                            // Each tree's basal area is multiplied by its stem count and by
                            // 0.0001; for BasalArea 113 and 2 stems, this adds 0.0226.
                            basalAreaOver10Pred += tree.BasalArea * stems * 0.0001;
                        }
                    }

                    // The same factor scales both sums; for an expansion factor of 50 and a weight
                    // of 0.5, the sums of the example above become 50 stems and 0.565.
                    double expWeight = pred.TreeExpansionFactor * pred.Weight;
                    stemsOver10 += stemsOver10Pred * expWeight;
                    basalAreaOver10 += basalAreaOver10Pred * expWeight;
                }

                return new OnTreesResults(stemsOver10, basalAreaOver10);
            }

            /// <summary>
            /// A private carrier for the two totals that GetCalculationsOnTrees returns.
            /// </summary>
            class OnTreesResults
            {
                public OnTreesResults(double stems, double basalArea)
                {
                    stemsOver10 = stems;
                    basalAreaOver10 = basalArea;
                }

                internal double stemsOver10 { get; private set; }
                internal double basalAreaOver10 { get; private set; }
            }
        }

        /// <summary>
        /// Builds CommonData from the treatment class itself and then follows the same steps as the
        /// overload that takes a CommonData argument.
        /// </summary>
        public void AssignPriority(TreatmentClass treatmentClass)
        {
            var cd = new CommonData(treatmentClass);
            // All three predictors must exist before any GetPFunction call, because each
            // probability score mixes all three of them.
            var fF = GetFFunction(PriorityTreatment.FinalFelling, cd);
            var fT = GetFFunction(PriorityTreatment.Thinning, cd);
            var fO = GetFFunction(PriorityTreatment.OtherFelling, cd);

            var yF = GetPFunction(PriorityTreatment.FinalFelling, cd, fF, fT, fO);
            var yT = GetPFunction(PriorityTreatment.Thinning, cd, fF, fT, fO);
            var yO = GetPFunction(PriorityTreatment.OtherFelling, cd, fF, fT, fO);

            // The three results form a normalised exponential with an implicit reference outcome,
            // so the values stored below always sum to 1 - 1/divisor, not to 1.
            var divisor = GetPriorityDivisor(yF, yT, yO);
            var xF = GetPriority(yF, divisor);
            var xT = GetPriority(yT, divisor);
            var xO = GetPriority(yO, divisor);

            // Other felling is removed by giving half of its share to each of the other two
            // outcomes; for yF = yT = yO = 0, each share is 0.25, which gives xF = xT = 0.375 and
            // xO = 0.
            xF += xO * 0.5;
            xT += xO * 0.5;
            xO = 0;

            treatmentClass.PrecalculatedPriorities = new TreatmentClass.TreatmentPriorities(xF, xT, xO);
        }

        /// <summary>
        /// Uses the CommonData it is given as-is, so its region and covariates need not come from
        /// treatmentClass, yet the result is still written to
        /// treatmentClass.PrecalculatedPriorities.
        /// </summary>
        public void AssignPriority(TreatmentClass treatmentClass, CommonData cd)
        {
            var fF = GetFFunction(PriorityTreatment.FinalFelling, cd);
            var fT = GetFFunction(PriorityTreatment.Thinning, cd);
            var fO = GetFFunction(PriorityTreatment.OtherFelling, cd);

            var yF = GetPFunction(PriorityTreatment.FinalFelling, cd, fF, fT, fO);
            var yT = GetPFunction(PriorityTreatment.Thinning, cd, fF, fT, fO);
            var yO = GetPFunction(PriorityTreatment.OtherFelling, cd, fF, fT, fO);

            var divisor = GetPriorityDivisor(yF, yT, yO);
            var xF = GetPriority(yF, divisor);
            var xT = GetPriority(yT, divisor);
            var xO = GetPriority(yO, divisor);

            xF += xO * 0.5;
            xT += xO * 0.5;
            xO = 0;

            treatmentClass.PrecalculatedPriorities = new TreatmentClass.TreatmentPriorities(xF, xT, xO);
        }


        /// <summary>
        /// The leading 1 is the reference outcome's term, which is exp(0). A score above about 709
        /// makes Math.Exp return infinity, and the quotients in GetPriority then become NaN or
        /// infinity.
        /// </summary>
        internal static double GetPriorityDivisor(double y1, double y2, double y3)
        {
            return 1 + Math.Exp(y1) + Math.Exp(y2) + Math.Exp(y3);
        }

        /// <summary>
        /// Divides exp(x) by the shared divisor; the three calls made with one divisor give shares
        /// of a single total.
        /// </summary>
        internal static double GetPriority(double x, double divisor) => Math.Exp(x) / divisor;


        /// <summary>
        /// Each case is an intercept c[0] plus c[i] times the i-th covariate, taken in the order
        /// they appear in the return expression. Each array's length therefore must match its term
        /// count.
        /// </summary>
        internal static double GetFFunctionNorrlandNorth(PriorityTreatment treatment, CommonData cd)
        {
            switch (treatment)
            {
                case PriorityTreatment.FinalFelling:
                    {
                        double[] c = new double[] { -9.42, 0.486, -0.577, 0.0584, -0.000261, -0.01087, 0.001089 };
                        return c[0] + c[1] * cd.Mhjd + c[2] * cd.PRIV + c[3] * cd.Ald50 + c[4] * cd.Bald2 + c[5] * cd.Mhjd2 + c[6] * cd.Simbald;
                    }
                case PriorityTreatment.Thinning:
                    {
                        double[] c = new double[] { -11.79, 0.00305, -0.01681, 1.176, -1.389, -0.0389, -0.03004 };
                        return c[0] + c[1] * cd.Akust + c[2] * cd.Alov + c[3] * cd.Mhjd + c[4] * cd.GalPer1 + c[5] * cd.Ald40 + c[6] * cd.Mhjd2;
                    }
                case PriorityTreatment.OtherFelling:
                    {
                        double[] c = new double[] { 8.4, 0.00845, -0.001785, 0.00345, 0.668 };
                        return c[0] + c[1] * cd.Alov + c[2] * cd.Nord_1000 + c[3] * cd.Vol0 + c[4] * cd.PRIV;
                    }
                // An enum value outside the three cases gives a predictor of 0.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same intercept-plus-terms form as the NorrlandNorth function; its other-felling
        /// predictor uses the 0/1 flag for final felling in period 1.
        /// </summary>
        internal static double GetFFunctionNorrlandSouth(PriorityTreatment treatment, CommonData cd)
        {
            switch (treatment)
            {
                case PriorityTreatment.FinalFelling:
                    {
                        double[] c = new double[] { -13.24, 0.685, 0.0517, -0.000178, -0.01584, 0.392 };
                        return c[0] + c[1] * cd.Mhjd + c[2] * cd.Ald50 + c[3] * cd.Bald2 + c[4] * cd.Mhjd2 + c[5] * cd.VolgGry0;
                    }
                case PriorityTreatment.Thinning:
                    {
                        double[] c = new double[] { -8.18, -0.0026, -0.01062, 0.664, 0.319, 0.000639, 0.454, -0.0581, 0.0335, -0.01602 };
                        return c[0] + c[1] * cd.Akust + c[2] * cd.Alov + c[3] * cd.Mhjd + c[4] * cd.PRIV + c[5] * cd.St100 + c[6] * cd.RojP23 + c[7] * cd.Ald40 + c[8] * cd.Ald50 + c[9] * cd.Mhjd2;
                    }
                case PriorityTreatment.OtherFelling:
                    {
                        double[] c = new double[] { -4.614, 0.1513, -0.01049, -0.00192, 0.719, 1.973 };
                        return c[0] + c[1] * cd.Mhjd + c[2] * cd.Bald + c[3] * cd.Vol0 + c[4] * cd.PRIV + c[5] * cd.TeldevexPer1;
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same form; the final-felling predictor uses three nested age indicators, so its age
        /// contribution grows in steps.
        /// </summary>
        internal static double GetFFunctionMid(PriorityTreatment treatment, CommonData cd)
        {
            switch (treatment)
            {
                case PriorityTreatment.FinalFelling:
                    {
                        double[] c = new double[] { -13.44, 0.270, -0.674, -0.00446, 0.226, -0.000237, -0.01086, 0.4547, 2.119, 0.779, 0.779 };
                        // For a mean age of 85, all three indicators are 1, which adds 2.119 +
                        // 0.779 + 0.779 = 3.677; for age 50, only 2.119 is added.
                        return c[0] + c[1] * cd.Mhjd + c[2] * cd.PRIV + c[3] * cd.DG0 + c[4] * cd.SIM + c[5] * cd.Gry02 + c[6] * cd.Simhjd + c[7] * cd.VolgGry0 + c[8] * cd.IALD40 + c[9] * cd.IALD60 + c[10] * cd.IALD80;
                    }
                case PriorityTreatment.Thinning:
                    {
                        double[] c = new double[] { -6.828, -0.01501, 0.5173, 0.326, 0.000659, -1.189, 0.36, -0.04622, -0.01413, 0.000999 };
                        return c[0] + c[1] * cd.Alov + c[2] * cd.Mhjd + c[3] * cd.PRIV + c[4] * cd.St100 + c[5] * cd.GalPer1 + c[6] * cd.RojP23 + c[7] * cd.Ald30 + c[8] * cd.Mhjd2 + c[9] * cd.Simbald;
                    }
                case PriorityTreatment.OtherFelling:
                    {
                        double[] c = new double[] { -5.546, 0.00435, 0.3150, 0.003344, 0.411, 0.0718, -0.432 };
                        return c[0] + c[1] * cd.Alov + c[2] * cd.PRIV + c[3] * cd.DG0 + c[4] * cd.GalPer1 + c[5] * cd.SIM + c[6] * cd.IALD60;
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same form; the thinning predictor is the only one that uses the dry-soil indicator Torr
        /// and the scaled squared stem count St1002_100.
        /// </summary>
        internal static double GetFFunctionSouth(PriorityTreatment treatment, CommonData cd)
        {
            switch (treatment)
            {
                case PriorityTreatment.FinalFelling:
                    {
                        double[] c = new double[] { -10.39, 0.0348, 0.0920, -0.78, 0.1349, -0.00154, 0.1551, 0.747, 0.905 };
                        return c[0] + c[1] * cd.Bald + c[2] * cd.Mhjd + c[3] * cd.GalPer1 + c[4] * cd.SIM + c[5] * cd.Simbald + c[6] * cd.VolgGry0 + c[7] * cd.IALD40 + c[8] * cd.IALD60;
                    }
                case PriorityTreatment.Thinning:
                    {
                        double[] c = new double[] { -6.217, -0.00372, 0.3428, 0.002396, -0.703, -0.0992, 0.04041, -0.00889, 0.001388, 0.535, -0.000072 };
                        return c[0] + c[1] * cd.Alov + c[2] * cd.Mhjd + c[3] * cd.St100 + c[4] * cd.GalPer1 + c[5] * cd.Ald30 + c[6] * cd.Ald40 + c[7] * cd.Mhjd2 + c[8] * cd.Simbald + c[9] * cd.Torr + c[10] * cd.St1002_100;
                    }
                case PriorityTreatment.OtherFelling:
                    {
                        double[] c = new double[] { -2.501, -0.1449, 0.3800, 0.001837, 0.02143, -0.02277, -0.000435, 0.00572 };
                        return c[0] + c[1] * cd.Mhjd + c[2] * cd.PRIV + c[3] * cd.DG0 + c[4] * cd.Ald30 + c[5] * cd.Ald50 + c[6] * cd.Simbald + c[7] * cd.Simhjd;
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Dispatches on the CommonData region only; an unknown region gives 0 for every treatment.
        /// </summary>
        internal static double GetFFunction(PriorityTreatment treatment, CommonData cd)
        {
            switch (cd.RegionCode2022)
            {
                case RegionCode2022.NorrlandNorth: return GetFFunctionNorrlandNorth(treatment, cd);
                    
                case RegionCode2022.NorrlandSouth: return GetFFunctionNorrlandSouth(treatment, cd);
                    
                case RegionCode2022.Mid: return GetFFunctionMid(treatment, cd);

                case RegionCode2022.South: return GetFFunctionSouth(treatment, cd);
                // With every predictor at 0, GetPFunction still returns its own intercept, or 0
                // when the region is also unknown there.
                default: return 0;
            }
        }

        /// <summary>
        /// Returns p[0] + p[1]·fFinalFelling + p[2]·fThinning + p[3]·fOther. The coefficients
        /// depend on both the region and the requested treatment, and each treatment's own
        /// predictor has a coefficient near 1.
        /// </summary>
        internal static double GetPFunction(PriorityTreatment treatment, CommonData cd, double fFinalFelling, double fThinning, double fOther)
        {
            // Starts as four zeros, so an unknown region or treatment leaves p at zero and the
            // method returns 0. With all three scores at 0, AssignPriority then stores 0.375 for
            // both final felling and thinning.
            double[] p = new double[4];
            switch (cd.RegionCode2022)
            {
                case RegionCode2022.NorrlandNorth:
                    switch (treatment)
                    {
                        case PriorityTreatment.FinalFelling: p = new double[] { 0.8192, 0.9667, 0.0544, 0.178 }; break;
                        case PriorityTreatment.Thinning: p = new double[] { 0.7105, -0.0152, 0.9803, 0.2044 }; break;
                        case PriorityTreatment.OtherFelling: p = new double[] { 0.2755, 0.0147, -0.0038, 1.0732 }; break;
                    }
                    break;

                case RegionCode2022.NorrlandSouth:
                    switch (treatment)
                    {
                        case PriorityTreatment.FinalFelling: p = new double[] { 0.4187, 0.9849, 0.0237, 0.0699 }; break;
                        case PriorityTreatment.Thinning: p = new double[] { 0.5225, 0.0689, 0.9743, 0.0654 }; break;
                        case PriorityTreatment.OtherFelling: p = new double[] { 0.4947, 0.0526, -0.0122, 1.0696 }; break;
                    }
                    break;

                case RegionCode2022.Mid:
                    switch (treatment)
                    {
                        case PriorityTreatment.FinalFelling: p = new double[] { 0.4122, 1.0076, 0.1514, -0.07 }; break;
                        case PriorityTreatment.Thinning: p = new double[] { 0.5051, 0.0046, 0.9774, 0.1399 }; break;
                        case PriorityTreatment.OtherFelling: p = new double[] { 0.5953, 0.0457, 0.0778, 1.0106 }; break;
                    }
                    break;

                case RegionCode2022.South:
                    switch (treatment)
                    {
                        case PriorityTreatment.FinalFelling: p = new double[] { 0.4691, 0.9504, -0.02723, 0.191 }; break;
                        case PriorityTreatment.Thinning: p = new double[] { 0.5280, 0.0310, 0.9911, 0.1074 }; break;
                        case PriorityTreatment.OtherFelling: p = new double[] { 0.4409, 0.0093, 0.0521, 1.0559 }; break;
                    }
                    break;
            }

            // For NorrlandNorth thinning with fF = 1, fT = 2 and fO = 0, the result is 0.7105 -
            // 0.0152 + 1.9606 + 0 = 2.6559.
            return p[0] + p[1] * fFinalFelling + p[2] * fThinning + p[3] * fOther;
        }
    }
}
