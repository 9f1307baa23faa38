/*
 * The breeding of one regeneration: whether genetically improved plants are used and, when a
 * regeneration names one, its breeding specification (else the control table's specification of
 * the planted species applies). GetBreedingLevel draws the plants' breeding level from the
 * specification's distribution for the period and keeps it for GetCalculatedBreedingLevel.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    [Serializable]
    public class BreedingSettings : ICloneable
    {
        private BreedingLevel? _calculatedLevel;

        public BreedingSettings(bool useBreeding)
            : this(useBreeding, null)
        {
        }

        public BreedingSettings(bool useBreeding, BreedingSpecification breedingSpecification)
        {
            UseBreeding = useBreeding;
            BreedingSpecification = breedingSpecification;
        }

        public bool UseBreeding { get; set; }

        public BreedingSpecification BreedingSpecification { get; set; }

        public BreedingSpecification GetBreedingSpecification(TreatmentModelControlTable table, SpeciesGroupCode species)
        {
            return BreedingSpecification ?? table?.BreedingSpecifications?.GetBreedingSpecification(species);
        }

        public BreedingLevel GetBreedingLevel(TreatmentModelControlTable table, int period, SpeciesGroupCode species, double random)
        {
            var specification = UseBreeding ? GetBreedingSpecification(table, species) : null;
            _calculatedLevel = specification?.GetBreedingLevel(period, random) ?? BreedingLevel.None;
            return _calculatedLevel.Value;
        }

        public BreedingLevel GetCalculatedBreedingLevel()
        {
            return _calculatedLevel ?? BreedingLevel.None;
        }

        public BreedingSettings Clone()
        {
            return new BreedingSettings(UseBreeding, BreedingSpecification?.Clone()) { _calculatedLevel = _calculatedLevel };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
