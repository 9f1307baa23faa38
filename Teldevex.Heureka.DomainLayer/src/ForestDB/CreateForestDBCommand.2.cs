/*
 * Opens a database selection dialog set up to write a SQL Server database that has the forest
 * tables.
 */
using System;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDB
{
  /// <summary>
  /// Create a new Forest Database
  /// </summary>
    public class CreateForestDBCommand : CommandBase
    {
        public CreateForestDBCommand()
        {
        }

        /// <summary>
        /// Shows the dialog modally and returns once it closes. Any exception raised while setting
        /// up or showing the dialog is caught and shown in an ErrorDialog instead of being passed
        /// up.
        /// </summary>
        public override void Do()
        {
            try
            {
                SelectDbDialog sdb = new SelectDbDialog();
                sdb.Write = true;
                sdb.SetRequiredTables(false, ForestManager.RequiredTables);
                sdb.DatabaseType = HeurekaDBType.sqlserver;
                sdb.ShowDialog();
            }
            catch (Exception exc)
            {
                new ErrorDialog(exc, true).ShowDialog();
            }
        }
    }
}
