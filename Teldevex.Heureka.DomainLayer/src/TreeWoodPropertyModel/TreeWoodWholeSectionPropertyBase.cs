/*
 * Base for properties with a single value per section, such as length or volume, stored untyped as
 * object.
 */
namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public abstract class TreeWoodWholeSectionPropertyBase
        : TreeWoodPropertyBase {

        private object _value;

        public TreeWoodWholeSectionPropertyBase(object value) {
            _value = value;
        }

        public object Value {
            get { return _value; }
        }

        #region Properties
        #endregion
    }
}
