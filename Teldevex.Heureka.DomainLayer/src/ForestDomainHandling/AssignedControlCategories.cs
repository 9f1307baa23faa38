/*
 * Groups treatment units by the control category they are assigned to, keeping one
 * TreatmentUnitCollection per category in a dictionary. The public constructor seeds an empty
 * collection for each category connected to the forest domain, so those categories show up in
 * enumeration even when no unit is assigned to them. AddTreatmentUnit fills the collections and
 * adds any other category the first time it is used. Enumeration wraps each entry in a new
 * ControlCategoryTreatmentUnits that holds the same collection instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class AssignedControlCategories : IEnumerable<ControlCategoryTreatmentUnits>, ICloneable
    {
        private IDictionary<IControlCategory, TreatmentUnitCollection> _dict;

        public AssignedControlCategories(ForestDomain domain)
        {
            _dict = new Dictionary<IControlCategory, TreatmentUnitCollection>();
            foreach (ControlCategoryConnection c in domain.ControlCategoryConnections)
            {
                // A category listed twice among the connections just replaces one empty collection
                // with another.
                _dict[c.ControlCategory] = new TreatmentUnitCollection();
            }
        }

        private AssignedControlCategories()
        {
            _dict = new Dictionary<IControlCategory, TreatmentUnitCollection>();
        }

        public TreatmentUnitCollection this[IControlCategory category]
        {
            get
            {
                // Throws KeyNotFoundException for a category that was neither connected to the
                // domain nor added.
                return _dict[category];
            }
        }

        public void AddTreatmentUnit(TreatmentUnit tUnit, IControlCategory cc)
        {
            TreatmentUnitCollection tUnitCollection;
            if (!_dict.TryGetValue(cc, out tUnitCollection))
            {
                _dict[cc] = tUnitCollection = new TreatmentUnitCollection();
            }
            tUnitCollection.Add(tUnit);
        }

        public IEnumerator<ControlCategoryTreatmentUnits> GetEnumerator()
        {
            return _dict.Select(kv => new ControlCategoryTreatmentUnits(kv.Key, kv.Value)).GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public AssignedControlCategories Clone()
        {
            var asc = new AssignedControlCategories();

            // Category keys are reused as they are; only a new collection is built for each entry.
            foreach (var entry in _dict)
            {
                var tuc = new TreatmentUnitCollection(entry.Value);
                asc._dict[entry.Key] = tuc;
            }
            return asc;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
