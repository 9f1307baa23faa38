/*
 * The volume of a recorded dead tree (standing or lying, possibly broken) from its diameter,
 * height, height to the break and measured parts. The dead wood model and the production model
 * call it for the dead trees of the inventory. The volume function itself is not among the
 * program's files: a dead tree that already carries a volume keeps it; one without a volume stops with a
 * model error that names the missing model, instead of getting an invented volume.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{
    public static class DeadTreeVolume
    {
        /// <summary>
        /// Volume of one dead stem (m3), without the log length of the measured parts.
        /// </summary>
        public static double CalculateVolumeWithoutLogLength(DeadTree deadTree)
        {
            if (deadTree.Volume > 0f)
            {
                return deadTree.Volume;
            }
            if (deadTree.Diameter <= 0f)
            {
                return 0;
            }
            throw new HeurekaModelErrorException(string.Format(
                "The dead tree volume function is not available, and the dead tree {0} of {1} has no recorded volume.",
                deadTree.OriginalId, deadTree.PredictionUnit?.TreatmentUnit));
        }
    }
}
