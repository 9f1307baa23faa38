using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class TreatmentUnitInfoCollectionExtension
    {
        /// <summary>
        /// Creates a dictionary - each unique area is the key and the value is a 
        /// TreatmentUnitInfoCollection of units that belong to that area.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static Dictionary<Area, TreatmentUnitInfoCollection> ToAreaDictionary(this IEnumerable<TreatmentUnitInfo> list)
        {
            // Null OwningArea keys make ToDictionary throw; each group becomes its own collection
            // with 10 spare slots.
            return list
              .GroupBy(u => u.OwningArea)
              .ToDictionary(g => g.Key, g => g.ToCollection());
        }

        public static TreatmentUnitInfoCollection ToCollection(this IEnumerable<TreatmentUnitInfo> list)
        {
            return new TreatmentUnitInfoCollection(list);
        }
    }
}
