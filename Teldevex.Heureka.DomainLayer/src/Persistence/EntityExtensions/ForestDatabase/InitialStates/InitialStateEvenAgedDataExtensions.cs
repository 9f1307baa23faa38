/*
 * Declares an internal class with no members, adding no behaviour.
 */
namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates;

internal class InitialStateEvenAgedDataExtensions
{
}
