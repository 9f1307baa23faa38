/*
 * Undoable command that adds one area to an analysis area. When only a single area may be
 * selected, it first removes every area already selected and remembers them. The first Do records
 * what it removed and added, a repeated Do replays those records, and Undo reverses them. Do wraps
 * its changes in BeginInit/EndInit.
 */
using System.Collections.Generic;
using MultiLang;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    class AddAreaCommand : HandleAreaCommand
    {
        private List<Area> _addedAreas;
        private List<Area> _removedAreas;

        public AddAreaCommand(AnalysisArea analysisArea, Area area, bool selectMultipleAreas) :
            base(analysisArea, area, selectMultipleAreas)
        {
        }

        public override void Do()
        {
            try
            {
                AnalysisArea.BeginInit();
                // A null list marks the first run; later runs are redos that replay the recorded
                // lists.
                if (_addedAreas == null)
                {
                    if (!SelectMultipleAreas)
                    {
                        _removedAreas = new List<Area>();
                        // Copying the areas first means the removals below don't change the
                        // collection being enumerated.
                        foreach (var selectedArea in AnalysisArea.Areas)
                        {
                            _removedAreas.Add(selectedArea);
                        }
                        foreach (var selectedArea in _removedAreas)
                        {
                            AnalysisArea.RemoveArea(selectedArea);
                        }
                    }
                    _addedAreas = new List<Area>();
                    // The list given to the base AddArea is the one Undo later walks to remove
                    // areas.
                    AddArea(_addedAreas, Area);
                }
                else
                {
                    // Redo repeats the recorded removals before re-adding, the same order as the
                    // first run.
                    if (_removedAreas != null)
                    {
                        foreach (var selectedArea in _removedAreas)
                        {
                            AnalysisArea.RemoveArea(selectedArea);
                        }
                    }
                    foreach (var selectedArea in _addedAreas)
                    {
                        AddArea(_addedAreas, selectedArea);
                    }

                }
            }
            finally
            {
                // EndInit runs even if adding or removing throws, so BeginInit is always matched.
                AnalysisArea.EndInit();
            }
        }

        public override void Undo()
        {
            // Undo relies on Do having run at least once, since _addedAreas is only set there. It
            // removes the added areas before restoring the removed ones, reversing Do's order, and
            // runs without BeginInit/EndInit.
            foreach (var selectedArea in _addedAreas)
            {
                AnalysisArea.RemoveArea(selectedArea);
            }

            if (_removedAreas != null)
            {
                foreach (var selectedArea in _removedAreas)
                {
                    AnalysisArea.AddArea(selectedArea);
                }
            }
        }

        public override string GetDescription()
        {
            // A localized prefix followed by the area's own description.
            return ml.ml_string(666, "Add area ") + Area.Description;
        }
    }
}
