/*
 * Solves a model file with CPLEX by loading the ILOG.CPLEX assembly at run time and making every
 * call through reflection, so no compile-time reference to CPLEX is needed. CheckLicense finds the
 * assembly through environment variables and caches its path. When no path is cached, Solve runs
 * that search first; it then creates a Cplex object, imports the problem file, sets both MIP gaps
 * and the time limit, and solves. The live instance is kept in a field so DoAbort can reach it.
 * createResultVariables then turns the status, model size and nonzero variable values into a
 * SolverResult.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Exported under the ISolver contract for MEF composition.
    /// </summary>
    [Export(typeof(ISolver))]
    public class CplexSolver : SolverBase
    {
        #region Fields and properties
        /// <summary>
        /// Environment variables searched in this order; the first one with a matching folder that
        /// holds ILOG.CPLEX.dll wins.
        /// </summary>
        private static string[] cplexEnvironmentPaths = new[] {
            "CPLEX_STUDIO_BINARIES2211",
			"CPLEX_STUDIO_BINARIES221"
        };
        /// <summary>
        /// Model file handed to ImportModel; it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Full path of ILOG.CPLEX.dll, set by CheckLicense; while it is set, Solve skips the
        /// search on later calls.
        /// </summary>
        private string _pathToDll;

        /// <summary>
        /// The Cplex object of the current run, typed as object because its type exists only in the
        /// assembly loaded at run time; Solve sets it just before solving and DoAbort reads it.
        /// </summary>
        private object _cplexInstance;
        #endregion

        #region Constructors

        public CplexSolver()
        {
        }

        /// <summary>
        /// Stores the model file path that Solve imports.
        /// </summary>
        public CplexSolver(string problemFile = null)
        {
            _problemFile = problemFile;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Reads status, model size and, for a feasible result, the variable values through
        /// reflection; the first variable is always recorded, the rest only when nonzero.
        /// </summary>
        private SolverResult createResultVariables(
            object cplexInstance, Assembly assembly, 
            TimeSpan solvingTime, TimeSpan readModelTime)
        {
            // The raw CPLEX status text is kept alongside its mapped enum value.
            SolverStatus status = getSolverStatus(cplexInstance, out string statusString);

            // Feasible follows from the mapped status; the CPLEX text becomes Status, with the
            // enum name as fallback when the text is null.
            var result = new SolverResult(Name, isSolutionFeasible(status), status)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solvingTime,
                Status = statusString ?? status.ToString()
            };

            // A missing member makes GetMethod return null and the next dereference throw
            // NullReferenceException; the catch below turns that into the domain error.
            try { 
                // Only the first matrix is read; one MoveNext positions Current on it.
                var enumerator = (IEnumerator)cplexInstance.GetType().GetMethod("GetLPMatrixEnumerator", Type.EmptyTypes)?.Invoke(cplexInstance, new object[] { });
                enumerator.MoveNext();

                // The count getters are invoked by accessor name; Type.EmptyTypes serves as an
                // empty argument array.
                result.NumberOfVariables = (int)cplexInstance.GetType().GetMethod("get_Ncols").Invoke(cplexInstance, Type.EmptyTypes);
                result.NumberOfConstraints = (int)cplexInstance.GetType().GetMethod("get_Nrows").Invoke(cplexInstance, Type.EmptyTypes);
                result.NumberOfBinaryVariables = (int)cplexInstance.GetType().GetMethod("get_NbinVars").Invoke(cplexInstance, Type.EmptyTypes);
                // Without a solution (infeasible, aborted, stopped at a limit before one was found)
                // CPLEX has no values to give.
                if (!result.Feasible)
                    return result;

                // The ILPMatrix type from the loaded assembly selects the GetValues overload that
                // takes a matrix.
                var ilPMatrixType = assembly.GetType("ILOG.Concert.ILPMatrix");
                // values is aligned by index with the matrix's variables, so values[i] belongs to
                // numVarsCollection[i].
                double[] values = cplexInstance.GetType().GetMethod("GetValues", new[] { ilPMatrixType })?.Invoke(cplexInstance, new object[] { enumerator.Current }) as double[];

                var numVarsCollection = (IList)enumerator.Current.GetType().GetMethod("GetNumVars").Invoke(enumerator.Current, Type.EmptyTypes);
                Type cpxNumVarType = assembly.GetType("ILOG.CPLEX.CpxNumVar");

                // Add objective variable
                PropertyInfo propInfo = cpxNumVarType.GetProperty("Name");
                // Index 0 is always recorded, even when its value is zero; e.g. values {5.0, 0.0,
                // 2.0} for obj, x, y give obj=5.0 and y=2.0.
                result.Variables.Add((string)propInfo.GetValue(numVarsCollection[0], null), values[0]);

                // Starts at 1 because index 0 was added above.
                for (int i = 1; i < numVarsCollection.Count; i++)
                {
                    // double.Epsilon is the smallest positive double, so only exact zeros are
                    // dropped; a value such as 1e-12 is kept.
                    if (Math.Abs(values[i]) > double.Epsilon)
                    {
                        result.Variables.Add((string)cpxNumVarType.GetProperty("Name").GetValue(numVarsCollection[i], null), values[i]);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // The reflection failure is attached as the inner exception.
                throw new HeurekaOptimizationModelError("CPLEX error - Could not save results (NullReferenceException)", ex);
            }
            return result;
        }

        /// <summary>
        /// Only three CPLEX status names are recognised; any other text maps to Undefined, while
        /// the text itself still reaches the result through statusString.
        /// </summary>
        private static SolverStatus getSolverStatus(object cplexInstance, out string statusString)
        {
            statusString = cplexInstance.GetType().GetMethod("GetStatus", Type.EmptyTypes).Invoke(cplexInstance, new object[] { }).ToString();
            switch (statusString)
            {
                case "Optimal":
                    return SolverStatus.Optimal;
                case "Feasible":
                    // CPLEX "Feasible" means a solution exists without proven optimality, hence
                    // Suboptimal.
                    return SolverStatus.Suboptimal;
                case "Infeasible":
                    return SolverStatus.Infeasible;
                default:
                    return SolverStatus.Undefined;
            }
        }

        /// <summary>
        /// Only Optimal and Suboptimal count as having values to read; this decides whether
        /// createResultVariables extracts variables.
        /// </summary>
        private static bool isSolutionFeasible(SolverStatus status)
        {
            switch (status)
            {
                case SolverStatus.Optimal:
                case SolverStatus.Suboptimal:
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region Public methods
        public override string Name => "CPLEX";
        #endregion

        #region Protected methods

        /// <summary>
        /// Succeeds as soon as an ILOG.CPLEX.dll is found and stores its path as a side effect; no
        /// license is queried here.
        /// </summary>
        protected override bool CheckLicense()
        {
            foreach (var envPath in cplexEnvironmentPaths)
            {
                var pathVar = Environment.GetEnvironmentVariable(envPath);
                // environment variable for CPLEX 22.1
                if (pathVar != null)
                {
                    // The variable may list several folders separated by ';', and each is tried in
                    // order.
                    foreach (var path in pathVar.Split(';'))
                    {
                        // The match is case-sensitive, so a folder whose path lacks lowercase
                        // "cplex" is skipped even if it holds the DLL.
                        if (path.Contains("cplex"))
                        {
                            var cplexAssemblyFile = new FileInfo(Path.Combine(path, "ILOG.CPLEX.dll"));
                            if (cplexAssemblyFile.Exists)
                            {
                                _pathToDll = cplexAssemblyFile.FullName;
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached when no variable is set or none of its folders contains the DLL.
            return false;
        }

        protected override bool DoAbort()
        {
            // Builds the Aborter nested in the runtime Cplex type, attaches it with Use and calls
            // its Abort, so the running Solve stops. Before Solve has stored the instance there is
            // nothing to stop yet, and the request is only accepted.
            if (_cplexInstance == null)
                return true;
            var aborterInstance = _cplexInstance.GetType().GetNestedType("Aborter");
            var aborterConstructor = aborterInstance.GetConstructor(Type.EmptyTypes);
            var aborter = aborterConstructor.Invoke(new object[] { });
            // The ?. skips attaching when no matching Use overload exists; Abort is still called
            // on the Aborter below.
            _cplexInstance.GetType().GetMethod("Use", new[] { aborterInstance })?.Invoke(_cplexInstance, new[] { aborter });
            aborterInstance.GetMethod("Abort", Type.EmptyTypes).Invoke(aborter, new object[] { });

            return true;
        }

        public override SolverResult Solve()
        {
            // The search runs only when no path is cached; on failure a warning box is shown and
            // an Aborted result is returned without touching CPLEX.
            if (string.IsNullOrEmpty(_pathToDll))
                if (!CheckLicense())
                {
                    MessageBox.Show("Aborted solution: Could not find CPLEX", "Aborted solution", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return new SolverResult(Name, false, SolverStatus.Aborted);
                }

            // start is taken before the assembly is loaded, so readModelTime includes loading,
            // creating the instance, importing and setting parameters.
            var start = DateTime.Now;
            var assembly = Assembly.LoadFrom(_pathToDll);
            var cplexInstance = assembly.CreateInstance("ILOG.CPLEX.Cplex");
            // The model is read from the file given to the constructor.
            cplexInstance.GetType().GetMethod("ImportModel").Invoke(cplexInstance, new object[] { _problemFile });

            // DoubleParam is the type the SetParam overload is matched on; the three parameter
            // objects are read as field values of nested types.
            var paramType = assembly.GetType("ILOG.CPLEX.Cplex").GetNestedType("DoubleParam");
            var paramTypeInt = assembly.GetType("ILOG.CPLEX.Cplex").GetNestedType("Param");
            var absMipGapType = cplexInstance.GetType().GetNestedType("Param").GetNestedType("MIP").GetNestedType("Tolerances");
            var absMipGapInstance = absMipGapType.GetField("AbsMIPGap").GetValue(cplexInstance);
            var mipGapInstance = absMipGapType.GetField("MIPGap").GetValue(cplexInstance);
            var timeLimitInstance = paramTypeInt.GetField("TimeLimit").GetValue(cplexInstance);

            // AbsoluteMipGap, RelativeMipGap and TimeLimit come from the base class; each call is
            // skipped by ?. if no SetParam(DoubleParam, double) overload is found.
            cplexInstance.GetType().GetMethod("SetParam", new[] { paramType, typeof(double) })?.Invoke(cplexInstance, new[] { absMipGapInstance, AbsoluteMipGap });
            cplexInstance.GetType().GetMethod("SetParam", new[] { paramType, typeof(double) })?.Invoke(cplexInstance, new[] { mipGapInstance, RelativeMipGap });
            cplexInstance.GetType().GetMethod("SetParam", new[] { paramType, typeof(double) })?.Invoke(cplexInstance, new[] { timeLimitInstance, TimeLimit });

            var readModelTime = DateTime.Now - start;
            try
            {
                // Stored before solving so DoAbort can reach the running instance.
                _cplexInstance = cplexInstance;
                // Reflection wraps any exception thrown by Solve in a TargetInvocationException.
                cplexInstance.GetType().InvokeMember("Solve", BindingFlags.InvokeMethod, Type.DefaultBinder, cplexInstance, new object[] { });
            }
            catch (TargetInvocationException tiex)
            {
                // Only a wrapped inner exception is reported, as an Aborted result carrying its
                // text; otherwise the method goes on to read results.
                if (tiex.InnerException != null)
                {
                    MessageBox.Show($"Aborted solution: {tiex.InnerException}", "Aborted solution", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return new SolverResult(Name, false, SolverStatus.Aborted) { Status = $"{tiex.InnerException}" };
                }
            }

            // Measured from the same start, so it includes the read time: a 2 s read and 10 s
            // solve give ReadModelTime 2 s and SolvingTime 12 s.
            var solveTime = DateTime.Now - start;
            return createResultVariables(cplexInstance, assembly, solveTime, readModelTime);
        }
        #endregion
    }
}
