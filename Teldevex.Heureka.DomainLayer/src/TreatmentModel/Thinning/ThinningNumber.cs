/*
 * Orders thinnings as first, second or later.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public enum ThinningNumber
    {
        /// <summary>
        /// Unknown is value 0, so a default-initialized ThinningNumber reads as Unknown.
        /// </summary>
        Unknown,
        First,
        Second,
        Later
    }

}
