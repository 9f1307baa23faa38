using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /// <summary>
    /// Calculates biomass according to Marklund (1988): Size and biomass of the Swedish-Nordic forests for the period 1983-1985.
    /// </summary>
    public class BioMassNormalForestMarklund : IBiomassEstablishedForest, IPlugin
    {
        /// <summary>
        /// Null coordinates mean none were given; the getters then fall back to per-species-group
        /// defaults.
        /// </summary>
        double? _eastCoord, _northCoord;
        double _siteIndexPine, _siteIndexSpruce, _altitude, _latitude;

        #region IPlugin Members

        /// <summary>
        /// The name of the biomass module.
        /// </summary>
        public string Name
        {
            get { return "Marklund 1988"; }
        }

        #endregion

        #region IBiomassFunction Members

        /// <summary>
        /// Evaluates the biomass for the tree with the coordinates, site indices, type
        /// and growth in DBH for the given period.
        /// The biomass is in ton dry material and the biomass is for:
        /// bark, stem (stem wood), branches, needles (foliage), belowground carbon below 5mm.
        /// </summary>
        /// <param name="tree">Tree to calculate biomass for.</param>
        /// <param name="period">Period number.</param>
        /// <returns>
        /// TreeBiomass object (in tonnes).    
        /// </returns>
        public TreeBiomass CalculateTreeBiomass(Tree tree, int period)
        {
            #region Init data

            double treeAgeBh, dbhGrowth, dbhDiameter;
            BiomassData.GetBiomassParameters(tree, period, out treeAgeBh, out dbhGrowth, out dbhDiameter);
            // Age at breast height is capped at 160 years.
            if (treeAgeBh > 160) treeAgeBh = 160;
            double treeHeight = tree.HeightArray[period] * 0.1; // dm to m
            // The functions take the logarithm of height, so a non-positive height, or a negative
            // age, returns an empty biomass.
            if ((treeHeight <= 0) || treeAgeBh < 0)
            {
                return new TreeBiomass(); // Tree is too young (negative age), or too small
            }
            
            // Bark thickness is multiplied by 10 to give mm, which is the unit the bark functions
            // expect.
            float barkDouble = tree.BarkThicknessArray[period] * 10; // cm to mm

            dbhGrowth /= 10;
            double crownLength = tree.CrownLengthArray[period] / 10.0; // dm to m
            // A crown length of 0 is taken as unknown and defaults to 80% of height for spruce and
            // 50% for other groups. For a 20 m spruce this gives 16 m, and it keeps the
            // crown-length logarithm finite.
            if (crownLength == 0.0)
            {
                crownLength = tree.SpeciesGroup == SpeciesGroupCode.Spruce ? 0.8 * treeHeight : 0.5 * treeHeight;
            }
            dbhDiameter /= 10; // mm to cm
            // The crown diameter is halved to a radius and divided by 10 like the other lengths.
            double crownRadius = tree.CrownDiameterArray[period] / 20.0;
            #endregion // init data

            double lnH = Math.Log(treeHeight);
            double lnCrownLength = Math.Log(crownLength);

            double barkBiomass;
            double stemBiomass;
            double needlesBiomass;
            double livingBranchesBiomass;
            double deadBranchesBiomass;
            double stumpRootBiomass5mm;
            double stumpRootBiomass2mm;

            // As written, the density factor multiplies stem, living and dead branches and roots,
            // but not bark or needles.
            double cf = BiomassConversionFactors.BiomassConversionFactor(tree.Species);

            double east = getEastCoordinate(tree);
            double north = getNorthCoordinate(tree);

            // The north coordinate fills both the ncoord and northCoordRt90 arguments.
            barkBiomass = BarkBiomass(tree.SpeciesGroup, dbhDiameter, treeHeight, lnH, barkDouble, treeAgeBh, north, _siteIndexPine, _siteIndexSpruce, north);
            stemBiomass = cf * StemBiomass(tree.SpeciesGroup, treeAgeBh, dbhDiameter, barkDouble, treeHeight, lnH);
            needlesBiomass = NeedleBiomass(tree.SpeciesGroup, dbhDiameter, treeHeight, lnH, treeAgeBh, crownLength, lnCrownLength, north);
            livingBranchesBiomass = cf * BranchBiomass(tree.SpeciesGroup, treeAgeBh, dbhDiameter, treeHeight, lnH, dbhGrowth, crownLength, lnCrownLength, crownRadius, _siteIndexPine, _siteIndexSpruce, north, needlesBiomass);
            deadBranchesBiomass = cf * DeadBranchBiomass(tree.SpeciesGroup, treeAgeBh, dbhDiameter, treeHeight, lnH, lnCrownLength, dbhGrowth, _altitude, east, north);
            // Diameter is in cm at this point; the root functions take mm, so it is multiplied by
            // 10.
            stumpRootBiomass5mm = cf * StumpAndRoot5mmBiomass(tree.SpeciesGroup, 10 * dbhDiameter, treeAgeBh); // dbhDiameter now in mm
            stumpRootBiomass2mm = cf * StumpAndRoot2mmBiomass(tree.SpeciesGroup, 10 * dbhDiameter, treeAgeBh);

            // The 2 mm total includes the 5 mm part; only the 2–5 mm share is stored, clamped at
            // 0.
            double stumpRootBiomass2mmTo5mm = stumpRootBiomass2mm > stumpRootBiomass5mm ? stumpRootBiomass2mm - stumpRootBiomass5mm : 0.0;
            return new TreeBiomass(barkBiomass, livingBranchesBiomass, deadBranchesBiomass, needlesBiomass, stemBiomass, stumpRootBiomass5mm, stumpRootBiomass2mmTo5mm);
        }

        /// <summary>
        /// Setups Marklund biomass functions for a specific prediction unit in the given period.
        /// </summary>
        /// <param name="p">Prediction unit.</param>
        /// <param name="period">Period during simulation.</param>
        public void SetupForPredictionUnit(PredictionUnit p, int period)
        {
            // Only the dominant species' site index is set and the other is 0. Terms such as those
            // in SpruceBarkG9 therefore use just one of the two.
            if (p.BeforeArray[period].DominantPineOrSpruce == SpeciesGroupCode.Spruce)
            {
                _siteIndexPine = 0.0;
                _siteIndexSpruce = p.BeforeArray[period].SiteIndexSpruce;
            }
            else
            {
                _siteIndexSpruce = 0.0;
                _siteIndexPine = p.BeforeArray[period].SiteIndexPine;
            }

            _altitude = p.SiteData.Altitude;
            _latitude = p.SiteData.Latitude;
            // A non-positive coordinate is treated as missing.
            if (p.SiteData.CoordinatesRT90.X > 0)
                _eastCoord = p.SiteData.CoordinatesRT90.X;
            else
                _eastCoord = null;
            if (p.SiteData.CoordinatesRT90.Y > 0)
                _northCoord = p.SiteData.CoordinatesRT90.Y;
            else
                _northCoord = null;
        }

        #endregion

        /// <summary>
        /// Stem biomass function (excluding bark) for pine, spruce and birch; birch is used for other species.
        /// </summary>
        /// <param name="sp">Species group.</param>
        /// <param name="treeAgeBh">Age at 1,3 m.</param>
        /// <param name="diameterBH">dbh at 1,3 m.</param>
        /// <param name="bark">Bark thickness in mm.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double StemBiomass(SpeciesGroupCode sp, double treeAgeBh, double diameterBH, double bark, double treeHeight, double lnTreeHeight)
        {
            // Pine, Contorta and Larch share the pine functions, and every group other than pine
            // and spruce uses the birch functions. The same split is used in the other dispatch
            // methods.
            switch (sp)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return PineStemExclBarkT6(diameterBH, treeHeight, lnTreeHeight);
                case SpeciesGroupCode.Spruce:
                    return SpruceStemExclBarkG5(diameterBH, treeHeight, lnTreeHeight);
                case SpeciesGroupCode.Birch:
                default:
                    return BirchStemExclBarkB5(diameterBH, lnTreeHeight);
            }
        }

        /// <summary>
        /// Branches biomass function.
        /// </summary>
        /// <param name="specisGroupCode">Species group.</param>
        /// <param name="treeAgeBh">Age at 1,3 m.</param>
        /// <param name="diameterBH">Dbh at 1,3 m.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param> 
        /// <param name="dbhGrowth_mm">Tree dbh growth last growth period (5 yrs).</param>
        /// <param name="crownLength">Crown length in m.</param>
        /// <param name="lnCrownLength">Natural logarithm of crown length.</param>
        /// <param name="crownRadius">Crown radius.</param>
        /// <param name="siteIndexPine">Site index (pine).</param>
        /// <param name="siteIndexSpruce">Site index (spruce).</param>
        /// <param name="ncoord">North coordinate in RT90 2,5 gon V.</param>
        /// <param name="foliage">Needles biomass in tonnes.</param>
        public static double BranchBiomass(SpeciesGroupCode specisGroupCode, double treeAgeBh,
            double diameterBH, double treeHeight, double lnTreeHeight,
            double dbhGrowth_mm, double crownLength, double lnCrownLength, double crownRadius,
            double siteIndexPine, double siteIndexSpruce, double ncoord, double foliage)
        {
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    // The pine and spruce living-branch functions include needles, so the foliage
                    // passed in is subtracted. The birch branch function is used as is.
                    // NeedleBiomass must therefore be computed first.
                    return PineLivingBranchesT14(diameterBH, lnTreeHeight) - foliage;
                case SpeciesGroupCode.Spruce:
                    return SpruceLivingBranchesG12(diameterBH, treeHeight, lnTreeHeight) - foliage;
                case SpeciesGroupCode.Birch:
                default:
                    return BirchLivingBranchesB13(diameterBH, lnTreeHeight, lnCrownLength, ncoord);
            }
        }

        /// <summary>
        /// Dead branch biomass function for Nordic coniferous and Birch.
        /// </summary>
        /// <param name="speciesGroupCode">Species group.</param>
        /// <param name="treeAgeBh">Age at 1,3 m.</param>
        /// <param name="diameterBH">Dbh at 1,3 m.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="dbhGrowth_mm">Dbh growth last period (5 yrs).</param>
        /// <param name="altitude">Altitude in m.</param>
        /// <param name="ecoord">East coordinate in RT90 2,5 gon V.</param>
        /// <param name="ncoord">North coordinate in RT90 2,5 gon V.</param>
        public static double DeadBranchBiomass(SpeciesGroupCode speciesGroupCode, double treeAgeBh,
            double diameterBH, double treeHeight, double lnTreeHeight,
            double lnCrownLength, double dbhGrowth_mm, double altitude, double ecoord, double ncoord)
        {
            switch (speciesGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return PineDeadBranchesT22(diameterBH, treeHeight, lnTreeHeight);
                case SpeciesGroupCode.Spruce:
                    return SpruceDeadBranchesG20(diameterBH, treeHeight, lnTreeHeight);
                case SpeciesGroupCode.Birch:
                default:
                    return BirchDeadBranchesB17(diameterBH, treeHeight, lnTreeHeight, altitude, ncoord);
            }
        }

        /// <summary>
        /// Bark biomass function for pine, spruce and birch.
        /// </summary>
        /// <param name="speciesGroupCode">Species group.</param>
        /// <param name="dbh">Dbh with bark in cm.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="barkThickness">Bark thickness in mm.</param>
        /// <param name="treeAgeBh">Age at 1.3 m.</param>
        /// <param name="ncoord">North coordinate in RT 90.</param>
        /// <param name="siteIndexPine">Site index (pine).</param>
        /// <param name="siteIndexSpruce">Site index (spruce).</param>
        /// <param name="northCoordRt90">North coordinate in RT 90.</param>
        public static double BarkBiomass(SpeciesGroupCode speciesGroupCode, double dbh, double treeHeight, double lnTreeHeight,
            double barkThickness, double treeAgeBh, double ncoord, double siteIndexPine, double siteIndexSpruce,
            double northCoordRt90)
        {
            switch (speciesGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return PineBarkT10(dbh, lnTreeHeight);
                case SpeciesGroupCode.Spruce:
                    return SpruceBarkG9(dbh, treeHeight, lnTreeHeight, siteIndexPine, siteIndexSpruce);
                case SpeciesGroupCode.Birch:
                default:
                    return BirchBarkB8(dbh, lnTreeHeight);
            }
        }

        /// <summary>
        /// Needles biomass function (for spruce and pine).
        /// </summary>
        /// <param name="speciesGroupCode">Species group.</param>
        /// <param name="diameterBH">Dbh at 1,3 m.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logaritnm of treeHeight.</param>
        /// <param name="treeAgeBh">Age in years at 1,3 m.</param>
        /// <param name="crownLength">Crown length in m.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="northCoordRt90">North coordinate in RT 90.</param>
        public static double NeedleBiomass(SpeciesGroupCode speciesGroupCode, double diameterBH, double treeHeight, double lnTreeHeight,
            double treeAgeBh, double crownLength, double lnCrownLength, double northCoordRt90)
        {
            switch (speciesGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return PineFoliageT19(diameterBH, treeHeight, lnTreeHeight, lnCrownLength, northCoordRt90);
                case SpeciesGroupCode.Spruce:
                    return SpruceFoliageG17(diameterBH, lnTreeHeight, lnCrownLength);
                case SpeciesGroupCode.Birch:
                default:
                    // Birch and all other non-conifer groups take their foliage from the Repola
                    // 2008 birch function, which uses diameter only.
                    return BioMassNormalForestPetersson.FoliageBiomassBirch_Repola2008(diameterBH);
            }
        }

        /// <summary>
        /// Stump and root biomass function where all roots > 2 mm are included.
        /// </summary>
        /// <param name="speciesGroupCode">Species group.</param>
        /// <param name="diameterBH">Dbh at 1,3 m.</param>
        /// <param name="treeAgeBh">Age in years at 1,3 m.</param>
        public static double StumpAndRoot2mmBiomass(SpeciesGroupCode speciesGroupCode, double diameterBH, double treeAgeBh)
        {
            return BioMassNormalForestPetersson.StumpAndRoot2mmBiomass(speciesGroupCode, diameterBH, treeAgeBh);
        }

        /// <summary>
        /// Stump and root biomass function where roots > 5 mm are included.
        /// </summary>
        /// <param name="speciesGroupCode">Species group.</param>
        /// <param name="diameterBH">Dbh at 1,3 m.</param>
        /// <param name="treeAgeBh">Age in years at 1,3 m.</param>
        public static double StumpAndRoot5mmBiomass(SpeciesGroupCode speciesGroupCode, double diameterBH, double treeAgeBh)
        {
            // A negative age means no age is known, and no root biomass is given.
            if (treeAgeBh < 0)
            {
                // No age - no biomass
                return 0;
            }
            return BioMassNormalForestPetersson.StumpAndRoot5mmBiomass(speciesGroupCode, diameterBH, treeAgeBh);
        }

        /// <summary>
        /// Log-linear model: res = coeff[0] + Σ var[i]·coeff[i+1], then exp(res + logbias/2)·1e-3,
        /// where the half-variance term corrects the log bias. coeff must hold one more entry than
        /// var. For example, coeff {1, 2}, var {3}, logbias 0 give exp(7)·1e-3 ≈ 1.097.
        /// </summary>
        static double calcBiomass(double[] coeff, double logbias, params double[] var)
        {
            double res = coeff[0];
            for (int i = 0; i < var.Length; i++)
            {
                res += var[i] * coeff[i + 1];
            }
            return 1e-3 * Math.Exp(res + 0.5 * logbias);
        }

        private double getNorthCoordinate(Tree t)
        {
            if (_northCoord.HasValue)
                return _northCoord.Value;
            // Default north coordinate per species group, used when the unit has no valid
            // coordinate.
            if (t.SpeciesGroup == Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce)
                return 6722000;
            else if (t.SpeciesGroup == Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Pine || t.SpeciesGroup == Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Contorta || t.SpeciesGroup == Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Larch)
                return 6782800;
            else
                return 6804300;
        }

        private double getEastCoordinate(Tree t)
        {
            if (_eastCoord.HasValue)
                return _eastCoord.Value;
            else if (t.SpeciesGroup == Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce)
                return 1505600.0;
            else if (SpeciesCodeConverter.Pines.Contains(t.SpeciesGroup))
                return 1518200.0;
            else
                return 1530500.0;
        }

        #region Statics

        // Stem, bark and branch biomasses are given from smaller branches upto 5 mm.

        /// <summary>
        /// Pine stem function (including bark).
        /// </summary>
        /// <param name="dbh">Dbh at 1,3 m.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double PineStemInclBarkT2(double dbh, double treeHeight, double lnTreeHeight)
        {
            // The Marklund functions share the form exp(a + b·dbh/(dbh+c) + height terms), with
            // dbh in cm and height in m.
            return Math.Exp(-2.66768 + 7.59390 * ((dbh) / (dbh + 13.0))
                + 0.01510 * treeHeight + 0.87990 * lnTreeHeight);
        }

        /// <summary>
        /// Pine stem function (excluding bark).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double PineStemExclBarkT6(double dbh, double treeHeight, double lnTreeHeight)
        {
            // Example: dbh 20 and height 15 give 20/34 = 0.588. Then −2.6864 + 7.6066·0.588 +
            // 0.02·15 + 0.8658·ln 15 ≈ 4.433, and exp(4.433) ≈ 84.2.
            return Math.Exp(-2.68640 + 7.60660 * ((dbh) / (dbh + 14.0))
                + 0.02000 * treeHeight + 0.86580 * lnTreeHeight);
        }

        /// <summary>
        /// Pine stem function (excluding bark).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="barkDouble">Cross bark in mm </param>
        /// <param name="treeAgeBh">age in years at 1,3 m.</param>
        public static double PineStemExclBarkT7(double dbh, double treeHeight, double lnTreeHeight, double barkDouble, double treeAgeBh)
        {
            return Math.Exp(-2.5325 + 7.8936 * ((dbh) / (dbh + 14.0))
                + 0.0231 * treeHeight + 0.7887 * lnTreeHeight
                - 0.1065 * Math.Log(barkDouble) + 0.00201 * treeAgeBh);
        }

        /// <summary>
        /// Pine bark function.
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double PineBarkT10(double dbh, double lnTreeHeight)
        {
            return Math.Exp(-3.2765 + 7.2482 * ((dbh) / (dbh + 16.0))
                + 0.4487 * lnTreeHeight);
        }

        /// <summary>
        /// Pine bark function.
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="barkDouble">Cross bark in mm.</param>
        public static double PineBarkT11(double dbh, double lnTreeHeight, double barkDouble)
        {
            // Double bark as a percentage of dbh, both in mm. For example, 10 mm of bark on a 20
            // cm dbh is 10/200·100 = 5%. A zero bark value makes the logarithm infinite.
            double barkPercent = barkDouble / (dbh * 10.0) * 100.0;
            return Math.Exp(-3.6065 + 7.0834 * ((dbh) / (dbh + 16.0))
                + 0.5086 * lnTreeHeight + 0.0255 * Math.Log(barkPercent));
        }



        /// <summary>
        /// Pine branch function (living).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double PineLivingBranchesT14(double dbh, double lnTreeHeight)
        {
            return Math.Exp(-2.5413 + 13.3955 * ((dbh) / (dbh + 10.0))
                - 1.1955 * lnTreeHeight);
        }

        /// <summary>
        /// Pine branch function (living).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="northCoordRt90">North coordinate in RT90 2,5 gon V.</param>
        public static double PineLivingBranchesT15(double dbh, double lnTreeHeight, double lnCrownLength, double northCoordRt90)
        {
            // The RT90 north coordinate is scaled down by 100000; for example, 6722000 becomes
            // 67.22.
            var north = northCoordRt90 / 100000.0;
            return Math.Exp(-0.9137 + 11.4337 * ((dbh) / (dbh + 10.0))
                - 1.4815 * lnTreeHeight + 0.9825 * lnCrownLength - 0.0235 * north);
        }

        /// <summary>
        /// Pine branch function (living).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="treeAgeBh">Age in years at 1,3 m.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="crownRadius">Crown radius</param>
        /// <param name="dbhGrowth5Yrs">Tree dbh growth last growth period (5 yrs).</param>
        public static double PineLivingBranchesT16(double dbh, double lnTreeHeight, double treeAgeBh, double lnCrownLength, double crownRadius, double dbhGrowth5Yrs)
        {
            // Crown radius, age and dbh growth must be positive, or their logarithms become
            // infinite or NaN.
            return Math.Exp(-2.8445 + 9.0891 * ((dbh) / (dbh + 10.0))
                - 1.1599 * lnTreeHeight + 0.6197 * lnCrownLength + 0.5372 * Math.Log(crownRadius)
                + 0.2011 * Math.Log(treeAgeBh) + 0.2142 * Math.Log(dbhGrowth5Yrs));
        }

        /// <summary>
        /// Pine branch function (dead).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double PineDeadBranchesT22(double dbh, double treeHeight, double lnTreeHeight)
        {
            return Math.Exp(-5.8926 + 7.1270 * ((dbh) / (dbh + 10.0))
                - 0.04650 * treeHeight + 1.10600 * lnTreeHeight);
        }

        /// <summary>
        /// Pine branch function (dead).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="treeAgeBh">Age in years at 1,3 m.</param>
        /// <param name="altitude">Altitude in m.</param>
        /// <param name="northCoordRt90">North coordinate RT90 2,5 gon V.</param>
        public static double PineDeadBranchesT23(double dbh, double treeHeight, double lnTreeHeight, double treeAgeBh, double altitude, double northCoordRt90)
        {
            // Altitude enters as altitude/1000, so 300 m contributes −1.0568·0.3.
            double north = northCoordRt90 / 100000.0;
            return Math.Exp(-0.9305 + 7.1889 * ((dbh) / (dbh + 10.0))
                - 0.0850 * treeHeight + 1.3027 * lnTreeHeight
                - 0.0702 * north - 1.0568 * altitude / 1000.0);
        }


        /// <summary>
        /// Pine needles function (living branches with needles).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="northCoordRt90">North coordinate in RT90 2,5 gon V.</param>
        public static double PineFoliageT19(double dbh, double treeHeight, double lnTreeHeight,
            double lnCrownLength, double northCoordRt90)
        {
            double north = northCoordRt90 / 100000.0;
            return Math.Exp(-2.60240 + 9.84710 * ((dbh) / (dbh + 7.0)) + 0.02600 * treeHeight
                - 1.67170 * lnTreeHeight + 1.04190 * lnCrownLength - 0.01230 * north);
        }


        /// <summary>
        /// Spruce stem function (including bark).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double SpruceStemInclBarkG2(double dbh, double treeHeight, double lnTreeHeight)
        {
            return Math.Exp(-2.1702 + 7.469 * ((dbh) / (dbh + 14.0))
                + 0.0289 * treeHeight + 0.6828 * lnTreeHeight);
        }

        /// <summary>
        /// Spruce stem function (excluding bark).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="h">Height in m.</param>
        /// <param name="lnH">Natural logarithm of treeHeight.</param>
        public static double SpruceStemExclBarkG5(double dbh, double h, double lnH)
        {
            return Math.Exp(-2.30320 + 7.23090 * ((dbh) / (dbh + 14.0))
                + 0.03550 * h + 0.70300 * lnH);
        }


        /// <summary>
        /// Spruce bark function.
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="siteIndexPine">Site index (Pine).</param>
        /// <param name="siteIndexSpruce">Site index (Spruce).</param>
        public static double SpruceBarkG9(double dbh, double treeHeight, double lnTreeHeight,
            double siteIndexPine, double siteIndexSpruce)
        {
            // Both site indices enter, but after setup one of them is always 0.
            return Math.Exp(-2.9427 + 7.2807 * ((dbh) / (dbh + 15.0))
                + 0.0341 * treeHeight + 0.3363 * lnTreeHeight
                - 0.0203 * siteIndexPine - 0.0208 * siteIndexSpruce);
        }

        /// <summary>
        /// Spruce branch function.
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double SpruceLivingBranchesG12(double dbh, double treeHeight, double lnTreeHeight)
        {
            return Math.Exp(-1.2063 + 10.9708 * ((dbh) / (dbh + 13.0))
                - 0.0124 * treeHeight - 0.4923 * lnTreeHeight);
        }

        /// <summary>
        /// Spruce branch function.
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="siteIndexPine">Site index pine.</param>
        /// <param name="siteIndexSpruce">Site index spruce.</param>
        public static double SpruceLivingBranchesG13(double dbh, double lnTreeHeight,
            double lnCrownLength, double siteIndexPine, double siteIndexSpruce)
        {
            return Math.Exp(-1.1209 + 10.4621 * ((dbh) / (dbh + 13.0))
                - 1.5211 * lnTreeHeight + 1.0179 * lnCrownLength
                + 0.0121 * siteIndexPine + 0.0110 * siteIndexSpruce);
        }


        /// <summary>
        /// Spruce branch function (dead).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double SpruceDeadBranchesG20(double dbh, double treeHeight, double lnTreeHeight)
        {
            return Math.Exp(-4.6351 + 3.6518 * ((dbh) / (dbh + 18.0))
                + 0.04930 * treeHeight + 1.01290 * lnTreeHeight);
        }


        /// <summary>
        /// Spruce branch function (dead).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        public static double SpruceDeadBranchesG21(double dbh, double lnTreeHeight, double lnCrownLength)
        {
            return Math.Exp(-5.3924 + 5.6333 * ((dbh) / (dbh + 18.0))
                + 2.7826 * lnTreeHeight - 1.7460 * lnCrownLength);
        }


        /// <summary>
        /// Spruce needles function.
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        public static double SpruceFoliageG17(double dbh, double lnTreeHeight, double lnCrownLength)
        {
            return Math.Exp(-1.5732 + 8.4127 * ((dbh) / (dbh + 12.0))
                - 1.5628 * lnTreeHeight + 1.4032 * lnCrownLength);
        }


        /// <summary>
        /// Birch stem function (excluding bark).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double BirchStemExclBarkB5(double dbh, double lnTreeHeight)
        {
            return Math.Exp(-3.30450 + 8.11840 * ((dbh) / (dbh + 11.0))
                + 0.97830 * lnTreeHeight);
        }



        /// <summary>
        /// Birch bark function.
        /// </summary>
        /// <param name="dbh">Diameter breast height</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        public static double BirchBarkB8(double dbh, double lnTreeHeight)
        {
            return Math.Exp(-4.07880 + 8.30190 * ((dbh) / (dbh + 14.0))
                + 0.74330 * lnTreeHeight);
        }

        /// <summary>
        /// Birch bark function.
        /// </summary>
        /// <param name="dbh">Diameter breast height</param>
        /// <param name="lnTreeHeight">Natural logarithm of tree height.</param>
        /// <param name="treeAgeBh">Age at 1,3 m</param>
        /// <param name="barkThickness">Bark thicknes in mm.</param>
        /// <param name="northCoordRt90">North coordinate in RT90 2,5 gon V.</param>
        public static double BirchBarkB9(double dbh, double lnTreeHeight, double treeAgeBh, double barkThickness, double northCoordRt90)
        {
            double north = northCoordRt90 / 100000.0;
            return Math.Exp(-3.643 + 6.9285 * ((dbh) / (dbh + 14.0))
                + 0.5898 * lnTreeHeight + 0.2772 * Math.Log(treeAgeBh)
                + 0.2038 * Math.Log(barkThickness)
                - 0.0137 * north);
        }


        /// <summary>
        /// Birch branch function (living).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="lnTreeHeight">Natural logarithm of tree height.</param>
        /// <param name="lnCrownLength">Natural logarithm of crownLength.</param>
        /// <param name="northCoordRt90">North coordinate in RT90 2,5 gon V.</param>
        public static double BirchLivingBranchesB13(double dbh, double lnTreeHeight,
            double lnCrownLength, double northCoordRt90)
        {
            double north = northCoordRt90 / 100000.0;
            return Math.Exp(0.0282 + 10.7485 * ((dbh) / (dbh + 10.0))
                - 1.2066 * lnTreeHeight + 1.0409 * lnCrownLength
                - 0.0415 * north);
        }



        /// <summary>
        /// Birch branch function (dead).
        /// </summary>
        /// <param name="dbh">Diameter breast height.</param>
        /// <param name="treeHeight">Height in m.</param>
        /// <param name="lnTreeHeight">Natural logarithm of treeHeight.</param>
        /// <param name="altitude">Altitude in m.</param>
        /// <param name="northCoordRt90">North coordinate in RT90 2,5 gon V.</param>
        public static double BirchDeadBranchesB17(double dbh, double treeHeight,
            double lnTreeHeight, double altitude, double northCoordRt90)
        {
            double north = northCoordRt90 / 100000.0;
            // For birch dead branches the dbh saturation constant is 30, and height enters both
            // linearly and as a logarithm.
            return Math.Exp(-0.6700 + 12.0799 * ((dbh) / (dbh + 30.0))
                - 0.3448 * treeHeight + 2.7062 * lnTreeHeight
                + 1.5634 * altitude / 1000.0
                - 0.0914 * north);
        }

        #endregion

    }
}
