/*
 * Diagnoses an infeasible CPLEX model and writes the findings to the "Optimization" output pane.
 * It gathers the model's ranges, a lower and an upper bound constraint for each non-Bool variable,
 * and the model's SOS sets into one array, then runs the conflict refiner over it. Each proven or
 * possible conflict member is printed and tallied by group. FeasOpt is then run on the ranges
 * alone, and the suggested changes, the relaxed objective and the status are printed.
 */
using System;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using ILOG.Concert;
using ILOG.CPLEX;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    internal class CplexInfeasibilityAnalysis
    {
        private Cplex _cplex;

        public CplexInfeasibilityAnalysis(Cplex cplex)
        {
            _cplex = cplex;
        }

        public void InfeasibilityAnalysis(SolverResult result, INumVar[] var, IRange[] rng, ILPMatrix matrix)
        {
            OutputWindowPane pane = OutputWindow.Instance.GetPane("Optimization");
            pane.OutputString("Infeasible");
            pane.OutputString("Solution status = " + _cplex.GetStatus());
            pane.OutputString("Model Infeasible, Calling CONFLICT REFINER");

            // Each non-Bool variable later gets two bound constraints. For example, 3 ranges, 2
            // continuous variables and 1 SOS give an array of 3 + 4 + 1 = 8.
            int heurekaVariableConstraintCount = 0;
            for (int m = 0; m < var.Length; m++)
            {
                if (matrix.GetNumVar(m).Type != NumVarType.Bool) heurekaVariableConstraintCount++;
            }
            int sosCount = _cplex.GetNSOSs();
            pane.OutputString("Number of SOSs=" + sosCount);
            // The layout is ranges first, then the bound pairs, then the SOS sets. The counting
            // after refinement relies on these index boundaries.
            IConstraint[] ranges = new IConstraint[rng.Length + heurekaVariableConstraintCount * 2 + sosCount];
            for (int i = 0; i < rng.Length; i++)
            {
                ranges[i] = rng[i];
            }
            // k advances only for non-Bool variables, so the bound pairs stay packed without gaps
            // left by Bool variables.
            int k = 0;
            for (int i = 0; i < var.Length; i++)
            {
                if (matrix.GetNumVar(i).Type != NumVarType.Bool)
                {
                    // AddLe and AddGe add these bound constraints to the model itself. The _LB and
                    // _UB names let the conflict output show which bound is involved.
                    ranges[rng.Length + 2 * k] = _cplex.AddLe(matrix.GetNumVar(i).LB, matrix.GetNumVar(i));
                    ranges[rng.Length + 2 * k].Name = matrix.GetNumVar(i).ToString() + "_LB";
                    ranges[rng.Length + 2 * k + 1] = _cplex.AddGe(matrix.GetNumVar(i).UB, matrix.GetNumVar(i));
                    ranges[rng.Length + 2 * k + 1].Name = matrix.GetNumVar(i).ToString() + "_UB";
                    k++;
                }
            }
            if (sosCount > 0)
            {
                int sc = 0;
                // SOS1 sets take the first SOS slots. SOS2 sets follow, offset by sc.
                foreach(ISOS1 SOS in _cplex.GetSOS1Enumerator())
                {
                    pane.OutputString(SOS.ToString());
                    ranges[rng.Length + heurekaVariableConstraintCount * 2 + sc] = SOS;
                    sc++;
                }
                int sc2=0;
                foreach (ISOS2 SOS2 in _cplex.GetSOS2Enumerator())
                {
                    pane.OutputString(SOS2.ToString());
                    ranges[rng.Length + heurekaVariableConstraintCount * 2 + sc + sc2] = SOS2;
                    sc2++;
                }
            }

            // Every candidate gets the same preference of 1, so the refiner favours no group.
            double[] pref = new double[ranges.Length];
            for (int i = 0; i < ranges.Length; i++)
            {
                pref[i] = 1;
            }
            if (_cplex.RefineConflict(ranges, pref))
            {
                pane.OutputString("Conflict Refinement process finished: Printing Conflicts");
                // The statuses line up with the ranges array by index. The index alone decides the
                // tally: below rng.Length goes to ub, the next 2*heurekaVariableConstraintCount
                // slots go to lb, and the rest go to sos.
                Cplex.ConflictStatus[] conflict = _cplex.GetConflict(ranges);
                int ub = 0, lb = 0, sos = 0;
                for (int i = 0; i < ranges.Length; i++)
                {
                    if (conflict[i] == Cplex.ConflictStatus.Member)
                    {
                        pane.OutputString(" Proved : " + ranges[i].ToString());
                        if (i < rng.Length) ub++;
                        else if (i < rng.Length + 2 * heurekaVariableConstraintCount) lb++;
                        else sos++;
                    }
                    else if (conflict[i] == Cplex.ConflictStatus.PossibleMember)
                    {
                        pane.OutputString(" Possible : " + ranges[i].ToString());
                        if (i < rng.Length) ub++;
                        else if (i < rng.Length + 2 * heurekaVariableConstraintCount ) lb++;
                        else sos++;
                    }
                }
                pane.OutputString("Conflict Summary:");
                pane.OutputString(" Constraint conflicts = " + ub);
                pane.OutputString(" Variable Bound conflicts = " + lb);
                pane.OutputString(" SOS conflicts = " + sos);
            }
            else
            {
                pane.OutputString("Conflict could not be refined");
            }
            pane.OutputString("Calling Cplex.FeasOpt");
            // FeasOpt may relax only the original ranges, with a unit preference on each side. The
            // bound constraints and SOS sets are left out.
            double[] lift = new double[rng.Length];
            double[] relax = new double[rng.Length];
            for (int i = 0; i < rng.Length; i++)
            {
                lift[i] = 1;
                relax[i] = 1;
            }
            if (_cplex.FeasOpt(rng, lift, relax))
            {
                pane.OutputString("Finished Cplex.FeasOpt");
                double[] slack = _cplex.GetInfeasibilities(rng);
                pane.OutputString("Suggested Bound changes:");
                for (int i = 0; i < slack.Length; i++)
                {
                    // Only ranges that FeasOpt actually had to move are listed.
                    if (slack[i] != 0)
                        pane.OutputString(" " + rng[i] + " : Change=" + slack[i]);
                }
                pane.OutputString("Relaxed Model's obj value=" + _cplex.GetObjValue());
                pane.OutputString("Relaxed Model's solution status:" + _cplex.GetCplexStatus());
            }
            else
            {
                pane.OutputString("FeasOpt failed- Could not repair infeasibilities");
            }
        }
    }
}
