/*
 * Solves a model file through the Gurobi .NET API. Solve rejects 32-bit processes, builds an
 * environment, reads the model and attaches an Aborter callback that DoAbort forwards to. It then
 * sets the time limit and both MIP gaps, optimizes, and passes the open model to
 * createResultVariables; the finally block disposes model and environment afterwards.
 * createResultVariables maps the status to text and a SolverStatus. For infeasible or unbounded
 * models it asks whether to run an infeasibility analysis and reports the subsystem size in a
 * message box, and it reads values only when a solution counts as feasible.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi110Solver : SolverBase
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

        public Gurobi110Solver()
        {
        }
        
        public Gurobi110Solver(string problemFile = null)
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
                // Environment creation throws GRBException when, for example, no license is
                // granted; the catch below rethrows it as the domain error.
                env = new GRBEnv();

                // Read model from file
                var start = DateTime.Now;
                model = new GRBModel(env, _problemFile);

                // A fresh callback for each run, attached before Optimize so an abort during
                // optimization reaches this model.
                _aborter = new Aborter();
                model.SetCallback(_aborter);
                // Compute read model 
                // start is taken before the model is read, so this value covers the read.
                var readModelTime = DateTime.Now - start;

                // Set solver parameters
                model.Set(GRB.DoubleParam.TimeLimit, TimeLimit);
                // The limits come from base class properties and are set per model, between
                // reading and Optimize.
                model.Set(GRB.DoubleParam.MIPGap, RelativeMipGap);
                model.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap);

                // start is reset, so solveTime covers only Optimize.
                start = DateTime.Now;
                // Optimize model
                model.Optimize();

                var solveTime = DateTime.Now - start;
                // Results must be read here, before the finally block disposes the model.
                return createResultVariables(model, solveTime, readModelTime);
            }
            catch (GRBException e)
            {
                // Keeps only the error code and message; the GRBException is not attached as inner
                // exception.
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
            // The raw status drives both the feasibility test and the dialog; getStatusString
            // reads it again.
            var status = gModel.Get(GRB.IntAttr.Status);
            var statusString = getStatusString(gModel, out var solverStatus);
            var result = new SolverResult(Name, isSolutionFeasible(status, gModel), solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = statusString
            };

            // Check if dialog should be displayed
            if (isSolutionInfeasibleOrUnbounded(status) &&
                MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?",
                    "Infeasible solution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                DialogResult.Yes)
            {
                // Computing the IIS annotates the model; the outcome is shown to the user and not
                // copied into the result.
                try
                {
                    gModel.ComputeIIS();
                    // Counts constraints that ComputeIIS flagged as part of the subsystem.
                    var iisConstrs = gModel.GetConstrs().Count(c => c.Get(GRB.IntAttr.IISConstr) == 1);
                    // A variable counts once whether its lower bound, its upper bound or both are
                    // flagged; one flagged constraint and one flagged upper bound give "1
                    // constraints, 1 variable bounds".
                    var iisBounds = gModel.GetVars().Count(v =>
                        v.Get(GRB.IntAttr.IISLB) == 1 || v.Get(GRB.IntAttr.IISUB) == 1);
                    MessageBox.Show(
                        $"Irreducible inconsistent subsystem: {iisConstrs} constraints, {iisBounds} variable bounds.",
                        "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (GRBException e)
                {
                    // A failed analysis only shows the code and message; the result is returned as
                    // before.
                    MessageBox.Show($"Infeasibility analysis failed. Gurobi error code: {e.ErrorCode}. {e.Message}",
                        "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // Infeasible and unbounded statuses never count as feasible, so nothing more is read
            // for them.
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
            // Loops over NumVars entries and drops exact zeros only; X = {0, 3.5, -1e-9} keeps 3.5
            // and -1e-9.
            for (var i = 0; i < result.NumberOfVariables; i++)
            {
                if (Math.Abs(values[i]) > double.Epsilon)
                {
                    result.Variables.Add(vNames[i],values[i]);
                }
            }
        }
        /// <summary>
        /// Limit statuses count as feasible only with at least one found solution: NODE_LIMIT with
        /// SolCount 0 gives false, with SolCount 1 gives true.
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
        /// Returns the status text and sets a SolverStatus; only OPTIMAL, INFEASIBLE, NODE_LIMIT,
        /// SUBOPTIMAL and TIME_LIMIT change it from Undefined.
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
                return "INF_OR_UNBD";
            }
            if (status == GRB.Status.CUTOFF)
            {
                return "CUTOFF";
            }
            if (status == GRB.Status.INFEASIBLE)
            {
                solverStatus = SolverStatus.Infeasible;
                return "INFEASIBLE";
            }
            if (status == GRB.Status.INTERRUPTED)
            {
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
        public override string Name => "Gurobi 11.0";
        #endregion
    }
}
