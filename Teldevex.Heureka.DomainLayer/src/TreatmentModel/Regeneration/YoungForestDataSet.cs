/*
 * Groups one young-forest data load into three lists. Each list starts empty, so a record made
 * without init values is never missing a list.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    record YoungForestDataSet
    {
        public List<Ytor_hugin> Ytor { get; init; } = new ();
        public List<BstamHugin> Bstam { get; init; } = new ();

        public List<HstamHugin> Hstam { get; init; } = new ();
    }


}
