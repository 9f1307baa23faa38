

/*
 * Three breeding levels; None is 0 and the default.
 */
namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public enum BreedingLevel
    {
        None, ProvenanceGain, HighGeneticGain
    }
}
