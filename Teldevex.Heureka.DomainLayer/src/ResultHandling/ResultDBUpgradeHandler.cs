/*
 * Brings a result database up to the program's model: DbRequiresUpgrades tells whether the
 * database still lacks this model's tables, and DoWork (run by a ProgressForm) makes them.
 * GetDatabaseVersion gives the version of the model that made the tables, or null.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class ResultDBUpgradeHandler : ILongRunningOperation
    {
        private readonly DBInfo _dbInfo;

        public ResultDBUpgradeHandler(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
        }

        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;
        public event EventHandler<StatusEventArgs> StatusChanged;

        public int NumberOfBigSteps => 1;

        public Version GetDatabaseVersion()
        {
            using var context = _dbInfo.CreateResultContext();
            return DatabaseMaintenance.GetDatabaseVersion(context);
        }

        public bool DbRequiresUpgrades()
        {
            return GetDatabaseVersion() == null;
        }

        public void DoWork()
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.ResultDBUpgradeHandler_Upgrading_database));
            using (var context = _dbInfo.CreateResultContext())
            {
                DatabaseMaintenance.UpdateIfNecessary(context);
            }
            ProgressChanged?.Invoke(this, new CancelEventArgs());
        }
    }
}
