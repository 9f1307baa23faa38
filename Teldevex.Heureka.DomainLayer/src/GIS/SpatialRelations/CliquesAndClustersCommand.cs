/*
 * Builds maximal cliques and harvest clusters for the treatment units of an analysis area's first
 * area and keeps the counts for the caller. Do first asks the database whether adjacency, clique
 * and cluster rows already exist for those units, offers to run AdjacenciesCommand when
 * adjacencies are missing, and asks before recalculating cliques and clusters. It then configures
 * a HarvestClusterGenerator and a MaximalCliquesGenerator and hands both to
 * CliquesAndClustersLongWorker inside a ProgressForm. Completed and the two counts change only
 * when that dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public class CliquesAndClustersCommand : CommandBase
    {
        private readonly AnalysisArea _analysisArea;
        private readonly int _minClusterBorderLength;
        private readonly int _maxClusterSize;

        private readonly double _maxArea;
        private readonly bool _cliquesDefinedAsCommonPoint;

        private readonly TreatmentUnitCollection _selectedTreatmentUnits;

        public CliquesAndClustersCommand(double maxArea, int minBorderLen, int maxClusterSize,
            AnalysisArea analysisArea, bool cliquesCommonPoint)
        {
            ArgumentNullException.ThrowIfNull(analysisArea, nameof(analysisArea));
            _analysisArea = analysisArea;
            _minClusterBorderLength = minBorderLen;
            _maxArea = maxArea;
            _maxClusterSize = maxClusterSize;
            _cliquesDefinedAsCommonPoint = cliquesCommonPoint;
            // The unit collection is taken once here and is what dbResultsExist checks.
            _selectedTreatmentUnits = _analysisArea.Areas[0].AllTreatmentUnits;
        }

        public bool Completed { get; private set; }

        public int NumberOfHarvestClusters { get; private set; }

        public int NumberOfMaximalCliques { get; private set; }

        public event CancelEventHandler ProgressChanged;

        public event EventHandler<StatusEventArgs> StatusChanged;

        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// Both flags start false and can only turn true, because each chunk's result is ORed in;
        /// the loop stops once both are true. Guids go 100 at a time so each Contains becomes a
        /// bounded list in the query: 250 units make chunks of 100, 100 and 50. An empty unit list
        /// runs no query and leaves both false.
        /// </summary>
        private void dbResultsExist(out bool adjacenciesDataFound, out bool cliquesAndClustersDataFound)
        {
            DBInfo dbInfo = _analysisArea.ForestDb;
            ArgumentNullException.ThrowIfNull(dbInfo, nameof(dbInfo));

            adjacenciesDataFound = false;
            cliquesAndClustersDataFound = false;
            using (var context = dbInfo.CreateForestContext())
            { 
                //Check in chunks since we have to do the .contains on a list
                foreach (var chunk in _selectedTreatmentUnits.Select(tu => tu.TreatmentUnitGuid).Split(100))
                {
                    // Within one chunk both a clique row and a cluster row must exist for the flag
                    // to turn true; a chunk with only cliques adds nothing.
                    cliquesAndClustersDataFound |=
                        context.Cliques.Any(clique => chunk.Contains(clique.TreatmentUnitGuid)) &&
                        context.HarvestClusters.Any(cluster => chunk.Contains(cluster.TreatmentUnitGuid));

                    adjacenciesDataFound |=
                        context.TreatmentUnitNeighbours.Any(neighbour => chunk.Contains(neighbour.TreatmentUnitGuid));
                    if (adjacenciesDataFound && cliquesAndClustersDataFound)
                        break;
                    
                }
            }
        }

        public override void Do()
        {
            try
            {
                // Reset so a result from an earlier run isn't reported if this one stops early.
                Completed = false;
                this.dbResultsExist(out bool adjacenciesDataFound, out bool cliquesAndClustersDataFound);
                if (!adjacenciesDataFound)
                {
                    var query = MessageBox.Show(
                        null,
                        Resources.CliquesAndClustersRecalculateAdjacenciesQuestion,
                        "Calculate adjecencies",
                        MessageBoxButtons.OKCancel);
                    // The box offers only OK and Cancel, so OK is the answer that starts the
                    // search.
                    var shouldCalculateAdjacencies = (query == DialogResult.Yes) || (query == DialogResult.OK);
                    if (shouldCalculateAdjacencies)
                    {
                        CommandManager cmdMgr = Service<IEnvironmentService>.Get().CommandManager;
                        var neighSearch = new AdjacenciesCommand(_analysisArea.ForestDb, _analysisArea, true);
                        cmdMgr.ExecuteCommand(neighSearch);
                        // Stops only when the search saw no polygons and found no neighbours;
                        // either count above zero lets the command go on.
                        if ((neighSearch.NumberOfPolygons() == 0) && (neighSearch.FoundNeighbours == 0)) 
                        {
                            System.Windows.Forms.MessageBox.Show("No matching polygons found in selected area!",
                                    "No match", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }
                    // A Cancel skips both the search and the rest; with OK the code continues even
                    // though adjacency rows were missing at the start.
                    if (query == DialogResult.Cancel)
                        return;
                }
                if (cliquesAndClustersDataFound)
                {
                    var confirmRecalculate = MessageBox.Show(null,
                            Resources.CliquesAndClustersRecalculateCliquesAndClustersQuestion,
                            "Confirm recalculate", MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Information);
                    // Only Cancel stops; OK goes on to recalculate.
                    if (confirmRecalculate == DialogResult.Cancel)
                        return;

                }

                var clusterGenerator = new HarvestClusterGenerator();
                clusterGenerator.MaxArea = _maxArea;
                clusterGenerator.MaxClusterSize = _maxClusterSize;
                clusterGenerator.MinBorderLength = _minClusterBorderLength;

                var cliquesGenerator = new MaximalCliquesGenerator();
                cliquesGenerator.CliquesDefinedAsCommonPoint = _cliquesDefinedAsCommonPoint;

                var longTask = new CliquesAndClustersLongWorker(clusterGenerator,
                    cliquesGenerator,
                    _analysisArea,
                    calculateAdjacencies:!adjacenciesDataFound);
                using (var frm = new ProgressForm(longTask))
                {
                    // Sizes the progress bar to the worker's own step count before the dialog
                    // opens.
                    frm.InitProgress(longTask.NumberOfBigSteps);
                    var dialogResult = frm.ShowDialog();
                    if (dialogResult == DialogResult.Abort)
                    {
                        using (var errorDialog = new ErrorDialog(frm.Error, true))
                        {
                            errorDialog.ShowDialog();
                        }
                        return;
                    }

                    // The counts are read from the generators' lists only after an OK.
                    if (dialogResult != DialogResult.OK)
                        return;
                    this.Completed = longTask.Completed;
                    this.NumberOfHarvestClusters = clusterGenerator.Clusters.Count;
                    this.NumberOfMaximalCliques = cliquesGenerator.Cliques.Count;
                }
            }
            catch (Exception ex)
            {
                using (ErrorDialog dlg = new ErrorDialog(ex, true))
                {
                    dlg.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Wraps the text and step count in StatusEventArgs; with no subscribers nothing is raised.
        /// </summary>
        private void onStatusChanged(string newStatus, int steps)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusEventArgs(newStatus, steps));
            }
        }
    }
}
