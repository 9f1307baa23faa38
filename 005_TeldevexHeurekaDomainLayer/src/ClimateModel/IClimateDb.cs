using System;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.ClimateModel.DB;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    /// <summary>
    /// Read and delete access to climate scenarios, their cells and per-cell biomass effects.
    /// </summary>
    public interface IClimateDb
    {
        ScenarioDataSet.ScenarioDataTable GetScenarioDataTable();
        /// <summary>
        /// Cells belong to a scenario and are looked up by that scenario's Guid.
        /// </summary>
        ScenarioDataSet.ScenarioCellDataTable GetScenarioCellDataTable(Guid scenarioGuid);
        /// <summary>
        /// Takes a scenario cell Guid, not a scenario Guid.
        /// </summary>
        ScenarioDataSet.ScenarioBiomassEffectDataTable GetBiomassEffectDataTable(Guid scenarioCellGuid);
        /// <summary>
        /// The bool reports whether the removal succeeded.
        /// </summary>
        bool RemoveScenario(Guid scenarioGuid);
    }
}
