/*
 * Packages the inputs for one report request: results, report names, period numbers, control
 * categories, a join flag, a document type and a save location. The constructor copies each
 * argument into a public field for event handlers to read.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public class ViewSystemDefinedReportEventArgs : EventArgs
    {
        public readonly List<ReportResult> Results;
        public readonly List<string> Reports;
        public readonly List<int> Periods;
        public readonly List<string> ControlCategories;
        public readonly bool JoinSimulations;
        public readonly ReportDocumentType DocType;
        /// <summary>
        /// This is the only field that is not readonly, so a handler can assign a new save location
        /// after the arguments are created.
        /// </summary>
        public string SaveLocation;

        public ViewSystemDefinedReportEventArgs(
            List<ReportResult> results, List<string> reports, List<int> periods, List<string> controlCategories, 
            bool joinSimulations, ReportDocumentType docType, string saveLocation
            )
        {
            // The list fields refer to the caller's own list objects, so edits made to them
            // elsewhere show up here.
            Results = results;
            Reports = reports;
            Periods = periods;
            ControlCategories = controlCategories;
            JoinSimulations = joinSimulations;
            DocType = docType;
            SaveLocation = saveLocation;
        }
    }
}
