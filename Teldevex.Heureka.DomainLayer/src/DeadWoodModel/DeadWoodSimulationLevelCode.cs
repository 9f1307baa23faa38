/*
 * Three simulation levels; Low is 0 and the default.
 */
namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    public enum DeadWoodSimulationLevelCode
    {
        Low,
        Medium,
        High
    }
}
