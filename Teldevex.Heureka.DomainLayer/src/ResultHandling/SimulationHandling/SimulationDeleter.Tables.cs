/*
 * The per-table delete of SimulationDeleter's _tableDeleteActions: every row of one result table
 * that belongs to the simulation, by its SimulationGuid column, in one DELETE statement.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling
{
    public partial class SimulationDeleter
    {
        private static void deleteSimulationFromTable<T>(ResultDbContext context, Guid simulationGuid) where T : class
        {
            context.Set<T>().Where(row => EF.Property<Guid>(row, "SimulationGuid") == simulationGuid).ExecuteDelete();
        }
    }
}
