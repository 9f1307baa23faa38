/*
 * Groups control categories by generation: a single category for generation one and a collection
 * of categories for generation two.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public interface IControlCategoryPerGeneration
    {
        IControlCategory Generation1Category { get; }
        ICollection<IControlCategory> Generation2Categories { get; }
    }
}
