/*
 * Contract that, for one period, turns a forest domain and a list of treatment units into assigned
 * control categories.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
  public interface IControlCategoryAssigner
  {
    AssignedControlCategories AssignControlCategories(ForestDomain forestDomain, IList<TreatmentUnit> tuCollection, int period);
  }
}
