/*
 * Wraps a stored optimization run from the result database as both an optimization and a result
 * header. The constructor copies the simulation and optimization records into read-only
 * properties. Nullable text columns become empty strings and a missing date becomes
 * DateTime.MinValue, so callers never get null strings from those properties. The result database
 * is kept so GetAlternatives can later open its own context and read the chosen treatment
 * alternatives. GetResultReader hands this object and its simulation to an OptimizationReader.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling {
    class OptimizationDto : IOptimization, IResultHeader {
        /// <summary>
        /// Kept from construction only to reach the database connection info; no context stays open
        /// between calls.
        /// </summary>
        readonly ResultDb _resultDb;
        public DateTime OptimizationDate { get; private set; }
        public Simulation Simulation { get; set; }
        public int SimulationNo { get; }
        /// <summary>
        /// Browsable(false) hides this duplicate of OptimizationDate from property grids and
        /// similar designers.
        /// </summary>
        [Browsable(false)]
        public DateTime CreateDate => OptimizationDate;
        public Guid SimulationGuid { get; }
        readonly Guid _optimizationGuid;
        int IOptimization.OptimizationNo => _optimizationNo;
        readonly int _optimizationNo;

        public string ModelName { get; }
        public string ModelFileName { get; }
        public int? ProblemType { get; }
        public int? NumberOfConstraints { get; }
        public int? NumberOfVariables { get; }
        public string OptimizationStatus { get; }
        public double? MipGap { get; }
        public bool? MipGapRelative { get; }
        public int? SolutionTime { get; }
        public double? ObjFuncValue { get; }
        public double? NPV { get; }
        public string SimulationDescription { get; }
        public bool NativeToProject { get; set; }
        IList<IOptimizationResult> IOptimization.GetOptimizationResults() {
            throw new Exception("The method or operation is not implemented.");
        }

        public ICollection<TreatmentUnitAlternative> GetAlternatives() {
            // The context is disposed on return, so both ToList calls must run inside this method.
            // The anonymous projection fetches only three columns for rows whose optimization guid
            // matches this header's Guid, and the alternatives are then built in memory.
            using var rc = _resultDb.DbInfo.CreateResultContext();
            return (from or in rc.OptimizationResults where or.OptimizationGuid == ((IResultHeader)this).Guid
                    select new { tuGuid = or.TreatmentUnitGuid, altNo = or.AlternativeNo, prop = or.Proportion}).ToList()
                .Select(r => new TreatmentUnitAlternative(r.tuGuid, r.altNo, r.prop)).ToList();
        }

        /// <summary>
        /// Falls back to an empty string when no simulation is attached.
        /// </summary>
        public string ResultTypesString => Simulation?.ResultTypesString ?? string.Empty;
        public Guid ProjectGuid { get; private set; }

        DBInfo IResultHeader.TargetDatabase => _resultDb.DbInfo;
        SimulationType IResultHeader.SimulationType => Simulation.SimulationType;
        public MonteCarloType MonteCarloType { get; }
        public int MonteCarloIndex { get; }
        int IResultHeader.SimulationNo => SimulationNo;

        public OptimizationDto(ResultDb resultDb, Simulation simulation, SimulationEntity simulationEntity, OptimizationEntity optimizationEntity) {
            _resultDb = resultDb;
            Simulation = simulation;
            _optimizationGuid = optimizationEntity.OptimizationGuid;
            SimulationNo = simulationEntity.SimNo.GetValueOrDefault();
            SimulationDescription = simulationEntity.SimulationDescription ?? string.Empty;
            _optimizationNo = optimizationEntity.OptimizationNo;
            Description = optimizationEntity.Description ?? string.Empty;
            SimulationGuid = simulationEntity.SimulationGuid;
            ModelName = optimizationEntity.ModelName ?? string.Empty;
            ModelFileName = optimizationEntity.ModelFileName ?? string.Empty;
            OptimizationDate = optimizationEntity.Date ?? DateTime.MinValue;
            ProjectGuid = simulationEntity.ProjectGuid.GetValueOrDefault();
            // The stored Monte Carlo type goes through ToValidEnumOrDefault with RegularSimulation
            // as the fallback, and a missing index becomes 0.
            MonteCarloType = simulationEntity.MonteCarloType.ToValidEnumOrDefault(MonteCarloType.RegularSimulation);
            MonteCarloIndex = simulationEntity.MonteCarloIndex ?? 0;
            ProblemType = optimizationEntity.ProblemType;
            NumberOfConstraints = optimizationEntity.NoConstraints;
            NumberOfVariables = optimizationEntity.NoVariables;
            OptimizationStatus = optimizationEntity.OptimizationStatus ?? string.Empty;
            MipGap = optimizationEntity.MipGap.ToNullableDouble();
            MipGapRelative = optimizationEntity.MipGapRelative;
            SolutionTime = optimizationEntity.SolutionTime;
            ObjFuncValue = optimizationEntity.ObjFuncValue;
            NPV = optimizationEntity.NPV;
        }

        public string Description { get; set; }

        /// <summary>
        /// The header's Guid is the optimization's own guid, not SimulationGuid, and it is the key
        /// GetAlternatives filters on.
        /// </summary>
        Guid IResultHeader.Guid => _optimizationGuid;
        ResultReader IResultHeader.GetResultReader() {
            return new OptimizationReader(this, Simulation);
        }
        event ResultChangedEventHandler ResultChangedEvent;
        event ResultChangedEventHandler IResultHeader.ResultChanged { add => ResultChangedEvent += value; remove => ResultChangedEvent -= value; }

        public string DisplayName {
            get {
                // For Monte Carlo children the simulation number is integer-divided by 10000, so
                // SimulationNo 30007 with optimization 2 shows as "Desc (3 - 2)"; otherwise the
                // full number is used, giving "Desc (30007 - 2)".
                if (MonteCarloType == MonteCarloType.MonteCarloChild) {
                    return Description + " (" + (this.SimulationNo / 10000).ToString() + " - " + (this as IOptimization).OptimizationNo.ToString() + ")";
                }
                return Description + " (" + this.SimulationNo.ToString() + " - " + (this as IOptimization).OptimizationNo.ToString() + ")";
            }
        }
    }
}
