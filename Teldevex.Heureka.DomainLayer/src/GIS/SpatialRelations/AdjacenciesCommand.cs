/*
 * Runs the adjacency search for the treatment units of an analysis area's first area behind a
 * modal progress dialog, then keeps the polygon count, the neighbour count and whether the run
 * finished, so a caller can read them after Do returns. AdjacenciesCalculator does the work; this
 * command only decides whether to start it and turns the dialog result into the completed flag.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public class AdjacenciesCommand : CommandBase
    {
        private DBInfo _dbInfo;
        private AnalysisArea _analysisArea;
        /// <summary>
        /// Passed unchanged to AdjacenciesCalculator; CliquesAndClustersCommand sets it to true.
        /// </summary>
        private readonly bool _checkLinesOnly;
        private bool _completed;
        private int _NumberOfPolygons;
        private int _listOfNeighbours;

        public AdjacenciesCommand(DBInfo dbInfo, AnalysisArea area, bool checkLinesOnly=false) : base()
        {
            _dbInfo = dbInfo;
            _analysisArea = area;
            _checkLinesOnly = checkLinesOnly;
        }
        public bool Completed
        {
            get
            {
                return _completed;
            }
        }
        public override void Do()
        {
            try
            {
                TreatmentUnitCollection inputTreatmentUnits = _analysisArea.Areas[0].AllTreatmentUnits;
                // An empty unit list counts as a finished run with nothing to find, so the dialog
                // is never shown.
                if (inputTreatmentUnits.Count>0)
                {
                    AdjacenciesCalculator calc = new AdjacenciesCalculator(_dbInfo, inputTreatmentUnits, _checkLinesOnly);
                    _NumberOfPolygons = calc.NumberOfPolygons;
                    if (_NumberOfPolygons>0)
                    {
                        using (ProgressForm frm = new ProgressForm(calc))
                        {
                            DialogResult res = frm.ShowDialog();
                            // Read before the dialog result is checked, so the neighbour count is
                            // kept even when the run is aborted or cancelled.
                            _listOfNeighbours = calc.FoundNeighbours();

                            if (res == DialogResult.Abort)
                            {
                                using (ErrorDialog errDlg = new ErrorDialog(frm.Error, true))
                                {
                                    DialogResult errRes = errDlg.ShowDialog();
                                }
                            }
                            // On any result other than OK, _completed keeps its earlier value,
                            // which is false for a new command.
                            if (res != DialogResult.OK)
                                return;
                        }
                        _completed = calc.Completed;
                    }
                    else
                        _completed = true; // no polygons found - no adjacencies to find
                }
                else
                    _completed = true; // no selection - no adjacencies to find
            }
            catch (Exception ex)
            {
                using (ErrorDialog dlg = new ErrorDialog(ex, true))
                {
                    dlg.ShowDialog();
                }
            }
        }

        public int NumberOfPolygons()
        {
            return _NumberOfPolygons;
        }

        /// <summary>
        /// Twice the count the calculator returned: 7 found gives 14.
        /// </summary>
        public int FoundNeighbours { get { return _listOfNeighbours*2; } }

    }
}
