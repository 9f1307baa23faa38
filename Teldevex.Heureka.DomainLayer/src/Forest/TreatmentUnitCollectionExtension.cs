/*
 * Groups treatment units by OwningArea into a dictionary of collections, and wraps any sequence in
 * a TreatmentUnitCollection with 10 spare slots.
 */
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class TreatmentUnitCollectionExtension
    {
        public static Dictionary<Area, TreatmentUnitCollection> ToAreaDictionary(this IEnumerable<TreatmentUnit> list)
        {
            return list.GroupBy(u => u.OwningArea).ToDictionary(g => g.Key, g => g.ToCollection()); 
        }
        public static TreatmentUnitCollection ToCollection(this IEnumerable<TreatmentUnit> list)
        {
            return new TreatmentUnitCollection(list);
        }
    }
}
