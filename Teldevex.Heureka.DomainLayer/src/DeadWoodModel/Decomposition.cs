/*
 * Ages dead wood held in four-dimensional arrays of volume and biomass, indexed by internal decay
 * class, species class, size class and position. For each cell, volume and density decay
 * exponentially at rates set per species class in the control table. Cells whose density falls
 * below the minimum are emptied, and the rest are reassigned to the internal decay class matching
 * their new density, never a lower one. Ten internal classes map onto the five public
 * DecayClassType values by integer halving. Static helpers convert between densities and the two
 * kinds of class, using the two density tables.
 */
using System;

using static Teldevex.Heureka.BaseLayer.Arrays.HeurekaArrays;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    /// <summary>
    /// Rate of decomposition.
    /// </summary>
    public class Decomposition
    {
        /// <summary>
        /// Rows are indexed by (int)DeadWoodSpeciesGroup, so the enum order must match the row
        /// order. Columns are indexed by (int)DecayClassType, and the densities fall from left to
        /// right.
        /// </summary>
        public static double[][] DeadWoodDensitiesPerDecayClass = new double[][]
        {
            new double[] {0.32440, 0.28245, 0.237350, 0.190150, 0.1300}, // Pine
            new double[] {0.29870, 0.26635, 0.208000, 0.152950, 0.1100}, // Spruce
            new double[] {0.41955, 0.31725, 0.231500, 0.157300, 0.0900}, // Birch
            new double[] {0.41955, 0.31725, 0.231500, 0.157300, 0.0900}, // Deciduous
        };

        /// <summary>
        /// Each row has ten falling densities, one per internal decay class, and is looked up only
        /// through DeadwoodDensitiesPerInternalDecayClass.
        /// </summary>
        private static readonly double[][] _deadWoodDensitiesPerInternalDecayClass = new double[][]
           {
               new double[] { 0.33600, 0.32440, 0.31280, 0.28245, 0.25210, 0.23735, 0.22260, 0.19015, 0.15770, 0.13000 }, // Pine
               new double[] { 0.30600, 0.29870, 0.29150, 0.26635, 0.24120, 0.20800, 0.17480, 0.15295, 0.13110, 0.11000 }, // Spruce
               new double[] { 0.47450, 0.41955, 0.36460, 0.31725, 0.26990, 0.23150, 0.19310, 0.15730, 0.12150, 0.09000 }, // Birch
               new double[] { 0.47450, 0.41955, 0.36460, 0.31725, 0.26990, 0.23150, 0.19310, 0.15730, 0.12150, 0.09000 }  // Deciduous
           };




        /// <summary>
        /// The rate settings are indexed by species class number in AssignDecomposition.
        /// </summary>
        private readonly DeadWoodSpeciesCategorySettings _decompositionRateVolume;
        private readonly DeadWoodSpeciesCategorySettings _decompositionRateBiomass;
        private readonly DeadWoodSpeciesCategorySettings _decompositionRateDensity;
        private readonly DeadWoodControlTable _dwControlTable;

        public Decomposition(DeadWoodControlTable dwControlTable)
        {
            _dwControlTable = dwControlTable;
            _decompositionRateVolume = dwControlTable.DecompositionRateVolume;
            _decompositionRateBiomass = dwControlTable.DecompositionRateBiomass;
            _decompositionRateDensity = dwControlTable.DecompositionRateDensity;
        }

        public void AssignDecomposition(DeadWood deadWood, double noOfYears)
        {
            AssignDecomposition(deadWood.Volume, deadWood.Biomass, noOfYears);
        }

        /// <summary>
        /// Changes both arrays in place and assumes they have the same dimensions, set by the
        /// DeadWood class counts.
        /// </summary>
        public void AssignDecomposition(Array4Dim volume, Array4Dim biomass, double noOfYears)
        {
            for (int spc = 0; spc < DeadWood.NbSpeciesClasses; spc++)
            {
                // Decay classes are visited from highest to lowest. Wood only ever moves to an
                // equal or higher class, so anything moved lands in a class that has already been
                // processed and is not decayed twice in one call.
                for (int decayClass = DeadWood.NbInternalDecayClasses - 1; decayClass >= 0; decayClass--)
                {
                    for (int sizeClass = 0; sizeClass < DeadWood.NbSizeClasses; sizeClass++)
                    {
                        for (int row = 0; row < DeadWood.NbPositions; row++)
                        {
                            double vol = volume[decayClass, spc, sizeClass, row];
                            double bio = biomass[decayClass, spc, sizeClass, row];

                            // Empty cells are skipped, which also keeps bio/vol from dividing by
                            // zero.
                            if (vol > 0.0)
                            {
                                // With a rate of 0.05 over 10 years, the volume is multiplied by
                                // e^-0.5 ≈ 0.607.
                                double newVol = vol * Math.Exp(-_decompositionRateVolume[spc] * noOfYears); // multiply with exp(-d_r*Time)
                                double newDens = (bio / vol) * Math.Exp(-_decompositionRateDensity[spc] * noOfYears);
                                // Biomass is rebuilt as density times volume, so it shrinks by
                                // both the volume and the density factors combined.
                                double newBio = newDens * newVol;

                                // A cell whose new density is below the control table's MinDensity
                                // is removed entirely instead of being carried on.
                                if (newDens < _dwControlTable.MinDensity)
                                {
                                    volume[decayClass, spc, sizeClass, row] = 0.0;
                                    biomass[decayClass, spc, sizeClass, row] = 0.0;
                                }
                                else
                                {
                                    int? newDecayClass = CalculateinternalDecayClass((DeadWoodSpeciesGroup) spc, newDens);
                                    // If no class is returned, nothing is written and the cell
                                    // keeps its pre-decay values.
                                    if (newDecayClass.HasValue)
                                    {
                                        // Taking the maximum stops wood from moving back to a
                                        // lower class even when its density would place it there.
                                        int newDecayCategory = Math.Max(newDecayClass.Value, decayClass);
                                        if (decayClass == newDecayCategory)
                                        {
                                            volume[newDecayCategory, spc, sizeClass, row] = newVol;
                                            biomass[newDecayCategory, spc, sizeClass, row] = newBio;
                                        }
                                        else
                                        {
                                            volume[decayClass, spc, sizeClass, row] = 0.0;
                                            biomass[decayClass, spc, sizeClass, row] = 0.0;
                                            // Adds with += because the target cell may already
                                            // hold wood, while the source cell is cleared above.
                                            volume[newDecayCategory, spc, sizeClass, row] += newVol;
                                            biomass[newDecayCategory, spc, sizeClass, row] += newBio;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        public static double[] DeadwoodDensitiesPerInternalDecayClass(DeadWoodSpeciesGroup deadwoodSpeciesGroup)
        {
            switch (deadwoodSpeciesGroup)
            {
                case DeadWoodSpeciesGroup.Pine:
                    return _deadWoodDensitiesPerInternalDecayClass[0];
                case DeadWoodSpeciesGroup.Spruce:
                    return _deadWoodDensitiesPerInternalDecayClass[1];
                case DeadWoodSpeciesGroup.Birch:
                    return _deadWoodDensitiesPerInternalDecayClass[2];
                case DeadWoodSpeciesGroup.Deciduous:
                    return _deadWoodDensitiesPerInternalDecayClass[3];
                default:
                    // Any value other than the four listed groups throws.
                    throw new ArgumentOutOfRangeException("deadwoodSpeciesGroup", deadwoodSpeciesGroup, null);
            }
        }

        /// <summary>
        /// Returns the first public class whose edge the density exceeds strictly. Pine at 0.25 is
        /// not above 0.3244 or 0.28245 but is above 0.23735, so it is class 2. The last edge is
        /// never compared, so anything at or below the fourth edge becomes class 4. A density below
        /// double.Epsilon gives null.
        /// </summary>
        public static DecayClassType? CalculateDecayClass(DeadWoodSpeciesGroup sp, double density)
        {
            if (density < double.Epsilon)
            {
                return null;
            }
            DecayClassType ret = DecayClassType.Raw;
            var edges = DeadWoodDensitiesPerDecayClass[(int)sp];
            for (int i = 0; i < edges.Length - 1; i++)
            {
                if (density > edges[i])
                {
                    return (DecayClassType)i;
                }
                ret = (DecayClassType)(i + 1);
            }
            return ret;
        }

        /// <summary>
        /// Works like CalculateDecayClass but over the ten internal classes and with &gt;=. Pine at
        /// exactly 0.3244 gives class 1, anything at or above 0.336 gives 0, and anything below the
        /// ninth edge gives 9.
        /// </summary>
        public static int? CalculateinternalDecayClass(DeadWoodSpeciesGroup sp, double density)
        {
            if (density < double.Epsilon)
            {
                return null;
            }
            int ret = 0;
            var edges = DeadwoodDensitiesPerInternalDecayClass(sp);
            for (int i = 0; i < edges.Length - 1; i++)
            {
                if (density >= edges[i])
                {
                    return i;
                }
                ret = i + 1;
            }
            return ret;
        }

        public static double GetDensityForDecayClass(DecayClassType decayClass, DeadWoodSpeciesGroup spGroup)
        {
            // Indexes the table directly, so a class or group outside its range throws from the
            // array access.
            return DeadWoodDensitiesPerDecayClass[(int)spGroup][(int)decayClass];
        }

        public static double GetDensityForInternalDecayClass(int decayClass, DeadWoodSpeciesGroup spGroup)
        {
            return DeadwoodDensitiesPerInternalDecayClass(spGroup)[decayClass];
        }

        public static DecayClassType GetDecayClassForInternalDecayClass(int decayClass)
        {
            // Integer halving pairs internal classes: 0 and 1 give 0, 2 and 3 give 1, and so on up
            // to 8 and 9, which give 4.
            return (DecayClassType)(decayClass / 2);
        }

        public static int GetInternalDecayClassForDecayClass(DecayClassType decayClass)
        {
            // Returns the even member of each pair (2k), so converting to internal and back
            // returns the same public class.
            return (int)decayClass * 2;
        }
    }
}
