/*
 * Declares an internal class with no members, so it adds no behaviour.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates;

internal class InitialStateForestDataExtensions
{
}
