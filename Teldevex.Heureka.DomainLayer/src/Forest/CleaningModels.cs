/*
 * Choices for cleaning timing and kind; NoCleaning and None are each 0, so both enums default to
 * no cleaning.
 */
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public enum CleaningDelay
    {
        NoCleaning,
        Immediate,
        Within5Years,
        Within10Years
    }

    public enum CleaningType
    {
        None,
        YoungStandCleaning,
        DeciduousCleaning,
        SimpleCleaning
    }
}
