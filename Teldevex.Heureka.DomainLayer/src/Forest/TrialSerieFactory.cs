/*
 * Turns stored trial-series revisions into domain revisions and attaches them to a treatment unit.
 * For each revision, tree rows and treatment rows are grouped by reference unit guid into one
 * TrialSerieTreatment per unit, which carries that unit's trees. The finished revision is then
 * added to the unit.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class TrialSerieFactory
    {
        public static void AssignTrialSeries(TreatmentUnit treatmentUnit, IEnumerable<TrialSerieRevisionEntity> revisions)
        {
            foreach (TrialSerieRevisionEntity revision in revisions)
            {
                TrialSerieRevision predictionUnitRevision = new TrialSerieRevision(revision);

                ICollection<TrialSerieTreeEntity> dbReferenceUnits = revision.TrialSerieTrees;
                 
                ICollection<TrialSerieTreatmentEntity> treatments = revision.TrialSerieTreatments;

                var dbReferenceGuids = dbReferenceUnits.Select(x => x.ReferenceUnitGuid);

                var treatmentGuids = treatments.Select(x => x.ReferenceUnitGuid);

                // Union yields each guid once, so units that have only trees or only treatments
                // are still included.
                foreach (var guid in dbReferenceGuids.Union(treatmentGuids).ToList())
                {
                    
                    var trees = dbReferenceUnits.Where(x => x.ReferenceUnitGuid == guid).Select(row => new TrialSerieTree(row)).ToList();

                    var treatmentRows = treatments.Where(x => x.ReferenceUnitGuid == guid).ToList();

                    // A guid with no treatment rows gets TreatmentType.None.
                    TrialSerieTreatment unitRevision = new TrialSerieTreatment(guid, treatmentRows);
                    
                    // This is set after construction because the treatment constructor leaves
                    // RevisionTrees unassigned.
                    unitRevision.RevisionTrees = trees;

                    predictionUnitRevision.AddPredictionUnitRevision(unitRevision);
                }
                treatmentUnit.AddTrialSerieRevision(predictionUnitRevision);
            }
        }
    }
}
