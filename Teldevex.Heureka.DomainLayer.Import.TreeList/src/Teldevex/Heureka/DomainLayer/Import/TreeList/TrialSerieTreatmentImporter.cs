/*
 * Imports a trial series treatment file into the target forest dataset row by row. It takes a
 * revision dictionary of the same type that TrialSerieRevisionImporter.ImportFile fills, plus a
 * reference unit dictionary, and hands both to one row importer that is reused for every row read
 * by the inherited GetData.
 */
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// import com. forest trialserie treatment
    /// </summary>
    public class TrialSerieTreatmentImporter : TreeListImporterBase
    {
        public TrialSerieTreatmentImporter(dsForest dsTarget, CancelEventHandler progressChanged) : base(dsTarget, progressChanged) { }

        internal bool ImportFile(string filePath, Dictionary<string, Guid> revisionDict, Dictionary<string, Guid> referenceUnitDict)
        {
            var headerMapping = new Dictionary<string, TrialSerieTreatmentRowImporter.TrialSeriePlotFile>
                {
                    {"plotid", TrialSerieTreatmentRowImporter.TrialSeriePlotFile.PlotName},
                    {"revision", TrialSerieTreatmentRowImporter.TrialSeriePlotFile.RevisionNumber},
                    {"thinninggradeba", TrialSerieTreatmentRowImporter.TrialSeriePlotFile.ThinningGradeBasalArea}
                };
            // StandId and PlotName go into the validation set, while StandId has no entry in the
            // header mapping.
            ISet<TrialSerieTreatmentRowImporter.TrialSeriePlotFile> validationMap =
                new HashSet<TrialSerieTreatmentRowImporter.TrialSeriePlotFile>
                    {
                        TrialSerieTreatmentRowImporter.TrialSeriePlotFile.StandId,
                        TrialSerieTreatmentRowImporter.TrialSeriePlotFile.PlotName
                    };
            List<string[]> data = GetData(filePath, headerMapping, validationMap);

            var row = new TrialSerieTreatmentRowImporter(Target, revisionDict, referenceUnitDict);
            foreach (string[] values in data)
            {
                row.ImportRow(values);
                // Returns true as soon as cancellation is seen after a row, so later rows are not
                // imported; false means every row was passed to ImportRow.
                if (cancelled())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
