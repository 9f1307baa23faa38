/*
 * A bark thickness model: the double bark thickness at breast height of a tree, in mm.
 * BarkThicknessCalculator calibrates against it; the program holds no model that implements it.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel
{
    public interface IBarkThickness
    {
        double GetBarkThickness(Tree tree);
    }
}
