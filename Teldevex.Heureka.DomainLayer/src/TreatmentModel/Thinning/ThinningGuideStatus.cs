/*
 * Bit flags for thinning guide outcomes, where each reason is a distinct power of two, so 1 | 64
 * gives 65.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    [Flags]
    public enum ThinningGuideStatus
    {
        /// <summary>
        /// OK is zero, so test it by equality, because HasFlag(OK) is always true.
        /// </summary>
        OK = 0,
        DominantHeightTooLow = 1,
        DominantHeightTooHigh = 2,
        TooFewThinnablePlots = 4,
        ThinningGradeTooSmall = 8,
        RelativeAgeTooHigh = 16,
        DominantHeightTooHighFirstThinning = 32,
        BasalAreaTooSmall = 64,
        NotApplicable = 128,
        SpeciesVolumeTooLow = 256
    }

}
