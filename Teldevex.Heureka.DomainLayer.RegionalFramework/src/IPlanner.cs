/*
 * Declares a planner contract: one method that runs over a treatment class collection.
 */
namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public interface IPlanner
    {
        void Execute(TreatmentClassCollection aTClassCollection);
    }
}
