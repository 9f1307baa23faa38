/*
 * Opens the database selection dialog in write mode, preset to SQLite and given the tables the
 * forest manager requires, so that a forest database can be created. Any exception raised while
 * building or showing the dialog is caught and shown in an error dialog.
 */
using System;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDB
{
	public class CreateForestDBCommand : CommandBase
	{
        public CreateForestDBCommand()
		{
		}


        public override void Do()
        {
            try
            {
                SelectDbDialog selectDbDialog = new SelectDbDialog();
                selectDbDialog.Write = true;
                selectDbDialog.SetRequiredTables(false, ForestManager.RequiredTables);
                selectDbDialog.DatabaseType = DatabaseType.ForestDb;
                selectDbDialog.ShowDialog();
            }
            catch (Exception exc)
            {
                new ErrorDialog(exc, true).ShowDialog();
            }
        }
    }
}
