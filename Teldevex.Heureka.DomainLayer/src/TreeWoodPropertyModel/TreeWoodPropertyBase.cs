/*
 * Common base for every section property, each of which supplies a display name and a unit string.
 */
namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public abstract class TreeWoodPropertyBase {

        public abstract string Name { get; }
        
        #region Properties
        public abstract string Unit { get; }
        #endregion
    }
}
