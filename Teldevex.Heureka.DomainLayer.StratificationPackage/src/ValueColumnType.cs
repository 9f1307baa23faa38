/*
 * Lists the three kinds a value column can take.
 */
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
    public enum ValueColumnType
    {
        ProductiveArea, NumberOfStands, LargestArea
    }
}
