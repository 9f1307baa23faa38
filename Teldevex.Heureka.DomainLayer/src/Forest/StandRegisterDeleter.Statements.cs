/*
 * The deletion steps of StandRegisterDeleter: the treatment units of the register's stand objects
 * lose their link, then the stand objects (with their layers), the column aliases and the register
 * itself are deleted. Each step first reports progress, which lets a listener cancel.
 */
using System.Linq;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public partial class StandRegisterDeleter
    {
        private bool executeStatements(ForestDbContext context)
        {
            if (!increaseProgress(Resources.StandRegisterDeleter_msg_ClearReferencesToTreatmentUnit))
            {
                return false;
            }
            var standObjectGuids = context.StandObjects.Where(s => s.StandRegisterId == _standRegisterId)
                .Select(s => s.StandObjectGuid).ToList();
            foreach (var tUnit in context.TreatmentUnits.Where(t => t.StandObjectGuid != null && standObjectGuids.Contains(t.StandObjectGuid.Value)))
            {
                tUnit.StandObjectGuid = null;
            }
            context.SaveChanges();

            if (!increaseProgress(string.Format(Resources.ForestDeleter_msg_RemovingDataFrom, "Stand Object")))
            {
                return false;
            }
            context.StandObjectLayers.RemoveRange(context.StandObjectLayers.Where(l => standObjectGuids.Contains(l.StandObjectGuid)));
            context.StandObjects.RemoveRange(context.StandObjects.Where(s => s.StandRegisterId == _standRegisterId));
            context.StandRegisterColumnAliases.RemoveRange(context.StandRegisterColumnAliases.Where(a => a.StandRegisterId == _standRegisterId));
            context.SaveChanges();

            if (!increaseProgress(string.Format(Resources.ForestDeleter_msg_RemovingDataFrom, "Stand Register")))
            {
                return false;
            }
            context.StandRegisters.RemoveRange(context.StandRegisters.Where(r => r.StandRegisterId == _standRegisterId));
            context.SaveChanges();
            return true;
        }
    }
}
