/*
 * Selects the cost model, where Indelningspaketet is explicitly 0 and so the default.
 */
using Teldevex.Heureka.DomainLayer.Treatment;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public enum CostModelType
    {
        Indelningspaketet = 0,
        Pritanex
    }

}
