/*
 * Describes what one prediction unit receives in a trial-series revision: a single treatment type,
 * a list of species-specific thinning specifications and the per-tree records. The constructor
 * reads the type and guid from the first entity row and turns every row that names a species into
 * a specification. Clone copies both lists element by element, so the copy's specifications and
 * trees are independent of the original's.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TrialSerieTreatment : ICloneable
    {
        public TrialSerieTreatment(Guid predictionUnitGuid, List<TrialSerieTreatmentEntity> treatmentRows)
        {
            TreatmentSpecifications = new List<TrialSerieTreatmentSpecification>();

            // Without rows the unit is untreated, and its guid comes from the argument.
            if (treatmentRows.Count == 0)
            {
                this.Treatment = TreatmentType.None;
                PredictionUnitGuid = predictionUnitGuid;
            }
            else
            {
                int i = 0;
                foreach (var row in treatmentRows)
                {
                    // Only the first row sets the guid and the treatment; an invalid treatment
                    // code falls back to None. The factory passes rows already filtered by guid,
                    // so there the guid matches the argument.
                    if (i++ < 1)
                    {
                        PredictionUnitGuid = row.ReferenceUnitGuid;
                        Treatment = row.Treatment.ToValidEnumOrDefault(TreatmentType.None);
                    }

                    // Every row that has a species, including the first, adds a specification;
                    // rows without a species add none.
                    if (row.Species is int)
                    {
                        TreatmentSpecifications.Add(new TrialSerieTreatmentSpecification(row));
                    }
                }
            }
        }

        public Guid PredictionUnitGuid { get; private set; }

        public TreatmentType Treatment { get; private set; }

        public List<TrialSerieTreatmentSpecification> TreatmentSpecifications { get; private set; }

        /// <summary>
        /// Not set by the constructor; callers such as the factory assign it afterwards.
        /// </summary>
        public List<TrialSerieTree> RevisionTrees { get; set; }

        public TrialSerieTreatment Clone()
        {
            TrialSerieTreatment result = (TrialSerieTreatment)MemberwiseClone();

            result.TreatmentSpecifications = new List<TrialSerieTreatmentSpecification>();
            foreach (TrialSerieTreatmentSpecification s in TreatmentSpecifications)
            {
                result.TreatmentSpecifications.Add(s.Clone());
            }

            // The trees are cloned one by one into a new list.
            result.RevisionTrees = new List<TrialSerieTree>();
            foreach (var treeRevision in RevisionTrees)
            {
                result.RevisionTrees.Add(treeRevision.Clone());
            }

            return result;
        }

        object ICloneable.Clone() => Clone();
        /// <summary>
        /// Holds one species' thinning settings, taken from a single treatment row.
        /// </summary>
        public class TrialSerieTreatmentSpecification : ICloneable
        {
            public TrialSerieTreatmentSpecification(TrialSerieTreatmentEntity row)
            {

                // Each value is copied only when present, so missing ones stay null, and a missing
                // species leaves the enum default.
                if (row.Species is int)
                {
                    this.Species = (SpeciesCode)row.Species;
                }

                if (row.ThinningGradeBasalArea is float)
                {
                    // Widens the float to a nullable double.
                    this.ThinningGradeBasalArea = (double?)row.ThinningGradeBasalArea;
                }

                if (row.ThinningGradeStems is float)
                {
                    this.ThinningGradeStems = row.ThinningGradeStems;
                }

                if (row.ThinningForm is float)
                {
                    this.ThinningForm = row.ThinningForm;
                }
            }

            public SpeciesCode Species { get; private set; }

            public double? ThinningGradeBasalArea { get; private set; }

            public double? ThinningGradeStems { get; private set; }

            public double? ThinningForm { get; private set; }

            public TrialSerieTreatmentSpecification Clone()
            {
                // All properties are values, so the memberwise copy is already independent.
                TrialSerieTreatmentSpecification result = (TrialSerieTreatmentSpecification)MemberwiseClone();

                return result;
            }

            object ICloneable.Clone() => Clone();
        }
    }
}
