/*
 * Looks up a child layer of a stand object by querying the context's StandObjects. It matches rows
 * whose parent key equals the given stand's key and whose Layer equals a fixed value.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using System.Linq;


namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase
{
    public static class StandObjectEntityExtensions
    {
        public static StandObjectEntity GetStandObjectOverstoreyLayer(this StandObjectEntity parentStandObject, Teldevex.Heureka.BaseLayer.Database.ForestDb.ForestDbContext context)
        {
            // Runs against the context at once and returns null when no child has that layer.
            return context.StandObjects.FirstOrDefault(so => so.ParentStandObjectGuid == parentStandObject.StandObjectGuid && so.Layer == 2);
        }

        public static StandObjectEntity GetStandObjectRetentionLayer(this StandObjectEntity parentStandObject, Teldevex.Heureka.BaseLayer.Database.ForestDb.ForestDbContext context)
        {
            return context.StandObjects.FirstOrDefault(so => so.ParentStandObjectGuid == parentStandObject.StandObjectGuid && so.Layer == 6);
        }
    }
}
