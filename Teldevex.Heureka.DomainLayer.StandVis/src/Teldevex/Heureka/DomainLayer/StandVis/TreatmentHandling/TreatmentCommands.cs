/*
 * Holds the shared base for stand treatment commands and an event argument that carries a list of
 * treatment data. TreatmentCommandBase.Do runs the optional check hook, then a pricelist
 * validation, then the subclass's executeCommand under a wait cursor. Any exception from these
 * steps is shown in an error dialog, and the cursor is reset in every case.
 */
using System;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Services;
using System.Windows.Forms;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using System.Runtime.CompilerServices;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.BaseLayer.Graphics;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    /// <summary>
    /// Event argument wrapping a list of TreatmentData; the list reference is stored and returned
    /// as passed.
    /// </summary>
    public class TreatmentEventArgs : EventArgs
    {
        private readonly List<TreatmentData> _treatments;

        public TreatmentEventArgs(List<TreatmentData> treatments)
        {
            _treatments = treatments;
        }

        public List<TreatmentData> Treatments
        {
            get { return _treatments; }
        }
    }

    public abstract class TreatmentCommandBase : CommandBase
    {
        Control _control;
        /// <summary>
        /// Treatment manager shared with subclasses, which call it from executeCommand.
        /// </summary>
        protected TreatmentManager _treatmentManager;

        abstract protected void executeCommand();

        //"Template pattern"
        protected TreatmentCommandBase(TreatmentManager treatmentManager, Control control)
        {
            _treatmentManager = treatmentManager;
            _control = control;
        }

        /// <summary>
        /// Hook for subclasses that show dialogs first; returning false skips both the validation
        /// and the execution.
        /// </summary>
        virtual protected bool checkIfCommandShouldBeExecuted()
        {
            return true;
        }

        public override void Do()
        {
            try
            {
                if (checkIfCommandShouldBeExecuted())
                {
                    // The felling pricelist of the project's default control category is validated
                    // before every treatment.
                    Pricelist pricelist = ControlCategory.GetDefault(_treatmentManager.Project).GetPricelist(TreatmentCollection.Felling);
                    new ValidatePricelistCommand(pricelist).Do();
                    if (pricelist != null)
                    {  // if null, the forester has choosed to continue with no pricelist at all.
                        // An invalid pricelist cancels the command without running executeCommand.
                        if (!pricelist.IsValid) //If it is not empty, it must be valid otherwise execution is canceled
                            return;
                    }
                    _control.Cursor = Cursors.WaitCursor;
                    executeCommand();
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
            finally
            {
                // Runs even when the check, the pricelist or an exception ends Do early, so the
                // wait cursor is removed.
                _control.Cursor = Cursors.Default;
            }
        }
    }
}
