/*
 * Holds one revision of a trial series: its identity, number and date, plus a dictionary of
 * per-unit treatments keyed by prediction unit guid. The factory creates it from an entity and
 * fills the dictionary through AddPredictionUnitRevision. Clone deep-copies those treatments.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Represents a treatment change at an revision
    /// </summary>
    public class TrialSerieRevision : ICloneable
    {
        public TrialSerieRevision()
        {

        }

        internal TrialSerieRevision(TrialSerieRevisionEntity revisionRow)
        {
            this.RevisionDate = revisionRow.RevisionDate;

            this.RevisionNumber = revisionRow.RevisionNumber;

            // This takes the trial series guid from the entity, not a separate revision id.
            this.TrialSerieRevisonGuid = revisionRow.TrialSerieGuid;

            this.TreatmentUnitGuid = revisionRow.TreatmentUnitGuid;
        }

        private Dictionary<Guid, TrialSerieTreatment> _predictionUnitRevisionsDictionary = new Dictionary<Guid, TrialSerieTreatment>();

        public Guid TrialSerieRevisonGuid { get; set; }

        public Guid TreatmentUnitGuid { get; set; }

        public int RevisionNumber { get; set; }

        public DateTime RevisionDate { get; set; }

        /// <summary>
        /// The setter replaces the whole dictionary, bypassing the first-wins rule of
        /// AddPredictionUnitRevision.
        /// </summary>
        public Dictionary<Guid, TrialSerieTreatment> PredictionUnitRevisions
        {
            get { return _predictionUnitRevisionsDictionary; }
            set { _predictionUnitRevisionsDictionary = value; }
        }

        public void AddPredictionUnitRevision(TrialSerieTreatment predictionUnitRevision)
        {
            // Keeps the first treatment added for a guid; later ones with the same guid are
            // silently dropped.
            if (!this._predictionUnitRevisionsDictionary.ContainsKey(predictionUnitRevision.PredictionUnitGuid))
            {
                this._predictionUnitRevisionsDictionary.Add(predictionUnitRevision.PredictionUnitGuid, predictionUnitRevision);  
            }
            
        }

        public TrialSerieRevision Clone()
        {
            TrialSerieRevision copy = (TrialSerieRevision)this.MemberwiseClone();
            // The copy gets a fresh dictionary filled with cloned treatments, so editing its units
            // leaves the original untouched; the scalar properties come from MemberwiseClone.
            copy._predictionUnitRevisionsDictionary = new Dictionary<Guid, TrialSerieTreatment>();

            foreach (TrialSerieTreatment predictionUnitRevision in this.PredictionUnitRevisions.Values)
            {
                copy.AddPredictionUnitRevision(predictionUnitRevision.Clone());
            }

            return copy;
        }

        object ICloneable.Clone() => Clone();
    }
}
