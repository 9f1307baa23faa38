using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Interface for implementing simulation of thinning.
    /// </summary>
    public interface IThinningSimulator
    {
        /// <summary>
        /// Making a thinning.
        /// </summary>
        /// <param name="treatmentUnit">The treatment unit where the thinning is to be simulated</param>
        /// <param name="specification">The thinning specification object for the thinning</param>
        /// <param name="enforced">Was this thinning enforced due to blockage of the stand which would result in a thinning not possible to perform</param>
        /// <returns>Returns true if any thinnings was simulated</returns>
        bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, bool enforced);
    }

    /// <summary>
    /// Number of this thinning in current cutting sequence
    /// </summary>
    public enum ThinningNumber
    {
        /// <summary>
        /// This is the first thinning executed in the cutting sequence
        /// </summary>
        First,
        /// <summary>
        /// This is the second thinning executed in the cutting sequence
        /// </summary>
        Second,
        /// <summary>
        /// This is not the first or second thinning in the cutting sequence
        /// </summary>
        Later
    }
}
