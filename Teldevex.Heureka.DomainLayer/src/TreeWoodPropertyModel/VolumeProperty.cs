/*
 * Whole-section property holding a section's volume, shown as "Section volume" with the unit dm3.
 */
namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public class VolumeProperty : TreeWoodWholeSectionPropertyBase {

        public VolumeProperty(double volume)
            : base(volume) {
        }

        public override string Name {
            get { return "Section volume"; }
        }

        public override string Unit {
            get { return "dm3"; }
        }
    }
}
