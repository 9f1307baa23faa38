/*
 * Reads stored climate scenarios at three levels, each keyed by a Guid from the level above:
 * scenarios, then a scenario's cells, then a cell's biomass effects. It can also remove a
 * scenario.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    public interface IClimateDb
    {
        IList<ScenarioEntity> GetScenarioDataTable();
        IList<ScenarioCellEntity> GetScenarioCellDataTable(Guid scenarioGuid);
        ScenarioBiomassEffectEntity[] GetBiomassEffectDataTable(Guid scenarioCellGuid);
        bool RemoveScenario(Guid scenarioGuid);
    }
}
