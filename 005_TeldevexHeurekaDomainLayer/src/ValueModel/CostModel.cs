using Teldevex.Heureka.DomainLayer.Treatment;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.HarvestResultModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.ArtificialRegeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.ForestDamage.Browsing;
using Teldevex.Heureka.DomainLayer.TreatmentModel.ForestDamage.Graz;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
}
