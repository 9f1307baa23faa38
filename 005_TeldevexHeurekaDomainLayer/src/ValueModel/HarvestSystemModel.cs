using Teldevex.Heureka.DomainLayer.HarvestResultModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.TreatmentModel.StandConversion;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest.Drive;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest.Fell;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Harvest.Proc;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
}
