/*
 * Reads four appSettings values (a script folder and three script file names) and passes them to
 * CreateForestDatabaseDialog, which Do shows modally. Each getter makes its own AppSettingsReader
 * and turns a missing key into a HeurekaConfigurationErrorException. Do catches that exception,
 * like any other, and shows it in an ErrorDialog, so no exception leaves the command.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.ApplicationLayer.PlanStart.Commands
{
	/// <summary>
	/// Command for opening the dialog that creates a forest database.
	/// </summary>
    public class CreateForestDBCommand : CommandBase
    {
        public CreateForestDBCommand() { }

        /// <summary>
		/// Performs command
		/// </summary>
        public override void Do()
        {
            try
            {
                // The arguments are read left to right, so the first missing key stops the
                // remaining reads and no dialog is created.
                CreateForestDatabaseDialog addform = new CreateForestDatabaseDialog (getScriptFolder (),
                    getStructureFileName (),
                    getDefaultDataFileName (),
                    getSampleDataFileName ());
                addform.ShowDialog ();
            }
            catch (Exception exep)
            {
                // This is reached both for configuration errors raised by the getters and for
                // failures while the dialog is created or shown.
                ErrorDialog errform = new ErrorDialog(exep);
                errform.ShowDialog();
            }
        }

        private string getScriptFolder ()
        {
            AppSettingsReader reader = new AppSettingsReader ();
            try
            {
                // A relative setting is resolved against the executable's folder, so "Scripts"
                // under "C:\App" becomes "C:\App\Scripts". An absolute setting is returned
                // unchanged by Path.Combine.
                return Path.Combine (Application.StartupPath, (string) reader.GetValue ("CreateDBScriptFolder", typeof (string)));
            }
            catch (System.InvalidOperationException)
            {
                // AppSettingsReader.GetValue throws InvalidOperationException when the key is
                // absent.
                throw new HeurekaConfigurationErrorException("Information on path to scriptfiles not found. Database cannot be created from this application.");
            }
        }

        private string getStructureFileName ()
        {
            AppSettingsReader reader = new AppSettingsReader ();
            try
            {
                // Unlike the folder, the file names are returned exactly as configured and are not
                // combined with any path.
                return (string) reader.GetValue ("CreateDBScriptStructureFile", typeof (string));
            }
            catch (System.InvalidOperationException)
            {
                throw new HeurekaConfigurationErrorException ("Information on filename of scriptfile not found. Database cannot be created from this application.");
            }
        }

        private string getDefaultDataFileName ()
        {
            AppSettingsReader reader = new AppSettingsReader ();
            try
            {
                return (string) reader.GetValue ("CreateDBScriptDefaultDataFile", typeof (string));
            }
            catch (System.InvalidOperationException)
            {
                throw new HeurekaConfigurationErrorException ("Information on filename for defalt data not found. Database cannot be created from this application.");
            }
        }

        private string getSampleDataFileName ()
        {
            AppSettingsReader reader = new AppSettingsReader ();
            try
            {
                return (string) reader.GetValue ("CreateDBScriptSampleDataFile", typeof (string));
            }
            catch (System.InvalidOperationException)
            {
                throw new HeurekaConfigurationErrorException ("Information on filename for sample data not found. Database cannot be created from this application.");
            }
        }

    }
}
