/*
 * The stand viewer's choice of management system for growing the stand to the last period
 * (unmanaged, continuous or even-aged management).
 */
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public class TreatmentManagementForm : SettingsCopyDialog<TreatmentManagementForm.Settings>
    {
        public class Settings
        {
            public TreatmentManagement ManagementSystem { get; set; }
        }

        public TreatmentManagementForm()
            : base(new Settings(), "Treatment management")
        {
        }

        public TreatmentManagement ManagementSystem
        {
            get { return Copy.ManagementSystem; }
            set { Copy.ManagementSystem = value; }
        }
    }
}
