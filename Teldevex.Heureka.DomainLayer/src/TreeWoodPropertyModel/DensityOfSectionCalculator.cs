namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using System;
	using Teldevex.Heureka.DomainLayer.Forest;


	/// <summary>
	/// Calculates the density of a section. To calculate the density by this model the 
	/// density at the file short centimetres from each end OF the TRUNK are needed. Therefore the 
	/// density at a section can not be calculate until after the simulation is completed.
	/// </summary>
	public class DensityOfSectionCalculator : TreeWoodPropertyCalculatorBase {

        /// <summary>
        /// Needs diameter, bark and cross-section density on every section, and writes one
        /// whole-section density each.
        /// </summary>
        public override void Calculate(TreeWoodProperties treeWoodProperties) {
			for(int i = 0; i < treeWoodProperties.SectionCount; i++) {
				double density = calculateDensity(treeWoodProperties.Tree, treeWoodProperties, i);
				
				// Set density
				treeWoodProperties.SetProperty(new DensityOfSectionProperty(density), i);
			}
		}
		
		/// <summary>
		/// Implement the function to calculate the density
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="treeWoodProperties"></param>
		/// <param name="i">Section index</param>
		/// <returns></returns>
		private double calculateDensity(Tree tree, TreeWoodProperties treeWoodProperties, int i) {

			DiameterUnderBarkProperty diamProp = (DiameterUnderBarkProperty)treeWoodProperties.GetProperty(
				typeof(DiameterUnderBarkProperty), i);
			BarkThicknessProperty barkProp = (BarkThicknessProperty)treeWoodProperties.GetProperty(
				typeof(BarkThicknessProperty), i);
			DensityAtCrossSectionProperty denProp = (DensityAtCrossSectionProperty)treeWoodProperties.GetProperty(
				typeof(DensityAtCrossSectionProperty), i);

			// Bark in mm times 0.1 gives cm, so u is the upper-to-lower ratio of diameter minus a
			// tenth of bark, in cm. Equal ends give u = 1.
			double u = ((double)diamProp.ValueAtUpperEnd - 0.1 * (double)barkProp.ValueAtUpperEnd) / ((double)diamProp.ValueAtLowerEnd - 0.1 * (double)barkProp.ValueAtLowerEnd);
			// u = 1 gives frac = 1/(1 + 1) = 0.5, the mean of the end densities. u = 0.8 gives
			// 1/(1.336 + 0.912) ≈ 0.445, nearer the lower end.
			double frac = 1.0 / (Math.Pow(4.25, (1.0 - u)  ) + Math.Pow(0.63, (1.0 - u)));

			return ((double)denProp.ValueAtLowerEnd) + frac*((double)denProp.ValueAtUpperEnd-(double)denProp.ValueAtLowerEnd);
		}

		public override void DefineDependencies() {
			base.DefineDependencies();
			// Runs after cross-section density and bark thickness, which this reads per section.
			AddDependency(typeof(DensityAtCrossSectionCalculator));
			AddDependency(typeof(BarkThicknessCalculator));
		}
	}
}
