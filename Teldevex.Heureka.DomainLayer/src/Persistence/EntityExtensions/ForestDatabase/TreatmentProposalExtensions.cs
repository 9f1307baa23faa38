/*
 * Converts stored treatment proposal rows into a TreatmentProposalCollection tagged as coming from
 * the stand register. Each row's treatment type, year, species, thinning form and intensity are
 * mapped onto a TreatmentProposal.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase;

public static class TreatmentProposalExtensions
{
    /// <summary>
    /// Creates a <see cref="TreatmentProposalCollection" /> from a collection of <see cref="TreatmentProposalEntity" />.
    /// </summary>
    /// <param name="entities">A collection of <see cref="TreatmentProposalEntity" />.</param>
    /// <returns>A <see cref="TreatmentProposalCollection" />.</returns>
    public static TreatmentProposalCollection CreateProposalCollection(this IEnumerable<BaseLayer.Database.ForestDb.Models.TreatmentProposalEntity> entities)
    {
        // Every collection built here is tagged StandRegister whatever the input; an empty
        // sequence yields an empty collection.
        var proposalsCollection = new TreatmentProposalCollection(TreatmentProposalSource.StandRegister);

        proposalsCollection.AddRange(entities.Select(entity =>
        {
            var thinningForm = entity.ThinningForm.ToValidEnumOrNull<ThinningFormType>();
            var thinningIntensity = entity.ThinningIntensity;

            // A missing or negative species code is read as a SpecialSpecies value, with
            // SiteIndexSpecies passed as the default.
            if (entity.Species is null or < 0)
            {
                return new TreatmentProposal(
                    entity.TreatmentType.ToValidEnumOrThrow<TreatmentType>("entity.TreatmentType"),
                entity.Year,
                    entity.Species.ToValidEnumOrDefault<SpecialSpecies>(SpecialSpecies.SiteIndexSpecies),
                    thinningForm,
                    thinningIntensity);
            }

            // Species is known here to be 0 or more: 0 to 9 are treated as species group codes, so
            // 3 is cast to SpeciesGroupCode and converted through SpeciesCodeConverter, while 10
            // and above are read directly as SpeciesCode with Unknown as the default. The
            // constructor stores a value of zero or more as the SpeciesCode.
            return new TreatmentProposal(
                entity.TreatmentType.ToValidEnumOrThrow<TreatmentType>("entity.TreatmentType"),
                entity.Year,
                (SpecialSpecies)(int)(entity.Species is < 10 
                    ? SpeciesCodeConverter.GetSpeciesCode((SpeciesGroupCode)entity.Species.Value) 
                    : entity.Species.ToValidEnumOrDefault<SpeciesCode>(SpeciesCode.Unknown)),
                thinningForm,
                thinningIntensity);
        }));

        return proposalsCollection;
    }
}
