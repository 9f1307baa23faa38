/*
 * Opens the habitat model dialog modally when the command runs.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;

using Teldevex.Heureka.DomainLayer.HabitatModel.UI;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class RunHabitatModelCommand : CommandBase
    {
        public override void Do()
        {
            
            // The using block disposes the dialog once ShowDialog returns after it closes.
            using (HabitatModelDialog dialog = new HabitatModelDialog())
            {
                dialog.ShowDialog();
            }
        }
    }
}
