/*
 * Turns one already split line of a trial serie treatment file into a TrialSerieTreatment row of
 * the target data set. The revision and the plot come from the two dictionaries given at
 * construction, looked up through TrialSerieTreeRowImporter.Find with the stand id plus the
 * revision number or the plot name. The other cells are parsed by CommonFunctions, and the row is
 * added last.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// Makes the trial serie treatment of one line of a treatment file: what was done on a plot
    /// at a revision.
    /// </summary>
    public class TrialSerieTreatmentRowImporter
    {
        /// <summary>
        /// ImportRow reads each value at the index given by a member's number, so reordering these
        /// members changes which cell each field is read from.
        /// </summary>
        public enum TrialSeriePlotFile
        {
            StandId,
            PlotName,
            RevisionNumber,
            Treatment,
            Species,
            ThinningForm,
            ThinningGradeBasalArea,
            ThinningGradeStems,
        }

        private readonly dsForest _target;
        private readonly Dictionary<string, Guid> _revisionDict;
        private readonly Dictionary<string, Guid> _referenceUnitDict;

        public TrialSerieTreatmentRowImporter(dsForest target, Dictionary<string, Guid> revisionDict, Dictionary<string, Guid> referenceUnitDict)
        {
            _target = target;
            _revisionDict = revisionDict;
            _referenceUnitDict = referenceUnitDict;
        }

        /// <summary>
        /// A line of an unknown revision or plot, or a cell that is no value of its field, throws.
        /// </summary>
        public void ImportRow(string[] values)
        {
            dsForest.TrialSerieTreatmentRow treatment = _target.TrialSerieTreatment.NewTrialSerieTreatmentRow();
            treatment.TrialSerieTreatmentGuid = Guid.NewGuid();
            treatment.TrialSerieGuid = TrialSerieTreeRowImporter.Find(_revisionDict, values[(int)TrialSeriePlotFile.StandId], values[(int)TrialSeriePlotFile.RevisionNumber], "Revision");
            treatment.ReferenceUnitGUID = TrialSerieTreeRowImporter.Find(_referenceUnitDict, values[(int)TrialSeriePlotFile.StandId], values[(int)TrialSeriePlotFile.PlotName], "Plot");
            // The treatment passes TreatmentType.None as AssignEnum's last argument, while the
            // species passes null.
            CommonFunctions.AssignEnum(values[(int)TrialSeriePlotFile.Treatment], x => treatment.Treatment = x, typeof(TreatmentType), (int)TreatmentType.None);
            CommonFunctions.AssignEnum(values[(int)TrialSeriePlotFile.Species], x => treatment.Species = x, typeof(SpeciesCode), null);
            CommonFunctions.AssignDoubleValue(values[(int)TrialSeriePlotFile.ThinningForm], x => treatment.ThinningForm = x);
            CommonFunctions.AssignPositiveFloatValue(values[(int)TrialSeriePlotFile.ThinningGradeBasalArea], x => treatment.ThinningGradeBasalArea = x);
            CommonFunctions.AssignPositiveDoubleValue(values[(int)TrialSeriePlotFile.ThinningGradeStems], x => treatment.ThinningGradeStems = x);
            // This runs only after every assignment has returned, so a line whose cell throws
            // leaves no partial row in the table.
            _target.TrialSerieTreatment.AddTrialSerieTreatmentRow(treatment);
        }
    }
}
