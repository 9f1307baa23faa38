/*
 * Solves a model file through the Gurobi .NET API. Solve rejects 32-bit processes, then builds an
 * environment and reads the model from the file. It attaches an Aborter callback that DoAbort
 * forwards to, sets the time limit and both MIP gaps, optimizes, and passes the still-open model
 * to createResultVariables before the finally block disposes model and environment.
 * createResultVariables maps the Gurobi status to text and a SolverStatus. For infeasible or
 * unbounded models it offers an infeasibility analysis on the first open form's thread, and it
 * reads values only when a solution counts as feasible.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi100Solver : SolverBase
    {
        #region Fields and properties
        /// <summary>
        /// Model file path given to GRBModel; it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Callback of the latest Solve; while it is null, DoAbort does nothing but still returns
        /// true.
        /// </summary>
        private Aborter _aborter;
        #endregion

        #region Constructors

        public Gurobi100Solver()
        {
        }
        
        public Gurobi100Solver(string problemFile = null)
        {
            _problemFile = problemFile;
        }
        #endregion

        #region Protected methods
        protected override bool DoAbort()
        {
            _aborter?.AbortSolver();
            return true;
        }
        public override SolverResult Solve()
        {
            GRBEnv env = null;
            GRBModel model = null;

            // IntPtr.Size is 4 in a 32-bit process; the throw happens before the try, so nothing
            // needs disposing.
            if (IntPtr.Size == 4)
            {
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");
            }
            try
            {
                // A failing environment, for example without a license, throws GRBException, which
                // the catch below rethrows as the domain error.
                env = new GRBEnv();

                var start = DateTime.Now;
                // Read model from file
                model = new GRBModel(env, _problemFile);

                // A fresh callback for each run, attached before Optimize so an abort during
                // optimization reaches this model.
                _aborter = new Aborter();
                model.SetCallback(_aborter);
                // Compute read model 
                // start is taken before the model is read, so this value covers reading it.
                var readModelTime = DateTime.Now - start;

                // Set solver parameters
                model.Set(GRB.DoubleParam.TimeLimit, TimeLimit);
                // The limits come from base class properties and are set per model, after reading
                // and before Optimize.
                model.Set(GRB.DoubleParam.MIPGap, RelativeMipGap);
                model.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap);

                // start is reset, so solveTime covers only Optimize.
                start = DateTime.Now;
                // Optimize model
                model.Optimize();

                var solveTime = DateTime.Now - start;
                // Results are read here while the model is still open; the finally block disposes
                // it afterwards.
                return createResultVariables(model, solveTime, readModelTime);
            }
            catch (GRBException e)
            {
                // Only the error code and message are kept; the GRBException is not attached as
                // inner exception.
                throw new HeurekaOptimizationModelError($"Gurobi error code: {e.ErrorCode}. {e.Message}");
            }
            finally
            {
                // Dispose of model
                model?.Dispose();

                // Dispose of environment
                env?.Dispose();
            }
        }
        /// <summary>
        /// Creates and at once disposes an environment; success means the native library loads and
        /// a license is granted.
        /// </summary>
        protected override bool CheckLicense()
        {
            try
            {
                var env = new GRBEnv();
                env.Dispose();
            }
            catch (GRBException ex)
            {
                // A GRBException with any other code leaves the catch and reaches return true.
                if (ex.ErrorCode == 10009) // Gurobi_NO_LICENSE = 10009
                {
                    return false;
                }
            }
            catch (DllNotFoundException)
            {
                // The gurobi dll does not found due to missing Gurobi installation
                return false;
            }
            catch (Exception)
            {
                // Any other exception also counts as unavailable.
                return false;
            }
            return true;
        }
        private SolverResult createResultVariables(GRBModel gModel, 
        TimeSpan solveTime, TimeSpan readModelTime)
        {
            // The raw status feeds isSolutionFeasible and the dialog check; getStatusString reads
            // it again.
            var status = gModel.Get(GRB.IntAttr.Status);
            var statusString = getStatusString(gModel, out var solverStatus);
            var result = new SolverResult(Name, isSolutionFeasible(status, gModel), solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = statusString
            };

            // Check if dialog should be displayed. The thread must be run in the UI thread
            if (isSolutionInfeasibleOrUnbounded(status) && Application.OpenForms.Count > 0)
            {
                // OpenForms[0] is used as the main window; Control.Invoke runs the dialog
                // synchronously on its UI thread, so any change to result.Status is done before
                // the method continues.
                var mainWindow = Application.OpenForms[0];
                if (mainWindow != null && !mainWindow.IsDisposed)
                {
                    mainWindow.Invoke(new Action(() =>
                    {
                        if (MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?",
                                "Infeasible solution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                            DialogResult.Yes)
                        {
                            try
                            {
                                // ComputeIIS finds an irreducible subset of constraints and bounds
                                // that is still infeasible.
                                gModel.ComputeIIS();
                            }
                            catch (GRBException)
                            {
                                // No IIS exists for a model that is feasible (unbounded), so the
                                // status text is kept.
                                return;
                            }

                            // set stating "the following constraints could not be satisfied"
                            var sb = new StringBuilder();
                            sb.AppendLine("The following constraint(s) could not be satisfied: ");
                            // Only constraints flagged IISConstr == 1 are listed; variable bounds
                            // in the IIS are not.
                            foreach (var constr in gModel.GetConstrs())
                            {
                                if (constr.IISConstr == 1)
                                {
                                    sb.AppendLine(constr.ConstrName);
                                }
                            }

                            // Replaces the status text, such as "INFEASIBLE", with the list; the
                            // SolverStatus stays as mapped.
                            result.Status = sb.ToString();
                        }
                    }));
                }
            }
            // Infeasible and unbounded statuses never count as feasible, so after the dialog
            // nothing more is read for them.
            if (result.Feasible)
            {
                getOptimizationResults(gModel, result);
            }
            return result;
        }
        private bool isSolutionInfeasibleOrUnbounded(int status)
        {
            return status == GRB.Status.INF_OR_UNBD || status == GRB.Status.INFEASIBLE ||
                   status == GRB.Status.UNBOUNDED;
        }
        /// <summary>
        /// Fills model counts, the MIP gap, the objective and nonzero variable values; called only
        /// for feasible results.
        /// </summary>
        private void getOptimizationResults(GRBModel gModel, SolverResult result)
        {
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);
            result.NumberOfIntegerVariables = gModel.Get(GRB.IntAttr.NumIntVars);

            var allVars = gModel.GetVars();
            // Values and names come back as arrays aligned by index with allVars.
            var values = gModel.Get(GRB.DoubleAttr.X, allVars);
            var vNames = gModel.Get(GRB.StringAttr.VarName, allVars);
            var oVal = gModel.Get(GRB.DoubleAttr.ObjVal);
            // The MIP gap exists only for MIP models, so for an LP RelMipGap is left untouched.
            if (gModel.IsMIP > 0)
            {
                var aGap = gModel.Get(GRB.DoubleAttr.MIPGap);
                result.RelMipGap = aGap;
            }

            var varName = "";
            if (string.IsNullOrEmpty(varName))
            {
                varName = "gurobiobj";
            }
            // The objective value is recorded first, under the key "gurobiobj".
            result.Variables.Add(varName, oVal);
            // Loops over NumVars entries of the aligned arrays and drops exact zeros only; X = {0,
            // 3.5, -1e-9} keeps 3.5 and -1e-9.
            for (var i = 0; i < result.NumberOfVariables; i++)
            {
                if (Math.Abs(values[i]) > double.Epsilon)
                {
                    result.Variables.Add(vNames[i],values[i]);
                }
            }
        }
        /// <summary>
        /// Limit statuses count as feasible only with at least one found solution: TIME_LIMIT with
        /// SolCount 0 gives false, with SolCount 2 gives true.
        /// </summary>
        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            var solCount = gModel.Get(GRB.IntAttr.SolCount);
            if ((status == GRB.Status.CUTOFF || status == GRB.Status.NODE_LIMIT ||
                 status == GRB.Status.TIME_LIMIT) && solCount > 0)
            {
                return true;
            }

            switch (status)
            {
                case GRB.Status.OPTIMAL:
                case GRB.Status.SUBOPTIMAL:
                case GRB.Status.SOLUTION_LIMIT:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Returns the status text and sets a SolverStatus; ITERATION_LIMIT, LOADED, NUMERIC and
        /// SOLUTION_LIMIT keep Undefined, while INF_OR_UNBD and UNBOUNDED map to Infeasible, CUTOFF
        /// to GapLimit and INTERRUPTED to Aborted.
        /// </summary>
        private string getStatusString(GRBModel gModel, out SolverStatus solverStatus)
        {
            var status = gModel.Get(GRB.IntAttr.Status);
            solverStatus = SolverStatus.Undefined;
            if (status == GRB.Status.OPTIMAL)
            {
                solverStatus = SolverStatus.Optimal;
                return "OPTIMAL";
            } 
            if (status == GRB.Status.INF_OR_UNBD)
            {
                solverStatus = SolverStatus.Infeasible;
                return "INF_OR_UNBD";
            }
            if (status == GRB.Status.CUTOFF)
            {
                solverStatus = SolverStatus.GapLimit;
                return "CUTOFF";
            }
            if (status == GRB.Status.INFEASIBLE)
            {
                solverStatus = SolverStatus.Infeasible;
                return "INFEASIBLE";
            }
            if (status == GRB.Status.INTERRUPTED)
            {
                solverStatus = SolverStatus.Aborted;
                return "INTERRUPTED";
            }
            if (status == GRB.Status.ITERATION_LIMIT)
            {
                return "ITERATION_LIMIT";
            }
            if (status == GRB.Status.NODE_LIMIT)
            {
                solverStatus = SolverStatus.NodeLimit;
                return "NODE_LIMIT";
            }
            if (status == GRB.Status.LOADED)
            {
                return "LOADED";
            }
            if (status == GRB.Status.NUMERIC)
            {
                return "UNRECOVERABLE NUMERIC DIFFICULTIES";
            }
            if (status == GRB.Status.SOLUTION_LIMIT)
            {
                return "SOLUTION_LIMIT";
            }
            if (status == GRB.Status.SUBOPTIMAL)
            {
                solverStatus = SolverStatus.Suboptimal;
                return "SUBOPTIMAL";
            }
            if (status == GRB.Status.TIME_LIMIT)
            {
                solverStatus = SolverStatus.Timeout;
                return "TIME_LIMIT";
            }
            if (status == GRB.Status.UNBOUNDED)
            {
                solverStatus = SolverStatus.Infeasible;
                return "UNBOUNDED";
            }

            // Reached for any status code not tested above, with solverStatus left Undefined.
            return "Undefined status (forgot to include in method getStatusString?";
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Name stored in every SolverResult of this solver.
        /// </summary>
        public override string Name => "Gurobi 10.0";
        #endregion
    }
}
