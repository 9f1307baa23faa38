/*
 * Captures one solver run of an LP model as a result record tied to the simulation it was run
 * against. The constructor reads the solved model once into read-only properties: its size,
 * problem type, status, solving time, objective value and NPV. It also takes the MIP gap settings
 * from the active project's analysis area. Solution rows are appended afterwards and exposed both
 * as result rows and as treatment-unit alternatives. Simulation-related values, such as the target
 * database and result types, are read from the stored simulation on each access rather than
 * copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{   
    public class Optimization : IOptimization, IResultHeader{
        /// <summary>
        /// Shared by GetOptimizationResults and GetAlternatives; rows arrive one by one after
        /// construction, so both see whatever has been added so far.
        /// </summary>
        private readonly List<IOptimizationResult> _optimizationRows = new List<IOptimizationResult>();

        public Optimization(Simulation simulation, int optimizationNo, string description, string modelName, string modelFileName, DateTime date, Model model){
            ResultVariables = new List<SolverResultVariable>();

            if (simulation == null) {
                throw new ArgumentNullException("simulation");
            }
            Simulation = simulation;
            Guid = Guid.NewGuid();
            OptimizationNo = optimizationNo;
            Description = description;
            ModelName = modelName;
            ModelFileName = modelFileName;
            OptimizationDate = date;
            // The other version prefixed the type of Simulation and Elasticity runs ("Elasticity Run A");
            // this version's SimulationType has neither, so every description stays as given.
            // Must run after Simulation is set; it reads solver results from the model passed in,
            // not from the simulation.
            writeOptimizationMetaData(model);
        }

        public DateTime OptimizationDate { get; private set; }

        public DateTime CreateDate { get { return OptimizationDate; } }

        public string ModelFileName { get; private set;}

        public string ModelName { get; private set; }

        public int? ProblemType { get; private set;}

        public int? NumberOfConstraints { get; private set; }

        public int? NumberOfVariables { get; private set; }

        public string OptimizationStatus { get; private set; }

        public double? MipGap { get; private set; }

        public bool? MipGapRelative { get; private set; }

        public int? SolutionTime { get; private set; }

        public double? ObjFuncValue { get; private set; }

        public double? NPV { get; private set; }

        public List<SolverResultVariable> ResultVariables { get; set; }

        public void AddOptimizationResult(OptimizationRow optimizationRow){
            _optimizationRows.Add(optimizationRow);
        }

        public int OptimizationNo { get; private set; }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so rows added later through
        /// AddOptimizationResult also show up in a list already handed out.
        /// </summary>
        public IList<IOptimizationResult> GetOptimizationResults() {
            return _optimizationRows;
        }

        public ICollection<TreatmentUnitAlternative> GetAlternatives(){
            // Builds a fresh list on every call, with one alternative per row carrying its
            // treatment unit, alternative number and proportion.
            return _optimizationRows.Select(row => new TreatmentUnitAlternative(row.TreatmentUnitGUID, row.AlternativeNo, row.Proportion)).ToList();
        }
            
        public string ResultTypesString
        {
            get
            {
                if (Simulation==null)
                    return string.Empty;

                return Simulation.ResultTypesString;
            }
        }

        public Simulation Simulation { get; }

        public SimulationType SimulationType { get { return Simulation.SimulationType; } }

        public int SimulationNo{ get{ return Simulation.SimulationNo;} }

        public Guid ProjectGuid{ get{ return Simulation.ProjectGuid;}}

        public MonteCarloType MonteCarloType { get { return Simulation.MonteCarloType; } }

        public int MonteCarloIndex { get { return Simulation.MonteCarloIndex; } }

        public Guid Guid { get; private set; }

        public string Description { get; set; }
        public string SimulationDescription{ get{ return Simulation.Description;}}

        public DBInfo TargetDatabase { get { return Simulation.TargetDatabase; } }

        public bool NativeToProject { get; set; }

        public ResultReader GetResultReader(){
            return new OptimizationReader(this, Simulation);
        }

        public event ResultChangedEventHandler ResultChanged;

        public string DisplayName{
            // Falls back to the word Optimization when Description is empty; for a Monte Carlo
            // child the simulation number is integer-divided by 10000, so SimulationNo 30002 shows
            // as (3), while other types show it unchanged.
            get{ return (Description.Length > 0 ? Description : "Optimization") + 
                        " (" + (SimulationNo/(MonteCarloType == MonteCarloType.MonteCarloChild ? 10000 : 1)).ToString() + ") " + 
                        OptimizationDate.ToShortDateString() + " " + OptimizationDate.ToShortTimeString(); } 
        }

        private void writeOptimizationMetaData(Model model){
            ProblemType = (int)getProblemType(model);
            NumberOfConstraints = model.Constraints.Count;
            NumberOfVariables = model.Variables.Count;
            AnalysisArea aa = getActiveProjectAA();
            if (aa != null) {
                MipGapRelative = aa.OptimizationMipIsRelative;
                // The relative flag chooses which gap is stored; with no active analysis area,
                // MipGap and MipGapRelative both stay null.
                MipGap = MipGapRelative.Value ? aa.OptimizationRelativeMipGap : aa.OptimizationAbsoluteMipGap;
            }
            if (model.LastResult != null){
                OptimizationStatus = model.LastResult.Status;
                // Convert.ToInt32 rounds to the nearest whole second, with halves going to the
                // even number, so 12.6 s is stored as 13 and 2.5 s as 2.
                SolutionTime = Convert.ToInt32(model.LastResult.SolvingTime.TotalSeconds);

                foreach (Variable objv in model.Variables) {
                    // Result keys are looked up by the lower-cased name, so the result dictionary
                    // must hold lower-case variable names for a match.
                    string varName = objv.Name.ToLower();
                    double value;
                    if (objv.Objective) {
                        if (model.LastResult.Variables.TryGetValue(varName, out value)) {
                            ObjFuncValue = value;
                        }
                        // When the objective variable's own name has no result, a fixed fallback
                        // key is tried; a later objective variable whose name is found overwrites
                        // an earlier value.
                        if (!ObjFuncValue.HasValue && model.LastResult.Variables.TryGetValue("gurobiobj", out value)) {
                            ObjFuncValue = value;
                        }
                    }

                    // Any variable whose name contains npv qualifies, so with several such
                    // variables the last one in model order that has a result wins.
                    if (varName.Contains("npv") && model.LastResult.Variables.TryGetValue(varName, out value)) {
                        NPV = value;
                    }
                }
            }
        }

        private ProblemType getProblemType(Model model){
            // A single included binary or integer variable makes the problem MIP; excluded
            // variables are ignored, so a model whose only integer variables are excluded counts
            // as LP.
            if (model.Variables.Any(v => v.Include && (v.RangeType == Range.Binary || v.RangeType == Range.Integer)))
                return ResultHandling.ProblemType.MIP;

            return ResultHandling.ProblemType.LP;
        }
        private AnalysisArea getActiveProjectAA() {
            // Needs a registered project service with an active project; writeOptimizationMetaData
            // treats a null result by leaving the gap fields unset.
            return Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
        }

       

    }

}
