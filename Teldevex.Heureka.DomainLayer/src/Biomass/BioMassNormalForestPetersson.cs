using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /// <summary>
    /// Biomähtare äldre skog Petersson 1999 Rapport 66. TELDEVEX
    /// </summary>
    public class BioMassNormalForestPetersson : IBiomassEstablishedForest, IPlugin
    {
        /// <summary>
        /// A tree-level category; only these count as trees, while the saplings below are kept in a
        /// separate category.
        /// </summary>
        private const TreeCategoryType _validTreeCategory = TreeCategoryType.Tree | TreeCategoryType.IngrownTree | TreeCategoryType.WaitingTree;
        private const TreeCategoryType _validPlantCategory = TreeCategoryType.Sapling | TreeCategoryType.WaitingSapling;
        /// <summary>
        /// Ostkoordinat (RT90) skalad med 0.01
        /// </summary>
        double? _eastCoord;
        /// <summary>
        /// Nordkoordinat (RT90) skalad med 0.01
        /// </summary>
        double? _northCoord;
        /// <summary>
        /// Plugin name
        /// </summary>
        public string Name => "Petersson 1999 (report 66)";

        public BioMassNormalForestPetersson()
        {
        }

        #region IBioMass members

        /// <summary>
        /// SetupForPredictionUnit must run first for the same unit, because site index, altitude
        /// and coordinates are read from fields it sets. From BiomassData, d is age, c is diameter
        /// at breast height and r is radius growth; the calls below pass them in each model's own
        /// parameter order.
        /// </summary>
        public TreeBiomass CalculateTreeBiomass(Tree tree, int period)
        {
            BiomassData.GetBiomassParameters(tree, period, out double d, out double r, out double c);
            // Age is capped at 160, so an older tree gets the biomass of a 160-year-old tree of
            // the same size.
            if (d > 160)
            {
                d = 160; //This is the established limit for the height age curves for individual trees.
            }
            // When the site has no usable coordinate, these fall back to fixed values that depend
            // on species.
            double eastCoord = getEastCoordinate(tree);
            double northCoord = getNorthCoordinate(tree);

            double convFactor = BiomassConversionFactors.BiomassConversionFactor(tree.Species);
            // Bark is computed first because stem biomass is reduced by it, leaving the stem value
            // under bark.
            double barkBiomass = BarkBiomass(tree.SpeciesGroup, c, r, d, northCoord);
            // Only one of the two site indices is non-zero; the other was set to 0 by
            // SetupForPredictionUnit.
            double stemBiomass = convFactor * StemBiomass(tree.SpeciesGroup, _siteIndexPine, _siteIndexSpruce, d, c, r, northCoord);
            stemBiomass -= barkBiomass; //  reduce stembiomass by biomassbarkk
            double branchBiomass = convFactor * BranchBiomass(tree.SpeciesGroup, d, c, r);
            double needleBiomass = NeedleBiomass(tree.SpeciesGroup, c, r, d, _altitude);
            // Needles are capped at half the branch biomass, which includes needles. For example,
            // branches 10 and needles 7 give needles 5 and branches 5.
            needleBiomass = Math.Min(0.5 * branchBiomass, needleBiomass); // växtlighetslagen kräver att minst 50 % av bruttokronan är grön, annars räknas kvistfria stammen som kvist.
            // After this subtraction, branch biomass excludes needles, so the components do not
            // double count.
            branchBiomass -= needleBiomass;
            double deadBranchBiomass = convFactor * DeadBranchBiomass(tree.SpeciesGroup, d, c, r, _altitude, eastCoord);
            double stumpRootBiomass = convFactor * StumpAndRoot5mmBiomass(tree.SpeciesGroup, c, d);
            double root2mmBiomass = convFactor * StumpAndRoot2mmBiomass(tree.SpeciesGroup, c, d);
            // Fine roots are the 2 mm total minus the 5 mm total, clamped at 0 so a crossing of
            // the two models never yields a negative part.
            double dfineRootBiomass = root2mmBiomass > stumpRootBiomass ? root2mmBiomass - stumpRootBiomass : 0.0;

            return new TreeBiomass(barkBiomass, branchBiomass, deadBranchBiomass, needleBiomass, stemBiomass, stumpRootBiomass, dfineRootBiomass);
        }

        /// <summary>
        /// Caches per-unit site values in instance fields; the instance therefore holds state for
        /// one prediction unit and period at a time.
        /// </summary>
        public void SetupForPredictionUnit(PredictionUnit p, int period)
        {
            // Only the dominant species' site index is kept, and the other is zeroed so its model
            // term drops out.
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
            _peat = p.SiteData.Peat ? 1 : 0;
            // Only positive RT90 values are accepted, scaled by 0.01; for example, X = 1518200
            // gives 15182. Zero or negative clears the field, and species defaults are used
            // instead.
            if (p.SiteData.CoordinatesRT90.X > 0)
            {
                _eastCoord = 0.01 * p.SiteData.CoordinatesRT90.X;
            }
            else
            {
                _eastCoord = null;
            }
            if (p.SiteData.CoordinatesRT90.Y > 0)
            {
                _northCoord = 0.01 * p.SiteData.CoordinatesRT90.Y;
            }
            else
            {
                _northCoord = null;
            }
        }
        #endregion

        #region Calculation functions

        /// <summary>
        /// Calculate Stem biomass (over bark) using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="siteIndexPine">Site index Pine</param>
        /// <param name="siteIndexSpruce">Site index Spruce</param>
        /// <param name="age">Age (at breast height) in years</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="radius5yrInc">Annual radius (cm) at breast height (without bark)</param>
        /// <returns></returns>
        public static double StemBiomass(SpeciesGroupCode specisGroupCode, double siteIndexPine, double siteIndexSpruce, double age, double diameterBH, double radius5yrInc, double northCoord)
        {
            // The same coefficient set serves pine, contorta and larch; every species not listed
            // uses the broadleaf set.
            double[] coeffs = null;
            double logbias = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineStemCoeff;
                    logbias = pineStemLogbias;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceStemCoeff;
                    logbias = spruceStemLogbias;
                    break;
                default:
                    coeffs = leafStemCoeff;
                    logbias = leafStemLogbias;
                    break;
            }
            // The order of the values must match the coefficient order exactly (10 entries:
            // intercept plus 9 terms). Growth and age must be positive for their logarithms. A
            // zero coefficient switches a term off; for example, the broadleaf set uses log(d+7)
            // instead of log(d+25).
            return calcBiomass(coeffs, logbias, Math.Log(diameterBH + 25.0), Math.Log(diameterBH + 7.0), diameterBH, radius5yrInc, Math.Log(radius5yrInc), Math.Log(age), siteIndexSpruce, siteIndexPine, northCoord);
        }
        /// <summary>
        /// Calculate Branch biomass including needle (over bark) using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="age">Age</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="radius5yrInc">Annual radius (cm) at breast height (without bark)</param>
        /// <returns></returns>
        public static double BranchBiomass(SpeciesGroupCode specisGroupCode, double age, double diameterBH, double radius5yrInc)
        {
            double[] coeffs = null;
            double logbias = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineBranchCoeff;
                    logbias = pineBranchLogbias;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceBranchCoeff;
                    logbias = spruceBranchLogbias;
                    break;
                default:
                    coeffs = leafBranchCoeff;
                    logbias = leafBranchLogbias;
                    break;
            }
            // Coefficient arrays here hold an intercept plus three terms: log diameter, log growth
            // and log age.
            return calcBiomass(coeffs, logbias, Math.Log(diameterBH), Math.Log(radius5yrInc), Math.Log(age));
        }
        /// <summary>
        /// Calculate dead branch biomass using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="age">Age</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="growth">Annual radius (cm) at breast height (without bark)</param>
        /// <returns></returns>
        public static double DeadBranchBiomass(SpeciesGroupCode specisGroupCode, double age, double diameterBH, double growth, double altitude, double ecoord)
        {
            double[] coeffs = null;
            double logbias = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineDBranchCoeff;
                    logbias = pineDBranchLogbias;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceDBranchCoeff;
                    logbias = spruceDBranchLogbias;
                    break;
                default:
                    coeffs = leafDBranchCoeff;
                    logbias = leafDBranchLogbias;
                    break;
            }
            // Altitude and the east coordinate enter linearly; spruce and broadleaf sets have 0
            // there, so location affects pine only.
            return calcBiomass(coeffs, logbias, Math.Log(diameterBH), Math.Log(growth), Math.Log(age), altitude, ecoord);
        }
        /// <summary>
        /// Calculate Bark biomass using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="radius5yrInc">Annual radius (cm) at breast height (without bark)</param>
        /// <returns></returns>
        public static double BarkBiomass(SpeciesGroupCode specisGroupCode, double diameterBH, double radius5yrInc, double age, double ncoord)
        {
            double[] coeffs = null;
            double logbias = 0.0;
            double offset = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineBarkCoeff;
                    logbias = pineBarkLogbias;
                    offset = pineBarkOffset;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceBarkCoeff;
                    logbias = spruceBarkLogbias;
                    offset = spruceBarkOffset;
                    break;
                default:
                    coeffs = leafBarkCoeff;
                    logbias = leafBarkLogbias;
                    offset = leafBarkOffset;
                    break;
            }
            // The species offset is added to the diameter before the logarithm; for example, for
            // pine with d = 20 the first term is log(33).
            return calcBiomass(coeffs, logbias, Math.Log(diameterBH + offset), Math.Log(radius5yrInc), Math.Log(age), ncoord);
        }
        /// <summary>
        /// Calculate Needle biomass using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="growth">Annual radius (cm) at breast height (without bark)</param>
        /// <returns></returns>
        public static double NeedleBiomass(SpeciesGroupCode specisGroupCode, double diameterBH, double growth, double age, double altitude)
        {
            double[] coeffs = null;
            double logbias = 0.0;

            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineNeedleCoeff;
                    logbias = pineNeedleLogbias;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceNeedleCoeff;
                    logbias = spruceNeedleLogbias;
                    break;
                default:
                    // Broadleaf foliage uses a different model that takes the diameter multiplied
                    // by 0.1 and ignores growth, age and altitude.
                    return FoliageBiomassBirch_Repola2008(0.1 * diameterBH);
            }
            // Only pine has a non-zero altitude coefficient.
            return calcBiomass(coeffs, logbias, Math.Log(diameterBH), Math.Log(growth), Math.Log(age), altitude);
        }
        /// <summary>
        /// Calculate Stump biomass using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="peat">Is growing site a swamp (?)</param>
        /// <returns></returns>
        public static double StumpBiomass(SpeciesGroupCode specisGroupCode, double diameterBH, double peat)
        {
            double[] coeffs = null;
            double logbias = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineStumpCoeff;
                    logbias = pineStumpLogbias;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceStumpCoeff;
                    logbias = spruceStumpLogbias;
                    break;
                default:
                    coeffs = leafStumpCoeff;
                    logbias = leafStumpLogbias;
                    break;
            }
            // The peat value is used as a linear 0/1 term multiplied by the last coefficient.
            return calcBiomass(coeffs, logbias, Math.Log(diameterBH), peat);
        }
        /// <summary>
        /// Calculate Stump and root biomass with diameter at 2 mm using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="age">Age</param>
        /// <returns></returns>
        public static double StumpAndRoot2mmBiomass(SpeciesGroupCode specisGroupCode, double diameterBH, double age)
        {
            double[] coeffs = null;
            double logbias = 0.0;
            double dh1 = 0.0, dh2 = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineRoot2mmCoeff;
                    logbias = pineRoot2mmLogbias;
                    // The diameter enters as d/(d+k) rather than as a logarithm; for example, pine
                    // with d = 20 gives 20/133 ≈ 0.150.
                    dh1 = diameterBH / (diameterBH + 113);
                    dh2 = diameterBH / age;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceRoot2mmCoeff;
                    logbias = spruceRoot2mmLogbias;
                    dh1 = diameterBH / (diameterBH + 138);
                    dh2 = diameterBH / age;
                    break;
                // For birch dh2 stays 0, and its coefficient is 0 as well, so age has no effect.
                case SpeciesGroupCode.Birch:
                    coeffs = birchRoot2mmCoeff;
                    logbias = birchRoot2mmLogbias;
                    dh1 = diameterBH / (diameterBH + 225);
                    break;
                // Species other than pine, spruce and birch use the spruce root model.
                default:
                    coeffs = spruceRoot2mmCoeff;
                    logbias = spruceRoot2mmLogbias;
                    dh1 = diameterBH / (diameterBH + 138);
                    dh2 = diameterBH / age;
                    break;
            }
            // Age must be non-zero for pine and spruce, since dh2 divides by it.
            return calcBiomass(coeffs, logbias, dh1, dh2);
        }
        /// <summary>
        /// Calculate Stump and root biomass with diameter at 5 mm using Petersson 1999 Rapport 66 European Forest Institute
        /// </summary>
        /// <param name="specisGroupCode">Species code</param>
        /// <param name="diameterBH">Diameter at breast height (cm)</param>
        /// <param name="age">Age</param>
        /// <returns></returns>
        public static double StumpAndRoot5mmBiomass(SpeciesGroupCode specisGroupCode, double diameterBH, double age)
        {
            double[] coeffs = null;
            double logbias = 0.0;
            double dh1 = 0.0, dh2 = 0.0;
            switch (specisGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    coeffs = pineRoot5mmCoeff;
                    logbias = pineRoot5mmLogbias;
                    // The constants differ from the 2 mm model, so the two totals can cross; the
                    // caller clamps their difference.
                    dh1 = diameterBH / (diameterBH + 113);
                    dh2 = diameterBH / age;
                    break;
                case SpeciesGroupCode.Spruce:
                    coeffs = spruceRoot5mmCoeff;
                    logbias = spruceRoot5mmLogbias;
                    dh1 = diameterBH / (diameterBH + 142);
                    dh2 = diameterBH / age;
                    break;
                case SpeciesGroupCode.Birch:
                    coeffs = birchRoot5mmCoeff;
                    logbias = birchRoot5mmLogbias;
                    dh1 = diameterBH / (diameterBH + 138);
                    break;
                default:
                    coeffs = spruceRoot5mmCoeff;
                    logbias = spruceRoot5mmLogbias;
                    dh1 = diameterBH / (diameterBH + 142);
                    dh2 = diameterBH / age;
                    break;
            }
            return calcBiomass(coeffs, logbias, dh1, dh2);
        }

        /// <summary>
        /// Linear predictor: eta = coeff[0] + the sum of var[i]*coeff[i+1], so coeff needs at least
        /// var.Length+1 entries. Adding half of logbias corrects the log-scale back-transform, and
        /// the result is scaled by 0.001. For example, eta = 0 and logbias = 0 give 0.001.
        /// </summary>
        private static double calcBiomass(double[] coeff, double logbias, params double[] var)
        {
            double eta = coeff[0];
            for (int i = 0; i < var.Length; i++)
            {
                eta += var[i] * coeff[i + 1];
            }
            return 0.001 * Math.Exp(eta + 0.5 * logbias);
        }

        /// <summary>
        /// biomass of foliage68, also base on VMI data, but smaller than model
        /// page 27 out of 47, Eq. 6a. Used 0.1 cm for sample stems<5cm, diameter unit cm,
        /// </summary>
        /// <param name="diameter"></param>
        /// <returns></returns>
        public static double FoliageBiomassBirch_Repola2008(double diameter)
        {
            double b1 = -29.566;
            double b2 = 33.372;
            // The input diameter is transformed before the d/(d+2) term; for example, diameter 4
            // gives d = 7 and 7/9 ≈ 0.778.
            double d = 2.0 + 1.25 * diameter;
            double eta = 0.13874436925511607 + b1 + b2 * (d / (d + 2.0));
            return Math.Exp(eta);
        }

        #endregion
        #region local vars

        /// <summary>
        /// The site coordinate always wins; otherwise the value depends on species group, on the
        /// same 0.01 scale.
        /// </summary>
        double getNorthCoordinate(Tree t)
        {
            if (_northCoord.HasValue)
            {
                return _northCoord.Value; // Northcoordinate provided by the site data - use it
            }
            if (t.SpeciesGroup == SpeciesGroupCode.Spruce)
            {
                return 67220.0; //corresponds to 6722000 m in RT90 coordinate system  
            }
            if (t.SpeciesGroup == SpeciesGroupCode.Pine || t.SpeciesGroup == SpeciesGroupCode.Contorta || t.SpeciesGroup == SpeciesGroupCode.Larch)
            {
                return 67828.0; //corresponds to 6782800 m in RT90 coordinate system  
            }
            return 68043.0; //corresponds to 6804300 m in RT90 coordinate system  
        }

        double getEastCoordinate(Tree t)
        {
            if (_eastCoord.HasValue)
            {
                return _eastCoord.Value; // Eastcoordinate provided by the site data - use it
            }
            if (t.SpeciesGroup == SpeciesGroupCode.Spruce)
            {
                return 15056.0; //corresponds to 1505600 m in RT90 coordinate system    
            }
            // Pine membership is taken from SpeciesCodeConverter.Pines here.
            if (SpeciesCodeConverter.Pines.Contains(t.SpeciesGroup))
            {
                return 15182.0; //corresponds to 1518200 m in RT90 coordinate system    
            }
            return 15305.0; //corresponds to 1530500 m in RT90 coordinate system    
        }

        #region variabl för biomassa

        /// <summary>
        /// coefficients for Stem under bark, measured, Petersson 1999 Rapport 66,page 49 out of 70
        /// </summary>
        private static double[] pineStemCoeff = { -7.674621, 3.155671, 0, -0.002197, -0.002665, 0.084427, 0.253227, 0.028478, 0.031435, 8.342E-6 };
        private static double pineStemLogbias = 0.031694681;
        private static double[] spruceStemCoeff = { -6.83931, 3.57845, 0, -0.003042, -0.002763, 0.093033, 0.111347, 0.012148, 0.011586, -2.0194E-5 };
        private static double spruceStemLogbias = 0.029135076;
        private static double[] leafStemCoeff = { -3.091932, 0, 2.479648, 0, 0, 0, 0.243747, 0.022185, 0.022955, 0 };
        private static double leafStemLogbias = 0.039310993;
        /// <summary>
        /// sampel mebrenected  biomass branches -including needlses -PEtersson 1999 Rapport 66, European Forest Institute
        /// </summary>
        private static double[] pineBranchCoeff = { -2.53322, 1.989129, 0.387203, 0.105315 };
        private static double pineBranchLogbias = 0.122066384;
        private static double[] spruceBranchCoeff = { -0.718621, 1.74081, 0.348379, 0.180503 };
        private static double spruceBranchLogbias = 0.083088063;
        private static double[] leafBranchCoeff = { -2.782537, 2.276815, 0.228528, 0 };
        private static double leafBranchLogbias = 0.203879341;
        /// <summary>
        /// Dead branches
        /// </summary>
        private static double[] pineDBranchCoeff = { 1.596001, 2.441173, -0.437497, -0.711616, -0.001358, -0.000129 };
        private static double pineDBranchLogbias = 0.58874929;
        private static double[] spruceDBranchCoeff = { -1.763738, 2.6162, -0.745459, -0.359509, 0, 0 };
        private static double spruceDBranchLogbias = 0.630007313;
        private static double[] leafDBranchCoeff = { -2.059091, 1.657683, 0, 0, 0, 0 };
        private static double leafDBranchLogbias = 1.27346711;
        /// <summary>
        /// Bark biomass
        /// </summary>
        private static double[] pineBarkCoeff = { -1.340149, 2.209719, -0.001986, 0, -2.4146E-5 };
        private static double pineBarkOffset = 13.0;
        private static double pineBarkLogbias = 0.072587136;
        private static double[] spruceBarkCoeff = { -4.084706, 2.397166, -0.066053, 0.151696, 0 };
        private static double spruceBarkOffset = 10.0;
        private static double spruceBarkLogbias = 0.051797208;
        private static double[] leafBarkCoeff = { -3.24449, 2.52542, 0, 0.329744, -3.018E-05 };
        private static double leafBarkOffset = 18.0;
        private static double leafBarkLogbias = 0.064938329;

        /// <summary>
        /// Needle biomass
        /// </summary>
        private static double[] pineNeedleCoeff = { -2.597267, 1.506121, 0.571366, 0.20813, 0.00087 };
        private static double pineNeedleLogbias = 0.127827701;
        private static double[] spruceNeedleCoeff = { -1.130238, 1.485407, 0.514648, 0.206901, 0 };
        private static double spruceNeedleLogbias = 0.09518459;
        /// <summary>
        /// Stump biomass
        /// </summary>
        private static double[] pineStumpCoeff = { -2.205281, 2.339527, 0.342786 };
        private static double pineStumpLogbias = 0.079992809;
        private static double[] spruceStumpCoeff = { -1.980469, 2.339527, 0.342786 };
        private static double spruceStumpLogbias = 0.079992809;
        private static double[] leafStumpCoeff = { -1.980469, 2.339527, 0.342786 };
        private static double leafStumpLogbias = 0.079992809;
        /// <summary>
        /// Stump and root biomass 2 mm diameter
        /// </summary>
        private static double[] pineRoot2mmCoeff = { 3.62193, 11.07117, -0.05029 };
        private static double pineRoot2mmLogbias = 0.1104631696;
        private static double[] spruceRoot2mmCoeff = { 4.69287, 10.457, -0.03057 };
        private static double spruceRoot2mmLogbias = 0.102842076100;
        private static double[] birchRoot2mmCoeff = { 6.1708, 10.01111, 0 };
        private static double birchRoot2mmLogbias = 0.1315222756;
        /// <summary>
        /// Stump and root biomass 5 mm diameter
        /// </summary>
        private static double[] pineRoot5mmCoeff = { 3.57249, 11.07427, -0.05119 };
        private static double pineRoot5mmLogbias = 0.111789922490;
        private static double[] spruceRoot5mmCoeff = { 4.60559, 10.60542, -0.02489 };
        private static double spruceRoot5mmLogbias = 0.0963047089;
        private static double[] birchRoot5mmCoeff = { 4.90864, 9.91194, 0 };
        private static double birchRoot5mmLogbias = 0.19518724;
        #endregion

        double _siteIndexPine;
        double _siteIndexSpruce;
        double _altitude;
        int _peat; //Reserved for the Stump and Root function which adapts to peat by adding this value to its calculation

        #endregion
    }
}
