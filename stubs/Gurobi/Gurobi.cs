// Gurobi .NET API, a plain stand-in: Gurobi is a commercial solver behind a licence, and there is
// none here. Opening an environment throws GRBException with error 10009 (no licence), as an
// unlicensed installation does; the solver plug-ins already catch it (their licence check answers
// false, Solve reports the error code). Nothing here ever answers as licensed. Only the members the
// callers use; without an environment the model members are never reached.
namespace Gurobi
{
    public class GRBException : Exception
    {
        public GRBException(string message, int errorCode) : base(message) { ErrorCode = errorCode; }

        public int ErrorCode { get; }

        internal static GRBException NoLicense() => new GRBException("No Gurobi license found.", GRB.Error.NO_LICENSE);
    }

    public class GRBEnv : IDisposable
    {
        public GRBEnv() => throw GRBException.NoLicense();

        public void Set(GRB.DoubleParam param, double value) => throw GRBException.NoLicense();

        public void Dispose() { }
    }

    public class GRBModel : IDisposable
    {
        public GRBModel(GRBEnv env, string filename) => throw GRBException.NoLicense();

        public int IsMIP => throw GRBException.NoLicense();

        public GRBEnv GetEnv() => throw GRBException.NoLicense();
        public void Set(GRB.DoubleParam param, double value) => throw GRBException.NoLicense();
        public void SetCallback(GRBCallback callback) => throw GRBException.NoLicense();
        public void Optimize() => throw GRBException.NoLicense();
        public void ComputeIIS() => throw GRBException.NoLicense();
        public int Get(GRB.IntAttr attr) => throw GRBException.NoLicense();
        public double Get(GRB.DoubleAttr attr) => throw GRBException.NoLicense();
        public double[] Get(GRB.DoubleAttr attr, GRBVar[] vars) => throw GRBException.NoLicense();
        public string[] Get(GRB.StringAttr attr, GRBVar[] vars) => throw GRBException.NoLicense();
        public GRBVar[] GetVars() => throw GRBException.NoLicense();
        public GRBConstr[] GetConstrs() => throw GRBException.NoLicense();

        public void Dispose() { }
    }

    public class GRBVar
    {
        public int Get(GRB.IntAttr attr) => throw GRBException.NoLicense();
    }

    public class GRBConstr
    {
        public int IISConstr => throw GRBException.NoLicense();
        public string ConstrName => throw GRBException.NoLicense();
        public int Get(GRB.IntAttr attr) => throw GRBException.NoLicense();
    }

    public abstract class GRBCallback
    {
        protected abstract void Callback();

        protected void Abort() { }
    }

    public static class GRB
    {
        /// <summary>Longest string the C API returns, terminator included.</summary>
        public const int MAX_STRLEN = 512;

        public enum DoubleParam { TimeLimit, MIPGap, MIPGapAbs, OptimalityTol }
        public enum IntAttr { NumConstrs, NumVars, NumIntVars, NumBinVars, Status, SolCount, IISConstr, IISLB, IISUB }
        public enum DoubleAttr { ObjVal, MIPGap, X }
        public enum StringAttr { VarName }

        public static class Error
        {
            public const int NO_LICENSE = 10009;
        }

        public static class Status
        {
            public const int LOADED = 1;
            public const int OPTIMAL = 2;
            public const int INFEASIBLE = 3;
            public const int INF_OR_UNBD = 4;
            public const int UNBOUNDED = 5;
            public const int CUTOFF = 6;
            public const int ITERATION_LIMIT = 7;
            public const int NODE_LIMIT = 8;
            public const int TIME_LIMIT = 9;
            public const int SOLUTION_LIMIT = 10;
            public const int INTERRUPTED = 11;
            public const int NUMERIC = 12;
            public const int SUBOPTIMAL = 13;
        }
    }
}
