/*
 * Command whose Do shows HabitatModelDialog modally, ignores its result and disposes the dialog
 * through using once it closes.
 */
namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    using Teldevex.Heureka.BaseLayer.CommandHandling;
    using Teldevex.Heureka.DomainLayer.HabitatModel.UI;

    public class RunHabitatModelCommand : CommandBase
    {
        public override void Do()
        {
            using (HabitatModelDialog hbd = new HabitatModelDialog())
            {
                hbd.ShowDialog();
            }
        }
    }
}
