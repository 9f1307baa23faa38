/*
 * Command whose Do creates a HabitatModelDialog and shows it with ShowDialog, returning only when
 * that call returns.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.HabitatModel.UI;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    public class RunHabitatModelCommand : CommandBase
    {
        #region ICommand implementation

        public override void Do()
        {
            var formHabitatModelDialog = new HabitatModelDialog();
            formHabitatModelDialog.ShowDialog();
        }

        #endregion
    }
}
