/*
 * Declares a non-static class with no members, so it adds no behaviour.
 */
namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates
{
    internal class InitialStateSpeciesDataExtensions
    {
    }
}
