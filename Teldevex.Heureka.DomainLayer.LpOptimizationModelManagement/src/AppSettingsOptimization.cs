/*
 * Supplies the optimization category of the application settings, backed by the model manager that
 * the optimization service returns. getControl fetches that service, casts it to ModelManager and
 * creates the settings control once, reusing it through CurrentControl afterwards. Save hands the
 * edited values to that control and does nothing if the control was never built. Configuration
 * exposes the same model manager and stays null until getControl has run.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement
{
    public class AppSettingsOptimization : AppSettingsCategory
    {
        private ModelManager _modelManager;

        public override string GetCategoryName()
        {
            return Resources.AppSettingsOptimization_GetCategoryName;
        }


        protected override Control getControl()
        {
            // The cast throws InvalidCastException if the registered optimization service is not a
            // ModelManager.
            _modelManager = (ModelManager)Service<IOptimizationService>.Get();
            return CurrentControl ?? (CurrentControl = new OptimizationSettingsControl(_modelManager));
        }

        /// <summary>
        /// Validate the current state in the settings files
        /// </summary>
        /// <returns>false if the current values are invalid</returns>
        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Set the appSettings to the current values in controls etc
        /// </summary>
        public override void Save()
        {
            // The control only exists once the page has been shown, so a save before that has no
            // values to write.
            if (CurrentControl != null)
            {
                ((OptimizationSettingsControl)CurrentControl).SaveValues();
            }            
        }

        public override object Configuration
        {
            get { return _modelManager; }
        }
    }
}
