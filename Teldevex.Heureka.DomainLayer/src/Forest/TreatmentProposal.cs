/*
 * Holds one proposed forest treatment: its type, year, species target, thinning form and
 * intensity, and whether it was performed. The public constructor casts a SpecialSpecies to int
 * and passes it to the private constructor, where setSpecies sorts the value by sign into either
 * Species or SpecialSpecies.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TreatmentProposal : ITreatmentProposal, ICloneable
    {
        public TreatmentProposal(TreatmentType type, double year, SpecialSpecies species, ThinningFormType? thinningForm = null, double? thinningIntensity = null)
            : this(type, year, (int)species, thinningForm, thinningIntensity)
        { }

        private TreatmentProposal(TreatmentType type, double year, int? species = null, ThinningFormType? thinningForm = null, double? thinningIntensity = null)
        {
            TreatmentType = type;
            TreatmentYear = year;
            setSpecies(species);
            ThinningForm = thinningForm;
            ThinningIntensity = thinningIntensity;
        }

        /// <summary>
        /// Exactly one of Species and SpecialSpecies is set: null becomes SiteIndexSpecies,
        /// non-negative values become a SpeciesCode, and negative values become a SpecialSpecies.
        /// </summary>
        private void setSpecies(int? sp)
        {
            if (!sp.HasValue)
            {
                Species = null;
                SpecialSpecies = Forest.SpecialSpecies.SiteIndexSpecies;
            }
            else if (sp.Value >= 0)
            {
                Species = (SpeciesCode)sp.Value;
                SpecialSpecies = null;
            }
            else if (sp.Value < 0)
            {
                Species = null;
                SpecialSpecies = (SpecialSpecies)sp.Value;
            }
        }

        #region Properties
        public TreatmentType TreatmentType { get; set; }

        public double TreatmentYear { get; set; }

        public SpeciesCode? Species { get; set; }

        public SpecialSpecies? SpecialSpecies { get; set; }

        public ThinningFormType? ThinningForm { get; set; }

        public double? ThinningIntensity { get; set; }

        /// <summary>
        /// An unset intensity reads as 0.35 here, while ThinningIntensity itself stays null.
        /// </summary>
        public double IntensityOrDefault { get { return ThinningIntensity ?? 0.35; } }

        public bool Performed { get; set; }

        #endregion

        #region Public methods
        public override string ToString()
        {
            return TreatmentType.ToString() + " year " + TreatmentYear.ToString();
        }

        public object Clone()
        {
            // Passing null makes setSpecies choose SiteIndexSpecies first; the initializer then
            // overwrites both species properties, so the copy keeps the source's species and
            // Performed flag.
            return new TreatmentProposal(TreatmentType, TreatmentYear, null, ThinningForm, ThinningIntensity)
            {
                Performed = Performed,
                Species = Species,
                SpecialSpecies = SpecialSpecies,
            };
        }
        #endregion
    }
}
