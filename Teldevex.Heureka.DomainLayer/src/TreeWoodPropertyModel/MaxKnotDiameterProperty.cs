/*
 * Cross-section property for the maximum knot diameter at a section's two ends, shown under a
 * fixed name with the unit mm.
 */
namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public class MaxKnotDiameterProperty : TreeWoodCrossSectionPropertyBase {

        /// <summary>
        /// GetProperty rebuilds instances through this exact two-double constructor.
        /// </summary>
        public MaxKnotDiameterProperty(double upperEndMaxDiameter, double lowerEndMaxDiameter) :
            base(upperEndMaxDiameter, lowerEndMaxDiameter) {
        }

        public override string Name {
            get { return "Max knot diameter"; }
        }
        
        #region Properties
        public override string Unit {
            get { return "mm"; }
        }
        #endregion
    }
}
