/*
 * The production increase of bred plants in a prediction unit, from the regeneration's breeding
 * settings and the control table's breeding specifications. The program has no model that
 * turns a production increase into a raised site index, so AdjustSiteIndex, which the young
 * stand and site index code call when an increase applies, reports that model as missing;
 * without breeding (the default) it is never reached.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class BreedingEffectCalculator
    {
        private readonly TreatmentModelControlTable _table;
        private readonly RegenerationSpecification _specification;

        public BreedingEffectCalculator(TreatmentModelControlTable table)
            : this(table, null)
        {
        }

        public BreedingEffectCalculator(TreatmentModelControlTable table, RegenerationSpecification specification)
        {
            _table = table;
            _specification = specification;
        }

        public SpeciesGroupCode? BreededSpecies { get; private set; }

        private bool useBreeding => _specification?.Breeding?.UseBreeding ?? _table?.UseBreeding ?? false;

        /// <summary>
        /// The increase given by the regeneration's own breeding specification, or null when it
        /// names none.
        /// </summary>
        public double? GetBreedingEffect(PredictionUnit predictionUnit)
        {
            if (!useBreeding || _specification?.Breeding?.BreedingSpecification == null)
            {
                return null;
            }
            BreededSpecies = _specification.SpeciesToPlant;
            return _specification.Breeding.BreedingSpecification.GetIncreasedProductionPlantation(0.0);
        }

        /// <summary>
        /// The increase of the control table's specification for the planted species.
        /// </summary>
        public double? GetBreedingEffectFromControlTable(PredictionUnit predictionUnit, Random random)
        {
            if (!useBreeding || _table == null)
            {
                return null;
            }
            var species = _specification?.SpeciesToPlant ?? predictionUnit.TreatmentUnit.Before.DominantSpecies;
            BreededSpecies = species;
            return _table.BreedingSpecifications.GetIncreasedProductionPlantation(species, 0.0);
        }

        public static double AdjustSiteIndex(SpeciesGroupCode breededSpecies, double siteIndex, CountyCode county, double increasedProduction)
        {
            throw new HeurekaModelErrorException(
                "The model that raises the site index for bred plants is not part of this version; simulate without breeding.");
        }
    }
}
