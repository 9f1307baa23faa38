/*
 * Whole-section property holding one section's length, named for display with the unit dm.
 */
namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public class SectionLengthProperty : TreeWoodWholeSectionPropertyBase {

        /// <summary>
        /// Stored boxed as a double, so GetProperty finds this constructor by the stored value's
        /// runtime type.
        /// </summary>
        public SectionLengthProperty(double length)
            : base((object)length) {
        }

        public override string Name {
            get { return "Section length"; }
        }

        public override string Unit {
            get { return "dm"; }
        }
    }
}
