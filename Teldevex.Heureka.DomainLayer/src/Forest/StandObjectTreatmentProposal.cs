/*
 * Holds one proposed stand treatment as a mutable record: the constructor sets type, year and the
 * optional species, thinning form and intensity, while Performed and SpecialSpecies keep their
 * defaults until set later.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class StandObjectTreatmentProposal : ITreatmentProposal
    {
        /// <summary>
        /// The optional arguments default to null for unspecified; nothing is validated, so any
        /// year or intensity is stored as given.
        /// </summary>
        public StandObjectTreatmentProposal(TreatmentType type, double year, SpeciesCode? species = null, ThinningFormType? thinningForm = null, double? thinningIntensity = null)
        {
            TreatmentType = type;
            TreatmentYear = year;
            Species = species;
            ThinningForm = thinningForm;
            ThinningIntensity = thinningIntensity;
        }


        public TreatmentType TreatmentType
        {
            get;
            set;
        }

        public double TreatmentYear
        {
            get;
            set;
        }

        public SpeciesCode? Species
        {
            get;
            set;
        }

        public ThinningFormType? ThinningForm
        {
            get;
            set;
        }

        public double? ThinningIntensity
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor never sets this, so it stays false until a caller marks the proposal
        /// done.
        /// </summary>
        public bool Performed
        {
            get;
            set;
        }

        public SpecialSpecies? SpecialSpecies { get; set; }

        /// <summary>
        /// The thinning intensity, 0.35 when none is given, as for TreatmentProposal.
        /// </summary>
        public double IntensityOrDefault => ThinningIntensity ?? 0.35;

        /// <summary>
        /// MemberwiseClone makes a shallow copy that shares any referenced objects.
        /// </summary>
        public object Clone() => MemberwiseClone();
        public override string ToString()
        {
            // Concatenating the double year uses the current culture, so 12.5 may print as "year
            // 12,5".
            return TreatmentType.ToString() + " year " + TreatmentYear;
        }
    }
}
