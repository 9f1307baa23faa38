/*
 * Adds a strip road direction to the treatment control table, defaulting to 45 and shown under the
 * thinning category with PropertyOrder 200.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis
{
    using System.ComponentModel;
    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
    using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

    [Description("Treatment Model")]
    [TypeConverter(typeof(PropertySorter))]
    [ControlTableAttribute(Category = ControlCategoryType.ControlCategory)]
    public class StandVisTreatmentControlTable : PlanVisTreatmentControlTable
    {
        private int _stripRoadDirection;


        public StandVisTreatmentControlTable()
        {
            // This matches the DefaultValue attribute of 45.
            _stripRoadDirection = 45;
        }

        [Description("Direction of strip road (0-359°)")]
        [Category("04. Thinning or Selection Felling")]
        [DefaultValue(45)]
        [PropertyOrder(200)]
        [DisplayName("Striproad Direction")]
        public int StripRoadDirection
        {
            get
            {
                return _stripRoadDirection;
            }

            set
            {
                // The value is stored through ChangeProperty as given, and nothing here wraps it
                // into 0-359, so -10 or 400 stay as they are.
                this.ChangeProperty(ref _stripRoadDirection, value, nameof(StripRoadDirection));
            }
        }
    }
}
