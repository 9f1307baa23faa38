/*
 * Saves a treatment unit as a new named simulation in the project's results. Do, which DoWork also
 * runs, looks up the project's ResultConfiguration and asks the user for a name. It then creates a
 * simulation through the configuration's SimulationManager, stores a treatment program built from
 * the unit and the chosen result types, and saves the simulation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.StandVis.ResultHandling
{
    /// <summary>
    /// Each instance keeps one project, unit and result-type list, and every run of Do creates a
    /// separate simulation.
    /// </summary>
    public class SaveTreatmentUnitResultCommand:CommandBase, ILongRunningOperation
    {
        private TreatmentUnit _tUnit;
        private IProject _project;
        private IList<Type> _resultTypes;
        public SaveTreatmentUnitResultCommand(IProject project, TreatmentUnit tUnit, IList<Type> resultTypes)
        {
            _project = project;
            _tUnit = tUnit;
            _resultTypes = resultTypes;
        }

        #region ICommand Members

        public override void Do()
        {
            // If the project has no ResultConfiguration, the command returns without showing a
            // dialog.
            ResultConfiguration rConfig = _project.GetItem<ResultConfiguration>();
            if (rConfig != null)
            {
                SimulationManager simMan = rConfig.SimulationManager;
                // The dialog is disposed after use, and cancelling it ends the command before any
                // simulation is created.
                using (TextInputDialog dlg = new TextInputDialog(Properties.Resources.SaveTreatmentUnitResultCommand_Simulation_name, Properties.Resources.SaveTreatmentUnitResultCommand_Simulation_name_text))
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    SimulationType type = SimulationType.FirstThinningPrescription;
                    // The typed name is trimmed first, and every save from this command uses the
                    // FirstThinningPrescription simulation type.
                    Simulation sim = simMan.NewSimulation(type, _resultTypes, dlg.InputText.Trim());
                    try
                    {
                        // The wait cursor covers only the saving steps. The finally block restores
                        // it even when saving throws, and the exception still reaches the caller.
                        Cursor.Current = Cursors.WaitCursor;
                        // The program is built with the same result types the simulation was
                        // created with, and it is stored on the simulation before Save runs.
                        sim.SaveTreatmentProgram(new TreatmentProgram(_tUnit, _resultTypes, TreatmentManagement.Visual));
                        sim.Save();
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        #endregion

        #region ILongRunningOperation
        public void DoWork()
        {
            Do();
        }

        /// <summary>
        /// The whole command is reported as one big step.
        /// </summary>
        public int NumberOfBigSteps
        {
            get { return 1; }
        }

        #endregion
        #region IBackgroundOperation Members
        public event EventHandler<Teldevex.Heureka.BaseLayer.ComponentModel.StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;
        #endregion
    }
}
