/*
 * Söderberg's bark thickness at breast height (mm double bark), the model TreeWoodProperties
 * calibrates its stem sections against. The bark functions and their coefficients are not in the
 * program, so this class holds only the name its caller uses: a tree that needs it stops with a
 * model error that names the missing model, instead of getting an invented thickness.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel
{
    public class BarkThicknessSoderberg : IBarkThickness
    {
        public void SetupForPredictionUnit(PredictionUnit predictionUnit)
        {
        }

        public double GetBarkThickness(Tree tree)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No bark thickness for {0}: Söderberg's bark thickness functions are not available.", tree));
        }
    }
}
