/*
 * Salt values for random seeds, one per simulation component, spaced 1000 apart with None as zero.
 * Keeping them distinct keeps each component's seed offset different from the others.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public enum RandomSeedSalt
    {
        None = 0,
        MortalitySingleTreeFridmanStahl = 1000,
        SaplingDamageSimulator = 2000,
        RegenerationSimulatorBase = 3000,
        LandUseAssigner = 4000,
        MortalityManager = 5000,
        HuginCleaningSimulator = 6000,
        RegenerationSimulatorUsingHeightModel = 7000,
        DatabaseRegenerationSimulator = 8000,
        Ingrowth = 9000,
        EnforcedThinning = 10000,
        RegionalSimulationManager = 11000,
        SimulationControllerBase = 12000,
        MonteCarloHeadSimulation = 13000
    }
}
