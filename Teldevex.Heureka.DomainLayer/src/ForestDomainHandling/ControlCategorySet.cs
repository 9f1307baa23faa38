/*
 * Holds one generation-1 control category and a collection of generation-2 categories. The copy
 * constructor shares the category objects but gives the copy its own list, while CloneOf clones
 * the categories as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class ControlCategorySet : IControlCategoryPerGeneration
    {
        public IControlCategory Generation1Category { get; set; }
        public ICollection<IControlCategory> Generation2Categories { get; set; }

        public ControlCategorySet()
        {
        }

        public ControlCategorySet(IControlCategoryPerGeneration other)
        {
            Generation1Category = other.Generation1Category;
            Generation2Categories = other.Generation2Categories.ToList();
        }

        public static ControlCategorySet CloneOf(IControlCategoryPerGeneration other)
        {
            var retval = new ControlCategorySet();
            retval.Generation1Category = other.Generation1Category.Clone();
            var gen2Categories = new List<IControlCategory>();
            foreach (var cc in other.Generation2Categories)
            {
                // A generation-2 entry with the generation-1 Guid gets the cloned generation-1
                // instance instead of a second clone, so the copy keeps that sharing.
                if (cc.Guid == retval.Generation1Category.Guid)
                    gen2Categories.Add(retval.Generation1Category);
                else gen2Categories.Add(cc.Clone());
            }
            retval.Generation2Categories = gen2Categories;
            return retval;
        }
    }
}
