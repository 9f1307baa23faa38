using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
}
