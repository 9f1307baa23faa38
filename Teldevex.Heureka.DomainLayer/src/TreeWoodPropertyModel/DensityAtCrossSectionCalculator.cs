namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using System;
	using System.Collections.Generic;

	using Teldevex.Heureka.DomainLayer.CommonForestModels;
	using Teldevex.Heureka.DomainLayer.Forest;
	using Teldevex.Heureka.DomainLayer.ProductionModel;
	using Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel;
	using Teldevex.Heureka.BaseLayer.HeurekaMath;
	/**
	 * A modified version of an older model for estimation of the basic density at different points in a tree.
	 * Source: Forest Research: Departmental report 8, Uppsala 1987: Förändringar i virkeskvalitet till följd av accelererad tillväxt
	 * 
	 * Modifications versus the original version: 
	 * 1) ageBh_trunc: replaces the individual prediction by a fix age of 30 years
	 * 2) Equation form: Updated the equation form for Pine
	 ***/
	/// <summary>
	/// Calculates section density at both ends of a cross section
	/// </summary>
	public class DensityAtCrossSectionCalculator : TreeWoodPropertyCalculatorBase {

		/// <summary>
		/// Dictionary of species specific coefficients
		/// </summary>
		Dictionary<SpeciesGroupCode, double []> _coefficients;

		// The tree we operate on
		private Tree _tree;
		/// <summary>
		/// Set by initialize at the start of every Calculate.
		/// </summary>
		private TreeWoodProperties _treeWoodProperties;

		// Temporary variables
		double diamBh_ub_mm;
		double diamBh_pb_mm;
		double ageBh_trunc;

		/// <summary>
		/// Calculate density in a cross section. The caller must ensure that the
		/// properties diameter, age and bark thickness are available.
		/// </summary>
		/// <param name="dimeter">Diameter under bark in cm</param>
		/// <param name="age">Age in years</param>
		/// <param name="bark">Bark thickness in mm</param>
		/// <returns></returns>
		private double calculateDensity(double dimeter, double age, double bark) {
			// Calculate density at upper end of section
			SpeciesGroupCode sgCode = _tree.SpeciesGroup;

			// Caps how much bark is subtracted at a cross-section.
			double bark_bh = _treeWoodProperties.BarkThicknessAtBreastHeight;

			const double D4 = 2.3; // A literal constant in the spruce prediction
			double density = 0.0;
			if (sgCode == SpeciesGroupCode.Pine) {

				// With ageBh_trunc fixed at 30, ln(30)³ ≈ 39.35, so for a temperature sum of 1200
				// the pine intercept is 365.08 − 23.77 + 70.63 ≈ 411.94.
				double dKoernPine = _coefficients[sgCode][0]
							+ _coefficients[sgCode][2] * Math.Pow( Math.Log(ageBh_trunc) , 3)
							+ _coefficients[sgCode][7]*_tree.PredictionUnit.SiteData.TemperatureSum;

				double age_trunc = HMath.MinMax(3.0, age, 200.0);
				// The over-bark diameter in mm is clamped to 30 mm..dbh over bark. Bark, capped at
				// the breast-height value, is then removed, giving diamUb_mm.
				double diamUb_mm = HMath.MinMax( 30.0 , (10.0*dimeter + bark), diamBh_pb_mm) - Math.Min(bark, bark_bh);
				double ratioDiamInt = diamUb_mm/diamBh_ub_mm;

				// exp(ratio⁷) rises steeply near the butt: a ratio of 0.8 gives about 1.23, and a
				// ratio of 1 gives e ≈ 2.72.
				density = dKoernPine + _coefficients[sgCode][3] * 0.5 * diamUb_mm
							/ age_trunc + _coefficients[sgCode][6]
							* Math.Pow( Math.Log(ageBh_trunc) , 3)
							* Math.Exp( Math.Pow( ratioDiamInt , 7));
				// New equation form for Pine
			} 
			else {

			// The spruce form divides by the temperature sum, so a zero sum makes the result
			// non-finite.
			double age_trunc = HMath.MinMax(3.0, age, 200.0);
			double diamUb_mm = HMath.MinMax( 30.0 , (10.0*dimeter + bark), diamBh_pb_mm) - Math.Min(bark, bark_bh);
			density = _coefficients[sgCode][0]
					+ _coefficients[sgCode][1] * Math.Sqrt(Math.Log(age_trunc))
					+ _coefficients[sgCode][4] * Math.Pow( diamUb_mm , 1.5) / (age_trunc* _tree.PredictionUnit.SiteData.TemperatureSum)
					+ _coefficients[sgCode][5] * _tree.PredictionUnit.SiteData.TemperatureSum / (0.5 * diamUb_mm / age_trunc + D4);
			}

			return density;
		}

		private void initialize(Tree tree, TreeWoodProperties treeWoodProperties) {
			_tree = tree;
			_treeWoodProperties = treeWoodProperties;

			// Coefficients
			_coefficients = new Dictionary<SpeciesGroupCode, double[]>();
			_coefficients.Add( SpeciesGroupCode.Pine  , new double[] { 365.08 ,     0 , -0.6041 , -17.468 ,      0 ,      0 , 0.4176 , 0.05886 });
			_coefficients.Add(SpeciesGroupCode.Spruce , new double[] { 306.86 , 14.00 ,  0.0000 ,   0.0000 , -492.27 , 0.27300 , 0.0000 ,   0.0000 });

			// Fixed at 30 years whatever the tree's own breast-height age.
			ageBh_trunc = 30; // Fixed age at breast height

			// Tree wood properties is needed to get the bark properties: That's why density at cross section belongs 
			// to the TreePropertyCalculators
			diamBh_pb_mm = HMath.MinMax(50f, 10f*tree.Diameter, 500f); 
			// Breast-height bark in mm is subtracted from the mm diameter to give the under-bark
			// reference for ratioDiamInt.
			diamBh_ub_mm = diamBh_pb_mm - _treeWoodProperties.BarkThicknessAtBreastHeight;
		}

		/// <summary>
		/// This must run after bark thickness and age, whose per-section properties
		/// calculateDensity reads.
		/// </summary>
		public override void DefineDependencies() {
			AddDependency(typeof(BarkThicknessCalculator));
			AddDependency(typeof(AgeCalculator));
		}

		/// <summary>
		/// Calculate density at cross section borders, BOTH TRUNKS
		/// </summary>
		/// <param name="treeWoodProperties"></param>
		public override void Calculate(TreeWoodProperties treeWoodProperties) {
			Tree tree = treeWoodProperties.Tree;
			// initialize runs before the species check, so it is redone on every call.
			initialize(tree, treeWoodProperties);
			
			// Restricted application
			SpeciesGroupCode sgCode = tree.SpeciesGroup;
			if (sgCode != SpeciesGroupCode.Spruce && sgCode != SpeciesGroupCode.Pine) {
				throw new ArgumentException("Density can only be calculated for Spruce or Pine.");
			}

			// Upper end
			DiameterUnderBarkProperty diameterProperty = (DiameterUnderBarkProperty)treeWoodProperties.GetProperty(
				typeof(DiameterUnderBarkProperty), treeWoodProperties.SectionCount - 1);
			double diameter = (double)diameterProperty.ValueAtUpperEnd;
			AgeProperty ageProperty = (AgeProperty)treeWoodProperties.GetProperty(typeof(AgeProperty), treeWoodProperties.SectionCount - 1);
			double age = (double)ageProperty.ValueAtUpperEnd;
			BarkThicknessProperty barkProperty = (BarkThicknessProperty)treeWoodProperties.GetProperty(
				typeof(BarkThicknessProperty), treeWoodProperties.SectionCount - 1);
			double bark = (double)barkProperty.ValueAtUpperEnd;
			double upperCrossEndDensity = calculateDensity(diameter, age, bark);

			// Loop over cross sections
			for(int i = 0; i < treeWoodProperties.SectionCount; i++) {
				diameterProperty = (DiameterUnderBarkProperty)treeWoodProperties.GetProperty(typeof(DiameterUnderBarkProperty), i);
				diameter = (double)diameterProperty.ValueAtLowerEnd;
				ageProperty = (AgeProperty)treeWoodProperties.GetProperty(typeof(AgeProperty), i);
				age = (double)ageProperty.ValueAtLowerEnd;
				barkProperty = (BarkThicknessProperty)treeWoodProperties.GetProperty(typeof(BarkThicknessProperty), i);
				bark = (double)barkProperty.ValueAtLowerEnd;
				// Density at each section's lower end, from that end's diameter, age and bark.
				double thisLowerCrossEndDensity = calculateDensity(diameter, age, bark);
				upperCrossEndDensity = calculateDensity((double)diameterProperty.ValueAtUpperEnd,
					(double)ageProperty.ValueAtUpperEnd, (double)barkProperty.ValueAtUpperEnd);
				
				// Set density property of the cross section to which that diameter belongs
				DensityAtCrossSectionProperty p = new DensityAtCrossSectionProperty(upperCrossEndDensity, thisLowerCrossEndDensity);
				treeWoodProperties.SetProperty(p, i);
			}
		}
	}
}
