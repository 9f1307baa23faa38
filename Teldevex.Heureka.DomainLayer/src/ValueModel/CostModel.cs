using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
}
