using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// Links the treatment units of an existing area to the stand objects of a stand register: a
    /// unit gets the stand object whose stand id equals its description (TreatmentUnit's
    /// StandObjectGuid), so that the register's data applies to the forest already there.
    /// </summary>
    public class StandRegisterLinker
    {
        private readonly DBInfo _dbInfo;

        public StandRegisterLinker(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
            NotLinked = new List<string>();
        }

        /// <summary>
        /// Descriptions of the units of the last run that no stand object matched.
        /// </summary>
        public IList<string> NotLinked { get; private set; }

        /// <summary>
        /// Returns the number of treatment units linked.
        /// </summary>
        public int LinkToArea(int standRegisterId, Area area)
        {
            NotLinked = new List<string>();
            var unitGuids = area.AllTreatmentUnits.Cast<TreatmentUnit>().Select(u => u.TreatmentUnitGuid).ToList();
            int linked = 0;

            using (var context = _dbInfo.CreateForestContext())
            {
                // A stand's main object: the one that is neither an overstorey nor a retention layer.
                var standObjects = context.StandObjects
                    .Where(so => so.StandRegisterId == standRegisterId && so.OverstoreyStandObjectGuid == null && so.RetentionStandObjectGuid == null)
                    .Select(so => new { so.StandId, so.StandObjectGuid })
                    .ToList()
                    .Where(so => so.StandId != null)
                    .GroupBy(so => so.StandId.Trim())
                    .ToDictionary(g => g.Key, g => g.First().StandObjectGuid);

                foreach (var chunk in Splitter.Split(unitGuids, 100))
                {
                    var list = chunk.ToList();
                    foreach (var unit in context.TreatmentUnits.Where(tu => list.Contains(tu.TreatmentUnitGuid)))
                    {
                        Guid standObjectGuid;
                        if (unit.Description != null && standObjects.TryGetValue(unit.Description.Trim(), out standObjectGuid))
                        {
                            unit.StandObjectGuid = standObjectGuid;
                            linked++;
                        }
                        else
                        {
                            NotLinked.Add(unit.Description);
                        }
                    }
                }
                context.SaveChanges();
            }
            return linked;
        }
    }
}
