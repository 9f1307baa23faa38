/*
 * Söderberg's single-tree volume from form height ("Söderberg Formheight", VolumeModelType
 * SoderbergFormHeight): the volume a tree's diameter and age give without a measured height, which
 * the inventory's sample tree calibration compares with the volume from the measured height. The
 * form-height functions and their coefficients are not in the program, so this class holds
 * only the name the callers use: a tree that would need it stops with a model error that names the
 * missing model, instead of getting an invented volume. A tree without diameter has no volume. It
 * is hidden from the volume models a control table offers.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    [HiddenPlugin]
    public class TreeVolumeFormHeightSoderberg : TreeVolumeBase
    {
        public override string Name
        {
            get { return "Söderberg Formheight"; }
        }

        public override void SetupForPredictionUnit(PredictionUnit p)
        {
        }

        public override double GetTreeVolume(ITree tree)
        {
            if (tree.Diameter <= 0f)
            {
                return 0;
            }
            throw new HeurekaModelErrorException(string.Format(
                "No volume model for {0} in {1}: Söderberg's form height volume functions are not available.",
                tree.Species, tree.PredictionUnit?.TreatmentUnit));
        }

        public override double[] GetVolumeUnderBark(PredictionUnit pUnit, int period)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No volume model for {0}: Söderberg's form height volume functions are not available.", pUnit.TreatmentUnit));
        }
    }
}
