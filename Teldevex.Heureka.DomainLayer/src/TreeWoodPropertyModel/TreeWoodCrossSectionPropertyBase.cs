/*
 * Base for properties with one value at the lower end and one at the upper end of a section.
 * Values are kept untyped, and TreeWoodProperties stores them per boundary, so adjacent sections
 * share the value where they meet.
 */
namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public abstract class TreeWoodCrossSectionPropertyBase
        : TreeWoodPropertyBase {

        private object _upperEndValue;
        private object _lowerEndValue;

        /// <summary>
        /// The upper end comes first, and derived constructors must keep this order for GetProperty
        /// to rebuild them.
        /// </summary>
        public TreeWoodCrossSectionPropertyBase(object upperEndValue, object lowerEndValue) {
            _upperEndValue = upperEndValue;
            _lowerEndValue = lowerEndValue;
        }

        public object ValueAtUpperEnd {
            get { return _upperEndValue; }
        }

        public object ValueAtLowerEnd {
            get { return _lowerEndValue; }
        }

        #region Properties
        #endregion
    }
}
