/*
 * Finds whether adjacency, clique and cluster rows already exist in the forest database for the
 * units of the analysis area's first area, then asks the user what to recalculate. When
 * adjacencies are missing, Do offers to run AdjacenciesCommand through the environment's
 * CommandManager. It then configures a HarvestClusterGenerator and a MaximalCliquesGenerator and
 * hands both to CliquesAndClustersLongWorker inside a ProgressForm. Completed and the two counts
 * are read back from the worker and generators only when that dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;

using Teldevex.Heureka.DomainLayer.Forest;

using NetTopologySuite.Geometries;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    /// <summary>
    /// Computes harvest clusters and maximal cliques for the first area of the analysis area. It
    /// first checks for stored adjacency, clique and cluster data to decide whether to recompute
    /// adjacencies and whether to ask before overwriting.
    /// </summary>
    public class CliquesAndClustersCommand
        : CommandBase
    {
        /// <summary>
        /// Supplies the forest database, the unit selection and the area that AdjacenciesCommand
        /// and the long worker are given.
        /// </summary>
        AnalysisArea _analysisArea;
        
        /// <summary>
        /// These four settings are copied unchanged onto the generators in Do: the first three onto
        /// HarvestClusterGenerator and the common-point flag onto MaximalCliquesGenerator.
        /// </summary>
        int _minClusterBorderLength;
        int _maxClusterSize;
        double _maxArea;
        bool _cliquesDefinedAsCommonPoint;

        /// <summary>
        /// Taken once at construction and used only by dbResultsExist; the worker reads its own
        /// unit list from the analysis area when it runs.
        /// </summary>
        TreatmentUnitCollection _selectedTreatmentUnits;

        public CliquesAndClustersCommand(double maxArea, int minBorderLen, int maxClusterSize, 
            AnalysisArea analysisArea, bool cliquesCommonPoint)
        {
            _analysisArea = analysisArea;
            _minClusterBorderLength = minBorderLen;
            _maxArea = maxArea;
            _maxClusterSize = maxClusterSize;
            _cliquesDefinedAsCommonPoint = cliquesCommonPoint;

            _selectedTreatmentUnits = null;
            // When analysisArea is null the selection stays null, and Do would then fail inside
            // its catch handler.
            _selectedTreatmentUnits = _analysisArea?.Areas[0].AllTreatmentUnits;
        }

        /// <summary>
        /// Reset at the start of each Do and set only from the worker's Completed after an OK
        /// dialog result.
        /// </summary>
        private bool _completed;
        public bool Completed => _completed;

        /// <summary>
        /// Checks in batches of 100 GUIDs. Each flag is OR-ed across the batches, and the loop
        /// stops early once both flags are true.
        /// </summary>
        private void dbResultsExist(out bool adjacenciesDataFound, out bool cliquesAndClustersDataFound)
        {
            // The same database is later handed to AdjacenciesCommand and, through the analysis
            // area, to the worker.
            DBInfo dbInfo = _analysisArea.ForestDb;

            // If the batching yields no batch, no query runs and both flags stay false, which
            // leads Do to the adjacency question.
            adjacenciesDataFound = false;
            cliquesAndClustersDataFound = false;

            using (DBBase database = DBFactory.GetDB(dbInfo))
            {
                // Make sure that database is open.
                database.Open();

                StringBuilder stb;
                // Each GUID is quoted before batching so a batch joins directly into an IN list;
                // 230 units give batches of 100, 100 and 30.
                foreach (var tus in _selectedTreatmentUnits.Select(tu => $"'{tu.TreatmentUnitGuid}'").Split(100))
                {
                    var stus = String.Join(", ", tus);

                    stb = new StringBuilder();
                    // The two counts are summed, so the flag turns true when either table holds a
                    // row for a unit in the batch; 3 cliques and 0 clusters give 3.
                    stb.AppendLine("SELECT CliquesCount + ClusterCount FROM ")
                        .Append("(SELECT COUNT(*) AS CliquesCount ")
                        .Append(" FROM Cliques ")
                        .AppendFormat(" WHERE TreatmentUnitGUID IN ({0}) ", stus)
                        .Append(") AS Cliques, ")
                        .Append("(SELECT COUNT(*) AS ClusterCount ")
                        .Append(" FROM HarvestClusters ")
                        .AppendFormat(" WHERE TreatmentUnitGUID IN ({0}) ", stus)
                        .Append(") AS Clusters");
                    using (IDataReader reader = database.GetReader(stb.ToString()))
                    {
                        // An aggregate query always returns exactly one row, so Read is not
                        // checked.
                        reader.Read();
                        cliquesAndClustersDataFound |= (reader.GetInt32(0) != 0);
                    }


                    // Only rows whose own TreatmentUnitGUID is in the batch are counted, not rows
                    // that name a batch unit only as the neighbour.
                    stb = new StringBuilder();
                    stb.Append("SELECT COUNT(*) ")
                        .Append("FROM [dbo].[TreatmentUnitNeighbour] ")
                        .AppendFormat("WHERE [TreatmentUnitGUID] IN ({0})",
                            stus);
                    using (IDataReader reader = database.GetReader(stb.ToString()))
                    {
                        reader.Read();
                        adjacenciesDataFound |= (reader.GetInt32(0) != 0);
                    }

                    if (adjacenciesDataFound && cliquesAndClustersDataFound)
                        break;
                }
                database.Close();
            }
        }

       

        public override void Do()
        {
            try
            {
                // Reset first so that any early return or caught exception leaves Completed false.
                _completed = false;

                bool adjacenciesDataFound, cliquesAndClustersDataFound;
                // A false adjacency flag triggers the adjacency question, and a true
                // clique/cluster flag triggers the overwrite confirmation.
                dbResultsExist(out adjacenciesDataFound, out cliquesAndClustersDataFound);

                if (!adjacenciesDataFound)
                {
                    DialogResult calculateAdjacencies = MessageBox.Show(Properties.Resources.CliquesAndClustersRecalculateAdjacenciesQuestion, "Calculate adjecencies",
                        MessageBoxButtons.OKCancel);

                    // The box offers only OK and Cancel. The check for Yes never matches with
                    // these buttons.
                    if (calculateAdjacencies == DialogResult.Yes ||
                        calculateAdjacencies == DialogResult.OK)
                    {
                        CommandManager commandManager = Service<IEnvironmentService>.Get().CommandManager;
                        AdjacenciesCommand adjacenciesCommand = new AdjacenciesCommand(_analysisArea.ForestDb, _analysisArea, true);
                        commandManager.ExecuteCommand(adjacenciesCommand);
                        //- A warning when no polygons matching the requirements were found
                        if (adjacenciesCommand.NumberOfPolygons() == 0 && adjacenciesCommand.FoundNeighbours == 0)
                        {
                            MessageBox.Show("No matching polygons found in selected area!", "No match", 
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }

                    // Cancel stops the whole command. OK continues with the clique and cluster
                    // step.
                    if (calculateAdjacencies == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                // Overwriting existing clique and cluster results needs confirmation. When no
                // results exist, no question is asked.
                if (cliquesAndClustersDataFound && MessageBox.Show(Properties.Resources.CliquesAndClustersRecalculateCliquesAndClustersQuestion,
                    "Confirm recalculate",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                {
                    return;
                }


                // Both generators stay referenced here so their result lists can be counted after
                // the progress dialog closes.
                HarvestClusterGenerator hcGen = new HarvestClusterGenerator();
                hcGen.MaxArea = _maxArea;
                hcGen.MaxClusterSize = _maxClusterSize;
                hcGen.MinBorderLength = _minClusterBorderLength;
                
                MaximalCliquesGenerator mcGen = new MaximalCliquesGenerator();
                mcGen.CliquesDefinedAsCommonPoint = _cliquesDefinedAsCommonPoint;
                // Passing true when no adjacency rows existed at the start makes the worker run
                // its adjacency stage, so NumberOfBigSteps reports 5 instead of 4.
                CliquesAndClustersLongWorker ccLWorker = new CliquesAndClustersLongWorker(hcGen, mcGen, _analysisArea,
                    !adjacenciesDataFound);
                using (ProgressForm pf = new ProgressForm(ccLWorker))
                {
                    // The progress bar is sized to the worker's stage count before the modal
                    // dialog starts the work.
                    pf.InitProgress(ccLWorker.NumberOfBigSteps);
                    DialogResult dr = pf.ShowDialog();
                    // Abort means the worker failed, and the error kept by the form is shown; any
                    // other non-OK result returns silently.
                    if (dr == DialogResult.Abort)
                    {
                        using (ErrorDialog fe = new ErrorDialog(pf.Error, true))
                        fe.ShowDialog();
                        return;
                    }
                    if (dr != DialogResult.OK)
                    {
                        return;
                    }
                    // The worker's flag can still be false after OK, because it returns without
                    // writing when a generator is cancelled or no stands are loaded.
                    _completed = ccLWorker.Completed;
                    // The counts are set only after a run that returns OK. Otherwise they keep
                    // their earlier values.
                    _numberOfHarvestClusters = hcGen.Clusters.Count;
                    _numberOfMaximalCliques = mcGen.Cliques.Count;
                }
            }
            catch (Exception exc)
            {
                // Every exception from the checks, prompts or worker ends here, so a caller sees
                // failure only as Completed being false.
                using (ErrorDialog fe = new ErrorDialog(exc, true))
                fe.ShowDialog();
            }
        }

        /// <summary>
        /// Taken from the cluster generator's dictionary, whose keys are the distinct cluster sets
        /// that the worker writes.
        /// </summary>
        int _numberOfHarvestClusters;
        public int NumberOfHarvestClusters => _numberOfHarvestClusters;

      
        int _numberOfMaximalCliques;
        public int NumberOfMaximalCliques => _numberOfMaximalCliques;

        #region IComponentLongRunningOperationView Members

       

        /// <summary>
        /// Each public event forwards add and remove to a private delegate field, so the class
        /// raises them through those fields.
        /// </summary>
        private event CancelEventHandler _progressChanged;
        public event CancelEventHandler ProgressChanged
        {
            add { _progressChanged += value; }
            remove { _progressChanged -= value; }
        }

        private event EventHandler<StatusEventArgs> _statusChanged;
        public event EventHandler<StatusEventArgs> StatusChanged
        {
            add { _statusChanged += value; }
            remove { _statusChanged -= value; }
        }

        private event CancelEventHandler _workChanged;
        public event CancelEventHandler WorkChanged
        {
            add { _workChanged += value; }
            remove { _workChanged -= value; }
        }


        /// <summary>
        /// The null check means nothing is raised when no handler is attached.
        /// </summary>
        private void onStatusChanged(string newStatus, int steps)
        {
            if (_statusChanged != null)
            {
                _statusChanged(this, new StatusEventArgs(newStatus, steps));
            }
        }
        #endregion
    }
}
