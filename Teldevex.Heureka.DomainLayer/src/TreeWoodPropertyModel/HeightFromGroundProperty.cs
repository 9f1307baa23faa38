namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	/// <summary>
	/// Height from ground at both ends of a section, in dm. BarkThicknessCalculator reads the lower
	/// ends as section joints.
	/// </summary>
	public class HeightFromGroundProperty : TreeWoodCrossSectionPropertyBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="upperHeight"></param>
		/// <param name="lowerHeight"></param>
		public HeightFromGroundProperty(double upperHeight, double lowerHeight)
			: base(upperHeight, lowerHeight) {
		}

		/// <summary>
		/// Name
		/// </summary>
		public override string Name {
			get {
				return "Height from ground";
			}
		}

		/// <summary>
		/// Unit
		/// </summary>
		public override string Unit {
			get {
				return "dm";
			}
		}
	}
}
