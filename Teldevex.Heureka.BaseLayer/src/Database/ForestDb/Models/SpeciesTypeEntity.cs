/*
 * The species lookup that the tree queries join (SpeciesType.Species = a tree's SpeciesCode): the species
 * group of each species code.
 */
namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class SpeciesTypeEntity
{
    public int Species { get; set; }
    public int SpeciesGroup { get; set; }
}
