using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Save all optimization results to a project.
    /// </summary>
    public class SaveResultsCommand : CommandBase, ILongRunningOperation, IBackgroundOperation
    {
        private Model _model;
        private IList<Optimization> _optimizationResult;
        private string _name;

        /// <summary>Save results to the project</summary>
        /// <param name="model">The model containing the optimization results</param>
        /// <param name="optimizationResult">The optimization results</param>
        public SaveResultsCommand(Model model, IList<Optimization> optimizationResult)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            // The same checks as SaveResultsPossible run here, so Do can index
            // _optimizationResult[0] without testing for an empty list.
            string message;
            if (!SaveResultsPossible(model, optimizationResult, out message))
                throw new ArgumentException(message);

            _model = model;
            _optimizationResult = optimizationResult;
        }

        /// <summary>
        /// Test whether it is possible to save the optimization results for this model
        /// </summary>
        /// <param name="model">The model</param>
        /// <param name="optimizationResult">Optimization results for each simulation</param>
        /// <returns></returns>
        public static bool SaveResultsPossible(Model model, IList<Optimization> optimizationResult)
        {
            string message;
            return SaveResultsPossible(model, optimizationResult, out message);
        }

        /// <summary>
        /// Test whether it is possible to save the optimization results for this model
        /// </summary>
        /// <param name="model">The model</param>
        /// <param name="optimizationResult">Optimization results for each simulation</param>
        /// <param name="message">Message explaining why not possible when this method returns false</param>
        /// <returns></returns>
        public static bool SaveResultsPossible(Model model, IList<Optimization> optimizationResult, out string message)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (model.State != ModelStatus.Solved)
            {
                message = "Expected a solved model";
                return false;
            }
            // Results count as empty when the list is null, has no entries, or every entry has
            // zero optimization results; one non-empty entry is enough to pass.
            if (optimizationResult == null || 
                optimizationResult.Count == 0 || 
                optimizationResult.All(results => results.GetOptimizationResults().Count == 0))
            {
                message = "No results to save";
                return false;
            }
            if (model.Simulations == null)
            {
                message = "Simulation not set for model";
                return false;
            }
            message = string.Empty;
            return true;
        }
        
        /// <summary>Save the optimization results</summary>
        public override void Do()
        {
            using (SelectOptimizationNameDialog dlg = new SelectOptimizationNameDialog())
            {
                // The first result's description is offered as the default name for the whole set.
                dlg.OptimizationName = _optimizationResult[0].Description;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    _name = dlg.OptimizationName;
                    using (ProgressForm form = new ProgressForm(this))
                    {
                        DialogResult result = form.ShowDialog();
                        if (result == DialogResult.Abort)
                            return;
                    }
                }
            }
        }

        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// Do this work in a background thread.
        /// </summary>
        /// <exception cref="Exception">Start a new thread and call this method to execute this work in the background.</exception>
        public void DoWork()
        {
            // This reports the single big step declared by NumberOfBigSteps.
            onStatusChanged(Properties.Resources.SolveModelCommand_solve_Saving_optimization_results, 1);

            // Every result gets the same user-chosen name first; the suffix below is added only
            // when there are several simulations.
            foreach (Optimization results in _optimizationResult)
                results.Description = _name;

            // With several simulations, each name gets a suffix with the simulation number so the
            // saved results can be told apart, e.g. a name plus " (Simulation 3)" when that is the
            // resource text. Results are matched to simulations by index, so the list must hold at
            // least as many entries as there are simulations.
            if (_model.Simulations.Count > 1)
            {
                for (int i = 0; i < _model.Simulations.Count; i++) 
                    _optimizationResult[i].Description += String.Format(" ({0} {1})", Teldevex.Heureka.DomainLayer.Properties.Resources.ResultListControl_resultTypeSimulation, _model.Simulations[i].SimulationNo);
            }
            
            for (int i = 0; i < _model.Simulations.Count; i++)
                _model.Simulations[i].SaveOptimization(_optimizationResult[i]);

            // After saving, the model is marked Saved and its simulations are cleared.
            // SaveResultsPossible then returns false for this model, so the same results cannot be
            // saved twice.
            _model.State = ModelStatus.Saved;
            _model.Simulations = null;
        }

        public int NumberOfBigSteps
        {
            get { return 1; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
        /// <summary>
        /// The handler is copied to a local first so that a subscriber removed on another thread
        /// between the null check and the call cannot cause a null invocation.
        /// </summary>
        private void onStatusChanged(string status, int steps)
        {
            EventHandler<StatusEventArgs> evt = StatusChanged;
            if (evt != null) 
                evt(this, new StatusEventArgs(status, steps));
        }
    }
}
