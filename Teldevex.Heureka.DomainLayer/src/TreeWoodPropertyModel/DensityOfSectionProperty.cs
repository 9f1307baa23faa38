namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	/// <summary>
	/// Represents a section's density
	/// </summary>
	public class DensityOfSectionProperty : TreeWoodWholeSectionPropertyBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="density"></param>
		public DensityOfSectionProperty(double density)
			: base(density) {
		}

		/// <summary>
		/// Name
		/// </summary>
		public override string Name {
			// A single value for the whole section, unlike the two-ended cross-section properties.
			get {
				return "Section density";
			}
		}

		/// <summary>
		/// Unit
		/// </summary>
		public override string Unit {
			get {
				return "kg/m3?";
			}
		}
	}
}
