using System;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /// <summary>
    /// Biomass functions for trees in the young age class
    /// </summary>
    public class BioMassYoungForest
    {
        /// <summary>
        /// Maps species index to a coefficient row: 0 pine, 1 spruce, 2 birch. Unlisted species
        /// default to birch, and indices 1, 2, 8 and 10 must lie within the key count.
        /// </summary>
        private static int[] initiateSpeciesConversion()
        {
            int[] retVal = new int[Forest.SpeciesCollectionBase<double>.Keys.Length];
            for (int i = 0; i < retVal.Length; i++)
                retVal[i] = 2; // Default läggs under björk (används av höjdklass 5 och SASK
            retVal[2] = 1;
            retVal[1] = 0;
            retVal[8] = 0;
            retVal[10] = 0;
            return retVal;
        }

        /// <summary>
        /// Get diameter and height based parameters used by the biomass functions
        /// </summary>
        /// <param name="t">Tree</param>
        /// <param name="period">Period</param>
        public static void GetBiomassParameters(Forest.Tree t, int period, out double logDiameterBH, out double squareLogDiameterBH, out double height, out double logHeight, out double logSquareDiameterByHeight)
        {
            // Diameter and height are read for the given period; zero diameter gives a log of
            // negative infinity, which calculateBiomass turns into 0.
            double li = t.DiameterArray[period];
            height = t.HeightArray[period]; ;
            logDiameterBH = Math.Log(li);
            squareLogDiameterBH = logDiameterBH * logDiameterBH;
            logHeight = Math.Log(height);
            // For example, d = 4 and h = 3 give log(48) ≈ 3.871, logD ≈ 1.386 and its square ≈
            // 1.922.
            logSquareDiameterByHeight = Math.Log(li * li * height);
        }


        /// <summary>
        /// Calculate biomass of under bark stem (Eq. 1).
        /// </summary>
        public static double StemBiomass(CommonForestModels.SpeciesGroupCode s, double logDiameterBH, double squareLogDiameterBH, double height, double logHeight, double logSquareDiameterByHeight)
        {
            // Species are resolved via _toItsl, so the enum value must be a valid index into that
            // table.
            return calculateBiomass(_underBarkCoeff[_toItsl[(int)s]], logDiameterBH, squareLogDiameterBH, height, logHeight, logSquareDiameterByHeight);
        }

        public static double BarkBiomass(CommonForestModels.SpeciesGroupCode s, double logDiameterBH, double squareLogDiameterBH, double height, double logHeight, double logSquareDiameterByHeight)
        {
            return calculateBiomass(_barkCoeff[_toItsl[(int)s]], logDiameterBH, squareLogDiameterBH, height, logHeight, logSquareDiameterByHeight);
        }

        /// <summary>
        /// Calculate biomass of branch above DBH,  (Eq. 3).
        /// </summary>
        public static double BranchBiomass(CommonForestModels.SpeciesGroupCode s, double logDiameterBH, double squareLogDiameterBH, double height, double logHeight, double logSquareDiameterByHeight)
        {
            return calculateBiomass(_branchCoeff[_toItsl[(int)s]], logDiameterBH, squareLogDiameterBH, height, logHeight, logSquareDiameterByHeight);
        }

        public static double NeedleBiomass(CommonForestModels.SpeciesGroupCode s, double logDiameterBH, double squareLogDiameterBH, double height, double logHeight, double logSquareDiameterByHeight)
        {
            return calculateBiomass(_leafCoeff[_toItsl[(int)s]], logDiameterBH, squareLogDiameterBH, height, logHeight, logSquareDiameterByHeight);
        }

        /// <summary>
        /// (Eq. 7)
        /// </summary>
        public static double DeadBranchBiomass(CommonForestModels.SpeciesGroupCode s, double logDiameterBH, double squareLogDiameterBH, double height, double logHeight, double logSquareDiameterByHeight)
        {
            return calculateBiomass(_deadBranchCoeff[_toItsl[(int)s]], logDiameterBH, squareLogDiameterBH, height, logHeight, logSquareDiameterByHeight);
        }

        private static double calculateBiomass(double[] coeff, double logDiameterBH, double squareLogDiameterBH, double height, double logHeight, double logSquareDiameterByHeight)
        {
            // Zero is returned for non-positive height or a diameter of about 1 or less (log below
            // epsilon), which avoids using logs of non-positive values.
            if (height <= double.Epsilon || logDiameterBH < double.Epsilon)
            {
                return 0.0; //we return no biomass
            }
            // Each coefficient row has 6 entries in the fixed order shown; unlike the older-stand
            // models, no log-bias correction is added.
            double eta = coeff[0] + logDiameterBH * coeff[1] + squareLogDiameterBH * coeff[2] + height * coeff[3] + logHeight * coeff[4] + logSquareDiameterByHeight * coeff[5];
            return 0.001 * Math.Exp(eta);
        }

        static double _maxLNDiameter = Math.Log(12.0); //diameter limit used in models for trees in the young age class

        /// <summary>
        /// Coefficients for under bark, over bark and branches above DBH models used for trees in the young age class, from Blujdea et al., 2012
        /// </summary>
        private static double[][] _underBarkCoeff = {  
            new double[] {4.3823, 1.19  , 0.1969, 0.0149, 0.0000, 0.0000 }, /*Pine.*/ 
            new double[] {3.6562, 0.0000, 0.4115, 0.0000, 0.0000, 0.4010 }, /*Spruce.*/
            new double[] {7.4223, 3.9941, 0.0000, 0.0338, 0.0000, -1.0984} /*Birch.*/ 
        };
        private static double[][] _barkCoeff = { 
            new double[] {3.6931, 0.9434, 0.1778, 0.0123, 0.0000, 0.0000 }, /*Pine.*/ 
            new double[] {7.0429, 4.9460, 0.0000, 0.0438, 0.0000, -1.5405}, /*Spruce.*/
            new double[] {5.8227, 3.3503, 0.0000, 0.0259, 0.0000, -0.8584} /*Birch.*/  
        };


        private static double[][] _branchCoeff = {  
            new double[] { 7.0826, 1.2301, 0.5838, 0.0000,-1.1390, 0.0000}, /*Pine.*/ 
            new double[] { 4.8678, 0.0000, 0.8216, 0.0000, 0.0000, 0.0000}, /*Spruce.*/
            new double[] {12.0993, 8.5963, 0.0000, 0.0406, 0.0000, -2.9662} /*Birch.*/ 
        };
        private static double[][] _leafCoeff = { 
            new double[] { 7.5174, 1.2900, 0.4486, 0.0000,-1.1229, 0.0000}, /*Pine.*/ 
            new double[] { 5.5129, 0.0000, 0.7519, 0.0000, 0.0000, 0.0000}, /*Spruce.*/
            new double[] {10.2953, 7.9621, 0.0000, 0.0000, 0.0000, -2.3022} /*Birch.*/  
        };

        private static double[][] _deadBranchCoeff = {  
            new double[] {1.1059, 0.7017, 0.0000, 0.0494, 0.0000, 0.0000}, /*Pine.*/ 
            new double[] {-1.4358, 0.0000, 0.0000, 0.0000, 0.0000, 0.7494}, /*Spruce.*/
            new double[] {1.6370, 1.9554, 0.0000, 0.0000, 0.0000, 0.0000} /*Birch.*/ 
        };

        /// <summary>
        /// This must be initialised after the coefficient tables are valid; it depends only on the
        /// species key count.
        /// </summary>
        private static int[] _toItsl = initiateSpeciesConversion();
    }
}
