using System;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	public class TaperEdgrenNylinder
	{
		private double DBAS;
		private double DBAS100;
		private double HTOT;
		private double FLX;
		private double[] P123;

		#region Characteristics

		public enum EdgrenNylinderRegion
		{
			South,
			North
		};

		public enum EdgrenNylinderSpecies
		{
			PineOrLeaf,
			Spruce
		}

		/// <summary>
		/// All species values in declaration order, from Enum.GetValues.
		/// </summary>
		public static readonly EdgrenNylinderSpecies[] EdgrenNylinderSpecises = (EdgrenNylinderSpecies[])Enum.GetValues(typeof(EdgrenNylinderSpecies));

		private static readonly EdgrenNylinderParameters[][] _parameters = {
			new EdgrenNylinderParameters[]{
				new EdgrenNylinderParameters(EdgrenNylinderRegion.South, EdgrenNylinderSpecies.PineOrLeaf),
				new EdgrenNylinderParameters(EdgrenNylinderRegion.South, EdgrenNylinderSpecies.Spruce) },
			new EdgrenNylinderParameters[]{
				new EdgrenNylinderParameters(EdgrenNylinderRegion.North, EdgrenNylinderSpecies.PineOrLeaf),
				new EdgrenNylinderParameters(EdgrenNylinderRegion.North, EdgrenNylinderSpecies.Spruce) }
		};

		/// <summary>
		/// Parameter set for one region and species; the arrays are shared static instances and
		/// must not be modified by callers.
		/// </summary>
		private class EdgrenNylinderParameters
		{
			static readonly double[] formNumberPineNorth = { 463.55, 699.14, 34.36, 0 };
			static readonly double[] formNumberPineSouth = { 408.49, 798.46, 72.89, 0 };

			static readonly double[] formNumberSpruceNorth = { 193.84 , 1467.46, 267.26, -700.45 };
			static readonly double[] formNumberSpruceSouth = { 245.57, 1369.89, 219.34, -587.65 };

			static readonly double[] formQuotientPineNorth = { 0.2930, 0.00669, -0.001384, 0.6348 };
			static readonly double[] formQuotientPineSouth = { 0.3720, 0.008742, -0.003263, 0.4929 };

			static readonly double[] formQuotientSpruceNorth = { 0.239, 0.01046, -0.004407, 0.6532 };
			static readonly double[] formQuotientSpruceSouth = { 0.209, 0.00859, -0.003157, 0.7385 };

			static readonly double[] inflexionPointPineNorth = { 0.0527, 0.9 };
			static readonly double[] inflexionPointPineSouth = { 0.06873, 0.8 };

			static readonly double[] inflexionPointSpruceNorth = { 0.08631, 0.5 };
			static readonly double[] inflexionPointSpruceSouth = { 0.06731, 0.8 };


			/// <summary>
			/// Each row is one stem function; the first value is not read by the taper code, and
			/// values 1..4 are read as P123[1..4] with the row's first value at P123[0].
			/// </summary>
			static readonly double[][] stemFunctionPineNorth = {
				new double[]   { 0.62, 1.228, 13.321, 311.68, 172.85 },
				new double[]  { 1.594, 1.506, 12.657, 160.29, 167.68 },
				new double[]  { 3.24, 2.493, 12.177, 106.67, 128.16 },
				new double[]  { 6.32, 4.488, 11.88, 77.416, 94.947 },
				new double[]  { 13.056, 6.602, 11.759, 57.767, 81.725 },
				new double[]  { 32.307, 7.594, 11.753, 42.808, 80.776 } };

			static readonly double[][] stemFunctionSpruceNorth = {
				new double[]  { 0.62, 1.422, 14.883, 286.36, 140.91 },
				new double[]  { 1.594, 1.976, 13.784, 151.04, 127.89 },
				new double[]  { 3.24, 2.906, 12.906, 102.7, 110.68 },
				new double[]  { 6.32, 3.759, 12.099, 76.543, 105.15 },
				new double[]  { 13.056, 4.026, 11.321, 59.096, 112.59 },
				new double[]  { 32.012, 3.595, 10.54, 45.754, 134.76 } };

			static readonly double[][] stemFunctionPineSouth = {
				new double[]   { 0.62, 0.3694, 14.948, 285.28, 458.59 },
				new double[]   { 1.594, 0.4251, 14.214, 147.44, 463.07 },
				new double[]   { 3.24, 1.529, 13.646, 98.601, 171.7 },
				new double[]   { 6.32, 3.974, 13.24, 71.915, 95.286 },
				new double[]   { 13.07, 5.51, 12.951, 54.05, 84.904 },
				new double[]   { 33.502, 6.445, 12.755, 39.982, 83.659 } };

			static readonly double[][] stemFunctionSpruceSouth = {
				new double[]   { 0.62, 0.923, 14.818, 287.44, 202.65 },
				new double[]   { 1.594, 1.093, 14.032, 148.97, 202.51 },
				new double[]   { 3.24, 2.164, 13.479, 99.532, 132.69 },
				new double[]   { 6.32, 3.324, 13.04, 72.736, 108.43 },
				new double[]   { 13.059, 4.463, 12.775, 54.618, 97.49 },
				new double[] { 33.208, 5.586, 12.578, 40.509, 91.77 } };

			private double[] _formNumbers;
			public double[] FormNumbers { get { return _formNumbers; } }

			private double[] _formQoutients;
			public double[] FormQoutients { get { return _formQoutients; } }

			private double[] _inflexionPoints;
			public double[] InflexionPoints { get { return _inflexionPoints; } }

			private double[][] _stemFunction;
			public double[][] StemFunction { get { return _stemFunction; } }

			public EdgrenNylinderParameters(EdgrenNylinderRegion region, EdgrenNylinderSpecies species)
			{
				switch (region)
				{
					case EdgrenNylinderRegion.South:
						switch (species)
						{
							case EdgrenNylinderSpecies.PineOrLeaf:
								_formNumbers = formNumberPineSouth;
								_formQoutients = formQuotientPineSouth;
								_inflexionPoints = inflexionPointPineSouth;
								_stemFunction = stemFunctionPineSouth;
								break;
							case EdgrenNylinderSpecies.Spruce:
								_formNumbers = formNumberSpruceSouth;
								_formQoutients = formQuotientSpruceSouth;
								_inflexionPoints = inflexionPointSpruceSouth;
								_stemFunction = stemFunctionSpruceSouth;
								break;
						}
						break;
					case EdgrenNylinderRegion.North:
						switch (species)
						{
							case EdgrenNylinderSpecies.PineOrLeaf:
								_formNumbers = formNumberPineNorth;
								_formQoutients = formQuotientPineNorth;
								_inflexionPoints = inflexionPointPineNorth;
								_stemFunction = stemFunctionPineNorth;
								break;
							case EdgrenNylinderSpecies.Spruce:
								_formNumbers = formNumberSpruceNorth;
								_formQoutients = formQuotientSpruceNorth;
								_inflexionPoints = inflexionPointSpruceNorth;
								_stemFunction = stemFunctionSpruceNorth;
								break;
						}
						break;
				}
			}
		}
		#endregion Characteristics

		#region Object Constructors

		public TaperEdgrenNylinder(int period, Tree tree, double barkThickness)
		{
			initialize(period, tree, barkThickness);
		}

		public TaperEdgrenNylinder(EdgrenNylinderRegion region, Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode speciesGroup, double height, double diameterUnderBark)
		{
			initialize(region, GetSpecies(speciesGroup), height, diameterUnderBark);
		}

		public TaperEdgrenNylinder(double latitude, Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode speciesGroup, double height, double diameterUnderBark)
		{
			initialize(GetRegion(latitude), GetSpecies(speciesGroup), height, diameterUnderBark);
		}

		#endregion Constructors

		public void GetHeights(double minTopDiameter,
			double minDiameterQuality1, double minDiameterQuality2, double minDiameterQuality3,
			double maxHeightQuality1, double maxHeightQuality2, double maxHeightQuality3,
			out double heightToQuality1, out double heightToQuality2, out double heightToQuality3,
			out double heightToTop, out double heightToStub)
		{

			double[] heightToQuality = new double[3];
			double[] minDiameterQuality = new double[] { minDiameterQuality1, minDiameterQuality2, minDiameterQuality3 };

			// Diameterlimits for different bucking rules
			double butDiameterLimit = GetDiameter(1.3);
			// The diameters at breast height, at the inflexion point and at 60 % of height mark
			// where each inverse formula below applies; a limit above breast-height diameter
			// yields height 0.
			double middleDiameterLimit = GetDiameter(FLX * HTOT);
			double upperDiameterLimit = GetDiameter(0.6 * HTOT);

			// Height to stump ("hojd till stubbsnitt") no limit specified in UpBAS 8.1.4 comment = (57-69)/Hojdning*Hojdningavstand*(D1,3/89)^1,5
			// The fact that this should be multiplied with HOJD/6 (=Hojdningavstand) makes this 1 cm
			// (D1,3/89)^1,5 where D1,3=16 cm refers to the measurement used on the collection of data
			heightToStub = 0.01 * HTOT;

			// To get the diameter over 60 % of the tree height in the Edgren function we can only obtain the diameter as a function of the height
			// but for calculating height at ant specified diameter we need a fujnction that take diameter as input
			// This is done by giving the heights calucalted with the function GetDiameter(Height) a lower separation
			// distance (only th upper than the border for whitch equatiopns are used)

			double D2_PROP = minTopDiameter / DBAS * 100.0;

			// Calculate the Height corrsponding to the minimun top diameter certain distance in all cases the upper (deriveadabel point)
			if (minTopDiameter > butDiameterLimit)
			{
				// Under breast hight
				heightToTop = 0.0;
			}
			else if (minTopDiameter >= middleDiameterLimit)
			{
				// Middle part
				heightToTop = HTOT * (Math.Pow(10, (100.0 - D2_PROP) / P123[2]) - 1.0) / 10000.0;
			}
			else if (minTopDiameter > upperDiameterLimit)
			{
				// Upper part
				heightToTop = HTOT * (1.0 + (1.0 - Math.Pow(10.0, D2_PROP / P123[3])) / P123[0]);
			}
			else
			{

				// Inverse of the top part of GetDiameter, solving the same logarithm for height.
				heightToTop = HTOT * (1.0 + (1.0 - Math.Pow(10.0, D2_PROP / P123[4])) / P123[1]);
			}

			// Compute the heights to the different diameter limits
			for (int q = 0; q < 3; q++)
			{
				// Diameter limit as a percent of DBAS, the same scale GetDiameter produces before
				// multiplying by DBAS100.
				double D1_PROP = minDiameterQuality[q] / DBAS * 100.0;

				if (minDiameterQuality[q] > butDiameterLimit)
				{
					// Under breast hight
					heightToQuality[q] = 0.0;
				}
				else if (minDiameterQuality[q] >= middleDiameterLimit)
				{
					// Middle part
					heightToQuality[q] = HTOT * (Math.Pow(10, (100.0 - D1_PROP) / P123[2]) - 1.0) / 10000.0;
				}
				else if (minDiameterQuality[q] >= upperDiameterLimit)
				{
					// Upper part
					heightToQuality[q] = HTOT * (1.0 + (1.0 - Math.Pow(10.0, D1_PROP / P123[3])) / P123[0]);
				}
				else
				{
					// Unlike the top-diameter branch, a limit exactly equal to the 60 % diameter
					// falls into the upper-part formula here.
					heightToQuality[q] = HTOT * (1.0 + (1.0 - Math.Pow(10.0, D1_PROP / P123[4])) / P123[1]);
				}
				// Set upper limit for the lenght

				heightToQuality[q] = Math.Min(heightToQuality[q], heightToTop);
			}

			// Return the logs
			heightToQuality1 = Math.Min(maxHeightQuality1, heightToQuality[0]);
			// Each quality height is capped by the top height first and then by its own maximum,
			// so it never exceeds either.
			heightToQuality2 = Math.Min(maxHeightQuality2, heightToQuality[1]);
			heightToQuality3 = Math.Min(maxHeightQuality3, heightToQuality[2]);
		}





		public double GetDiameter(double height)
		{
			double hd = height / HTOT;
			double result;

			// Three-part stem curve in relative height hd = height/HTOT: a logarithmic butt part
			// below the inflexion point FLX, then two upper parts split at 0.6 of total height.
			// The result is P123 percent of DBAS100, so it is in the same units as the diameter
			// under bark given to initialize.
			if (hd < FLX) result = (100 - P123[2] * Math.Log10(1 + 10000 * hd)) * DBAS100;
			else if (hd < 0.6) result = P123[3] * Math.Log10(1 + (1 - hd) * P123[0]) * DBAS100;
			else result = P123[4] * Math.Log10(1 + (1 - hd) * P123[1]) * DBAS100;

			return result;
		}



		/// <summary>
		/// Gets the volume under bark
		/// </summary>
		/// <param name="heightLow">Height to lower limit</param>
		/// <param name="heightHigh">Height to upper limit</param>
		/// <returns>Volume under bark in cubic meters</returns>
		public double VolumeUnderBark(double heightLow, double heightHigh)
		{
			const double PI_4 = Math.PI / 4.0;
			double volume = 0.0;

			// Integrates in 0.1 m slices using the midpoint diameter; a range of 2.35 m gives 23
			// slices and the last 0.05 m is dropped. A range under 0.1 m, or a reversed one,
			// returns 0.
			int numberOfSteps = (int)((heightHigh - heightLow) * 10.0);

			for (int i = 0; i < numberOfSteps; i++)
			{
				double diameter = GetDiameter(heightLow + 0.05 + i * 0.1);
				// Area pi/4 * d^2 times slice length 0.1, divided by 10000 to convert the squared
				// diameter term, so the total is in cubic metres for a diameter in cm.
				volume += diameter * diameter * (PI_4 / 10000.0) * 0.1;
			}

			return volume;
		}

		#region Private Methods

		private void initialize(int period, Tree tree, double barkThickness)
		{
			// Height in the tree arrays is divided by 10 before use, and double the bark thickness
			// is taken off the diameter, so barkThickness is a single-sided thickness in the same
			// unit as DiameterArray.
			double height = tree.HeightArray[period] / 10.0;
			double diameterUnderBark = tree.DiameterArray[period] - 2.0 * barkThickness;

			EdgrenNylinderRegion region = GetRegion(tree);
			EdgrenNylinderSpecies species = GetSpecies(tree);
			initialize(region, species, height, diameterUnderBark);
		}

		private void initialize(EdgrenNylinderRegion region, EdgrenNylinderSpecies species, double height, double diameterUnderBark)
		{
			// Indexed by enum value, so the row order in _parameters must match the declaration
			// order of EdgrenNylinderRegion (South, North) and the column order must match
			// EdgrenNylinderSpecies.
			EdgrenNylinderParameters param = _parameters[(int)region][(int)species];

			// Taperkurvans formtal se formel S.39 öuk-huvudversionen, Slutret S.123

			double FRM = param.FormNumbers[0] + param.FormNumbers[1] / height + param.FormNumbers[2] * height / diameterUnderBark + param.FormNumbers[3] * height / (diameterUnderBark * diameterUnderBark);

			// Formkvoten for standardtradet S.40 UPPL.BREV 98/05/07 UBASBST AV 1998-12-15

			double F12 = param.FormQoutients[0] + param.FormQoutients[1] * height + param.FormQoutients[2] * diameterUnderBark + param.FormQoutients[3] * FRM / 1000.0;

			// Avoiding unreasonable heights;
			if (F12 >= 1)
			{
				// The inflexion point divides by a power of (1 - F12), so a quotient of 1 or more
				// would give an infinite or undefined FLX.
				F12 = 0.99;
			}
			// Selecting which stemfunction to use;
			int k = (int)((F12 - 0.50) / 0.05 + 0.5) - 1;
			k = HMath.MinMax(0, k, 5);

			P123 = param.StemFunction[k];

			// Vippunkten for funktionen + omskalning av kurvan S.42;
			FLX = param.InflexionPoints[0] / Math.Pow(1.0 - F12, param.InflexionPoints[1]);

			// P1, Kvoten mellan indiameter vid bröskthöjd och diameter i centrum på denna höjd;
			//                         P1, x-värde på grafen
			double D1 = 1.3 / height;

			// P1 is the model diameter at breast height in percent, so DBAS100 rescales the curve
			// to pass through the measured diameter at 1.3 m. Only the butt and middle formulas
			// are tried here, so a tree where 1.3/height reaches 0.6 still uses the middle
			// formula.
			double P1 = D1 < FLX ? 100 - P123[2] * Math.Log10(1.0 + 10000.0 * D1) : P123[3] * Math.Log10(1 + (1 - D1) * P123[0]);

			// Division by P1 assumes P1 is non-zero; a tree whose breast height falls at a root of
			// the chosen formula would give an infinite scale.
			DBAS100 = diameterUnderBark / P1;

			// Insättning av kända storheter
			DBAS = 100 * DBAS100;
			HTOT = height;
		}

		#endregion Private Methods

		private static EdgrenNylinderSpecies GetSpecies(Tree tree)
		{
			return GetSpecies(tree.SpeciesGroup);
		}

		public static EdgrenNylinderSpecies GetSpecies(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode speciesGroup)
		{
			// Every species group except Spruce, including broadleaves, uses the pine parameters.
			return speciesGroup == Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode.Spruce ? EdgrenNylinderSpecies.Spruce : EdgrenNylinderSpecies.PineOrLeaf;
		}

		private static EdgrenNylinderRegion GetRegion(Tree tree)
		{
			return GetRegion(tree.PredictionUnit.SiteData.Latitude);
		}

		public static EdgrenNylinderRegion GetRegion(double latitude)
		{
			// Latitude 62.0 and above counts as North.
			return latitude < 62.0 ? EdgrenNylinderRegion.South : EdgrenNylinderRegion.North;
		}
	}
}
