// CPLEX .NET API (ILOG.Concert, ILOG.CPLEX), a plain stand-in: CPLEX is a commercial solver behind
// a licence, and there is none here. The CPLEX plug-in loads a CPLEX installation's own
// ILOG.CPLEX.dll by reflection (and finds none, so its licence check answers false); only the
// infeasibility analysis is compiled against these types, and nothing creates a Cplex here: its
// constructor refuses as an unlicensed installation does. Only the members the callers use.
namespace ILOG.Concert
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public enum NumVarType { Int, Float, Bool }

    public interface IConstraint
    {
        string Name { get; set; }
    }

    public interface IRange : IConstraint
    {
    }

    public interface ISOS1 : IConstraint
    {
    }

    public interface ISOS2 : IConstraint
    {
    }

    public interface INumExpr
    {
    }

    public interface INumVar : INumExpr
    {
        NumVarType Type { get; }
        double LB { get; }
        double UB { get; }
    }

    public interface ILPMatrix
    {
        INumVar GetNumVar(int index);
    }
}

namespace ILOG.CPLEX
{
    using System.Collections;
    using ILOG.Concert;

    public class Cplex
    {
        public enum ConflictStatus { Excluded, PossibleMember, PossibleLB, PossibleUB, Member, LB, UB }

        public Cplex() => throw new ILOG.Concert.Exception("CPLEX is not available: no license found.");

        public object GetStatus() => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public object GetCplexStatus() => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public int GetNSOSs() => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public IRange AddLe(double value, INumExpr expr) => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public IRange AddGe(double value, INumExpr expr) => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public IEnumerable GetSOS1Enumerator() => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public IEnumerable GetSOS2Enumerator() => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public bool RefineConflict(IConstraint[] constraints, double[] preferences) => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public ConflictStatus[] GetConflict(IConstraint[] constraints) => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public bool FeasOpt(IRange[] ranges, double[] lowerPreferences, double[] upperPreferences) => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public double[] GetInfeasibilities(IRange[] ranges) => throw new ILOG.Concert.Exception("CPLEX is not available.");
        public double GetObjValue() => throw new ILOG.Concert.Exception("CPLEX is not available.");
    }
}
