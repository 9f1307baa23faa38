using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    [HiddenPlugin()]
    class SaplingDiameterFahlvikNystrom : ISaplingDiameter, IPlugin
    {
        //skattad varians 0.0334443178855484
        private const double _varianceSpt = 0.0347;  

        #region internal variables
        /// <summary>
        /// This value is calculated by calculateLdelsh2 in getCommonData, which must run before any
        /// diameter is computed.
        /// </summary>
        private double _Ldelsh2; // the lajupplagsled of Ospels Knowles
        private int _cleaningIndicator; // indicator variable showing if the prediction unit has a cleaning marked in coops.Treatment
        private int _yearsSinceCleaning; // years since last cleaning
        private double _altitude;  // altitude in m above sea level
        private double _altitudeComponent; // instead of taking log, we use the formula suggested as an alternative to log
        private double _siteIndexPine; // site index for pine meters
        private int _veg;  // vegetation type factor (dummy))
        private int _nearCoast;  // if within a specific distance of coast (dummy)
        private int _naturalRegeneration; // natural regeneration indicator (dummy)
        private double _tallStems; // stems of trees over 1.3m, computed for the predictionunit as a whole
        private double _totalHeightSqr; // sum of squared heights of all saplings, computed for the predictionunit as a whole
        private double _meanHeight;  // mean height of all saplings, computed for the predictionunit as a whole
        private double _logMeanHeight;  // log  mean height of all saplings, computed for the predictionunit as a whole
        private int _inventoriedBeforeJuly;
        #endregion

        #region IPlugin Members

        #region IAISaplingDiameter Members

        /// <summary>
        /// Assigns sapling diameters for all trees in the prediction unit 
        /// that are of type sapling. 
        /// </summary>
        /// <param name="p"></param>
        public void AssignSaplingDiameter(PredictionUnit p)
        {
            // The whole set of saplings in the unit is passed, so each gets a diameter from the
            // same shared stand data.
            assignSaplingDiameter(p, p.Trees.SaplingsOnly);
        }

        /// <summary>
        /// Do recalculate the diameter of one spesific sapling (as a result of a sapling-cleaning).
        /// </summary>
        /// <param name="p"></param>
        /// <param name="sapling"></param>
        public void AssignSaplingDiameter(PredictionUnit p, Tree sapling)
        {
            // Only this one tree is assigned, but getCommonData still reads stand-wide values from
            // all saplings in the unit.
            assignSaplingDiameter(p, new Tree[] { sapling });
        }
        #endregion

        #region Name
        public string Name
        {
            get { return "Fahlvik Nyström"; }
        }
        #endregion

        #endregion IPlugin Members

        /// <summary>
        /// Assign sapling diameters to all saplings in the prediction unit, or just 
        /// the sapling given as argument 
        /// </summary>
        /// <param name="p">The prediction unit</param>
        /// <param name="saplingsToAssignDiameterTo">Collection that can hold one or many trees to assign diameters to</param>
        private void assignSaplingDiameter(PredictionUnit p, IList<Tree> saplingsToAssignDiameterTo)
        {
            // if there are no saplings to assign diameter to, exit
            if (saplingsToAssignDiameterTo.Count == 0)
                return;

            // get common data
            this.getCommonData(p);

            // Heights are in decimetres, so the cut below at 13 is 1.3 m, breast height.
            foreach (Tree sapling in saplingsToAssignDiameterTo)
            {
                double d; // diameter to assign
                
                // Trees with height smaller than 13 dm gets diameter 0
                if (sapling.Height < 13) 
                {
                    d = 0; 
                }
                else
                {
                    switch (sapling.SpeciesGroup)
                    {
                        case SpeciesGroupCode.Pine: case SpeciesGroupCode.Contorta:  case SpeciesGroupCode.Larch:
                            // Pine, contorta and larch all share the pine coefficients.
                            d = GetDiameter(pineCoeff,p,sapling);
                            break;
                        case SpeciesGroupCode.Spruce:
                            d = GetDiameter(spruceCoeff, p, sapling);
                            break;
                        case SpeciesGroupCode.Birch:
                            d = GetDiameter(birchCoeff, p, sapling);
                            break;
                        default: // other species use the model for other species
                            // The sapling height is passed as both height and height difference.
                            d = this.getPlantDiameterOther(sapling.Height, sapling.Height);
                            d *= 0.1; // convert mm to cm
                            break;
                    }
                }
                // A negative or NaN result stops the run instead of being stored on the tree.
                if ((d<0) || Double.IsNaN(d))
                {
                    throw new HeurekaModelErrorException("Invalid sapling diameter, must be >= 0");	
                }
                // The value is narrowed to float for storage on the tree.
                sapling.Diameter = (float)d;
            }
        }

       /// <summary>
       /// Fills in all internal field variables appropriately.
       /// </summary>
       /// <param name="pUnit"></param>
        private void getCommonData(PredictionUnit pUnit)
        {
            var saplingsToAssignDiameterTo = pUnit.Trees.SaplingsOnly;
            // With no saplings the fields keep their earlier values, which may come from an
            // earlier prediction unit.
            if (saplingsToAssignDiameterTo.Count == 0) return;

            var auxVar = new SaplingHeightAuxilliaryVariables(saplingsToAssignDiameterTo, true);
            _totalHeightSqr = auxVar.TotalHeightSqr;
            _meanHeight = auxVar.MeanHeight;
            // The mean height must be positive here, or the log is negative infinity or NaN.
            _logMeanHeight = Math.Log(_meanHeight);

            _altitude = pUnit.SiteData.Altitude;
            // Example: an altitude of 250 m gives (25)^2 = 625.
            _altitudeComponent = Math.Pow((_altitude * 0.1), 2);
            _siteIndexPine = pUnit.After.SiteIndexPine;

            // The coast indicator is 1 for a distance to coast below 5 and 0 otherwise.
            _nearCoast = pUnit.SiteData.DistanceToCoast < 5 ? 1 : 0;
            _cleaningIndicator = pUnit.CheckTreatment(
                0,
                5,
                TreatmentType.Cleaning) ? 1 : 0;
            _yearsSinceCleaning = pUnit.FindTreatment(
                0, 
                5, 
                TreatmentType.Cleaning);
            // if there has been no cleaning, the number of years since is set to 0
            if (_yearsSinceCleaning == -1) _yearsSinceCleaning = 0;
            // Ldelsh^2, LqI_br: Lajupplag x Dellav^2 med hänsyn tagen till löv i (m^2 performance per ha):
            _Ldelsh2 = calculateLdelsh2(pUnit);
            // naturligt uppslag: (-1) motsvarar inte naturligt uppslag
            _naturalRegeneration = pUnit.PreviousTreatments.Find(TreatmentType.NaturalRegeneration, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)>-1 ? 1 : 0;
            _veg = 0;
            // Only trees at least 13 dm tall are counted; with none, st is 0 and the log below is
            // negative infinity.
            float st = pUnit.Trees.Where(t => t.Height >= 13).Sum(t => t.Stems);  
            _tallStems = Math.Log(st * pUnit.TreeExpansionFactor);
            // no test cases found concerning the InventoriedBeforeJuly in coopslib, just use false.
            _inventoriedBeforeJuly = 0;
        }

        private bool isGrassType(PredictionUnit pUnit)
        {
            return (pUnit.After.VegetationType == VegetationType.GrassBroad) ||
                    (pUnit.After.VegetationType == VegetationType.GrassThin) || 
                    (pUnit.SiteData.IsHerb);
        }
        private bool isShrubsType(PredictionUnit pUnit)
        {
            return (pUnit.After.VegetationType == VegetationType.Bilberry) ||
                    (pUnit.After.VegetationType == VegetationType.Lingonberry) ||
                    (pUnit.After.VegetationType == VegetationType.Crowberry) ||
                    (pUnit.After.VegetationType == VegetationType.Shrub);
        }
        
        private double calculateLdelsh2(PredictionUnit pUnit)
        {
            // A near-zero height sum returns 0 to avoid dividing by it.
            if (_totalHeightSqr < float.Epsilon) return 0.0;
            double Ldelsh2 = pUnit.Trees.Where(t => SpeciesCodeConverter.IsBroadLeaf(t.SpeciesGroup)).Sum(t => t.Stems * Math.Pow(t.Height,2)) * 
                             pUnit.TreeExpansionFactor * 0.0001 / _totalHeightSqr;
            return Ldelsh2;
        }

        #region Coefficients (from coopslib constants)
        // pine
        static double[] pineCoeff = { 1.9001, 0, 0, 0.00938, 0.7626, 0, -0.1385, 0.4165, -0.00149, -0.00071, 0.06036, -0.1542, -0.00434, 0, 0.05467, -0.03233, 0, 0.000058,-0.05194, 0, 0.05002 };
        static double pineLogbias = 1.070;

        // spruce
        static double[] spruceCoeff = { 0.2787, 0, 4.0119, 0.01714, 0.7363, 0, 0.1565, 0.4818, -0.00178, -0.00028, 0.03062, -0.09407, -0.00409, 0, 0.05723, 0, 0.00959, 0.000048, -0.03132, 0, 0.09306 };
        static double spruceLogbias = 1.063;
        // birch
        static double[] birchCoeff = { 1.9801, -2.5425, 0, 0.02574, 0.6249, -0.02143, 0, 0.3111, 0, -0.00046, 0, -0.1628, 0, 0.03551, 0, 0, 0, 0.00008, 0, -0.03824, 0 };
        static double birchLogbias = 1.094;
        // other species
        static double[] otherCoeff = { 0.311, 2.25, 0.00119, -0.0001656, -0.119, -0.071, 0.033, 0.00068, -0.0009595, -0.000002928, 0.12 };
        static double otherLogbias = 1.094;
        #endregion

        /// <summary>Computes the diameter of a sapling with the given coefficients.</summary>
        /// <param name="coeff"> coefficient array </param>
        /// <param name="predictionUnit"></param>
        /// <param name="sapling"></param>
        /// <returns></returns>
        private double GetDiameter(double[] coeff, PredictionUnit predictionUnit, Tree sapling)
        {
            // height of the sapling in m
            double h = sapling.Height * 0.1;
            // sum of squared heights (m^2) > ht, Summa hojd>ht
            double th = predictionUnit.Trees
                .Where(t => t.Height > sapling.Height)
                .Sum(t => t.Stems * Math.Pow(t.Height, 2))*0.001; // convert mm^2 to m^2

            // Each coefficient array needs 21 entries, indexes 0 to 20; the log term needs h above
            // 1.2 m, which the 13 dm check guarantees.
            double linPred = coeff[0] +
                             coeff[1] * 1 / (h + 1) +
                             coeff[2] * 1 / (h + 4) +
                             coeff[3] * (h - 1.2) +
                             coeff[4] * Math.Log(h - 1.2) +
                             coeff[5] * _meanHeight +
                             coeff[6] * _logMeanHeight +
                             coeff[7] * h / _meanHeight +
                             coeff[8] * _totalHeightSqr * 0.01 + // convert from mm^2 to dm^2
                             coeff[9] * th +
                             coeff[10] * _Ldelsh2 +
                             coeff[11] * _tallStems +
                             coeff[12] * (1d / (1 + _yearsSinceCleaning)) +
                             coeff[13] * _cleaningIndicator +
                             coeff[14] * _nearCoast +
                             coeff[15] * (predictionUnit.SiteData.IsPoor ? 1 : 0) +
                             coeff[16] * (predictionUnit.SiteData.IsRich ? 1 : 0) +
                             coeff[17] * _altitudeComponent +
                             coeff[18] * _naturalRegeneration +
                             coeff[19] * _veg +
                             coeff[20] * _inventoriedBeforeJuly;
            // The result is the exponent of the sum of the linear predictor and half the constant variance.
            double d = Math.Exp(linPred + _varianceSpt / 2);
            return d;
        }

        /// <summary>Computes the diameter of a sapling of other species.</summary>
        /// <param name="height"></param>
        /// <param name="heightDiff"></param>
        /// <returns></returns>
        private double getPlantDiameterOther(float height, double heightDiff)
        {
            // The log term needs a height above 11, which the 13 dm check before this call
            // ensures.
            double d =
                Math.Sqrt(Math.Exp(otherCoeff[0]
                                    + Math.Log(height - 11) * otherCoeff[1]
                                    + height * otherCoeff[2]
                                    + _totalHeightSqr * otherCoeff[3]
                                    + Math.Log(1 + (heightDiff * (_totalHeightSqr + 100) * 0.001)) * otherCoeff[4]
                                    + (_cleaningIndicator) * (1d / (1 + _yearsSinceCleaning)) * otherCoeff[5]
                                    + _cleaningIndicator * Math.Log(10 + _yearsSinceCleaning) * otherCoeff[6]
                                    + _altitude * otherCoeff[7]
                                    + _siteIndexPine * 10 * otherCoeff[8]
                                    + _veg * Math.Pow(height, 2) * otherCoeff[9]
                                    + _nearCoast * otherCoeff[10]) * otherLogbias);
            return d;
        }
    }
}
