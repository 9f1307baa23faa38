/*
 * Groups the treatment rows of one trial series revision for one prediction unit into a treatment
 * type and per-species thinning specifications. The unit's trees are attached afterwards through
 * RevisionTrees. The constructor reads the treatment type and unit guid from the first row, and
 * builds one TrialSerieTreatmentSpecification for each row that has a species. Clone produces a
 * copy whose lists and list items are separate from those of the source.
 */
namespace Teldevex.Heureka.DomainLayer.Forest
{
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A TrialSerie with trees, treatments and settings for a predictionunits during diferent revisions in time
    /// </summary>
    public class TrialSerieTreatment : ICloneable
    {
        /// <summary>
        /// constructor
        /// </summary>
        public TrialSerieTreatment(Guid predictionUnitGuid, List<DB.dsForest.TrialSerieTreatmentRow> treatmentRows)
        {
            TreatmentSpecifications = new List<TrialSerieTreatmentSpecification>();

            // With no rows, the passed guid is used and the treatment is None.
            if (treatmentRows.Count == 0)
            {
                Treatment = TreatmentType.None;
                PredictionUnitGuid = predictionUnitGuid;
            }
            else
            {
                int i = 0;
                foreach (var trst in treatmentRows)
                {
                    // Only the first row sets the guid and treatment. The guid here comes from
                    // that row's ReferenceUnitGuid rather than from the predictionUnitGuid
                    // argument. A null treatment column becomes the zero value of TreatmentType.
                    if (i++ < 1)
                    {
                        PredictionUnitGuid = trst.ReferenceUnitGuid;
                        Treatment = trst.IsTreatmentNull() ? (TreatmentType)0 : (TreatmentType)trst.Treatment;
                    }

                    // Rows without a species add no specification, the first row included, so the
                    // list can be empty while Treatment is set.
                    if (!trst.IsSpeciesNull())
                    {
                        TreatmentSpecifications.Add(new TrialSerieTreatmentSpecification(trst));
                    }
                }
            }
        }

        /// <summary>
        /// Reference to the predictionunit
        /// </summary>
        public Guid PredictionUnitGuid { get; private set; }

        /// <summary>
        /// treatment
        /// </summary>
        public TreatmentType Treatment { get; private set; }

        /// <summary>
        /// treatment specifications
        /// </summary>
        public List<TrialSerieTreatmentSpecification> TreatmentSpecifications { get; private set; }

        /// <summary>
        /// trees
        /// </summary>
        public List<TrialSerieTree> RevisionTrees { get; set; }

        /// <summary>
        /// creates a copy
        /// </summary>
        public TrialSerieTreatment Clone()
        {
            // MemberwiseClone copies the guid and treatment; both lists are then replaced, so the
            // copy and the source share no list objects.
            var copy = (TrialSerieTreatment)this.MemberwiseClone();
            copy.TreatmentSpecifications = new List<TrialSerieTreatmentSpecification>();
            foreach (var item in this.TreatmentSpecifications)
            {
                copy.TreatmentSpecifications.Add(item.Clone());
            }
            // The constructor does not set RevisionTrees, so it must be assigned before Clone is
            // called, because it is iterated here.
            copy.RevisionTrees = new List<TrialSerieTree>();
            foreach (var item in this.RevisionTrees)
            {
                copy.RevisionTrees.Add(item.Clone());
            }

            return copy;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// A class repesenting one line of a prediction set's treatment specification (filter setting)
        /// </summary>
        public class TrialSerieTreatmentSpecification : ICloneable
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            public TrialSerieTreatmentSpecification(DB.dsForest.TrialSerieTreatmentRow row)
            {
                // Each value is set only when its column is not null. Otherwise Species keeps its
                // default value and the three grades stay null, which lets callers tell a missing
                // setting from a zero.
                if (!row.IsSpeciesNull()) { Species = (SpeciesCode)row.Species; }
                if (!row.IsThinningGradeBasalAreaNull()) { ThinningGradeBasalArea = (double)row.ThinningGradeBasalArea; }
                if (!row.IsThinningGradeStemsNull()) { ThinningGradeStems = (double)row.ThinningGradeStems; }
                if (!row.IsThinningFormNull()) { ThinningForm = (double)row.ThinningForm; }
            }

            /// <summary>
            /// specie
            /// </summary>
            public SpeciesCode Species { get; private set; }

            /// <summary>
            /// basarea 
            /// </summary>
            public double? ThinningGradeBasalArea { get; private set; }

            /// <summary>
            /// stems
            /// </summary>
            public double? ThinningGradeStems { get; private set; }

            /// <summary>
            /// form
            /// </summary>
            public double? ThinningForm { get; private set; }

            public TrialSerieTreatmentSpecification Clone()
            {
                // A shallow copy suffices because the properties have private setters and are
                // assigned only in the constructor.
                return (TrialSerieTreatmentSpecification)this.MemberwiseClone();
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }
        }
    }     
}
