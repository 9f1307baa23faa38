/*
 * Holds the damage degrees that saplings carry from period to period (Tree.DamageDegreeArray),
 * in increasing order of damage. The program holds no sapling damage model, so nothing sets
 * a degree other than None.
 */
namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public static class SaplingDamageSimulator
    {
        public enum DamageDegree
        {
            None,
            LessSevere,
            Severe
        }
    }
}
