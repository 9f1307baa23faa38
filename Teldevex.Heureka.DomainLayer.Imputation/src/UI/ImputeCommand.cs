using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.UICommands;

namespace Teldevex.Heureka.DomainLayer.Imputation.UI
{
    /// <summary>
    /// Opens the imputation page as a tab: the stand objects of a stand register of standRegisterDb
    /// get the nearest reference units of referenceDb (StandObjectImputer), stored as StandObjectCell
    /// rows of standRegisterDb.
    /// </summary>
    public class ImputeCommand : CommandBase
    {
        private readonly DBInfo _referenceDb;
        private readonly DBInfo _standRegisterDb;
        private readonly TabbedGroups _tabbedGroups;

        public ImputeCommand(DBInfo referenceDb, DBInfo standRegisterDb, TabbedGroups tabbedGroups)
        {
            _referenceDb = referenceDb;
            _standRegisterDb = standRegisterDb;
            _tabbedGroups = tabbedGroups;
        }

        public override void Do()
        {
            new OpenTabPageCommand(_tabbedGroups, "Imputation",
                delegate { return new ImputationControl(_referenceDb, _standRegisterDb); }).Do();
        }
    }
}
