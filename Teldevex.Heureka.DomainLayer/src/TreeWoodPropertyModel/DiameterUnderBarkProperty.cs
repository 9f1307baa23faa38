namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using MultiLang;

	/// <summary>
	/// Diameter under bark at either end of a cross section
	/// </summary>
	public class DiameterUnderBarkProperty : TreeWoodCrossSectionPropertyBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="upperEndDiameter">diameter (in cm) measured at the upper end of the cross section (toward the smallest end)</param>
		/// <param name="lowerEndDiameter">diameter (in cm) measured at the lower end of the cross section (toward the root end)</param>
		public DiameterUnderBarkProperty(double upperEndDiameter, double lowerEndDiameter)
			: base(upperEndDiameter, lowerEndDiameter) {
		}

		/// <summary>
		/// Name of property
		/// </summary>
		public override string Name {
			// Diameters are in cm. Calculators multiply by 10 to get mm, and the section density
			// calculator subtracts 0.1·bark (mm) to stay in cm.
			get {
				return "Diameter under bark";
			}
		}

		/// <summary>
		/// Unit of property
		/// </summary>
		public override string Unit {
			get {
				return "cm";
			}
		}
	}
}
