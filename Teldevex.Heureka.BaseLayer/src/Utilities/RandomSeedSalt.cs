/*
 * Salt values for random seeds, one for each simulation component. None is zero and the others are
 * distinct multiples of 1000, running from 1000 for the first member to 13000 for the last.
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
