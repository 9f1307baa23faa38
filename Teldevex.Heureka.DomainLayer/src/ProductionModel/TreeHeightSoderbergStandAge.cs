/*
 * Söderberg's tree height from the stand's total age, beside TreeHeightSoderbergTreeAge (which takes
 * the tree's breast-height age): the FMPP import sets the height of a sample tree with it when its
 * height model is HeightInitModelType.Soderberg. The stand-age equations and their coefficients are
 * not in the program (TreeHeightSoderbergTreeAge holds only the tree-age set), so this class
 * holds only the name and the call its caller uses: it stops with a model error that names the
 * missing model, instead of giving an invented height.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class TreeHeightSoderbergStandAge
    {
        public double GetTreeHeight(PartOfSweden partOfSweden, double siteIndexPine, double latitude,
            double altitude, double propPine, double propSpruce, double propBirch, double maxDiameter,
            double totalAge, bool split, bool region5, bool coast, bool southEast,
            SpeciesGroupCode treeSpecies, double treeDiameter)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No height for a {0} tree of {1} cm: Söderberg's stand-age height model is not available.",
                treeSpecies, treeDiameter));
        }
    }
}
