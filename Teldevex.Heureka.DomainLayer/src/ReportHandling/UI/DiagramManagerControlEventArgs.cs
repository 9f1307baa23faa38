/*
 * Carries two lists, report definitions and report results, from whoever raises an event to its
 * handlers. Both are set once in the constructor and exposed through read-only getters.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public class DiagramManagerControlEventArgs : EventArgs 
    {
        private readonly List<IReportDefinition> _selectedDiagrams;
        private readonly List<ReportResult> _selectedResults;

        public DiagramManagerControlEventArgs(
            List<IReportDefinition> selectedDiagrams, List<ReportResult> selectedResults
            )
        {
            // The fields keep the caller's list objects themselves, so later changes to those
            // lists are visible through the getters. Readonly stops the fields being reassigned,
            // not the lists being edited.
            _selectedDiagrams = selectedDiagrams;
            _selectedResults = selectedResults;
        }

        public List<IReportDefinition> SelectedDiagrams
        {
            get { return _selectedDiagrams; }
        }

        public List<ReportResult> SelectedResults
        {
            get { return _selectedResults; }
        }
    }
}
