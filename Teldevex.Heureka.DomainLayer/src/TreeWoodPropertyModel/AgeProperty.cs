namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using MultiLang;

	/// <summary>
	/// Age (in years) at either end of a cross section
	/// </summary>
	public class AgeProperty : TreeWoodCrossSectionPropertyBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="upperEndAge">Age (in years) measured at the upper end of the cross section (toward the smallest end)</param>
		/// <param name="lowerEndAge">Age (in years) measured at the lower end of the cross section (toward the root end)</param>
		public AgeProperty(double upperEndAge, double lowerEndAge)
			: base(upperEndAge, lowerEndAge) {
		}

		/// <summary>
		/// Name of property
		/// </summary>
		public override string Name {
			get {
				// Localised through MultiLang, unlike the literal names of the other properties.
				// The constructor takes the upper end first, then the lower.
				return ml.ml_string(627, "Age");
			}
		}

		/// <summary>
		/// Unit of property
		/// </summary>
		public override string Unit {
			get {
				return ml.ml_string(634, "years");
			}
		}
	}
}
