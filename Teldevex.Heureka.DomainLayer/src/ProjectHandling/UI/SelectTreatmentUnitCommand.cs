/*
 * Undoable command that selects one treatment unit in an analysis area and first adds the unit's
 * owning area if the analysis area lacks it. Do records whether it added the area, and Undo uses
 * that to either remove the area or just deselect the unit. Undo depends on Do having run on the
 * same instance.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    internal class SelectTreatmentUnitCommand: ICommand
    {
        private readonly TreatmentUnitInfo _tunit;
        private readonly AnalysisArea _analysisArea;
        /// <summary>
        /// This stays null unless Do added the owning area, and Undo branches on it.
        /// </summary>
        private Area _addedArea;

        /// <param name="analysisArea"></param>
        /// <param name="tUnit"></param>
        public SelectTreatmentUnitCommand(AnalysisArea analysisArea, TreatmentUnitInfo tUnit )
        {
            _tunit = tUnit;
            _analysisArea = analysisArea;
        }

        #region ICommand Members

        public void Do()
        {
            // The area add and the selection are grouped between BeginInit and EndInit.
            _analysisArea.BeginInit(); // START

              //Automatically Add area
              if (!_analysisArea.ContainsArea(_tunit.OwningArea))
              {
                  _addedArea = _tunit.OwningArea;
                  _analysisArea.AddArea(_addedArea);
              }
               // The selection happens after the add, so the owning area already belongs to the
               // analysis area.
               _tunit.OwningArea.SelectTreatmentUnit(_tunit.Guid);
               
            _analysisArea.EndInit(); // DONE
        }

        public void Undo()
        {
            // this will remove the area if it was automatically selected
            if (_addedArea != null)
            {
                // When Do added the area, Undo removes that whole area instead of calling
                // DeselectTreatmentUnit.
                _analysisArea.RemoveArea(_addedArea);
            }
            else
            {
                _tunit.OwningArea.DeselectTreatmentUnit(_tunit.Guid);
            }
        }

        public string GetDescription()
        {
            return "Add treatment unit " + _tunit.Description;
        }

        public bool SupportsUndo()
        {
            return true;
        }

        #endregion
    }
}
