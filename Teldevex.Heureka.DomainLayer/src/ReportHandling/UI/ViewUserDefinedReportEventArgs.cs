/*
 * Passes a list of concrete report definitions and a list of report results to event handlers.
 * Both lists are fixed at construction and read through getter-only properties.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public class ViewUserDefinedReportEventArgs : EventArgs
    {
        private readonly List<ReportDefinition> _selectedReportDefinitions;
        private readonly List<ReportResult> _selectedResults;

        public ViewUserDefinedReportEventArgs(
            List<ReportDefinition> selectedReportDefinitions,
            List<ReportResult> selectedResults
            )
        {
            // The references are stored as given, so a null argument makes the matching property
            // return null.
            _selectedReportDefinitions = selectedReportDefinitions;
            _selectedResults = selectedResults;
        }

        public List<ReportDefinition> SelectedReportDefinitions
        {
            get { return _selectedReportDefinitions; }
        }

        public List<ReportResult> SelectedResults
        {
            get { return _selectedResults; }
        }
    }
}
