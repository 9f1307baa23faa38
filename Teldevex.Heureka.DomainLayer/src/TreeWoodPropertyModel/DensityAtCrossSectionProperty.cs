namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	/// <summary>
	/// Cross section density property
	/// </summary>
	public class DensityAtCrossSectionProperty : TreeWoodCrossSectionPropertyBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="densityAtUpperEnd">Density measured at the upper end of the cross section (toward the smallest end)</param>
		/// <param name="densityAtLowerEnd">Density measured at the lower end of the cross section (toward the root end)</param>
		public DensityAtCrossSectionProperty(double densityAtUpperEnd, double densityAtLowerEnd)
			: base(densityAtUpperEnd, densityAtLowerEnd) {
		}

		/// <summary>
		/// Name
		/// </summary>
		public override string Name {
			// Values are stored upper end first, the order DensityAtCrossSectionCalculator passes
			// them.
			get {
				return "Cross section density";
			}
		}

		/// <summary>
		/// Unit
		/// </summary>
		public override string Unit {
			// Returned as written, question mark included.
			get {
				return "kg/m3?";
			}
		}
	}
}
