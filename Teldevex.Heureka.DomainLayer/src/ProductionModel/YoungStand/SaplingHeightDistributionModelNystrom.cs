/*
 * Predicts a young stand's stems per hectare, species mix and per-species height distribution
 * parameters from site data, running a fixed chain of regression steps once at construction. After
 * q, site index and udim are fixed, step 1 gives the total stem count. Step 2 turns that total
 * into a conifer share, and step 3 splits the stems among species. For each included species, step
 * 4 predicts a mean height and a height variation, and step 5 turns these into a scale and a shape
 * parameter. Each step picks a coefficient array by regeneration type or species and adds up a
 * linear predictor; stochastic mode adds Gaussian noise whose variance is the array's SigmaP slot.
 * Results land in the inherited StemsPerSpecies, ScaleParameters, ShapeParameters and MeanHeights
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    /// <summary>
    /// Class implementing the sapling height-class model function in Heureka
    /// </summary>
    public class SaplingHeightDistributionModelNystrom : SaplingHeightDistribution
    {
        /// <summary>
        /// The q value, from calculatedQ(asinw) or from the test constructor; steps 1, 2 and 4B
        /// read it directly, and calculateUdim reads it too.
        /// </summary>
        private double _q;
        /// <summary>
        /// q floored at 45, so q 30 gives 45 and q 60 stays 60; steps 2 and 3 take the logarithm of
        /// this value instead of using _lnQ.
        /// </summary>
        private double _qind;
        /// <summary>
        /// Natural log of the unfloored q, used by steps 1 and 4B; a q of 0 makes it -Infinity.
        /// </summary>
        private double _lnQ;
        /// <summary>
        /// A probability between 0 and 1 in deterministic mode, 0 or 1 in stochastic mode, or the
        /// integer given to the test constructor; step 1 multiplies it by _lnQ.
        /// </summary>
        private double _udim;
        /// <summary>
        /// Site index, taken from the prediction unit's SiteIndexBreeded or from the test
        /// constructor; the contorta pine share in step 3 and the step 4A call read it directly.
        /// </summary>
        private double _siteIndex;
        /// <summary>
        /// Log of the site index used by steps 1 to 3; a site index of 0 gives -Infinity here.
        /// </summary>
        private double _lnSI;
        /// <summary>
        /// Ten times the main species mean height, floored at 15: a mean height of 1.2 gives 15 and
        /// 2.0 gives 20; step 1 divides q by it.
        /// </summary>
        private double _hind;
        private double _noOfPlants;
        /// <summary>
        /// Total stems per hectare from step 1; step 2 uses it as a predictor term and step 3
        /// splits it among species.
        /// </summary>
        private double _stemTotal;
        /// <summary>
        /// The first constructor replaces a null argument with an empty list; the other
        /// constructors keep the empty list from this initializer.
        /// </summary>
        private readonly IList<double> _periodLengths = new List<double>();

        /// <summary>
        /// Supplies region, site index, vegetation type and soil moisture; both full constructors
        /// dereference it and its SiteData at once, so a null unit throws there.
        /// </summary>
        private PredictionUnit _predictionUnit;
        /// <summary>
        /// Set inside initialize right after the base Initialize call; steps 2 and 3 and the step
        /// 4A lookup select their coefficients by it.
        /// </summary>
        private RegenerationType _regenerationType;

        /// <summary>
        /// Replacements for site index, q and udim, set only by the constructor that takes them;
        /// initialize uses them when _test is true.
        /// </summary>
        private double _siteIndexTest;
        private double _qTest;
        private int _udimTest;
        /// <summary>
        /// True only for objects built by the test constructor; it switches initialize to the test
        /// inputs and makes it record per-species results.
        /// </summary>
        private bool _test;

        /// <summary>
        /// Step 1's result after construction; an object built with the two-argument constructor
        /// runs no steps and reports 0.
        /// </summary>
        public double StemTotal 
        { 
            get { return _stemTotal; }
        }

        /// <summary>
        /// Filled only when _test is set, so outside the test constructor both shares read 0.
        /// </summary>
        private double _proportionConiferTest;
        private double _proportionDeciduousTest;
        /// <summary>
        /// Created only by the test constructor; with any other constructor it stays null.
        /// </summary>
        private Dictionary<SpeciesGroupCode, double> _heightVariationsTest;
        /// <summary>
        /// Created by both full constructors, but entries are added only when _test is set.
        /// </summary>
        private Dictionary<SpeciesGroupCode, double> _meanHeightsTest;

        public double ProportionOfConifer {
            get { return _proportionConiferTest; }
        }

        public double ProportionOfDeciduous {
            get { return _proportionDeciduousTest; }
        }

        /// <summary>
        /// Returns null unless the object came from the test constructor.
        /// </summary>
        public Dictionary<SpeciesGroupCode, double> HeightVariations {
            get { return _heightVariationsTest; }
        }

        /// <summary>
        /// 0 for sown, natural and extensive regeneration, 2 for every other type, chosen at the
        /// top of initialize.
        /// </summary>
        private double _plantAge;
        /// <summary>
        /// Key into _decidousTreeProp in step 3; a site without a region gives the enum's default
        /// value through GetValueOrDefault.
        /// </summary>
        private RegionCode2009 _nfiRegion;

        /// <summary>
        /// Slots shared by the six-entry step 5 beta arrays (B) and lambda arrays (C); only the
        /// lambda formula adds slot 5.
        /// </summary>
        internal const int Step5InterceptIndex = 0;
        internal const int Step5SpHeightIndex = 1;
        internal const int Step5InSpHeightIndex = 2;
        internal const int Step5SpCvhIndex = 3;
        internal const int Step5InSpCvhIndex = 4;
        internal const int Step5BBiasIndex = 5;

        /// <summary>
        /// Slots of the ten-entry step 4A arrays; SigmaP is the noise variance and Bias multiplies
        /// the deterministic result.
        /// </summary>
        private const int Step4AInterceptIndex = 0;
        private const int Step4AInHIndex = 1;
        private const int Step4ASiIndex = 2;
        private const int Step4AInSiIndex = 3;
        private const int Step4AHerbIndex = 4;
        private const int Step4ADryIndex = 5;
        private const int Step4AWetIndex = 6;
        private const int Step4ASigmaSIndex = 7;
        private const int Step4ASigmaPIndex = 8;
        private const int Step4ABiasIndex = 9;

        #region Step1 coeff indexes NaturalRegen

        // NaturalRegeneration
        private const int Step1InterceptIndex = 0;
        /// <summary>
        /// Slots of the thirteen-entry step 1 arrays; a zero coefficient drops that term from the
        /// predictor for that regeneration type.
        /// </summary>
        private const int Step1QIndex = 1;
        private const int Step1InQIndex = 2;
        private const int Step1HIndex = 3;
        private const int Step1InHIndex = 4;
        private const int Step1QonHindIndex = 5;
        private const int Step1InSiIndex = 6;
        private const int Step1WetIndex = 7;
        private const int Step1DryIndex = 8;
        private const int Step1UdimByInQIndex = 9;
        private const int Step1SigmaSIndex = 10;
        private const int Step1SigmaPIndex = 11;
        private const int Step1BiasIndex = 12;

        #endregion

        #region Step2 coeff indexes NaturalRegen

        // NaturalRegeneration
        private const int Step2InterceptIndex = 0;
        /// <summary>
        /// Slots of the twelve-entry step 2 arrays, including the all-zero deciduous plantation
        /// array.
        /// </summary>
        private const int Step2QIndex = 1;
        private const int Step2InQIndex = 2;
        private const int Step2NtotIndex = 3;
        private const int Step2InSiIndex = 4;
        private const int Step2WetIndex = 5;
        private const int Step2DryIndex = 6;
        private const int Step2RichIndex = 7;
        private const int Step2PoorIndex = 8;
        private const int Step2SigmaSIndex = 9;
        private const int Step2SigmaPIndex = 10;
        private const int Step2BiasIndex = 11;

        #endregion

        #region Step3 coeff indexes NaturalRegen

        // NaturalRegeneration
        private const int Step3InterceptIndex = 0;
        /// <summary>
        /// Slots of the fifteen-entry step 3 arrays; the PlSpruce slot is multiplied by the local
        /// mixedStandThis, which setStemsPerSpecies sets to 0.
        /// </summary>
        private const int Step3InQIndex = 1;
        private const int Step3PlSpruceIndex = 2;
        private const int Step3InSiIndex = 3;
        private const int Step3WetIndex = 4;
        private const int Step3DryIndex = 5;
        private const int Step3RichIndex = 6;
        private const int Step3PoorIndex = 7;
        private const int Step3HwodIndex = 8;
        private const int Step3HwdIndex = 9;
        private const int Step3ShrubsIndex = 10;
        private const int Step3LichenIndex = 11;
        private const int Step3SigmaSIndex = 12;
        private const int Step3SigmaPIndex = 13;
        private const int Step3BiasIndex = 14;

        #endregion

        #region Step 4b indexes

        /// <summary>
        /// Slots of the eight-entry step 4B arrays read by calculateHeightVariation.
        /// </summary>
        private const int Step4BInterceptIndex = 0;
        private const int Step4BHIndex = 1;
        private const int Step4BQIndex = 2;
        private const int Step4BInQIndex = 3;
        private const int Step4BNatFIndex = 4;
        private const int Step4BSigmaSIndex = 5;
        private const int Step4BSigmaPIndex = 6;
        private const int Step4BBiasIndex = 7;

        #endregion

        #region Step1 NatReg

        /// <summary>
        /// Step 1 coefficients for NaturalRegeneration and Extensive; the bias of 1.093 scales the
        /// deterministic exp term before 1 is subtracted.
        /// </summary>
        private static readonly double[] step1CoeffNRegeneration = {
            4.3328, //Intercept
            -0.0076, //Q
            1.2245, //lnq
            0, //H
            -0.2822, //lnh
            0, //Q/H
            0, //lnSi
            0.1693,//Wet
            -0.1295,//Dry
            0.1969, //udim * ln(q)
            0.0444, //SigmaS
            0.1334,//SigmaP
            1.093 //Bias
        };
        #endregion

        #region Step1 Sown

        /// <summary>
        /// Step 1 coefficients for the Sown regeneration type.
        /// </summary>
        private static readonly double[] step1CoeffPineSown = {
            5.48811, //Intercept
            0, //Q
            0.4274, //lnq
            0.0086, //H
            0, //lnh
            0.1341, //Q/H
            0, //lnSi
            0.2865,//Wet
            0,//Dry
            0.1741, //udim * ln(q)
            0.0543, //SigmaS
            0.1291,//SigmaP
            1.063 //Bias
        };
        #endregion

        #region Step1 PinePlantation

        /// <summary>
        /// Step 1 coefficients for PinePlantation, the only step 1 array with a nonzero lnSi term.
        /// </summary>
        private static readonly double[] step1CoeffPinePlanation = {
            0.8869, //Intercept
            -0.0252, //Q
            1.714, //lnq
            0.0070, //H
            0, //lnh
            0.1935, //Q/H
            0.2665, //lnSi
            0.1589,//Wet
            -0.0944,//Dry
            0.1907, //udim * ln(q)
            0.0405, //SigmaS
            0.142,//SigmaP
            1.103 //Bias
        };
        #endregion

        #region Step1 SprucePlantation

        /// <summary>
        /// Step 1 coefficients for SprucePlantation.
        /// </summary>
        private static readonly double[] step1CoeffSprucePlanation = {
            3.9939, //Intercept
            -0.0157, //Q
            0.9207, //lnq
            0.0172, //H
            0, //lnh
            0.2477, //Q/H
            0, //lnSi
            0.1696,//Wet
            0,//Dry
            0.1944, //udim * ln(q)
            0.0445, //SigmaS
            0.1455,//SigmaP
            1.117 //Bias
        };
        #endregion

        #region Step1 ContortaPlantation

        /// <summary>
        /// Step 1 coefficients for ContortaPlantation; getCoefficientArrayStep1 also returns them
        /// for DeciduousPlantation.
        /// </summary>
        private static readonly double[] step1CoeffContortaPlanation = {
            4.5904, //Intercept
            0, //Q
            0.6144, //lnq
            0, //H
            0, //lnh
            0.1687, //Q/H
            0, //lnSi
            0, //Wet
            -0.135,//Dry
            0.2444, //udim * ln(q)
            0.0205, //SigmaS
            0.092,//SigmaP
            1.077 //Bias
        };
        #endregion

        #region Step 5
        //Pine
        private static readonly double[] _step5CoeffPineB = {
            1.30058, //Intercept
            1.08544, //H
            0, //lnh
            -1.55305, //InH
            0.63942, //lnInH
            0
        };

        //Spruce
        private static readonly double[] _step5CoeffSpruceB = {
            1.31357, //Intercept
            1.07955, //H
            0, //lnh
            -1.52749, //InH
            0.63053, //lnInH
            0
        };

        //Contorta
        private static readonly double[] _step5CoeffContortaB = {
            0.41484, //Intercept
            1.06154, //H
            0, //lnh
            -0.15508, //InH
            0.20504, //lnInH
            0
        };

        //Deciduous
        private static readonly double[] _step5CoeffDeciduousB = {
            1.12188, //Intercept
            1.0816, //H
            0, //lnh
            -1.30002, //InH
            0.51977, //lnInH
            0
        };
        #endregion

        #region Step4B
        // Pine
        private static readonly double[] _step4bCoeffPine = {
            0.3242, //Intercept
            -0.1259, //lnH
            -0.00928, //Q
            0.2684, //lnq
            0.03563, //SigmaS
            0.01511, //SigmaP
            0.02382, // Bias
            1.02
        };

        //Spruce
        private static readonly double[] _step4bCoeffSpruce = {
            1.1065, //Intercept
            -0.09513, //lnH
            -0.00483, //Q
            0, //lnq
            0.02813, //SigmaS
            0.01557, //SigmaP
            0.03487, // Bias
            1.02
        };

        //Contorta
        private static readonly double[] _step4bCoeffContorta = {
            0.4902, //Intercept
            -0.05924, //lnH
            -0.00113, //Q
            0, //lnq
            0, //SigmaS
            0.0013, //SigmaP
            0.0025, // Bias
            1.02
        };

        //Deciduous 
        private static readonly double[] _step4bCoeffDeciduous = {
            0.829, //Intercept
            -0.07222, //lnH
            -0.00249, //Q
            0, //lnq
            0, //SigmaS
            0.01664, //SigmaP
            0.03348, // Bias
            1.02
        };
        #endregion

        #region Step2 natReg
        /// <summary>
        /// Step 2 coefficients for NaturalRegeneration and Extensive; with bias 0.904 the
        /// deterministic conifer share tops out at 0.904, and a predictor of 0 gives 0.5 × 0.904 =
        /// 0.452.
        /// </summary>
        private static readonly double[] _step2CoeffNRegeneration = {
            -3.5301, //Intercept
            0, //Q
            2.3451, //lnq
            -0.00011, //Ntot
            -1.5062, //lnSi
            -0.6372, //Wet
            0.8493, //Dry
            0, //Rich
            0, //Poor
            2.6902, //SigmaS
            3.6327, //SigmaP
            0.904 //Bias
        };
        #endregion

        #region Step2 Sown

        //PlugPlant (=PinePlantation) 
        private static readonly double[] _step2CoeffPineSown = {
            17.2044, //Intercept
            0.1035, //Q
            -5.2596, //InQ
            -0.00018, //Ntot
            0, //InSi
            0, //Wet
            0, //Dry
            -0.359, //Rich
            0.6612, //Poor
            1.8858, //SigmaS
            3.7452, //SigmaP
            0.889 //Bias
        };
        #endregion

        #region Step2 PinePlantation

        //PlugPlant (=PinePlantation) 
        private static readonly double[] _step2CoeffPinePlantation = {
            -11.9666, //Intercept
            0, //Q
            3.2567, //lnq
            -0.00014, //Ntot
            0, //lnSi
            -0.8526, //Wet
            0.6199, //Dry
            0, //Rich
            0, //Poor
            2.1187, //SigmaS
            4.884, //SigmaP
            0.918 //Bias
        };
        #endregion

        #region Step2 SprucePlantation

        //Spruce
        private static readonly double[] _step2CoeffSprucePlantation = {
            -6.0583, //Intercept
            0, //Q
            1.9416, //lnq
            -0.00014, //Ntot
            0, //lnSi
            0, //Wet
            0, //Dry
            0, //Rich
            0, //Poor
            2.2588, //SigmaS
            4.0676, //SigmaP
            0.882 //Bias
        };
        #endregion

        #region Step2 ContortaPlantation

        //Contorta
        private static readonly double[] _step2CoeffContortaPlantation = {
            -13.6254, //Intercept
            0, //Q
            3.7771, //lnq
            -0.00027, //Ntot
            0, //lnSi
            0, //Wet
            0.4915, //Dry
            0, //Rich
            0, //Poor
            1.8212, //SigmaS
            4.0106, //SigmaP
            0.892 //Bias
        };
        #endregion

        #region Step2  Deciduous


        //Deciduous
        private static readonly double[] _step2CoeffDeciduousPlantation = new double[12];
        #endregion

        #region Step3 natReg
        /// <summary>
        /// Step 3 coefficients for NaturalRegeneration and Extensive, the only array that uses both
        /// the ground-vegetation terms and the Dry term.
        /// </summary>
        private static readonly double[] _step3CoeffNRegeneration = {
            -7.9523, //Intercept
            1.8529, //InQ
            0, //PlSpruce
            0, //InSi
            0, //Wet
            1.218, //Dry
            0, //Rich
            0, //Poor
            -1.3832, //HwoD
            -0.4425, //Hwd
            1.1268, //Shrubs
            2.1238, //Lichen
            7.2952, //SigmaS
            5.6084, //SigmaP
            0.937 //Bias
        };
        #endregion

        #region Step3 Sown

        //PlugPlant 
        private static readonly double[] _step3CoeffPineSown = {
            -12.7319, //Intercept
            3.4089, //InQ
            0, //PlSpruce
            0, //InSi
            0, //Wet
            0, //Dry
            0, //Rich
            0, //Poor
            -1.8143, //HwoD
            -0.8255, //Hwd
            0.5712, //Shrubs
            0.9929, //Lichen
            3.9482, //SigmaS
            9.0704, //SigmaP
            0.828 //Bias
        };
        #endregion

        #region Step3 PinePlantation

        //PinePlantation 
        private static readonly double[] _step3CoeffPinePlantation = {
            -8.6426, //Intercept
            2.4374, //InQ
            -3.2733, //PlSpruce
            0, //InSi
            -0.6729, //Wet
            0.8271, //Dry
            0, //Rich
            0, //Poor
            0, //HwoD
            0, //Hwd
            0, //Shrubs
            1.1508, //Lichen
            9.4498, //SigmaS
            8.5676, //SigmaP
            0.832 //Bias
        };
        #endregion

        #region Step3 SprucePlantation

        //Spruce
        private static readonly double[] _step3CoeffSprucePlanation = {
            4.8204, //Intercept
            1.0575, //InQ
            0, //PlSpruce
            0, //InSi
            0, //Wet
            0, //Dry
            0, //Rich
            0, //Poor
            1.0575, //HwoD
            0.3764, //Hwd
            -2.0587, //Shrubs
            -2.0208, //Lichen
            6.7043, //SigmaS
            6.2259, //SigmaP
            0.893 //Bias
        };
        #endregion

        #region Step3 ContortaPlantation

        //Contorta
        private static readonly double[] _step3CoeffContortaPlanation = {
            1.8124, //Intercept
            0, //InQ
            0, //PlSpruce
            0, //InSi
            0, //Wet
            0, //Dry
            0, //Rich
            0, //Poor
            0, //HwoD
            0, //Hwd
            0, //Shrubs
            0, //Lichen
            3.1214, //SigmaS
            4.0225, //SigmaP
            0.826 //Bias
        };
        #endregion

        #region Step4A NatReg

        //Spruce 
        private static readonly double[] _step4CoeffNRegenerationSpruce = {
            0.2296, //Intercept
            -0.9488, //InH
            0, //Si
            0.02, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0562, //SigmaS
            0.1257, //SigmaP
            1.06 //Bias
        };

        //Deciduous 
        private static readonly double[] _step4CoeffNRegenerationDeciduous = {
            0.5086, //Intercept
            -1.0196, //InH
            0, //Si
            0.0301, //lnSi
            0, //Herb
            -0.1075, //Dry
            0.1458, //Wet
            0.0822, //SigmaS
            0.1576, //SigmaP
            1.08 //Bias
        };
        #endregion

        #region Step4A Sown

        //Spruce 
        private static readonly double[] _step4CoeffPineSownSpruce = {
            0.4598, //Intercept
            -1.2752, //InH
            0.0222, //Si
            0, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0707, //SigmaS
            0.0969, //SigmaP
            1.06 //Bias
        };

        //Deciduous 
        private static readonly double[] _step4CoeffPineSownDeciduous = {
            0.9896, //Intercept
            -1.0873, //InH
            0, //Si
            0, //lnSi
            0.1435, //Herb
            -0.1917, //Dry
            0, //Wet
            0.147, //SigmaS
            0.1639, //SigmaP
            1.08 //Bias
        };
        #endregion

        #region Step4A PinePlantation

        //Spruce 
        private static readonly double[] _step4CoeffPinePlantationSpruce = {
            0.4598, //Intercept
            -1.2752, //InH
            0.0222, //Si
            0, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0707, //SigmaS
            0.0969, //SigmaP
            1.06 //Bias
        };

        //Deciduous 
        private static readonly double[] _step4CoeffPinePlantationDeciduous = {
            0.9896, //Intercept
            -1.0873, //InH
            0, //Si
            0, //lnSi
            0.1435, //Herb
            -0.1917, //Dry
            0, //Wet
            0.147, //SigmaS
            0.1639, //SigmaP
            1.08 //Bias
        };

        #endregion

        #region Step4A SprucePlantation

        //Pine 
        private static readonly double[] _step4CoeffSprucePlantationPine = {
            3.8108, //Intercept
            -1.0346, //InH
            0, //Si
            -0.9054, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0427, //SigmaS
            0.0973, //SigmaP
            1.06 //Bias
        };

        //Deciduous 
        private static readonly double[] _step4CoeffSprucePlantationDeciduous = {
            2.1372, //Intercept
            -1.0943, //InH
            0, //Si
            -0.2628, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.126, //SigmaS
            0.1261, //SigmaP
            1.08 //Bias
        };

        #endregion

        #region Step4A ContortaPlantation

        //Pine
        private static readonly double[] _step4CoeffContortaPlanationPine = {
            2.9042, //Intercept
            -0.751, //InH
            0, //Si
            -0.8629, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0623, //SigmaS
            0.0931, //SigmaP
            1.06 //Bias
        };

        //Spruce 
        private static readonly double[] _step4CoeffContortaPlanationSpruce = {
            0.66, //Intercept
            -1.2462, //InH
            0, //Si
            0, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0217, //SigmaS
            0.1818, //SigmaP
            1.06 //Bias
        };

        //Deciduous 
        private static readonly double[] _step4CoeffContortaPlanationDeciduous = {
            1.8398, //Intercept
            -1.675, //InH
            0, //Si
            0, //lnSi
            0, //Herb
            0, //Dry
            0, //Wet
            0.0366, //SigmaS
            0.1461, //SigmaP
            1.08 //Bias
        };
        #endregion

        #region Step5 Lambda
        //Pine
        private static readonly double[] _step5CoeffPineC = {
            0.32591, //Intercept
            0.00485, //H
            -0.02888, //InH
            -0.42790, //lnInH
            -0.95373,//luH
            0.0600//Sigma
        };
        //Spruce
        private static readonly double[] _step5CoeffSpruceC = {
            0.32605, //Intercept
            0, //H
            -0.02401, //InH
            -0.34569, //lnInH
            -0.98817,//luH
            0.0470//Sigma
        };
        //Contorta
        private static readonly double[] _step5CoeffContortaC = {
            0.34883, //Intercept
            0, //H
            0.19180, //InH
            -0.62607, //lnInH
            -0.84180,//luH
            0.0410//Sigma
        };
        //Deciduous
        private static readonly double[] _step5CoeffDeciduousC = {
            0.26635, //Intercept
            0, //H
            0.01323, //InH
            -0.29358, //lnInH
            -0.96208,//luH
            0.0550//Sigma
        };
        #endregion

        /// <summary>
        /// Sixteen zeros, longer than any step's layout (the largest slot index is 14), so any
        /// index read from it returns 0.
        /// </summary>
        private static readonly double[] _dummyCoeff = new double[16];

        /// <summary>
        /// Per region, slot 0 is the share of deciduous stems given to Birch or to the planted
        /// broadleaf, and slot 1 the share given to OtherBroadleaf; each pair sums to 1. A region
        /// that has no entry makes setStemsPerSpecies throw KeyNotFoundException.
        /// </summary>
        private readonly static Dictionary<RegionCode2009, double[]> _decidousTreeProp = new Dictionary<RegionCode2009, double[]>
                                                                            {
                                                                                { RegionCode2009.Reg1, new [] {0.96, 0.04}},
                                                                                { RegionCode2009.Reg21, new [] {0.92, 0.08}},
                                                                                { RegionCode2009.Reg22, new [] {0.90, 0.10}},
                                                                                { RegionCode2009.Reg3, new [] {0.96, 0.04}},
                                                                                { RegionCode2009.Reg4, new [] {0.90, 0.10}},
                                                                                { RegionCode2009.Reg5, new [] {0.84, 0.16}},

                                                                            };
        #region Construction

        /// <summary>
        /// Production constructor: q, site index and udim come from asinw and the prediction unit,
        /// and every step runs before it returns.
        /// </summary>
        public SaplingHeightDistributionModelNystrom(Random random, bool deterministic, PredictionUnit predictionUnit, double asinw, double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            int regenerationYear, RegenerationType regenerationType, double noOfPlants, IList<double> periodLengths)
            : base(random, deterministic)
        {
            // A null list becomes an empty one, so the field is never null after this constructor.
            _periodLengths = periodLengths ?? new List<double>();
            _predictionUnit = predictionUnit;
            // Read before initialize because step 3 looks up deciduous shares by this region.
            _nfiRegion = _predictionUnit.SiteData.Region.GetValueOrDefault();
            // Only this dictionary is created here; _heightVariationsTest stays null, so
            // HeightVariations returns null for production objects.
            _meanHeightsTest = new Dictionary<SpeciesGroupCode, double>();
            initialize(asinw, meanHeightMainSpecies, speciesToPlant, regenerationYear, regenerationType, noOfPlants);
        }

        /// <summary>
        /// Runs no steps and sets no prediction unit; stem totals and parameters keep their
        /// defaults, while the protected static helpers need no instance state.
        /// </summary>
        public SaplingHeightDistributionModelNystrom(Random random, bool deterministic) : base(random, deterministic)
        {

        }

        /// <summary>
        /// Test constructor: q, site index and udim come in as arguments instead of being derived,
        /// and per-species results are recorded.
        /// </summary>
        public SaplingHeightDistributionModelNystrom(Random random, bool deterministic, PredictionUnit predictionUnit, double asinw, double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            int regenerationYear, RegenerationType regenerationType, double noOfPlants, double q, double siteIndex, int udim)
            : base(random, deterministic)
        {
            _predictionUnit = predictionUnit;
            _nfiRegion = _predictionUnit.SiteData.Region.GetValueOrDefault();
            // Must be set before initialize, which branches on it to skip calculatedQ and
            // calculateUdim.
            _test = true;
            _qTest = q;
            _siteIndexTest = siteIndex;
            _udimTest = udim;
            // Both dictionaries must exist before initialize, whose species loop adds to them.
            _heightVariationsTest = new Dictionary<SpeciesGroupCode, double>();
            _meanHeightsTest = new Dictionary<SpeciesGroupCode, double>();
            initialize(asinw, meanHeightMainSpecies, speciesToPlant, regenerationYear, regenerationType, noOfPlants);
        }

        /// <summary>
        /// Runs the whole prediction chain once; the order matters because each step reads fields
        /// set by the one before.
        /// </summary>
        private void initialize(double asinw, double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, int regenerationYear, RegenerationType regenerationType, double noOfPlants)
        {
            // Compares _regenerationType, which is assigned only further down in this method,
            // against the three types that start at age 0.
            if (_regenerationType == RegenerationType.Sown || _regenerationType == RegenerationType.NaturalRegeneration || _regenerationType == RegenerationType.Extensive)
            {
                _plantAge = 0;
            }
            else
            {
                _plantAge = 2;
            }

            // The later steps read the MeanHeightMainSpecies, SpeciesToPlant and RegenerationType
            // members and the site flags such as Wet and Dry, not this method's parameters.
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, _predictionUnit.After.VegetationType, _predictionUnit.SiteData.SoilMoistCode);
            // Steps 2 and 3, the species split and the step 4A lookup all read this field.
            _regenerationType = regenerationType;

            if(_test)
            {
                // Test inputs replace the derived values; an int udim of 0 or 1 mirrors the
                // stochastic case.
                _siteIndex = _siteIndexTest;
                _q = _qTest;
                _udim = _udimTest;
            } else
            {
                // The site index comes from the state after the prediction unit's event (After).
                _siteIndex = _predictionUnit.After.SiteIndexBreeded;
                // _q must be set before calculateUdim, which reads it.
                _q = calculatedQ(asinw);
                _udim = calculateUdim();
            }

            // Derived values are computed once here; a site index or q of 0 gives -Infinity logs
            // that carry into every step using them.
            _lnSI = Math.Log(_siteIndex);
            // Example: q 20 gives _qind 45; q 70 gives 70.
            _qind = Math.Max(45, _q);
            _lnQ = Math.Log(_q);
            // Example: a main mean height of 1.2 gives max(15, 12) = 15.
            _hind = Math.Max(15, 10*MeanHeightMainSpecies);
            _noOfPlants = noOfPlants;

            // The included species are fixed here from SpeciesToPlant, before step 3 may overwrite
            // SpeciesToPlant with Pine.
            SetIncludedSpeciesFromSpeciesToPlant(SpeciesToPlant);

            // Calculation of total stem numbers of all species combined per ha
            calculateTotalNumberOfStems(MeanHeightMainSpecies);

            // Calculation of the proportion of conifers of total stem number - output Pconifers
            // Step 2, Equation NrProp
            var proportionOfConifer = calculateProportionOfConifer();

            // Deciduous share is the complement, e.g. a conifer share of 0.6 leaves 0.4.
            var proportionOfDeciduous = 1.0 - proportionOfConifer;

            // Calculation of the number of stems per species - outputs the properties StemPineSap and StemSpruceSap
            //Step 3 Equation
            setStemsPerSpecies(proportionOfConifer, proportionOfDeciduous);

            // Calculation of the beta parameter for each species - outputs the properties ScaleParameterPine, ScaleParameterSpruce and ScaleParameterDecid
            //Step 4
            foreach (var species in SpeciesIncluded)
            {
                // Uses SpeciesToPlant as step 3 left it, so after a natural, sown or extensive
                // split that set it to Pine, Pine takes the main mean height and other species go
                // through step 4A.
                var speciesMeanHeight = species == SpeciesToPlant ? MeanHeightMainSpecies : CalculateSecondaryStandMeanHeight(species, _regenerationType, _siteIndex, MeanHeightMainSpecies);
                // The one variation value feeds both the beta and lambda parameters, so in
                // stochastic mode they share the same noise draw.
                var heightVariation = calculateHeightVariation(speciesMeanHeight,species);
                // Step 5
                ScaleParameters[species] = calculateBetaParameter(species, heightVariation, speciesMeanHeight);
                // Step 5 - Equation lambda
                ShapeParameters[species] = calculateLambdaParameter(species, heightVariation, speciesMeanHeight);
                // Stored per species next to the scale and shape parameters; an existing entry for
                // a species is overwritten.
                MeanHeights[species] = speciesMeanHeight;

                if (_test)
                {
                    // Add throws ArgumentException if a species repeats in SpeciesIncluded.
                    _heightVariationsTest.Add(species, heightVariation);
                    _meanHeightsTest.Add(species, speciesMeanHeight);
                    // Overwritten with the same values on each pass, so the loop count does not
                    // change them.
                    _proportionConiferTest = proportionOfConifer;
                    _proportionDeciduousTest = proportionOfDeciduous;
                }
            }
        }
        #endregion
        /// <summary>
        /// Step 1 - Calculation of total stem numbers of all species combined per ha, 
        /// Equation Nr, 
        /// </summary>
        private void calculateTotalNumberOfStems(double meanHeightMainSpecies)
        {
            // Ten times the main mean height is logged; e.g. a height of 1.5 gives ln 15 ≈ 2.708.
            var lnHm = Math.Log(meanHeightMainSpecies * 10);

            // Selected by the RegenerationType member rather than _regenerationType; a type not in
            // the lookup gets _dummyCoeff.
            var coefficients = getCoefficientArrayStep1(RegenerationType);

            // Height terms use ten times the mean height, and q is divided by _hind instead of by
            // the raw height.
            var result = coefficients[Step1InterceptIndex]
                    + coefficients[Step1QIndex] * _q
                    + coefficients[Step1InQIndex] * _lnQ
                    + coefficients[Step1HIndex] * (meanHeightMainSpecies * 10)
                    + coefficients[Step1InHIndex] * lnHm
                    + coefficients[Step1QonHindIndex] * (_q / _hind)
                    + coefficients[Step1InSiIndex] * _lnSI
                    + coefficients[Step1WetIndex] * Wet
                    + coefficients[Step1DryIndex] * Dry
                    + coefficients[Step1UdimByInQIndex] * (_udim  * _lnQ);

            // With _dummyCoeff the deterministic result is exp(0) × 0 − 1 = −1, and the stochastic
            // one is exp(0) − 1 = 0.
            if (Deterministic)
            {
                // Just return the mean
                _stemTotal =Math.Exp(result)*coefficients[Step1BiasIndex] - 1;
            }
            else
            {
                // Noise has standard deviation sqrt(SigmaP); for natural regeneration sqrt(0.1334)
                // ≈ 0.365 on the log scale.
                _stemTotal = Math.Exp(result + GetGaussRandomNumber() * Math.Sqrt(coefficients[Step1SigmaPIndex])) - 1;
            }
        }

        /// <summary>
        /// Calculation of the proportion of conifers of total stem number - output Pconifers
        /// Step 2, Equation NrProp
        /// </summary>
        /// <returns>proporton of conifers</returns>
        private double calculateProportionOfConifer()
        {
            double pconifer = 0.0;
            // Logs the floored q, so any q below 45 contributes the same ln 45 ≈ 3.807.
            var lnqind = Math.Log(_qind);

            // Deciduous plantations get the all-zero array, so the deterministic share is 0.5 × 0
            // = 0 and the stochastic share stays near 0.5.
            var coefficients = getCoefficientArrayStep2(_regenerationType);

            // The step 1 stem total enters linearly with a small negative coefficient, so denser
            // stands lower the conifer share.
            var result = coefficients[Step2InterceptIndex]
                + coefficients[Step2QIndex] * _q
                + coefficients[Step2InQIndex] * lnqind
                + coefficients[Step2NtotIndex] * _stemTotal
                + coefficients[Step2InSiIndex] * _lnSI
                + coefficients[Step2WetIndex] * Wet
                + coefficients[Step2DryIndex] * Dry
                + coefficients[Step2RichIndex] * Rich
                + coefficients[Step2PoorIndex] * Poor;
            if (Deterministic)
            {
                // Logistic transform: a predictor of 0 gives exp(0) = 1 and a share of 1 / 2 =
                // 0.5.
                result = Math.Exp(result);
                pconifer = result / (1 + result);
                //Adds Bias
                pconifer = pconifer * coefficients[Step2BiasIndex];
            }
            else
            {
                // The stochastic path uses the SigmaP index, and it draws no bias.
                result = Math.Exp(result + GetGaussRandomNumber() * Math.Sqrt(coefficients[Step2SigmaPIndex]));
                // The logistic form keeps the stochastic share inside 0 to 1 for finite
                // predictors.
                pconifer = result / (1 + result);
            }
            // Guards both modes; a deterministic bias above 1 would be the way out of range.
            if (pconifer < 0 || pconifer > 1)
            {
                // The constructor taking one string puts this text into ParamName.
                throw new ArgumentOutOfRangeException("Proportion of conifer must be between 0 and 1");
            }
            return pconifer;
        }
        /// <summary>
        /// Calculation of the number of stems per species - outputs the properties StemsPerSpecies
        /// Step 3, Equation
        /// </summary>
        /// <param name="proportionOfConifer">The proportion of coniferous species</param>
        /// <param name="proportionOfDeciduous">The proportion of deciduous species</param>
        private void setStemsPerSpecies(double proportionOfConifer, double proportionOfDeciduous)
        {
            //Single Tree Species flag draw randomly according to MFEK
            var mixedStandThis = 0;

            // Step 3. Proportion of tree species
            var pdom = 0.0;
            // As in step 2, q below 45 contributes ln 45.
            var lnqind = Math.Log(_qind);

            // The result pdom is the share of conifer stems given to the leading conifer species
            // of the split below.
            var coefficients = getCoefficientArrayStep3(_regenerationType);

            // mixedStandThis is 0, so the PlSpruce term adds nothing; Hwod, Hwd, Shrubs and Lichen
            // come from the inherited vegetation flags.
            var result = coefficients[Step3InterceptIndex]
                    + coefficients[Step3InQIndex] * lnqind
                    + coefficients[Step3PlSpruceIndex] * mixedStandThis
                    + coefficients[Step3InSiIndex] * _lnSI
                    + coefficients[Step3WetIndex] * Wet
                    + coefficients[Step3DryIndex] * Dry
                    + coefficients[Step3RichIndex] * Rich
                    + coefficients[Step3PoorIndex] * Poor
                    + coefficients[Step3HwodIndex] * Hwod
                    + coefficients[Step3HwdIndex] * Hwd
                    + coefficients[Step3ShrubsIndex] * Shrubs
                    + coefficients[Step3LichenIndex] * Lichen;
            if (Deterministic)
            {
                // Deterministic pdom is logistic times bias, e.g. a predictor of 0 gives 0.5 ×
                // 0.937 = 0.4685 for natural regeneration.
                result = Math.Exp(result);
                pdom = result / (result + 1);
                pdom = pdom*coefficients[Step3BiasIndex];
            }
            else
            {
                //Check the pdom >= 0 and <= 1
                var predictor = result;
                // Redraws from the same predictor until pdom lands in 0 to 1.
                do
                {
                    result = Math.Exp(predictor + GetGaussRandomNumber() * Math.Sqrt(coefficients[Step3SigmaPIndex]));
                    pdom = result / (result + 1);
                } while (pdom < 0 || pdom > 1);
            }
            // Checks the deterministic result as well, since the bias multiplies it after the
            // logistic.
            if (pdom < 0 || pdom > 1)
            {
                throw new ArgumentOutOfRangeException("Proportion of dominant conifer tree species must be between 0 and 1");
            }

            // Divide the Pconifer into Pine, Spruce and Contorta.
            var pp = 0.0;
            var ps = 0.0;
            var pc = 0.0;
            var pd = 0.0;

            // A type not listed here, such as DeciduousPlantation, leaves all four shares at 0, so
            // every conifer slot gets 0 stems.
            switch (_regenerationType)
            {
                // Natural regeneration
                case RegenerationType.NaturalRegeneration:
                case RegenerationType.Sown:
                case RegenerationType.Extensive:
                    // The Contorta share is pdom, pine takes a site-index based share and the rest
                    // goes to the pd share written to Spruce.
                    if (SpeciesToPlant == SpeciesGroupCode.Contorta)
                    {
                        pc = pdom;
                        // This noise is drawn whatever Deterministic is. At site index 10 the
                        // fixed part is 0.1312 − 0.0941 = 0.0371, and the noise standard deviation
                        // is sqrt(0.015) ≈ 0.122.
                        pp = 0.1312 - 0.00941 * _siteIndex + GetGaussRandomNumber() *Math.Sqrt(0.015); //Swedish manual
                        pp=Math.Max(0,pp);
                        pd = 1 - pc - pp;
                    }
                    else if (SpeciesToPlant == SpeciesGroupCode.Larch) // the case Larch is not implemented. Currently calculations are done as for Pine.
                    {
                        // pdom goes to the ps share, which is written to the Larch slot below.
                        ps = pdom;
                        pd = 1 - ps;
                    }
                    else //SpeciesToPlant== SpeciesGroupCode.Spruce OR SpeciesToPlant == Deciduous OR SpeciesToPlant == Continental
                    {
                        // Pine takes pdom here, and SpeciesToPlant becomes Pine, so a broadleaf
                        // species to plant fails the broadleaf test below and Birch gets the main
                        // deciduous share.
                        pp = pdom;
                        pd = 1 - pp;
                        //Special case with config file where MiddleBoreal had Spruce as species to plant, it is set to Pinus sylvestris
                        SpeciesToPlant = SpeciesGroupCode.Pine;   
                    }
                    break;
                // If SpeciesToPlant is neither Pine nor Larch, pp and ps stay 0 and pd becomes 1,
                // so every conifer stem goes to Spruce.
                case RegenerationType.PinePlantation:
                    if (SpeciesToPlant == SpeciesGroupCode.Pine)
                    {
                        pp = pdom;
                    }
                    else if(SpeciesToPlant == SpeciesGroupCode.Larch) // the case Larch is not implemented. Currently calculations are done as for Pine.
                    {
                        ps = pdom;
                    }
                    pd = 1 - pp - ps;
                    break;
                // pdom goes to the Spruce slot and the remainder to Pine.
                case RegenerationType.SprucePlantation:
                    pd = pdom;
                    pp = 1 - pd;
                    break;
                // Same split as Contorta in natural regeneration, including the noise drawn in
                // both modes.
                case RegenerationType.ContortaPlantation:
                    pc = pdom;
                    pp = 0.1312 - 0.00941 * _siteIndex + GetGaussRandomNumber() * Math.Sqrt(0.015); //Swedish manual
                    pp = Math.Max(0, pp);
                    pd = 1 - pc - pp;
                    break;
            }


            var stemProp = proportionOfConifer;
            // Conifer stems are the total times the step 2 share; e.g. 5000 × 0.6 = 3000.
            var ntot = _stemTotal * stemProp;
            // Example: with pp 0.7 and pd 0.3, Pine gets 2100 and Spruce 900 of those 3000 stems.
            StemsPerSpecies[SpeciesGroupCode.Pine] = pp * ntot;
            StemsPerSpecies[SpeciesGroupCode.Larch] = ps * ntot;
            StemsPerSpecies[SpeciesGroupCode.Spruce] = pd * ntot;
            StemsPerSpecies[SpeciesGroupCode.Contorta] = pc * ntot;
            // OtherBroadleaf gets the region's slot 1 share of deciduous stems; e.g. in Reg5 with
            // 5000 total and a deciduous share of 0.4, 0.16 × 2000 = 320.
            var stemsOtherBroadLeave = StemsPerSpecies[SpeciesGroupCode.OtherBroadleaf] = _decidousTreeProp[_nfiRegion][1] * proportionOfDeciduous * _stemTotal;
            // Changed named from decid to other broad leaf. 
            if (SpeciesCodeConverter.IsBroadLeaf(SpeciesToPlant))
            {
                // The planted broadleaf takes slot 0, e.g. 0.84 × 2000 = 1680 in that Reg5
                // example.
                StemsPerSpecies[SpeciesToPlant] = _decidousTreeProp[_nfiRegion][0] * proportionOfDeciduous * _stemTotal;
                // If the planted species is OtherBroadleaf, the line above already overwrote its
                // slot 1 value, so the slot 1 stems move to Birch.
                if(SpeciesToPlant != SpeciesGroupCode.OtherBroadleaf)
                    StemsPerSpecies[SpeciesGroupCode.OtherBroadleaf] = stemsOtherBroadLeave;
                else
                    StemsPerSpecies[SpeciesGroupCode.Birch] = stemsOtherBroadLeave; //If oak is to be planted we present it as birch 
            }
            else
            {
                // With a conifer to plant, Birch takes slot 0 and OtherBroadleaf keeps slot 1.
                StemsPerSpecies[SpeciesGroupCode.Birch] = _decidousTreeProp[_nfiRegion][0] * proportionOfDeciduous * _stemTotal;
                StemsPerSpecies[SpeciesGroupCode.OtherBroadleaf] = stemsOtherBroadLeave;
            }
        }

        /// <summary>
        /// Step 4
        /// </summary>
        /// <param name="speciesHeight"></param>
        /// <param name="speciesGroupCode"></param>
        /// <returns></returns>
        private double calculateHeightVariation(double speciesHeight, SpeciesGroupCode speciesGroupCode)
        {
            var x = 0.0;
            // Pine, Spruce and Contorta have their own rows and every other species gets the
            // deciduous row.
            var coefficients = getCoefficientArrayStep4B(speciesGroupCode);

            // Height enters linearly, and the NatF slot multiplies the inherited SelfRejuvenated
            // value. Example for deciduous, height 1.0 and q 50: 0.829 − 0.07222 − 0.1245 =
            // 0.6323.
            var result = coefficients[Step4BInterceptIndex]
                    + coefficients[Step4BHIndex] * speciesHeight
                    + coefficients[Step4BQIndex] * _q
                    + coefficients[Step4BInQIndex] * _lnQ
                    + coefficients[Step4BNatFIndex] * SelfRejuvenated;
            if (Deterministic)
            {
                // Deterministic mode uses the predictor with no bias factor.
                x = result;
            }
            else
            {
                // Noise standard deviation is sqrt(SigmaP); for pine sqrt(0.01511) ≈ 0.123.
                x = result + GetGaussRandomNumber() * Math.Sqrt(coefficients[Step4BSigmaPIndex]);
            }

            // Limit the variation
            return HMath.MinMax(MinHeightVariation, x, Math.Min(speciesHeight, MaxHeightVariation));
        }

        /// <summary>
        /// Looks up the species' beta row and applies the shared formula.
        /// </summary>
        private double calculateBetaParameter(SpeciesGroupCode species, double heightVariation, double speciesMeanHeight)
        {
            var coefficients = getCoefficientArrayStep5Beta(species);
            return CalculateBetaParameter(heightVariation, speciesMeanHeight, coefficients);
        }

        /// <summary>
        /// Protected and static, so it can be called with any six-slot array and needs no instance
        /// state.
        /// </summary>
        protected static double CalculateBetaParameter(double heightVariation, double speciesMeanHeight, double[] coefficients)
        {
            // Non-positive inputs would make the logarithms -Infinity or NaN, so 0 is returned
            // instead.
            if (speciesMeanHeight <= 0 || heightVariation <= 0)
            {
                return 0;
            }
            var lnVarHeight = Math.Log(heightVariation);
            var lnhMean = Math.Log(speciesMeanHeight);

            // Example for pine with mean height 1 and variation 0.5: 1.30058 + 1.08544 − 0.77653 +
            // 0.63942 × ln 0.5 (−0.44321) ≈ 1.1663.
            var result = coefficients[Step5InterceptIndex]
                    + coefficients[Step5SpHeightIndex] * speciesMeanHeight
                    + coefficients[Step5InSpHeightIndex] * lnhMean
                    + coefficients[Step5SpCvhIndex] * heightVariation
                    + coefficients[Step5InSpCvhIndex] * lnVarHeight;

            return result;

        }

        private double calculateLambdaParameter(SpeciesGroupCode species, double heightVariation, double speciesMeanHeight)
        {
            // Looks up the species' lambda row and applies the shared formula.
            var coefficients = getCoefficientArrayStep5Lambda(species);
            return CalculateLambdaParameter(heightVariation, speciesMeanHeight, coefficients);
        }

        /// <summary>
        /// Step 5 shape parameter, taken as exp of the predictor, so it is positive except in the
        /// early-return case of 0. It reads slots 0 to 5. The slot-5 entry in the lambda
        /// arrays is commented as Sigma, yet here it is added to the predictor as a constant term.
        /// </summary>
        protected static double CalculateLambdaParameter(double heightVariation, double speciesMeanHeight, double[] coefficients)
        {
            // Returns 0 for non-positive inputs, so a zero shape parameter marks missing data
            // rather than a real prediction.
            if (speciesMeanHeight <= 0 || heightVariation <= 0)
            {
                return 0;
            }
            var lnVarHeight = Math.Log(heightVariation);
            var lnhMean = Math.Log(speciesMeanHeight);

            // Example for pine with mean height 1 and variation 0.5: 0.32591 + 0.00485 + 0 −
            // 0.21395 + 0.66108 + 0.06 = 0.83789.
            var result = coefficients[Step5InterceptIndex]
                    + coefficients[Step5SpHeightIndex] * speciesMeanHeight
                    + coefficients[Step5InSpHeightIndex] * lnhMean
                    + coefficients[Step5SpCvhIndex] * heightVariation
                    + coefficients[Step5InSpCvhIndex] * lnVarHeight
                    + coefficients[Step5BBiasIndex];

            // Continuing the example, exp(0.83789) ≈ 2.311.
            return Math.Exp(result);
        }

        /// <summary>
        /// Example: asinw 100 gives sin(0.5)² × 100 ≈ 0.4794² × 100 ≈ 22.98; the result lies
        /// between 0 and 100.
        /// </summary>
        private double calculatedQ(double asinw)
        {
            return Math.Pow(Math.Sin(asinw / 200), 2) * 100;
        }

        /// <summary>
        /// Logistic probability in q. Deterministic mode returns the probability itself (a
        /// fraction). Stochastic mode returns 1 only when the uniform draw is below the
        /// probability, so higher probabilities make 1 more likely. A q of 0 gives ln 0 = -Infinity, and
        /// the probability is then 0.
        /// </summary>
        private double calculateUdim()
        {
            // Example: q 50 gives −18.4313 + 4.6441 × 3.912 − 1.41 ≈ −1.673, and the logistic
            // below turns that into about 0.158.
            var result = -18.4313 + 4.6441 * Math.Log(_q) - 0.0282 * _q;
            result = 1 / (1 + Math.Exp(-result));
            if (Deterministic)
            {
                return result;
            }
            // Uses the inherited Random, so the draw depends on the generator passed to the
            // constructor.
            return Random.NextDouble() < result ? 1 : 0;
        }

        /// <summary>
        /// Step 4A: predicts a secondary species' mean height as a multiple of the main species'
        /// mean height.
        /// </summary>
        protected double CalculateSecondaryStandMeanHeight(SpeciesGroupCode secondaryTreeSpecies, RegenerationType regenerationType, double siteIndex, double meanHeightMainSpecies)
        {
            // The planted species keeps the main height, so the step 4A rows are never used for
            // it.
            if (secondaryTreeSpecies == SpeciesToPlant)
            {
                return meanHeightMainSpecies;
            }
            var hTree = 0.0;
            // Unlike step 1, the height is logged without multiplying by ten.
            var lnHm = Math.Log(meanHeightMainSpecies);
            var lnSi = Math.Log(siteIndex);

            // The row depends on both the regeneration type and the species; unmatched species
            // fall back to a deciduous row.
            var coefficients = getCoefficientArrayStep4A(regenerationType, secondaryTreeSpecies);

            // Example for a natural regeneration spruce with main height 1 and site index 20:
            // 0.2296 + 0.02 × ln 20 (0.0599) = 0.2895.
            var result = coefficients[Step4AInterceptIndex]
                + coefficients[Step4AInHIndex] * lnHm
                + coefficients[Step4ASiIndex] * siteIndex
                + coefficients[Step4AInSiIndex] * lnSi
                + coefficients[Step4AHerbIndex] * Herb
                + coefficients[Step4ADryIndex] * Dry
                + coefficients[Step4AWetIndex] * Wet;

            if (Deterministic)
            {
                // Continuing: exp(0.2895) × 1.06 ≈ 1.416, the ratio to the main height.
                hTree = Math.Exp(result) * coefficients[Step4ABiasIndex];
            }
            else
            {
                // Noise standard deviation on the log scale is sqrt(SigmaP), e.g. sqrt(0.1257) ≈
                // 0.355 for natural regeneration spruce.
                hTree = Math.Exp(result + GetGaussRandomNumber() * Math.Sqrt(coefficients[Step4ASigmaPIndex]));
            }

            // The ratio times the main height gives the height, e.g. 1.416 × 1 = 1.416.
            return hTree * meanHeightMainSpecies;

        }

        /// <summary>
        /// Maps a regeneration type to its step 1 row; an unlisted type gets _dummyCoeff.
        /// </summary>
        private static double[] getCoefficientArrayStep1(RegenerationType regenerationType)
        {
            switch (regenerationType)
            {
                case RegenerationType.ContortaPlantation:
                    return step1CoeffContortaPlanation;
                // Deciduous plantations reuse the contorta plantation row.
                case RegenerationType.DeciduousPlantation:
                    return step1CoeffContortaPlanation;
                case RegenerationType.PinePlantation:
                    return step1CoeffPinePlanation;
                case RegenerationType.SprucePlantation:
                    return step1CoeffSprucePlanation;
                case RegenerationType.NaturalRegeneration:
                case RegenerationType.Extensive:
                    return step1CoeffNRegeneration;
                case RegenerationType.Sown:
                    return step1CoeffPineSown;
            }
            // Reached only for types the switch does not list.
            return _dummyCoeff;
        }

        /// <summary>
        /// Maps a regeneration type to its step 2 row.
        /// </summary>
        private static double[] getCoefficientArrayStep2(RegenerationType regenerationType)
        {
            switch (regenerationType)
            {
                case RegenerationType.ContortaPlantation:
                    return _step2CoeffContortaPlantation;
                case RegenerationType.PinePlantation:
                    return _step2CoeffPinePlantation;
                case RegenerationType.SprucePlantation:
                    return _step2CoeffSprucePlantation;
                case RegenerationType.NaturalRegeneration:
                case RegenerationType.Extensive:
                    return _step2CoeffNRegeneration;
                case RegenerationType.Sown:
                    return _step2CoeffPineSown;
                // The twelve-zero row gives a predictor of 0, so the deterministic share is 0
                // after the zero bias.
                case RegenerationType.DeciduousPlantation: //Not implemented yet
                    return _step2CoeffDeciduousPlantation; //Dummy
            }
            // Reached only for types the switch does not list; every index reads 0.
            return _dummyCoeff;
        }

        /// <summary>
        /// Maps a regeneration type to its step 3 row.
        /// </summary>
        private static double[] getCoefficientArrayStep3(RegenerationType regenerationType)
        {
            switch (regenerationType)
            {
                case RegenerationType.ContortaPlantation:
                    return _step3CoeffContortaPlanation;
                case RegenerationType.PinePlantation:
                    return _step3CoeffPinePlantation;
                case RegenerationType.SprucePlantation:
                    return _step3CoeffSprucePlanation;
                case RegenerationType.NaturalRegeneration:
                case RegenerationType.Extensive:
                    return _step3CoeffNRegeneration;
                case RegenerationType.Sown:
                    return _step3CoeffPineSown;
            }
            // Deciduous plantations reach this all-zero fallback. The deterministic pdom is then
            // 0; the stochastic loop draws its noise around a zero predictor.
            return _dummyCoeff;
        }

        /// <summary>
        /// Maps a species to its step 4B row.
        /// </summary>
        private static double[] getCoefficientArrayStep4B(SpeciesGroupCode speciesGroupeCode)
        {
            switch (speciesGroupeCode)
            {
                case SpeciesGroupCode.Pine:
                    return _step4bCoeffPine;
                case SpeciesGroupCode.Spruce:
                    return _step4bCoeffSpruce;
                case SpeciesGroupCode.Contorta:
                    return _step4bCoeffContorta;
                // Larch and Birch, like every species not named above, get this row.
                default: // Use the one for deciduous for broadleafs for now until we have what we need.
                    return _step4bCoeffDeciduous;
            }
        }

        /// <summary>
        /// Maps a regeneration type and a secondary species to a step 4A row; each type names one
        /// or two species, and the rest share a deciduous row.
        /// </summary>
        private static double[] getCoefficientArrayStep4A(RegenerationType regenerationType, SpeciesGroupCode speciesGroupCode)
        {
            switch (regenerationType)
            {
                case RegenerationType.ContortaPlantation:
                    if (speciesGroupCode == SpeciesGroupCode.Pine)
                    {
                        return _step4CoeffContortaPlanationPine;
                    }
                    if (speciesGroupCode == SpeciesGroupCode.Spruce)
                    {
                        return _step4CoeffContortaPlanationSpruce;
                    }
                    // For contorta plantations every non-pine, non-spruce species uses the
                    // contorta-plantation deciduous row.
                    return _step4CoeffContortaPlanationDeciduous;
                // In pine plantations every species other than Spruce, Pine included, takes the
                // deciduous row.
                case RegenerationType.PinePlantation:
                    if (speciesGroupCode == SpeciesGroupCode.Spruce)
                    {
                        return _step4CoeffPinePlantationSpruce;
                    }
                    return _step4CoeffPinePlantationDeciduous;
                // In spruce plantations every species other than Pine takes the deciduous row.
                case RegenerationType.SprucePlantation:
                    if (speciesGroupCode == SpeciesGroupCode.Pine)
                    {
                        return _step4CoeffSprucePlantationPine;
                    }
                    return _step4CoeffSprucePlantationDeciduous;
                // Natural and extensive regeneration share rows; only Spruce has its own.
                case RegenerationType.NaturalRegeneration:
                case RegenerationType.Extensive:
                    if (speciesGroupCode == SpeciesGroupCode.Spruce)
                    {
                        return _step4CoeffNRegenerationSpruce;
                    }
                    return _step4CoeffNRegenerationDeciduous;
                // The sown rows hold the same numbers as the pine plantation rows.
                case RegenerationType.Sown:
                    if (speciesGroupCode == SpeciesGroupCode.Spruce)
                    {
                        return _step4CoeffPineSownSpruce;
                    }
                    return _step4CoeffPineSownDeciduous;
                // Deciduous plantations borrow the pine plantation deciduous row.
                case RegenerationType.DeciduousPlantation:
                        return _step4CoeffPinePlantationDeciduous;

            }
            // Reached only for types the switch does not list.
            return _step4CoeffPinePlantationDeciduous;


        }

        /// <summary>
        /// Maps a species to its step 5 lambda row; Larch and every other unnamed species take the
        /// deciduous row.
        /// </summary>
        protected static double[] getCoefficientArrayStep5Lambda(SpeciesGroupCode speciesGroupeCode)
        {
            switch (speciesGroupeCode)
            {
                case SpeciesGroupCode.Pine:
                    return _step5CoeffPineC;
                case SpeciesGroupCode.Spruce:
                    return _step5CoeffSpruceC;
                case SpeciesGroupCode.Contorta:
                    return _step5CoeffContortaC;
                default: // Use the one for deciduous for broadleafs for now until we have what we need.
                    return _step5CoeffDeciduousC;
            }
        }

        /// <summary>
        /// Maps a species to its step 5 beta row, with the same fallback as the lambda lookup.
        /// </summary>
        protected static double[] getCoefficientArrayStep5Beta(SpeciesGroupCode speciesGroupeCode)
        {
            switch (speciesGroupeCode)
            {
                case SpeciesGroupCode.Pine:
                    return _step5CoeffPineB;
                case SpeciesGroupCode.Spruce:
                    return _step5CoeffSpruceB;
                case SpeciesGroupCode.Contorta:
                    return _step5CoeffContortaB;
                default: // Use the one for deciduous for broadleafs for now until we have what we need.
            return _step5CoeffDeciduousB;
            }
        }

    }
}
