/*
 * Runs the neighbour calculation for the treatment units of the analysis area's first area and
 * records whether it finished. Do builds an AdjacenciesCalculator over those units and opens a
 * modal progress form only when the calculator reports at least one polygon. The neighbour count
 * is read as soon as the form closes, whatever the dialog result. Completed becomes true when
 * there are no units or no polygons, or is copied from the calculator after an OK result; an Abort
 * shows the form's error, and any exception is shown in an error dialog without changing
 * Completed.
 */
using System;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public class AdjacenciesCommand
        : CommandBase
    {
        DBInfo _dbInfo;
        AnalysisArea _analysisArea;
        /// <summary>
        /// Passed straight to the calculator; this class does not read it otherwise.
        /// </summary>
        private readonly bool _checkLinesOnly;

        public AdjacenciesCommand(DBInfo dbInfo, AnalysisArea area, 
            bool checkLinesOnly = false)
        {
            _dbInfo = dbInfo;
            _analysisArea = area;
            _checkLinesOnly = checkLinesOnly;
        }

        private bool _completed;
        public bool Completed => _completed;

        public override void Do()
        {
            try
            {
                // Only the first entry of Areas is examined; units of other areas are ignored.
                TreatmentUnitCollection selectedTreatmentUnits = _analysisArea.Areas[0].AllTreatmentUnits;

                if (selectedTreatmentUnits.Count > 0)
                {
                    AdjacenciesCalculator adjacenciesCalculator = new AdjacenciesCalculator(_dbInfo,
                        selectedTreatmentUnits, _checkLinesOnly);
                    _NumberOfPolygons = adjacenciesCalculator.NumberOfPolygons;

                    if (_NumberOfPolygons > 0)
                    {
                        using (ProgressForm pf = new ProgressForm(adjacenciesCalculator))
                        {
                            DialogResult dr = pf.ShowDialog();
                            // Fetched before the dialog result is checked, so the neighbour count
                            // found so far is kept even when the run is cancelled or aborted.
                            _listOfNeighbours = adjacenciesCalculator.FoundNeighbours();

                            if (dr == DialogResult.Abort)
                            {
                                ErrorDialog fe = new ErrorDialog(pf.Error, true);
                                fe.ShowDialog();
                            }
                            // Any result other than OK, including Abort after its error dialog,
                            // returns without setting _completed.
                            if (dr != DialogResult.OK)
                            {
                                return;
                            }
                        }
                        _completed = adjacenciesCalculator.Completed;
                    }
                    else
                    {
                        _completed = true;
                    }
                }
                else
                {
                    _completed = true;
                }

            }
            catch (Exception exc)
            {
                ErrorDialog fe = new ErrorDialog(exc, true);
                fe.ShowDialog();
            }
        }
        int _NumberOfPolygons;
        public int NumberOfPolygons() { return _NumberOfPolygons; }
        int _listOfNeighbours;

        /// <summary>
        /// Reports twice the stored count; for example, 5 from the calculator is returned as 10.
        /// </summary>
        public int FoundNeighbours { get { return _listOfNeighbours*2; } }
    }
}
