/*
 * Turns a SolverResult into one Optimization record per simulation of the model and into a sorted
 * text listing of all values, and also builds a text block of run metadata.
 * CreateOptimizationResultData first adjusts values in result.Variables in place: it snaps
 * decision-variable values near 0 or 1, and when the active analysis area asks for it, it rounds
 * each activity group to a single 1 and keeps the original values aside. It then splits each
 * result key into a model variable name and set indices, groups consecutive keys of one variable
 * into SolverResultVariable rows, and adds OptimizationRow entries for positive two-set decision
 * variables. The decision variable is the model variable whose SpecialName is
 * HeurekaDecisionVariable. The rounding helpers have to run before the values are read because
 * they overwrite them.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
	using Teldevex.Heureka.BaseLayer;
	using Teldevex.Heureka.BaseLayer.Services;
	using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
	using Teldevex.Heureka.BaseLayer.Projects;
	using Teldevex.Heureka.DomainLayer.Forest;
	using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
	using Teldevex.Heureka.DomainLayer.ResultHandling;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Holds no state; the methods work on their arguments, the active project and ModelManager
	/// configuration.
	/// </summary>
	static class ProcessOptimizationResults
    {

        public static IList<Optimization> CreateOptimizationResultData(Model model, SolverResult result, out string resultDetails)
        {
            // A null result stops processing before any simulation is touched.
            if (result == null)
            {
                throw new HeurekaOptimizationModelError("Could not find result in model " + model);
            }
            StringBuilder resultDetailSb = new StringBuilder();
            List<string> resultDetailsList = new List<string>();

            string firstRow = null;
            List<Optimization> optimizations = new List<Optimization>();
            // Filled by the first simulation that asks for integer rounding and then shared by the
            // later ones.
            Dictionary<string, double> roundedResults = null;
            
            foreach(var simulation in model.Simulations)
            {
                var prevOptimizations = simulation.GetOptimizations();
                // Numbering continues after the highest existing optimization of the simulation:
                // existing numbers 1 and 3 give 4, and none gives 1.
                int opttNo = (prevOptimizations.Any() ? prevOptimizations.Max(x => x.OptimizationNo) : 0) + 1;
                string name = "Optimization " + opttNo.ToString();

                Optimization optimization = new Optimization(simulation, opttNo, name, model.Name, model.FileName, DateTime.Now, model);
                
                
                // True until the first result entry of this simulation has been checked as the
                // possible objective.
                bool firstRowSaved = true;
                // This object will store info about the current variable being processed.
                SolverResultVariable resultVariableInfo = null;
                // string that will be used to detect changes in variables
                string currentVarString = null;

                // For now, let's round results here if the variables are decision variables
                RoundResultsThatAreCloseToOneOrZero(model, result);

                // For now we store rounded results in a separate dictionary (not the best way to do this)
                AnalysisArea aa = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
                bool roundToInteger = aa != null && aa.OptimizationRoundToInteger;
                // RoundResultToInteger overwrites fractional values with 0 or 1, so a second call
                // would find nothing left to record; the null check keeps the originals from the
                // first call. The near-0/1 rounding above can run once per simulation because the
                // values it has set do not change again.
                if (roundToInteger && roundedResults == null)
                {
                    roundedResults = RoundResultToInteger(model, result);
                }
                foreach (var key in result.Variables.Keys)
                {
                    var value = result.Variables[key];
                    // Example: the key x$a12@3 and the key x[a12,3] both give x, a12, 3; empty
                    // pieces between adjacent separators are dropped.
                    var varNames = key.Split('$', '@', '#', '[', ']', ',').Where(x => !String.IsNullOrEmpty(x)).ToArray();
                    
                    string modelVariableName = varNames[0];

                    var variable = model.GetVariable(modelVariableName);
                    // first pair is objective function value
                    if (firstRowSaved)
                    {
                        firstRowSaved = false;
                        // The first entry counts as the objective when its name is not a model
                        // variable or is the objective variable; any other first entry is
                        // processed as an ordinary variable.
                        if (variable == null || variable == model.GetObjectiveVariable())
                        {
                            // Formatted in en-US with three decimals, so a value of 1234.5 for an
                            // objective variable named obj gives obj : = 1234.500.
                            firstRow = model.GetObjectiveVariable().Name + (" : = " + value.ToString("0.000", new CultureInfo("en-US")));
                            continue;
                        }
                    }

                    // Entries whose name is not a model variable produce no row and no listing
                    // line.
                    if (variable != null)
                    {
                        resultDetailSb.Append(variable.Name);

                        // Rows are grouped only while entries of one variable arrive one after
                        // another; if they are interleaved, the same name gets more than one
                        // SolverResultVariable.
                        if (variable.Name != currentVarString)
                        {
                            // this is a new variable
                            if (currentVarString != null)
                            {
                                // this is not the first variable, add to list
                                optimization.ResultVariables.Add(resultVariableInfo);
                            }
                            // create new
                            resultVariableInfo = new SolverResultVariable(variable.Name);
                            currentVarString = variable.Name;
                        }

                        resultDetailSb.Append(" : ");
                        var varSets = variable.GetSets();
                        resultVariableInfo.Sets = varSets;

                        // store row data in here, will be assigned to SolverVariableRow later
                        List<string> rowData = new List<string>();
                        if (varSets.Count > 0)
                        {
                            resultDetailSb.Append("[");
                        }

                        bool firstVar = true;
                        // Each set of the variable takes the next key piece in order, so the key
                        // needs at least one index per set.
                        int ind = 1; // index 0 holds the variable name
                        foreach (var set in varSets)
                        {
                            string currInd = varNames[ind++];
                            // Falls back to the raw index when the set has no friendly name for
                            // it.
                            string currVal = set.GetFriendlyDataName(currInd) ?? currInd;
                            if (firstVar)
                            {
                                resultDetailSb.Append(currVal);
                                firstVar = false;
                            }
                            else
                            {
                                resultDetailSb.Append(",");
                                resultDetailSb.Append(currVal);
                            }

                            rowData.Add(currVal);
                        }
                        if (varSets.Count > 0)
                        {
                            resultDetailSb.Append("]");
                        }
                        resultDetailSb.Append(" = ");
                        // Uses the current culture, unlike the objective row.
                        resultDetailSb.Append(value.ToString());

                        // When integer rounding changed this value, the value before rounding
                        // follows it, e.g. x : [a,b] = 1 (0.62).
                        if (roundToInteger && roundedResults != null && roundedResults.ContainsKey(key))
                        {
                            resultDetailSb.Append(" (").Append(roundedResults[key]).Append(")");
                        }

                        // this value should be last in this list
                        rowData.Add(value.ToString());

                        resultVariableInfo.ValueRows.Add(rowData);
                        
                        // Store results in db for easier access later on
                        if (variable.SpecialName == "HeurekaDecisionVariable" && variable.Sets.Count == 2 && value > 0)
                        {
                            // The key must split into exactly the name and two indices.
                            if (varNames.Length != 3)
                            {
                                throw new HeurekaOptimizationModelError("Unexpected number of variables in solution, cannot export solution to result database");
                            }

                            var sets = variable.GetSets().Where(x => x is DatabaseSet).Cast<DatabaseSet>().ToList();
                            // If the second database set is named Alternatives, the alternative id
                            // is the second index and the activity the first; otherwise the two
                            // swap. Example: with Alternatives second, siteIndex is 2 and
                            // activityIndex 1, so the Guid comes from the first set's normal data
                            // name for varNames[1].
                            int siteIndex = sets[1].SpecialName.Equals("Alternatives") ? 2 : 1;
                            int activityIndex = siteIndex == 1 ? 2 : 1;

                            try
                            {
                                Guid activityGuid = new Guid(sets[activityIndex - 1].GetNormalDataName(varNames[activityIndex]));
                                int alternativeId = int.Parse(varNames[siteIndex]);
                                var optimizationRow = new OptimizationRow(optimization, activityGuid, alternativeId, value);
                                optimization.AddOptimizationResult(optimizationRow);
                            }
                            catch (Exception e)
                            {
                                // Any parse or Guid failure is rethrown with the original as inner
                                // exception and HeurekaErrorCode -1 in Data.
                                var he = new HeurekaOptimizationModelError("Could not create result!", e);
                                he.Data.Add("HeurekaErrorCode", -1);
                                throw he;
                            }
                        }

                        // One line per entry; the builder is cleared so the next entry starts
                        // empty.
                        resultDetailsList.Add(resultDetailSb.ToString());
                        resultDetailSb.Clear();
                    }
                }

                // The last group is never closed by a name change inside the loop, so it is added
                // here.
                if(resultVariableInfo != null)
                    optimization.ResultVariables.Add(resultVariableInfo);
                optimizations.Add(optimization);
            }
            // Lines from all simulations share one list, sorted with the default string comparer;
            // the objective row is appended after sorting, so it ends up last.
            resultDetailsList.Sort();

            if(firstRow != null)
                resultDetailsList.Add(firstRow);
            
            resultDetailSb.Clear();
            // Joined with line breaks between lines and none after the last one.
            for (int i = 0; i < resultDetailsList.Count; i++)
            {
                resultDetailSb.Append(resultDetailsList[i]);
                if (i < resultDetailsList.Count - 1)
                {
                    resultDetailSb.AppendLine();
                }

            }
            resultDetails = resultDetailSb.ToString();
            return optimizations;
        }

        /// <summary>
        /// Create a string with meta data about the optimization problem.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string CreateOptimizationMetaData(Model model, SolverResult result)
        {
            var sb = new StringBuilder();
            getProblemMetaData(result, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Gap and time-limit values come from the active project's analysis area, not from the
        /// result, so they show the settings as they are when this runs.
        /// </summary>
        private static void getProblemMetaData(SolverResult result, StringBuilder sb)
        {
            var config = ModelManager.Configuration;
            sb.Append("Solver used: ").AppendLine(result.Solver);
            if (!result.Feasible)
            {
                sb.AppendLine("No feasible solutions found!");
            }
            sb.Append("Solving status: ");
            sb.Append(result.Status);
            sb.AppendLine();

            AnalysisArea aa = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();

            double absolutGap = aa.OptimizationAbsoluteMipGap;
            double relativeGap = aa.OptimizationRelativeMipGap;
            bool relative = aa.OptimizationMipIsRelative;
            sb.Append("Relative MIP gap setting: ").AppendLine(relativeGap.ToString());
            sb.Append("Absolute MIP gap setting: ").AppendLine(absolutGap.ToString());
            sb.Append("Number of variables: ").AppendLine(result.NumberOfVariables.ToString());
            sb.Append("Number of binary variables: ").AppendLine(result.NumberOfBinaryVariables.ToString());
            sb.Append("Number of integer variables: ").AppendLine(result.NumberOfIntegerVariables.ToString());
            sb.Append("Number of constraints: ").AppendLine(result.NumberOfConstraints.ToString());
            sb.Append("Time to read model into memory: ").AppendLine(result.ReadModelTime.ToString());
            sb.Append("Time to solve model: ").AppendLine(result.SolvingTime.ToString());
            sb.Append("Solve time limit: ").Append(aa.OptimizationTimeLimit.ToString()).AppendLine(" s");
            // The relative MIP gap is listed only when the result carries one.
            if (result.RelMipGap.HasValue)
            {
                sb.Append("Relative mip gap: ").AppendLine(result.RelMipGap.ToString());
            }
        }

        // rounds decision variables so that only one variable is 1 in each (activity,elsp)
        // returns the original VALUES only for those values that we rounded
        public static Dictionary<string, double> RoundResultToInteger(Model model, SolverResult result)
        {
            // indActivity is the key position that holds the activity: 1 when the second database
            // set is Alternatives, 2 otherwise. Only the first decision variable found is used.
            int indActivity = 0;
            string decisionVariableName = null;
            foreach (Variable var in model.Variables)
            {
                if(var.SpecialName == "HeurekaDecisionVariable")
                {
                    var sets = var.GetSets().Where(x => x is DatabaseSet).Cast<DatabaseSet>().ToList();

                    decisionVariableName = var.Name;
                    indActivity = sets[1].SpecialName.Equals("Alternatives") ? 1 : 2;
                    break;
                }
            }
            // Without a decision variable nothing is rounded and null is returned.
            if(decisionVariableName == null)
            {
                return null;
            }

            Dictionary<string, List<string>> varGroups = new Dictionary<string, List<string>>();

            foreach (string key in result.Variables.Keys)
            {
                // Splits only on $, @ and #, so keys written with brackets never reach three
                // pieces and are skipped.
                string[] varNames = key.Split('$', '@', '#');
                // Values already within 0.000001 of 0 or 1 are left out of the groups.
                if (varNames[0] != decisionVariableName || varNames.Length != 3 || (Math.Abs(result.Variables[key] - 0)) < 0.000001 || (Math.Abs(result.Variables[key] - 1)) < 0.000001)
                {
                    continue;
                }

                // Keys with the same activity piece form one group; with indActivity 1, x$A$1 and
                // x$A$2 both join group A.
                string curr = varNames[indActivity];
                if (!varGroups.ContainsKey(curr))
                {
                    varGroups[curr] = new List<string>();
                }
                varGroups[curr].Add(key);
            }
            Dictionary<string, double> res = new Dictionary<string, double>();

            foreach (List<string> key in varGroups.Values)
            {
                // Starts at 0 with a strict comparison, so the first of equal maxima wins, and a
                // group with no positive value keeps maxKey empty and is set to all 0.
                var max = 0.0;
                var maxKey = "";

                foreach(var curr in key)
                {
                    if (max < result.Variables[curr])
                    {
                        max = result.Variables[curr];
                        maxKey = curr;
                    }
                }
                
                // Example: 0.6 and 0.4 in one group become 1 and 0, and res records 0.6 and 0.4
                // under their keys.
                foreach(var curr in key)
                {
                    res[curr] = result.Variables[curr];

                    if (curr == maxKey)
                    {
                        result.Variables[curr] = 1;
                    }
                    else
                    {
                        result.Variables[curr] = 0;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Sets decision-variable values to exactly 0 or 1 in place when they lie within 0.000001
        /// of them, and leaves all other values as they are.
        /// </summary>
        public static void RoundResultsThatAreCloseToOneOrZero(Model model, SolverResult result)
        {
            // For now, let's round results here if the variables are decision variables
            string decisionVariable = null;
            foreach (Variable var in model.Variables)
            {
                if (var.SpecialName == "HeurekaDecisionVariable")
                {
                    var sets = var.GetSets().Where(x => x is DatabaseSet).Cast<DatabaseSet>().ToList();
                    decisionVariable = var.Name;
                    break;
                }
            }
            if (decisionVariable == null) return;

            // Keys are collected into a list first, so values can be assigned without enumerating
            // Keys at the same time. Only keys that split on $, @ and # into the name plus two
            // pieces are taken.
            var varsToRound = result.Variables.Keys
                .Select(currKey => new { currKey = currKey, varNames = currKey.Split('$', '@', '#') })
                .Where(c =>
                {return c.varNames[0] == decisionVariable && c.varNames.Length == 3;})
                .Select(c => c.currKey)
                .ToList();

            // Examples: -0.0000003 becomes 0; 0.9999995 and 1.0000005 become 1; 1.000001 and 0.5
            // stay unchanged.
            foreach (var currKey in varsToRound)
            {
                // rounding for double precison that Mosek uses when outputting results, might not be the same for other solvers
                if (result.Variables[currKey] <= 0.000001)
                {
                    result.Variables[currKey] = 0;
                }
                else if (result.Variables[currKey] >= 0.999999 && result.Variables[currKey] < 1.000001)
                {
                    result.Variables[currKey] = 1;
                }
                
            }
        }

        
    }
}
