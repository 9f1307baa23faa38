/*
 * Names the forest-fuel thinning process steps Boom, Fell, Proc and Drive, numbered 0 to 3.
 */
namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public enum ForestFuelThinningProcessTypes
    {
        Boom,
        Fell,
        Proc,
        Drive
    }
}
