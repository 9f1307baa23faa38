/*
 * Computes single-tree stem volumes with Brandel-type power functions for pine, spruce and birch,
 * and hands other species groups and small trees to separate larch, beech, oak, contorta, aspen
 * and sapling functions. Coefficient sets are chosen from the site's part of Sweden, latitude,
 * altitude and vegetation type, and collected in a dictionary keyed by species group.
 * SetupForPredictionUnit caches that dictionary in _coefficients, and GetTreeVolume reads it, so
 * setup must run for a unit before its trees are evaluated. The GetVolume and GetVolumeUnderBark
 * methods build their coefficient dictionaries on each call and do not use the cache.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class TreeVolumeBrandelLesser : TreeVolumeBase
    {
        /// <summary>
        /// Selects the branch in getCoefficients; the constructor sets BrandelLesser, and because
        /// the field is protected, only a derived class can switch to the latitude, altitude and
        /// vegetation-type branch.
        /// </summary>
        protected VolumeModelType _modelType;

        #region Coefficients
        /// <summary>
        /// Each five-element set feeds getBrandelVolume: index 0 is a base-10 log constant, index 1
        /// the diameter exponent, index 2 the (diameter + 20) exponent, index 3 the height exponent
        /// and index 4 the (height − 1.3) exponent.
        /// </summary>
        private static double[] NorthBirchCoeff = new double[] { -0.44224, 2.4758, -1.40854, 5.16863, -3.77147 };
        private static double[] NorthPineCoeff = new double[] { -1.20914, 1.9474, -0.05947, 1.40958, -0.4581 };
        private static double[] NorthSpruceCoeff = new double[] { -0.79783, 2.07157, -0.73882, 3.16332, -1.82622 };
        private static double[] SouthBirchCoeff = new double[] { -0.89359, 2.27954, -1.18672, 7.07362, -5.45175 };
        private static double[] SouthPineCoeff = new double[] { -1.38903, 1.84493, 0.06563, 2.02122, -1.01095 };
        private static double[] SouthSpruceCoeff = new double[] { -1.02039, 2.00128, -0.47473, 2.87138, -1.61803 };
        /// <summary>
        /// Under-bark sets, chosen by GetUnderBarkLesserCoefficients and applied to diameter minus
        /// bark thickness.
        /// </summary>
        private static readonly double[] SouthPineUbCoeff = new double[] { -1.23602, 1.94126, -0.11924, 1.80842, -0.74261 };
        private static readonly double[] SouthSpruceUbCoeff = new double[] { -1.07676, 1.97159, -0.42776, 2.84877, -1.5863 };
        private static readonly double[] SouthBirchUbCoeff = new double[] { -1.09667, 2.20855, -0.85821, 5.81764, -4.34685 };
        private static readonly double[] NorthPineUbCoeff = new double[] { -1.23242, 1.95242, -0.05839, 1.1344, -0.13476 };
        private static readonly double[] NorthSpruceUbCoeff = new double[] { -0.77561, 2.06126, -0.77313, 3.2758, -1.90707 };
        private static readonly double[] NorthBirchUbCoeff = new double[] { -0.72541, 2.36594, -1.10578, 4.76151, -3.40177 };

        /// <summary>
        /// Element 0 of these arrays is overwritten with an entry of the matching constant table
        /// after cloning, so only indexes 1 to 4 are read as stored.
        /// </summary>
        private static readonly double[] PineSouthWithLatitudeCoeff = new double[] { 0, 1.83182, 0.07275, 2.12777, -1.09439 };
        private static readonly double[] PineSouthWithLatitudeConstant = new double[] { -1.40718, -1.41955, -1.41472 };

        private static readonly double[] SpruceSouthWithVegetationTypeCoeff = new double[] { 0, 1.99515, -0.46351, 2.84571, -1.59871 };
        private static readonly double[] SpruceSouthWithVegetationTypeConstant = new double[] { -1.01862, -1.02745, -1.02651, -1.03775, -1.03775, -1.03775 };

        private static readonly double[] BirchSouthWithLatitudeCoeff = new double[] { 0, 2.23818, -1.0693, 6.02015, -4.51472 };
        private static readonly double[] BirchSouthWithLatitudeConstant = new double[] { -0.89363, -0.8548, -0.84627 };

        private static readonly double[] PineNorthWithLatitudeCoeff = new double[] { 0, 1.93867, -0.04966, 1.81528, -0.8091 };
        private static readonly double[] PineNorthWithLatitudeConstant = new double[] { -1.30052, -1.29068, -1.28297, -1.28213 };

        private static readonly double[] SpruceNorthWithLatitudeAndAltitudeCoeff = new double[] { 0, 2.11123, -0.76342, 3.07608, -1.78237 };
        /// <summary>
        /// Indexed as [altitude band][latitude band], giving 3 by 4 constants for northern spruce.
        /// </summary>
        private static readonly double[][] SpruceNorthWithLatitudeAndAltitudeConstant = new double[][] {
                                                                                                            new double[] {-0.7491, -0.75384, -0.75549, -0.7664 },
                                                                                                            new double[] {-0.75208, -0.75682, -0.75847, -0.76938},
                                                                                                            new double[] {-0.76488, -0.76962, -0.77127, -0.78218},};

        private static double[] PineNorthWithAltitudeCoeff = new double[] { 0, 1.95783, -0.06331, 1.14967, -0.15286 };
        private static double[] PineNorthWithAltitudeConstant = new double[] { -1.22703, -1.2291, -1.23646 };

        private static double[] PineSouthWithVegetationTypeCoeff = new double[] { 0, 1.83283, 0.06539, 2.09809, -1.05313 };
        private static double[] PineSouthWithVegetationTypeConstant = new double[] { -1.42321, -1.42321, -1.41747, -1.41009, -1.40383, -1.40371 };

        /// <summary>
        /// Maps the integer value of a VegetationType to an index into
        /// SpruceSouthWithVegetationTypeConstant (0 to 5); values outside 0 to 18 throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static int[] VegetationTypeToIndex = new int[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 3, 3, 3, 4, 5 };

        #endregion

        public TreeVolumeBrandelLesser()
        {
            _modelType = VolumeModelType.BrandelLesser;
        }

        public override string Name
        {
            get { return "Brandel Lesser"; }
        }

        /// <summary>
        /// Caches the unit's coefficient dictionary, which GetTreeVolume needs for non-sapling
        /// pine, spruce and birch.
        /// </summary>
        public override void SetupForPredictionUnit(PredictionUnit p)
        {
            _coefficients = GetCoefficients(p);
        }
      
        /// <summary>
        /// Rejects a negative or NaN result by throwing, and names the species, diameter, height
        /// and site in the message.
        /// </summary>
        public override double GetTreeVolume(ITree tree)
        {
            double volume = getVolume(tree.Height, tree.Diameter, tree.SpeciesGroup, tree.Species, _coefficients);
            if (volume < 0 || double.IsNaN(volume))
            {
                throw new HeurekaModelErrorException($"Invalid volume detected for Tree {tree.Species} with diameter {tree.Diameter} and height {tree.Height} in Prediction Unit {tree.PredictionUnit.SiteData.Description}, volume must be >= 0");
            }
            return volume;
        }
      
        /// <summary>
        /// Null until SetupForPredictionUnit runs; each call replaces it with the dictionary for
        /// that unit.
        /// </summary>
        private IDictionary<SpeciesGroupCode, double[]> _coefficients;

        /// <summary>
        /// Builds coefficients from the given site values on every call, so it can be used without
        /// a prediction unit and leaves the cached _coefficients untouched.
        /// </summary>
        public double GetVolume(PartOfSweden partOfSweden, double latitude, double altitude, VegetationType vegetationType, float height, float diameter, SpeciesGroupCode speciesGroup, SpeciesCode species)
        {
            IDictionary<SpeciesGroupCode, double[]> coefficients = getCoefficients(partOfSweden, latitude, altitude, vegetationType);
            return getVolume(height, diameter, speciesGroup, species, coefficients);
        }

        /// <summary>
        /// Returns one entry per tree in pUnit.Trees order; trees with no weighted harvested stems
        /// in the period keep volume 0.
        /// </summary>
        public override double[] GetVolumeUnderBark(PredictionUnit pUnit, int period)
        {
            int nTrees = pUnit.Trees.Count;
            double[] treeVolume = new double[nTrees];

            IDictionary<SpeciesGroupCode, double[]> coeff = GetUnderBarkLesserCoefficients(pUnit.SiteData.PartOfSweden);

            for (int i = 0; i < nTrees; i++)
            {
                Tree t = pUnit.Trees[i];
                // The product of unit weight, harvested stems and expansion factor is only tested
                // against zero here and does not scale the volume.
                double weightedNStemsHarvested = pUnit.Weight * t.StemsHarvestedArray[period] * pUnit.TreeExpansionFactor;

                if (weightedNStemsHarvested > 0)
                {
                    // Under-bark volume uses the period's diameter minus bark thickness with the
                    // under-bark coefficient sets.
                    treeVolume[i] = getVolume(t.HeightArray[period], t.DiameterArray[period] - t.BarkThicknessArray[period], t.SpeciesGroup, t.Species, coeff);
                }
            }

            return treeVolume;
        }

        public double GetVolumeUnderBark(PredictionUnit pUnit, ITree t)
        {
            // Derives the species group from the species code rather than from the tree's own
            // group.
            return GetVolumeUnderBark(pUnit.SiteData.PartOfSweden, t.Species, t.Height, t.Diameter - t.BarkThickness);
        }
        public double GetVolumeUnderBark(PartOfSweden partOfSweden, SpeciesCode species, float height, float diameter)
        {
            SpeciesGroupCode speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(species);
            IDictionary<SpeciesGroupCode, double[]> coeff = GetUnderBarkLesserCoefficients(partOfSweden);

            return getVolume(height, diameter, speciesGroup, species, coeff);
        }

        /// <summary>
        /// Only South selects the southern under-bark sets; Middle and North both get the northern
        /// ones, unlike getCoefficients, where Middle below latitude 60 counts as south.
        /// </summary>
        private IDictionary<SpeciesGroupCode, double[]> GetUnderBarkLesserCoefficients(PartOfSweden partOfSweden)
        {
            double[] pineCoeff, spruceCoeff, birchCoeff;

            if (partOfSweden == PartOfSweden.South)
            {
                pineCoeff = SouthPineUbCoeff;
                spruceCoeff = SouthSpruceUbCoeff;
                birchCoeff = SouthBirchUbCoeff;
            }
            else
            {
                pineCoeff = NorthPineUbCoeff;
                spruceCoeff = NorthSpruceUbCoeff;
                birchCoeff = NorthBirchUbCoeff;
            }

            return new Dictionary<SpeciesGroupCode, double[]>{
                {SpeciesGroupCode.Pine, pineCoeff}, 
                {SpeciesGroupCode.Spruce, spruceCoeff},
                {SpeciesGroupCode.Birch, birchCoeff}};

        }

        protected override IDictionary<SpeciesGroupCode, double[]> GetCoefficients(PredictionUnit p)
        {
            SiteData s = p.SiteData;
            // Vegetation type is read from the unit's After state, not its site data.
            return getCoefficients(s.PartOfSweden, s.Latitude, s.Altitude, p.After.VegetationType);
        }
        private IDictionary<SpeciesGroupCode, double[]> getCoefficients(PartOfSweden partOfSweden, double latitude, double altitude, VegetationType vegetationType)
        {
            double[] pineCoeff, spruceCoeff, birchCoeff;

            if (_modelType == VolumeModelType.BrandelLesser)
            {
                // Example: Middle at latitude 59.5 uses the southern sets, while Middle at 60 and
                // every North site use the northern ones.
                if (partOfSweden == PartOfSweden.South ||
                   (partOfSweden == PartOfSweden.Middle && latitude < 60))
                {
                    pineCoeff = SouthPineCoeff;
                    spruceCoeff = SouthSpruceCoeff;
                    birchCoeff = SouthBirchCoeff;
                }
                else
                {
                    pineCoeff = NorthPineCoeff;
                    spruceCoeff = NorthSpruceCoeff;
                    birchCoeff = NorthBirchCoeff;
                }
            }
            else
            {
                if (partOfSweden == PartOfSweden.South)
                {
                    // Bands are below 57, 57 up to 59, and 59 or more; latitude 58 gives index 1.
                    int indexLat = (latitude < 57) ? 0 : (latitude < 59) ? 1 : 2;

                    int indexVegType = VegetationTypeToIndex[(int)vegetationType];

                    // Cloning is needed because element 0 is written next; writing into the static
                    // array would change the coefficients for every later call and unit.
                    pineCoeff = (double[])PineSouthWithLatitudeCoeff.Clone();
                    // Element 0 of a copy of the shared static coefficient array is replaced by the
                    // band-specific log10 constant. The remaining exponents are shared across all
                    // bands.
                    pineCoeff[0] = PineSouthWithLatitudeConstant[indexLat];

                    spruceCoeff = (double[])SpruceSouthWithVegetationTypeCoeff.Clone();
                    spruceCoeff[0] = SpruceSouthWithVegetationTypeConstant[indexVegType];

                    birchCoeff = (double[])BirchSouthWithLatitudeCoeff.Clone();
                    birchCoeff[0] = BirchSouthWithLatitudeConstant[indexLat];
                }
                else
                {
                    // Example: altitude 350 and latitude 64 give indexAlt 1 and indexLat 1, so
                    // spruce uses -0.75682.
                    int indexAlt = (altitude < 200) ? 0 : (altitude < 500) ? 1 : 2;
                    int indexLat = (latitude < 63) ? 0 : (latitude < 65) ? 1 : (latitude < 67) ? 2 : 3;

                    pineCoeff = (double[])PineNorthWithLatitudeCoeff.Clone();
                    pineCoeff[0] = PineNorthWithLatitudeConstant[indexLat];

                    spruceCoeff = (double[])SpruceNorthWithLatitudeAndAltitudeCoeff.Clone();
                    spruceCoeff[0] = SpruceNorthWithLatitudeAndAltitudeConstant[indexAlt][indexLat];

                    // Northern birch keeps the shared array without cloning, which holds only
                    // because nothing writes to it.
                    birchCoeff = NorthBirchCoeff;

                }
            }


            // Only pine, spruce and birch keys exist; getVolume looks up no other group.
            return new Dictionary<SpeciesGroupCode, double[]>{
                {SpeciesGroupCode.Pine, pineCoeff}, 
                {SpeciesGroupCode.Spruce, spruceCoeff},
                {SpeciesGroupCode.Birch, birchCoeff}};
        }
        /// <summary>
        ///  Gets the volume in m3sk for a tree. Species include Pine, Spruce, all birches, Common Aspen (Populus 
        ///  tremula) and Grey Alder (Alnus incana)).
        /// </summary>
        /// <param name="height">Tree height in m</param>
        /// <param name="diameter">Tree diameter at breast height (1.3 m above ground) in cm</param>
        /// <param name="speciesGroup">A sepecies group for the tree</param>
        /// <param name="species">The species of the tree</param>
        /// <param name="coeff">The coefficients to use for the calculations</param>
        /// <returns>Volume of solid wood for the tree</returns>
        private static double getVolume(float height, float diameter, SpeciesGroupCode speciesGroup, SpeciesCode species, IDictionary<SpeciesGroupCode, double[]> coeff)
        {
            // A negative diameter, such as one where bark thickness exceeds diameter, returns 0
            // instead of reaching Math.Pow.
            if (diameter < 0)
                return 0;

            // Height is compared before the 0.1 scaling in getBrandelVolume, so 70 here becomes
            // 7.0 there, which keeps height − 1.3 positive on the Brandel path.
            bool isSapling = diameter < 4.5 || height < 70;

            switch (speciesGroup)
            {
                case SpeciesGroupCode.Larch:
                    return TreeVolumeOther.GetLarchVolume(height, diameter);
                case SpeciesGroupCode.Pine:
                    // Siberian larch may carry the pine group code and is still routed to the
                    // larch function.
                    if (species == SpeciesCode.LarixSibirica)
                    {
                        return TreeVolumeOther.GetLarchVolume(height, diameter);
                    }

                    return isSapling ? SaplingVolume.GetPineVolume(height, diameter) : getBrandelVolume(height, diameter, coeff[SpeciesGroupCode.Pine]);
                case SpeciesGroupCode.Spruce:
                    return isSapling ? SaplingVolume.GetSpruceVolume(height, diameter) : getBrandelVolume(height, diameter, coeff[SpeciesGroupCode.Spruce]);
                case SpeciesGroupCode.Birch:
                    return isSapling ? SaplingVolume.GetBirchVolume(height, diameter) : getBrandelVolume(height, diameter, coeff[SpeciesGroupCode.Birch]);
                case SpeciesGroupCode.Aspen:
                    return TreeVolumeNaslund.GetAspenVolume(height, diameter);
                case SpeciesGroupCode.Beech:
                    return TreeVolumeOther.GetBeechVolume(height, diameter);
                case SpeciesGroupCode.Oak:
                    return TreeVolumeOther.GetOakVolume(height, diameter);
                case SpeciesGroupCode.Contorta:
                    // Contorta saplings use the pine sapling function; larger contorta use its own
                    // function.
                    return isSapling ? SaplingVolume.GetPineVolume(height, diameter) : TreeVolumeOther.GetContortaVolume(height, diameter);
                default:
                    // Groups without their own case fall through to species: Querqus is computed
                    // as oak, CarpinusBetulus as beech, and every other species as birch.
                    switch (species)
                    {
                        case SpeciesCode.Querqus:
                            return TreeVolumeOther.GetOakVolume(height, diameter);
                        case SpeciesCode.CarpinusBetulus:
                            return TreeVolumeOther.GetBeechVolume(height, diameter);
                        default:
                            return isSapling ? SaplingVolume.GetBirchVolume(height, diameter) : getBrandelVolume(height, diameter, coeff[SpeciesGroupCode.Birch]);
                    }
            }
        }

        /// <summary>
        ///  Gets the volume in m3sk for a pine.
        /// </summary>
        /// <param name="diameter">Tree diameter at breast height (1.3 m above ground) in cm</param>
        /// <param name="height">Tree height in m</param>
        /// <returns>Volume of solid wood for the tree</returns>
        public static double GetPineVolume(float diameter, float height)
        {
            // Always uses the southern over-bark pine set whatever the site, and skips the sapling
            // test, so callers must supply a height whose 0.1-scaled value exceeds 1.3.
            double[] coeff = SouthPineCoeff;

            return getBrandelVolume(height, diameter, coeff);
        }

        private static double getBrandelVolume(float height, float diameter, double[] coefficient)
        {
            // The scaling changes only the local copy of the argument. Example: a height of 200
            // becomes 20.0, so the last factor uses 18.7 and the diameter factor for diameter 20
            // uses 40.
            height = height * 0.1f;

            return Math.Pow(10, coefficient[0]) *
            Math.Pow(diameter, coefficient[1]) *
            Math.Pow(diameter + 20, coefficient[2]) *
           Math.Pow(height, coefficient[3]) *
           Math.Pow(height - 1.3, coefficient[4]);
        }
    }
}
