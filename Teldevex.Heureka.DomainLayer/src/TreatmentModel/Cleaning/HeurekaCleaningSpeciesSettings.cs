/*
 * Holds the cleaning targets for a set of species groups: a tree count after thinning, a priority,
 * and three optional values for relative height, variance and maximum variance after thinning.
 * Reset and Set change only the three optional values and return the same instance so calls can be
 * chained. Clone gives a separate copy with every value carried over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Serializable = System.SerializableAttribute;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning.Design;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer;
using System.Resources;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class HeurekaCleaningSpeciesSettings
    {


        /// <summary>
        /// Builds a new KeySet from the given codes; Species can only be assigned here and in the
        /// single-code constructor.
        /// </summary>
        public HeurekaCleaningSpeciesSettings(IEnumerable<SpeciesGroupCode> speciesGroupCode)
        {
            Species = new KeySet<SpeciesGroupCode>(speciesGroupCode);
        }

        public HeurekaCleaningSpeciesSettings(SpeciesGroupCode speciesGroupCode)
        {
            KeySet<SpeciesGroupCode> s = new KeySet<SpeciesGroupCode>();
            s.Add(speciesGroupCode);
            Species = s;
        }

        #region Property SpeciesGroupCode

        public KeySet<SpeciesGroupCode> Species
        {
            get;
            private set;
        }

        #endregion

        #region Property NumberOfTreesAfterThinning

        public int NumberOfTreesAfterThinning
        {
            get;
            set;
        }

        #endregion

        #region Property RelativeHeightAfterThinning

        /// <summary>
        /// Null means no value has been given; Reset sets it to 0.0, which counts as a value and
        /// not as null.
        /// </summary>
        public Double? RelativeHeightAfterThinning
        {
            get;
            set;
        }

        #endregion

        #region Property VarianceAfterThinning

        public Double? VarianceAfterThinning
        {
            get;
            set;
        }

        #endregion

        #region Property MaxVarianceAfterThinning

        public Double? MaxVarianceAfterThinning
        {
            get;
            set;
        }

        #endregion

        #region Property Priority

        public Int32 Priority
        {
            get;
            set;
        }

        #endregion

        #region Update methods

        /// <summary>
        /// Zeroes the three optional values but keeps NumberOfTreesAfterThinning, Priority and
        /// Species.
        /// </summary>
        public HeurekaCleaningSpeciesSettings Reset()
        {
            RelativeHeightAfterThinning = 0.0d;
            VarianceAfterThinning = 0.0d;
            MaxVarianceAfterThinning = 0.0d;

            return this;
        }

        /// <summary>
        /// MaxVarianceAfterThinning gets the same number as VarianceAfterThinning, so Set(0.8, 0.1)
        /// leaves relative height at 0.8 and both variances at 0.1.
        /// </summary>
        public HeurekaCleaningSpeciesSettings Set(double relativeHeightAfterThinning, double varianceAfterThinning)
        {
            RelativeHeightAfterThinning = relativeHeightAfterThinning;
            VarianceAfterThinning = varianceAfterThinning;
            MaxVarianceAfterThinning = varianceAfterThinning;

            return this;
        }


        #endregion

        #region Clone

        public HeurekaCleaningSpeciesSettings Clone()
        {
            // Passing Species to the enumerable constructor gives the clone its own new KeySet
            // built from these codes instead of sharing this instance's set.
            HeurekaCleaningSpeciesSettings clone =
                                            new HeurekaCleaningSpeciesSettings(this.Species)
                                            {
                                                MaxVarianceAfterThinning = this.MaxVarianceAfterThinning,
                                                NumberOfTreesAfterThinning = this.NumberOfTreesAfterThinning,
                                                Priority = this.Priority,
                                                RelativeHeightAfterThinning = this.RelativeHeightAfterThinning,
                                                VarianceAfterThinning = this.VarianceAfterThinning
                                            };
            return clone;
        }
        #endregion
    }

}
