/*
 * Size classes for dead wood; All is 0 and the default.
 */
namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    public enum DeadWoodSizeClass
    {
        All,
        Coarse,
        Coarse20
    }


}
