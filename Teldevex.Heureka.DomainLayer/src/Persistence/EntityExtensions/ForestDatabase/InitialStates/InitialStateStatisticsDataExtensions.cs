/*
 * Declares FillTable as an extension on InitialState_StatisticsData that takes a result attribute;
 * its body is empty, so calling it leaves the table unchanged.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates
{
    internal static class InitialStateStatisticsDataExtensions
    {
        public static void FillTable(this InitialState_StatisticsData table, TreatmentUnitResultAttribute resultAttribute)
        {
        }
    }
}
