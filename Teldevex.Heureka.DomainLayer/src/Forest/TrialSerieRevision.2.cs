using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// TrialSerieRevision is the class for a revision. It contains a list of <see cref="TrialSerieTreatment" />.
    /// </summary>
    /// <remarks>
    /// The TrialSerieRevision contains only the actualy new updated revision (it's basically overwriting an easier
    /// earlier revision).
    /// </remarks>
    public class TrialSerieRevision : ICloneable
    {
        /// <summary>
        /// Keyed by PredictionUnitGuid, so each prediction unit holds at most one treatment per
        /// revision.
        /// </summary>
        private Dictionary<Guid, TrialSerieTreatment> _predictionUnitRevisionsDictionary = new Dictionary<Guid, TrialSerieTreatment>();

        public TrialSerieRevision()
        {
        }

        /// <summary>
        /// TrialSerieRevisonGuid is filled from the row's TrialSerieGuid column.
        /// </summary>
        internal TrialSerieRevision(dsForest.TrialSerieRevisionRow revisionRow)
        {
            TrialSerieRevisonGuid = revisionRow.TrialSerieGuid;
            TreatmentUnitGuid = revisionRow.TreatmentUnitGuid;
            RevisionNumber = revisionRow.RevisionNumber;
            RevisionDate = revisionRow.RevisionDate;
        }

        public Guid TrialSerieRevisonGuid { get; set; }
        public Guid TreatmentUnitGuid { get; set; }
        public int RevisionNumber { get; set; }
        public DateTime RevisionDate { get; set; }

        /// <summary>
        /// The setter replaces the whole dictionary, so a caller may share it with another
        /// revision.
        /// </summary>
        public Dictionary<Guid, TrialSerieTreatment> PredictionUnitRevisions
        {
            get => _predictionUnitRevisionsDictionary;
            set => _predictionUnitRevisionsDictionary = value;
        }

        public void AddPredictionUnitRevision(TrialSerieTreatment predictionUnitRevision)
        {
            // When the key already exists the first treatment is kept and the new one is silently
            // ignored.
            if (!_predictionUnitRevisionsDictionary.ContainsKey(predictionUnitRevision.PredictionUnitGuid))
            {
                _predictionUnitRevisionsDictionary.Add(predictionUnitRevision.PredictionUnitGuid, predictionUnitRevision);
            }
        }

        /// <summary>
        /// Create a clone
        /// </summary>
        /// <remarks>
        /// We need to clone the Dictionary with all PredictionUnitRevisions
        /// </remarks>
        public TrialSerieRevision Clone()
        {
            // Shallow coopy will be OK for Guids and DateTime
            TrialSerieRevision revision = (TrialSerieRevision)this.MemberwiseClone();
            // Clone the PredictionUnitRevisions Dictionary by creating a new Dictionary...
            revision._predictionUnitRevisionsDictionary = new Dictionary<Guid, TrialSerieTreatment>();
            // Each treatment is cloned as well, so editing the clone leaves this revision's
            // treatments unchanged.
            foreach (var predictionUnitRevision in this.PredictionUnitRevisions.Values)
            {
                revision.AddPredictionUnitRevision(predictionUnitRevision.Clone());
            }

            return revision;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
