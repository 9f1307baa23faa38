/*
 * Computes and stores sapling volumes, choosing a formula by species group and diameter. Pine,
 * spruce and birch use the quadratic sapling formula up to diameter 5 and TreeVolumeNaslund above
 * that. Contorta uses the pine sapling formula up to 5 and TreeVolumeOther above. Beech always
 * uses TreeVolumeOther, and any other group uses the aspen Naslund function. Negative results are
 * clamped to zero before the volume is written to the tree.
 */
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;


namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
  /// <summary>
    /// Clas is used to assign the volume ot the saplings dependant on heightCm and diaCm with constants from ML
  /// </summary>
    class SaplingVolume
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal SaplingVolume()
        {
        }
        /// <summary>
        /// Assig volume
        /// </summary>
        public void AssignVolume(PredictionUnit pUnit)
        {
            // Every sapling in the unit gets its volume recomputed and overwritten.
            foreach (Tree s in pUnit.Trees.SaplingsOnly)
            {
                assignVolume(s);
            }
        }
        /// <summary>
        /// Assign the volume for a single sapling
        /// </summary>
        /// <param name="sapling"></param>
        public void AssignVolume(Tree sapling)
        {
            assignVolume(sapling);
        }
 
        /// <summary>
        /// Assigns the volume for an "open eared plant"  c = b0 + b1 * d^2 + b2 * d^2 * h + b3 * d * h^2
        /// </summary>
        /// <param name="sapling"></param>
        private void assignVolume(Tree sapling)
        {
            double volume = 0;
            SpeciesGroupCode speciesGroup = sapling.SpeciesGroup;
            switch (speciesGroup)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Spruce:
                case SpeciesGroupCode.Birch:
                    
                    // A diameter of exactly 5 still uses the sapling formula.
                    if (sapling.Diameter <=5)
                    {
                        volume = SaplingVolume.GetVolume(sapling.SpeciesGroup, sapling.Height, sapling.Diameter);
                    }
                    else
                    {
                        volume = TreeVolumeNaslund.GetVolume(sapling.SpeciesGroup, sapling.Height, sapling.Diameter);
                    }
                    break;
                // Contorta below the threshold borrows the pine sapling coefficients.
                case SpeciesGroupCode.Contorta:
                    if (sapling.Diameter <= 5)
                    {
                        volume = SaplingVolume.GetVolume(SpeciesGroupCode.Pine, sapling.Height, sapling.Diameter);
                    }
                    else
                    {
                        volume = TreeVolumeOther.GetContortaVolume(sapling.Height, sapling.Diameter);
                    }

                    break;
                case SpeciesGroupCode.Beech:
                    volume = TreeVolumeOther.GetBeechVolume(sapling.Height, sapling.Diameter);
                    break;
                default:
                    // Any group not listed, unknown ones included, is computed as aspen.
                    volume = TreeVolumeNaslund.GetVolume(SpeciesGroupCode.Aspen, sapling.Height, sapling.Diameter);
                    break;
            }

            // Negative results are clamped to zero; NaN passes this test unchanged and is caught
            // by the check below.
            if (volume < 0)
            {
                volume = 0;
            }
            if (volume < 0 || Double.IsNaN(volume))
            {
                throw new HeurekaModelErrorException("Invalid sapling volume, must be >= 0");
            }
            sapling.Volume = (float)volume;
        }

        /// <summary>
        /// Coefficients b0 to b3 in order, so b0 is the volume at zero height and diameter.
        /// </summary>
        private static readonly double[] _pineCoeff = new double[] { 0.22, 0.1091, 0.02153, 0.00699 };
        private static readonly double[] _spruceCoeff = new double[] { 0.22, 0.1113, 0.01599, 0.009406 };
        private static readonly double[] _birchCoeff = new double[] { 0.11, 0.1271, 0.01257, 0.006812 };

        /// <summary>
        /// Each species method scales height by 0.1 before use, while diameter is used as given.
        /// </summary>
        public static double GetVolume(SpeciesGroupCode species, float height, float diameter)
        { // if species is not tall, gran, bjork then birch will be returned
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                    return GetPineVolume(height, diameter);
                case SpeciesGroupCode.Spruce:
                    return GetSpruceVolume(height, diameter);
                default:
                    return GetBirchVolume(height, diameter);
            }
        }


        public static double GetPineVolume(float height, float diameter)
        {
            // Example: height 20 becomes 2, and with diameter 1 the volume is 0.22 + 0.1091 +
            // 0.02153 * 2 + 0.00699 * 4, about 0.400.
            height *= 0.1f;
            double d2 = diameter * diameter;
            double h2 = height * height;
            double volume = _pineCoeff[0] + _pineCoeff[1] * d2 + _pineCoeff[2] * d2 * height + _pineCoeff[3] * diameter * h2;
            return volume;
        }

        public static double GetSpruceVolume(float height, float diameter)
        {
            // Same formula and height scaling as pine, with the spruce coefficients.
            height *= 0.1f;
            double d2 = diameter * diameter;
            double h2 = height * height;
            double volume = _spruceCoeff[0] + _spruceCoeff[1] * d2 + _spruceCoeff[2] * d2 * height + _spruceCoeff[3] * diameter * h2;
            return volume;
        }

        public static double GetBirchVolume(float height, float diameter)
        {
            // Same formula and height scaling as pine, with the birch coefficients, which also
            // serve every group besides pine and spruce.
            height *= 0.1f;
            double d2 = diameter * diameter;
            double h2 = height * height;
            double volume = _birchCoeff[0] + _birchCoeff[1] * d2 + _birchCoeff[2] * d2 * height + _birchCoeff[3] * diameter * h2;
            return volume;
        }
    }
}
