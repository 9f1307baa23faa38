using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Makes the trial serie revision of one line of a revision file: the stand's treatment unit,
    /// the revision's number and date.
    /// </summary>
    public class TrialSeriesRevisionRowImporter
    {
        public enum TrialSeriesRevisionFile
        {
            StandId,
            RevisionNumber,
            RevisionDate,
        }

        private readonly dsForest _target;
        private readonly Dictionary<string, Guid> _treatmentUnitDict;

        public TrialSeriesRevisionRowImporter(dsForest target, Dictionary<string, Guid> treatmentUnitDict)
        {
            _target = target;
            _treatmentUnitDict = treatmentUnitDict;
        }

        /// <summary>
        /// Adds the revision and records it in revisionDict by stand and revision number. A line
        /// of an unknown stand or a cell that is no value of its field throws.
        /// </summary>
        public void ImportRow(string[] values, Dictionary<string, Guid> revisionDict)
        {
            string standId = values[(int)TrialSeriesRevisionFile.StandId];
            Guid treatmentUnitId;
            if (!_treatmentUnitDict.TryGetValue(standId, out treatmentUnitId))
                throw new FormatException(string.Format("Stand '{0}' is not in the area", standId));

            dsForest.TrialSerieRevisionRow revision = _target.TrialSerieRevision.NewTrialSerieRevisionRow();
            revision.TrialSerieGuid = Guid.NewGuid();
            revision.TreatmentUnitGuid = treatmentUnitId;
            CommonFunctions.AssignPositiveIntValue(values[(int)TrialSeriesRevisionFile.RevisionNumber], x => revision.RevisionNumber = x, 1);
            CommonFunctions.AssignDateTime(values[(int)TrialSeriesRevisionFile.RevisionDate], x => revision.RevisionDate = x);
            revisionDict.Add(TreeListImporterBase.Key(standId, revision.RevisionNumber.ToString()), revision.TrialSerieGuid);
            _target.TrialSerieRevision.AddTrialSerieRevisionRow(revision);
        }
    }
}
