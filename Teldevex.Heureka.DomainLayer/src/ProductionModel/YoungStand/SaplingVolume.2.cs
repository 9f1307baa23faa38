/*
 * Computes sapling volumes. AssignVolume for a unit and AssignVolumeTest both loop over
 * SaplingsOnly and set each sapling's Volume from its current height and diameter, while GetVolume
 * does the same for one stored period. getVolume chooses, by species, between a local polynomial
 * for small saplings and the TreeVolumeNaslund or TreeVolumeOther functions for larger ones. It
 * raises negative results to 0 and throws on NaN.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand {
    /// <summary>
    /// Step A
    /// </summary>
    class SaplingVolume {
        /// <summary>
        /// The four coefficients multiply, in order, a constant, d², d²·h and d·h², where h is the
        /// height after scaling by 0.1.
        /// </summary>
        private static readonly double[] _pineCoeff = { 0.220, 0.1091, 0.02153, 0.00699 };
        private static readonly double[] _spruceCoeff = { 0.220, 0.1113, 0.01599, 0.009406 };
        private static readonly double[] _birchCoeff = { 0.110, 0.1271, 0.01257, 0.006812 };

        internal SaplingVolume() {
        }

        public void AssignVolume(PredictionUnit pUnit, bool testIfSmallTree = true) {
            foreach (Tree tree in pUnit.Trees.SaplingsOnly) {
                AssignVolume(tree);
            }
        }

        public void AssignVolumeTest(PredictionUnit pUnit, bool testIfSmallTree = true) {
            foreach (Tree tree in pUnit.Trees.SaplingsOnly) {
                AssignVolume(tree);
            }
        }

        public void AssignVolume(Tree sapling) {
            sapling.Volume = (float)getVolume(sapling.SpeciesGroup, sapling.Height, sapling.Diameter);
        }


        /// <summary>
        /// This reads HeightArray and DiameterArray at the given period rather than the current
        /// height and diameter, so the period must be a valid index into both arrays.
        /// </summary>
        public static float GetVolume(Tree sapling, int period) {
            return (float)getVolume(sapling.SpeciesGroup, sapling.HeightArray[period], sapling.DiameterArray[period]);
        }

        /// <summary>
        /// Trying to mimimize slope between 50-100 when h and d is small
        /// </summary>
        static double getVolume(SpeciesGroupCode species, float height, float diameter) {
            // A negative diameter gives 0 before any species formula is tried.
            if (diameter < 0)
                return 0;

            // The test uses the height before the 0.1 scaling. For example, a diameter of 5 with a
            // height of 50 counts as small, and so does a diameter of 4 with a height of 200.
            bool testSmallTree = diameter < 4.5 || height < 60;

            double vol;
            switch (species) {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    vol = testSmallTree ? GetPineVolume(height, diameter) : TreeVolumeNaslund.GetPineVolume(height, diameter);
                    break;
                case SpeciesGroupCode.Contorta:
                    // Small Contorta saplings use the pine polynomial, and only larger ones use
                    // the Contorta function.
                    vol = testSmallTree ? GetPineVolume(height, diameter) : TreeVolumeOther.GetContortaVolume(height, diameter);
                    break;
                case SpeciesGroupCode.Spruce:
                    vol = testSmallTree ? GetSpruceVolume(height, diameter) : TreeVolumeNaslund.GetSpruceVolume(height, diameter);
                    break;
                case SpeciesGroupCode.Birch:
                    vol = testSmallTree ? GetBirchVolume(height, diameter) : TreeVolumeNaslund.GetBirchVolume(height, diameter);
                    break;
                // Beech and every unlisted species always use the full volume function, whatever
                // their size.
                case SpeciesGroupCode.Beech:
                    vol = TreeVolumeOther.GetBeechVolume(height, diameter);
                    break;
                default:
                    vol = TreeVolumeNaslund.GetAspenVolume(height, diameter);
                    break;
            }
            if (vol < 0)
                vol = 0;

            if (double.IsNaN(vol))
                throw new HeurekaModelErrorException("Invalid sapling volume, must be >= 0");

            return vol;
        }

        public static double GetPineVolume(float height, float diameter) {
            // Scaling changes only the local copy of height. For example, a pine with h = 50 and d
            // = 3 gives 0.22 + 0.9819 + 0.96885 + 0.52425 ≈ 2.695.
            height *= 0.1f;
            double d2 = diameter * diameter;
            double h2 = height * height;
            return _pineCoeff[0] + _pineCoeff[1] * d2 + _pineCoeff[2] * d2 * height + _pineCoeff[3] * diameter * h2;
        }

        public static double GetSpruceVolume(float height, float diameter) {
            height *= 0.1f;
            double d2 = diameter * diameter;
            double h2 = height * height;
            return _spruceCoeff[0] + _spruceCoeff[1] * d2 + _spruceCoeff[2] * d2 * height + _spruceCoeff[3] * diameter * h2;
        }
        public static double GetBirchVolume(float height, float diameter) {
            height *= 0.1f;
            double d2 = diameter * diameter;
            double h2 = height * height;
            return _birchCoeff[0] + _birchCoeff[1] * d2 + _birchCoeff[2] * d2 * height + _birchCoeff[3] * diameter * h2;
        }
    }
}
