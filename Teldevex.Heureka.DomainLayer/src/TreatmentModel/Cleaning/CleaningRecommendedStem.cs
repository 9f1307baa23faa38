/*
 * Computes a recommended stem number for cleaning as Alfa + Beta × site index, using one of three
 * coefficient sets from the control table chosen by species group. The result is then passed
 * through HMath.MinMax with that set's Min and Max.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning {
    public class CleaningRecommendedStem {
        /// <summary>
        /// Holds the last value from the one-argument overload only; the species overload never
        /// sets it.
        /// </summary>
        private double _recStem;
        private TreatmentModelControlTable _configuration;

        public CleaningRecommendedStem(TreatmentModelControlTable configuration) {
            // Rejected up front because every GetRecStem call reads the site index and
            // coefficients from this table.
            if (configuration == null) throw new ArgumentNullException();
            _configuration = configuration;
        }

        public double GetRecStem(TreatmentUnit tUnit) {
			// The species comes from the unit's Before state, so the recommendation follows its
			// regeneration species.
			_recStem = GetRecStem(tUnit, tUnit.Before.RegenerationSpecies);
            return _recStem;
        }

        public double GetRecStem(TreatmentUnit tUnit, SpeciesGroupCode species) {
            double siteIndex = _configuration.GetSiteIndexToUse(tUnit, species);
            // Pine, Contorta and Larch share the pine set, and Spruce has its own. Every other
            // species group falls to the deciduous set.
            switch (species) {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch: {
                        // For example, Alfa 1000, Beta 50 and site index 24 give 2200 before the
                        // bounds are applied.
                        double recStem = _configuration.CleaningPine.Alfa + _configuration.CleaningPine.Beta * siteIndex;
                        return HMath.MinMax(_configuration.CleaningPine.Min, recStem, _configuration.CleaningPine.Max);
                    }
                case SpeciesGroupCode.Spruce: {
                        double recStem = _configuration.CleaningSpruce.Alfa + _configuration.CleaningSpruce.Beta * siteIndex;
                        return HMath.MinMax(_configuration.CleaningSpruce.Min, recStem, _configuration.CleaningSpruce.Max);
                    }
                default: {
                        double recStem = _configuration.CleaningDeciduous.Alfa + _configuration.CleaningDeciduous.Beta * siteIndex;
                        return HMath.MinMax(_configuration.CleaningDeciduous.Min, recStem, _configuration.CleaningDeciduous.Max);
                    }
            }
            
        }
    }
}
