/*
 * Imports a trial series revision file into the target forest dataset and returns, through an out
 * dictionary, the Guid values that the row importer records for each string key. Rows come from
 * the inherited GetData, and one row importer, holding the target and the treatment unit
 * dictionary, then handles each row in turn.
 */
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using static Teldevex.Heureka.DomainLayer.Import.TreeList.TrialSeriesRevisionRowImporter;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    /// <summary>
    /// import com. Forest trialserie revision
    /// </summary>
    public class TrialSerieRevisionImporter : TreeListImporterBase
    {
        public TrialSerieRevisionImporter(dsForest dsTarget, CancelEventHandler progressChanged) : base(dsTarget, progressChanged) { }

        internal bool ImportFile(string filePath, Dictionary<string, Guid> treatmentUnitDict, out Dictionary<string, Guid> revisionDict)
        {
            var headerMapping = new Dictionary<string, TrialSeriesRevisionFile>
                {
                    {"revision", TrialSeriesRevisionFile.RevisionNumber},
                    {"date", TrialSeriesRevisionFile.RevisionDate}
                };
            ISet<TrialSeriesRevisionFile> validationMap =
                new HashSet<TrialSeriesRevisionFile>
                    {
                        TrialSeriesRevisionFile.StandId
                    };
            List<string[]> data = GetData(filePath, headerMapping, validationMap);

            revisionDict = new Dictionary<string, Guid>();

            var row = new TrialSeriesRevisionRowImporter(Target, treatmentUnitDict);
            foreach (string[] values in data)
            {
                row.ImportRow(values, revisionDict);
                // Cancellation is checked after each row, so the row just read is already
                // imported; returning true leaves revisionDict holding only the rows done so far.
                if (cancelled())
                {
                    return true;
                }
            }


            return false;
        }
    }
}
