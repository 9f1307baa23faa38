namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using System;
	using System.Collections.Generic;

	using Teldevex.Heureka.BaseLayer.HeurekaMath;
	using Teldevex.Heureka.DomainLayer.CommonForestModels;
	using Teldevex.Heureka.DomainLayer.Forest;
	using Teldevex.Heureka.DomainLayer.ProductionModel;
	using Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel;
	
		/// <summary>
	/// A modified version of the "acc_tb" model for predicting age of cross-sections.
	/// The model predicts age of a cross-section given diameter and age at breast height of the tree.
	/// 
	/// Source: "FULANALYS and dimensioning guidelines - May 2010 - Forestry Research Institute of Sweden"
	/// </summary>
	public class AgeCalculator : TreeWoodPropertyCalculatorBase {
		/// <summary>
		/// Per-species model terms. _s1 is the base exponent, _restricts holds the [min, max]
		/// allowed for s2, and _coefficients holds nine terms by position, where zeros mark terms a
		/// species does not use.
		/// </summary>
		private Dictionary<SpeciesGroupCode, double> _s1 = new Dictionary<SpeciesGroupCode, double>();
		private Dictionary<SpeciesGroupCode, double[]> _restricts = new Dictionary<SpeciesGroupCode, double[]>();
		private Dictionary<SpeciesGroupCode, double[]> _coefficients = new Dictionary<SpeciesGroupCode, double[]>();
		
		public AgeCalculator() {
			Initialize();
		}

		private void Initialize() {
			_s1.Add(SpeciesGroupCode.Pine, 0.3392);
			_s1.Add(SpeciesGroupCode.Spruce, 0.2921);

			_restricts.Add(SpeciesGroupCode.Pine, new double[] { -0.230, 1.0 });
			_restricts.Add(SpeciesGroupCode.Spruce, new double[] { -0.190, 1.2 });

			_coefficients.Add(SpeciesGroupCode.Pine,
				new double[] { 3.271, 0.0000, -1.799, 0.44340, 0.00000, 0.00000, -0.007370, -7.554000, 0.00000 });
			_coefficients.Add(SpeciesGroupCode.Spruce,
				new double[] { 0.0000, 0.00890, 0.00000, 0.00000, 0.02043, -0.02117, 0.000000, 0.00000, 0.04026 });

		}

		/// <summary>
		/// Calculate age at each cross-section of the wood
		/// </summary>
		/// <param name="treeWoodProperties">The wood property object to calculate the property for</param>
		/// <pre>tree.SpeciesGroup == SpeciesGroupCode.Pine || tree.SpeciesGroup==SpeciesGroupcode.Spruce</pre>
		/// <post>woodProperty.GetProperty(AgeProperty).Exists()</post>
		public override void Calculate(TreeWoodProperties treeWoodProperties) {
			Tree tree = treeWoodProperties.Tree;
			SpeciesGroupCode speciesGroupCode = tree.SpeciesGroup;

			// Other species return without setting any AgeProperty.
			if (speciesGroupCode != SpeciesGroupCode.Pine && speciesGroupCode != SpeciesGroupCode.Spruce) {
				return;
			}

			// Breast-height diameter goes from cm to mm and is clamped to 50..500 mm, so 32 cm
			// becomes 320 mm.
			double diam_bh_mm = HMath.MinMax(50.0, tree.Diameter * 10, 500.0);
			double logdiam_bh_mm = Math.Log(diam_bh_mm);
			// Clamping breast-height age to 18..150 keeps the logarithms finite and positive.
			double age = HMath.MinMax(18.0, tree.AgeBH, 150.0);  // Different from the original version
			double logAge = Math.Log(age);
			double test;
			// Pine uses coefficients 0, 2, 3, 6 and 7. Spruce uses 1, 4, 5 and 8 plus the site
			// latitude.
			if (speciesGroupCode == SpeciesGroupCode.Pine) {
				test = _coefficients[speciesGroupCode][0] + _coefficients[speciesGroupCode][2] * logAge + _coefficients[speciesGroupCode][3] * Math.Pow( logAge, 2) + _coefficients[speciesGroupCode][6] * Math.Pow( logAge, 3) * logdiam_bh_mm + _coefficients[speciesGroupCode][7] * Math.Pow( diam_bh_mm, -0.5);
			}
			else {
				test = _coefficients[speciesGroupCode][1] * tree.PredictionUnit.SiteData.Latitude + _coefficients[speciesGroupCode][4] * Math.Pow(logAge, 3) + _coefficients[speciesGroupCode][5] * Math.Pow( logAge , 2) * logdiam_bh_mm + _coefficients[speciesGroupCode][8] * diam_bh_mm / age;
			}
			double s2;

			// s2 is held inside the species range, for example -0.23..1.0 for pine.
			if (test < _restricts[speciesGroupCode][0]) {
				s2 = _restricts[speciesGroupCode][0];
			}
			else if (test > _restricts[speciesGroupCode][1]) {
				s2 = _restricts[speciesGroupCode][1];
			}
			else {
				s2 = test;
			}

			// Case lower diameter in first section
			double diam_lwr = (double)((DiameterUnderBarkProperty)treeWoodProperties.GetProperty(typeof(DiameterUnderBarkProperty), 0)).ValueAtLowerEnd;
			// The diameter is clamped between 30 mm and the breast-height diameter, so the ratio
			// is at most 1. A ratio of 1 gives age^1, the breast-height age. A pine ratio of 0.5
			// with s2 = 0 gives 50^0.79, about 22 years.
			double diam_ratio = HMath.MinMax(30, 10 * diam_lwr, diam_bh_mm) / diam_bh_mm; // Lower diameter
			double tmp_cage = Math.Pow(age, Math.Pow(diam_ratio, _s1[speciesGroupCode] + s2 * diam_ratio));
			tmp_cage = HMath.MinMax(3.0, tmp_cage, 200.0);

			// Loop over the sections
			for (int i = 0; i < treeWoodProperties.SectionCount; i++) {
				double diamUbm = (double)((DiameterUnderBarkProperty)(treeWoodProperties.GetProperty(typeof(DiameterUnderBarkProperty), i))).ValueAtUpperEnd;
				// The previous upper-end age becomes this section's lower-end age, so adjacent
				// sections share the value at their joint.
				double crossEndAge = tmp_cage;

				diam_ratio = HMath.MinMax(30, 10 * diamUbm, diam_bh_mm) / diam_bh_mm;
				tmp_cage = Math.Pow(age, Math.Pow(diam_ratio, _s1[speciesGroupCode] + s2 * diam_ratio));
				// Cross-section age is kept within 3..200 years.
				tmp_cage = HMath.MinMax(3.0, tmp_cage, 200.0);

				//Set the age property on the wood property object
				AgeProperty ageProp = new AgeProperty(tmp_cage, crossEndAge);
				treeWoodProperties.SetProperty(ageProp, i);
			}
		}
	}
}
