/*
 * Base of the undoable commands that change which areas an analysis area holds: the analysis
 * area, the area the user picked and whether several areas may be selected at once.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    abstract class HandleAreaCommand : CommandBase
    {
        protected HandleAreaCommand(AnalysisArea analysisArea, Area area, bool selectMultipleAreas)
        {
            AnalysisArea = analysisArea;
            Area = area;
            SelectMultipleAreas = selectMultipleAreas;
        }

        protected AnalysisArea AnalysisArea { get; }

        protected Area Area { get; }

        protected bool SelectMultipleAreas { get; }

        public override bool SupportsUndo() => true;

        /// <summary>
        /// Adds the area unless the analysis area holds it already, and notes it once in added.
        /// </summary>
        protected void AddArea(List<Area> added, Area area)
        {
            if (!AnalysisArea.ContainsArea(area))
                AnalysisArea.AddArea(area);
            if (!added.Contains(area))
                added.Add(area);
        }
    }
}
