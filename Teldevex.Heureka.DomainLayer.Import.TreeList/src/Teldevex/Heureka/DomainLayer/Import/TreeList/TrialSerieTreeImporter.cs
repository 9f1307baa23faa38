/*
 * Imports a trial-series tree list file into the target forest dataset, row by row. ImportFile
 * passes column mappings and required fields to the inherited GetData, then hands each returned
 * row to a TrialSerieTreeRowImporter built from Target and the caller's revision and
 * reference-unit lookups. Cancellation is polled after every row.
 */
using Teldevex.Heureka.DomainLayer.Forest.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    public class TrialSerieTreeImporter : TreeListImporterBase
    {
        public TrialSerieTreeImporter(dsForest dsTarget, CancelEventHandler progressChanged)
            : base(dsTarget, progressChanged)
        {
        }

        internal bool ImportFile(string filePath, Dictionary<string, Guid> revisionDict, Dictionary<string, Guid> referenceUnitDict)
        {
            // Maps file header names to row fields and is passed to GetData together with the
            // required set.
            Dictionary<string, TrialSerieTreeRowImporter.TrialSerieTreeFile> mappings = new Dictionary<string, TrialSerieTreeRowImporter.TrialSerieTreeFile>()
            {
                {"plotid", TrialSerieTreeRowImporter.TrialSerieTreeFile.PlotName},
                {"revision", TrialSerieTreeRowImporter.TrialSerieTreeFile.RevisionNumber },
            };
            ISet<TrialSerieTreeRowImporter.TrialSerieTreeFile> required_mappings = new HashSet<TrialSerieTreeRowImporter.TrialSerieTreeFile>()
            {
                TrialSerieTreeRowImporter.TrialSerieTreeFile.StandId,
                TrialSerieTreeRowImporter.TrialSerieTreeFile.PlotName
            };


            var rows = GetData(filePath, mappings, required_mappings);

            TrialSerieTreeRowImporter rowImporter = new TrialSerieTreeRowImporter(Target, revisionDict, referenceUnitDict);

            foreach (string[] row in rows)
            {
                rowImporter.ImportRow(row);

                // Polled only after a row is imported, so a cancel takes effect after the current
                // row and earlier rows stay in Target.
                if (cancelled())
                {
                    return true;
                }
            }
            // False means every row was imported without cancellation.
            return false;


        }
    }
}
