namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
	using System;
	using System.Collections.Generic;

	using Teldevex.Heureka.DomainLayer.CommonForestModels;
	using Teldevex.Heureka.DomainLayer.Forest;
	using Teldevex.Heureka.DomainLayer.ProductionModel;
	using Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel;
	using Teldevex.Heureka.BaseLayer.HeurekaMath;
	

	/// <summary>
	/// Predicts the bark thickness along the stem, but wihout the height models, 
	/// since there is no link to the HeurekaSimulator in the Full Analysis tool.
	/// At the end of the calculation, the model is calibrated (fixed error), to 
	/// the bark thickness, predicted by the Van Haper model.
	/// </summary>
	public class BarkThicknessCalculator : TreeWoodPropertyCalculatorBase {
		#region Members
		/// <summary>
		/// The pine array holds nine coefficients, [0]..[8]. The spruce array holds three, and
		/// spruce bark reads only [0] and [2].
		/// </summary>
		private Dictionary<SpeciesGroupCode, double[]> _barkCoefficients = new Dictionary<SpeciesGroupCode, double[]>();

		/// <summary>
		/// Calculate throws until Calibrate has run and set _correction.
		/// </summary>
		private bool _calibrated = false;
		private double _latitude;	// Hmmm... the latitude does not vary among cross-sections/trees/stands?
		private Tree _tree;
		private double _correction;

		/// <summary>
		/// Computed once per tree in Initialize and reused for every cross-section.
		/// </summary>
		private double dbhb_mm; //diameter at breast height
		private double fix_part;
		private double h1; //height
		private double _barkThicknessBh;

		private IBarkThickness _barkThicknessModel;
		#endregion

		#region Public members

		public double BarkThicknessAtBreastHeight {
			get {
				return _barkThicknessBh;
			}
		}

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="tree">This bark throckness calculator will calculateBarkThickness of this tree</param>
		public BarkThicknessCalculator(Tree tree, IBarkThickness barkThickness) {
			_tree = tree;
			_barkThicknessModel = barkThickness;
			Initialize();
		}

		/// <summary>
		/// Project specific initialization
		/// </summary>
		private void Initialize() {
			// Coefficients
			//																			  [7],    [8]  [9]
			//													[0],  [1],  [2],   [3],   [4],   [5],    [6]
			_barkCoefficients[SpeciesGroupCode.Pine  ] = new double[] { 3.58, 0.0109, 72.18, 0.0789, -0.9868, 0.00786, -0.0000132, 0.12, -0.005 };
			_barkCoefficients[SpeciesGroupCode.Spruce] = new double[] { 0.461, 0.01386, 0.0357 };
			
			SpeciesGroupCode spCode = _tree.SpeciesGroup;

			// Checked before any coefficient lookup that depends on species, so other species
			// throw ArgumentException.
			if (_tree.SpeciesGroup != SpeciesGroupCode.Pine && _tree.SpeciesGroup != SpeciesGroupCode.Spruce) {
				throw new ArgumentException("Tree species group code must be Pine or Spruce");
			}
			
			// Diameter goes from cm to mm, clamped to 50..590. For 25 cm, fix_part is 3.58 +
			// 0.0109·250 = 6.305 for pine and 0.461 + 0.01386·250 = 3.926 for spruce.
			dbhb_mm = HMath.MinMax(50.0, 10 * _tree.Diameter, 590.0);
			fix_part = _barkCoefficients[spCode][0] + _barkCoefficients[spCode][1] * dbhb_mm;
			_latitude = _tree.PredictionUnit.SiteData.Latitude;
			// h1 is the height where ([2] + [3]·dbh + [4]·latitude)·exp(-([5] + [6]·dbh)·h) falls
			// to [7]. It splits the pine curve into its exponential and linear parts.
			if (spCode == SpeciesGroupCode.Pine) {
				h1 = -Math.Log(_barkCoefficients[spCode][7] / (_barkCoefficients[spCode][2] + _barkCoefficients[spCode][3] * dbhb_mm + _barkCoefficients[spCode][4] * _latitude)) /
					(_barkCoefficients[spCode][5] + _barkCoefficients[spCode][6] * dbhb_mm);
			}
		}

		/// <summary>
		///  Calibrates the predicted bark thichness until the bark later, which has been calculated by the predefined BarkThicknessModel. 
		///  the model which predicts the breast heights diameter (Van Husens model).
		/// </summary>
		/// <remarks>
		/// To adapt the model, no heights is used as input , since the diameters has been already predicted along the stem from other models.
		/// </remarks>
		public void Calibrate() {
			double barkThickness13 = _barkThicknessModel.GetBarkThickness(_tree);    // in mm. as original description.

			// Calibrate. making the prediction at BH equal to VanHusens.
			double height = 13;
			double diameter = _tree.Diameter;
			// Reset before the breast-height evaluation so the own prediction is uncorrected, and
			// a second Calibrate does not compound the factor.
			_correction = 1;

			// The correction of the bark thickness of the whole stem is determined by the bark thicknessat BH.
			_barkThicknessBh = calculateBarkThickness(height, diameter);
			if (barkThickness13 > 0) {
				// An external 0.8 against an own 6.4 gives 10·0.8/6.4 = 1.25.
				_correction = 10 * barkThickness13 / _barkThicknessBh; // from cm to mm
			}
			else {
				// A non-positive external value leaves the curve uncorrected.
				_correction = 1.0;
			}
			// The stored breast-height value is corrected, matching what calculateBarkThickness
			// returns from now on.
			_barkThicknessBh = _barkThicknessBh * _correction;
			_calibrated = true;
		}

		/// <summary>
		/// Calculate the bark thickness of one cross section of a Tree
		/// </summary>
		/// <param name="height">height of cross section measured from ground in decimetres</param>
		/// <param name="diameter">diameter of cross section under bark in centimetres</param>
		/// <returns>Bark thickness of the cross section</returns>
		private double calculateBarkThickness(double height, double diameter) {
			// Calculation of the bark thickness at the ground (0.00) is equal to the BH at 1.30 m, since 
			// there is no reliable information of the bark thickness on the strumpe and there neither  
			// was any reliable information from the performed Van Haper model.
			double bt = 0;
			SpeciesGroupCode spCode = _tree.SpeciesGroup;
			if (spCode == SpeciesGroupCode.Pine) {
				// Restriction on the parabolic part
				if (10 * height <= h1) {
					bt = fix_part + (_barkCoefficients[spCode][2] + _barkCoefficients[spCode][3] * dbhb_mm + _barkCoefficients[spCode][4] * _latitude) * Math.Exp(-(_barkCoefficients[spCode][5] + _barkCoefficients[spCode][6] * dbhb_mm) * height * 10);
				}
				else {
					bt = fix_part + _barkCoefficients[spCode][7] + _barkCoefficients[spCode][8] * (10 * height - h1);
				}
			}
			else if (spCode == SpeciesGroupCode.Spruce) {
				// The diameter in mm is clamped to 30 mm..dbh, so spruce bark peaks at
				// breast-height diameter. For dbh 250 mm that is 3.926 + 0.0357·250 = 12.85 before
				// correction.
				double diam_mm = HMath.MinMax(30, 10 * diameter, dbhb_mm); // in mm
				bt = fix_part + _barkCoefficients[spCode][2] * diam_mm;
			}
			return (bt * _correction); // correct with the attribute , applied when we ran the calibration method.
		}

		/// <summary>
		/// Override template method to implement this functionality
		/// </summary>
		/// <param name="treeWoodProperties"></param>
		/// <pre>tree.SpeciesGroup==SpeciesGroupCode.Pine || tree.SpeciesGroup==SpeciesGroupCode.Spruce</pre>
		/// <post>treeWoodProperties.GetSectionProperty(BarkThicknessProperty).Exists()</post>
		public override void Calculate(TreeWoodProperties treeWoodProperties) {
			Tree tree = treeWoodProperties.Tree;

			if(!_calibrated) {
				throw new Exception("Bark thickness not calibrated. Calibrate must be called before Calculate is called.");
			}

			// Holds SectionCount + 1 joint values: each section's lower end, then the upper end of
			// the last section.
			double[] topsHeights = new double[treeWoodProperties.SectionCount + 1];       // cm from root
			double[] diams = new double[treeWoodProperties.SectionCount + 1];

			double lastBarkThickness = 0;  // in mm.
			HeightFromGroundProperty hProp = null;
			DiameterUnderBarkProperty dubProp = null;
			for (int i = 0; i < treeWoodProperties.SectionCount; ++i) {
				hProp = (HeightFromGroundProperty)treeWoodProperties.GetProperty(typeof(HeightFromGroundProperty), i);
				dubProp = (DiameterUnderBarkProperty)treeWoodProperties.GetProperty(typeof(DiameterUnderBarkProperty), i);
				topsHeights[i] = (double)hProp.ValueAtLowerEnd;
				diams[i] = (double)dubProp.ValueAtLowerEnd;
			}

			// Requires at least one section, because with none hProp is still null here.
			topsHeights[treeWoodProperties.SectionCount] = (double)hProp.ValueAtUpperEnd;
			diams[treeWoodProperties.SectionCount] = (double)dubProp.ValueAtUpperEnd;

			// The first lower end seeds lastBarkThickness, so each section's lower value equals
			// the previous section's upper value.
			lastBarkThickness = calculateBarkThickness(topsHeights[0] / 10, diams[0]);
			for (int i = 0; i < treeWoodProperties.SectionCount; ++i) {
				double barkThickness = calculateBarkThickness(topsHeights[i+1] / 10, diams[i+1]);  // dm = 10 cm.
				treeWoodProperties.SetProperty(new BarkThicknessProperty(barkThickness, lastBarkThickness), i);
				lastBarkThickness = barkThickness;
			}
		}
	}

	/// <summary>
	/// Bark thickness (in mm) at either end of a cross section
	/// </summary>
	public class BarkThicknessProperty : TreeWoodCrossSectionPropertyBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="upperEndBarkThickness">bark thickness (in mm) measured at the upper end of the cross section (toward the smallest end)</param>
		/// <param name="lowerEndBarkThickness">bark thickness (in mm) measured at the lower end of the cross section (toward the root end)</param>
		public BarkThicknessProperty(double upperEndBarkThickness, double lowerEndBarkThickness)
			: base(upperEndBarkThickness, lowerEndBarkThickness) {
		}

		/// <summary>
		/// Name of property
		/// </summary>
		public override string Name {
			get {
				return "Bark thickness";
			}
		}

		/// <summary>
		/// Unit of property
		/// </summary>
		public override string Unit {
			get {
				return "mm";
			}
		}
	}
}
