/*
 * Dead wood source choices, with None as 0 and the default, plus four species groups.
 */
namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    public enum DeadWoodSourceType
    {
        None,
        Database,
        Simulate
    }

    public enum DeadWoodSpeciesGroup
    {
        Pine,
        Spruce,
        Birch,
        Deciduous
    }
}
