/*
 * Computes single-tree volume from height and diameter with species-specific polynomial or power
 * equations. TreeVolumeOther offers static equations for beech, oak, aspen, contorta and larch.
 * TreeVolumeNaslund implements TreeVolumeBase by routing each species group to a pine, spruce,
 * birch or aspen equation. Every equation divides the given height by 10 before use.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public static class TreeVolumeOther
    {
        // volume equations for individual species other then pine and spruce
        #region coefficents
        private static double[] _beechCoeff = {0.01275,0.12368, 0.0004701,0.00622};
        /// <summary>
        /// The oak base equation uses these coefficients, and _oakCoeffCorr feeds the short-tree
        /// correction.
        /// </summary>
        private static double[] _oakCoeff = {0.03522,-0.04905, 0.08772};
        private static double[] _oakCoeffCorr = {0.01682,0.01108,-0.02167, 0.04905};
        private static double[] _contortaCoeff = {0.1121,0.0287,-0.000061, -0.09176,0.01249};
        #endregion

        public static double GetBeechVolume(float height, float diameter)
        {
            // Because height is a value parameter, this rescaling only affects the local copy.
            height *= 0.1f;
            double d2 = diameter * diameter;
            double s2 = height * height;
            return _beechCoeff[0] * d2 * height + _beechCoeff[1] * d2 + _beechCoeff[2] * d2 * s2 + _beechCoeff[3] * diameter * s2;
        }
        public static double GetOakVolume(float height, float diameter)
        {
            height *= 0.1f;
            double d2 = diameter * diameter;
            double s2 = height * height;
            double corr = 0.0;
            
            // The correction applies only below a scaled height of 10 and is weighted by (1 -
            // h/10)^2. For example, h = 5 gives a weight of 0.25, and the weight falls to 0 as h
            // nears 10.
            if (height < 10.0f)
            {
                corr = Math.Pow(1f - height / 10f, 2.0) * (_oakCoeffCorr[0] * d2 * height + _oakCoeffCorr[1] * diameter * height + _oakCoeffCorr[2] * diameter * s2 + _oakCoeffCorr[3] * d2);
            }
            return _oakCoeff[0] * d2 * height + _oakCoeff[1] * d2 + _oakCoeff[2] * diameter * height + corr;
        }
        public static double GetAspenVolume(float height, float diameter)
        {
            // Unlike the other equations here, this one uses inline constants and includes a d2*s2
            // term.
            double d2 = Math.Pow(diameter, 2);
            height /= 10f;
            double s2 = Math.Pow(height, 2);
            return d2 * 0.01548 + d2 * height * 0.03255 - d2 * s2 * 0.000047 - diameter * height * 0.01333 + diameter * s2 * 0.004859;            
        }
        public static double GetContortaVolume(float height, float diameter)
        {
            height *= 0.1f;
            double d2 = diameter * diameter;
            double s2 = height * height;
            return _contortaCoeff[0] * d2 + _contortaCoeff[1] * d2 * height + _contortaCoeff[2] * d2 * s2 + _contortaCoeff[3] * diameter * height + _contortaCoeff[4] * diameter * s2;
        }
        public static double GetLarchVolume(float height, float diameter)
        {
            // Diameters above 50 are handed to TreeVolumeBrandelLesser's pine equation, passing
            // diameter first.
            if (diameter > 50.0)
            {
                // use only pine volume!
                return TreeVolumeBrandelLesser.GetPineVolume(diameter, height);
            }
            double d2 = Math.Pow(diameter, 2);
            double d3 = Math.Pow(diameter, 3);
            height /= 10f;
            return d2 * height * 0.04801 + d2 * 0.08886 - d3 * 0.01012 - diameter * height * 0.08406 + height * 0.1972;
        }
    }

    public class TreeVolumeNaslund : TreeVolumeBase
    {
        /// <summary>
        /// No state depends on the prediction unit, so there is nothing to set up.
        /// </summary>
        public override void SetupForPredictionUnit(PredictionUnit p) { }

        public override double GetTreeVolume(ITree tree)
        {
            return GetVolume(tree.SpeciesGroup, tree.Height, tree.Diameter);
        }

        public override string Name
        {
            get { return "Näslund"; }
        }

        public override double[] GetVolumeUnderBark(PredictionUnit pUnit, int period)
        {
            // Output entries follow pUnit.Trees index order.
            int nTrees = pUnit.Trees.Count;
            double[] rv = new double[nTrees];
            // Each tree's volume is multiplied by this single constant to give the under-bark
            // value.
            const double BarkFactor =  0.81;
            
            for (int i = 0; i < nTrees; i++)
            {
                ITree tree = pUnit.Trees[i];
                rv[i] = BarkFactor * GetVolume(tree.SpeciesGroup, tree.Height, tree.Diameter);
            }
            return rv;
        }


        #region species specific volume functions

        public static double GetVolume(SpeciesGroupCode species, double height, double diameter)
        {
            switch (species)
            {
                // Contorta and larch share the pine equation, and any group not listed here uses
                // the aspen equation.
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch: return GetPineVolume(height, diameter);
                case SpeciesGroupCode.Spruce: return GetSpruceVolume(height, diameter);
                case SpeciesGroupCode.Birch: return GetBirchVolume(height, diameter);
                default: return GetAspenVolume(height, diameter);
            }
        }

        public static double GetPineVolume(double height, double diameter)
        {
            double[] coeff = { 0.10280, 0.02705, 0.005215 };
            height *= 0.1;
            double d2 = diameter * diameter;
            double h2 = height * height;
            // For example, height 200 and diameter 20 give h = 20, d2 = 400 and h2 = 400. The
            // terms are 41.12 + 216.4 + 41.72, for a volume of 299.24.
            return coeff[0] * d2 + coeff[1] * d2 * height + coeff[2] * diameter * h2;
        }

        public static double GetSpruceVolume(double height, double diameter)
        {
            double[] coeff = { 0.11500, 0.01746, 0.02022, -0.05618 };
            height *= 0.1;
            double d2 = diameter * diameter;
            double h2 = height * height;
            // Spruce and birch use the same form as pine plus an extra h2 term, each with its own
            // coefficients.
            return coeff[0] * d2 + coeff[1] * d2 * height + coeff[2] * diameter * h2 + coeff[3] * h2;
        }

        public static double GetBirchVolume(double height, double diameter)
        {
            double[] coeff = { 0.13050, 0.01338, 0.01757, -0.05606 };
            height *= 0.1;
            double d2 = diameter * diameter;
            double h2 = height * height;
            return coeff[0] * d2 + coeff[1] * d2 * height + coeff[2] * diameter * h2 + coeff[3] * h2;
        }

        public static double GetAspenVolume(double height, double diameter)
        {
            double[] coeff = { 0.03597, 1.84297, 1.15988 };
            height *= 0.1;
            // This is a power-law form, c0 * d^c1 * h^c2, rather than a polynomial.
            return coeff[0] * Math.Pow(diameter, coeff[1]) * Math.Pow(height, coeff[2]);
        }


        #endregion
    }
}
