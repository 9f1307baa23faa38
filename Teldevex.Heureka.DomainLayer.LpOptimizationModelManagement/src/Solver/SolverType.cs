/*
 * Solver backend choices. Mosek71 is 4, so Gurobi56 through Gurobi60 are 5 to 7.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    public enum SolverType { LpSolve, Cplex, ScipSoplex, Mosek71 = 4, Gurobi56, Xpress79, Gurobi60 }
}
