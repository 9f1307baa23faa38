/*
 * Holds the fixed regression coefficient sets for low-productive land and picks one by land-use
 * class and species group. A static constructor builds a 3×3 table from the three literal arrays,
 * with one row per land-use class and one column per species group. Every lookup through
 * GetCoefficients therefore reads a shared, read-only instance that already exists. Each instance
 * exposes seventeen named coefficients: the A and B values drive the height curve H1 here, the C
 * values are read by the height-increment model and the D values by the diameter-growth model.
 * IsLowProductive separately classifies a treatment unit by its current land-use code.
 */
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    public class NystromCoefficients 
    {        
		//Coefficients on which postion in array they are indexed by
		private static NystromCoefficients[,] _coefficients;
		/// <summary>
		/// Coefficients on which postion in array they are indexed by
		/// </summary>
		/// <param name="nfiLandUse">NFI Land use class</param>
		/// <param name="species">Species group</param>
		/// <returns>NystromCoefficients or null if not found</returns>
		public static NystromCoefficients GetCoefficients(NFILandUse nfiLandUse,SpeciesGroupCode species)
		{
			// Land-use classes other than the three matched below keep this default and fall
			// through to row 1, the Myr row.
			int indexNFI = 1;
			if(nfiLandUse== NFILandUse.Fjallbarrskog){indexNFI = 0;}
			else if(nfiLandUse==NFILandUse.Myr){indexNFI = 1;}
			else if(nfiLandUse==NFILandUse.Berg){indexNFI = 2;}
			// Species groups that are not pine, spruce or deciduous keep column 0 and get the pine
			// coefficients, so both indexes always stay within 0 to 2.
			int indexSpecies=0;
			if(species==SpeciesGroupCode.Pine){indexSpecies=0;}
			else if(species==SpeciesGroupCode.Spruce){indexSpecies=1;}
			else if(SpeciesCodeConverter.Deciduous.Contains(species))
			{
				indexSpecies=2;
			}
			return _coefficients[indexNFI,indexSpecies];   		
		}
		/// <summary>
		/// Only productive forest, grassland and cropland count as not low-productive; every other
		/// land-use code reaches the default branch and returns true.
		/// </summary>
		public static bool IsLowProductive(TreatmentUnit tUnit, int period)
		{
			switch (tUnit.CurrentLandUseCode)
			{
				case LandUseCode.ForestProductive:
				case LandUseCode.Grassland:
				case LandUseCode.Cropland:
					return false;
				default:
					return true;
			}
		}
		/// <summary>
		/// Convenience overload that passes the unit's current period.
		/// </summary>
		public static bool IsLowProductive(TreatmentUnit tUnit)
		{
			return IsLowProductive(tUnit,tUnit.CurrentPeriod);
		}

        

        #region Instance Stuff
        public readonly double A0;
		public readonly double A1;
		public readonly double A2;
		public readonly double A3;
		public readonly double B2;
		public readonly double C0;
		public readonly double C1;
		public readonly double C2;
		public readonly double C3;
		public readonly double C4;
		public readonly double D0;
		public readonly double D1;
		public readonly double D2;
		public readonly double D3;
		public readonly double D4;
		public readonly double D5;
		public readonly double D6;
        #endregion

        #region Constructors
        /// <summary>
        /// The seventeen entries map in order to A0–A3, B2, C0–C4 and D0–D6; a row shorter than 17
        /// throws IndexOutOfRangeException.
        /// </summary>
        private NystromCoefficients(double[] values)
        {
            A0 = values[0];
            A1 = values[1];
            A2 = values[2];
            A3 = values[3];
            B2 = values[4];
            C0 = values[5];
            C1 = values[6];
            C2 = values[7];
            C3 = values[8];
            C4 = values[9];
            D0 = values[10];
            D1 = values[11];
            D2 = values[12];
            D3 = values[13];
            D4 = values[14];
            D5 = values[15];
            D6 = values[16];
        }
        #endregion

        #region Initial Data
        /// <summary>
        /// Each array holds three rows in the species order pine, spruce, deciduous, matching the
        /// column index in GetCoefficients; fjall, myr and berg become table rows 0, 1 and 2.
        /// </summary>
        static private readonly double[][] fjall = new double[][]{ new double[] { -7.74276,8.971933,1.26222,-0.08539,-0.0976,5.329245,1.066082,-2.47253,0,0,0.409706,0.011185,0.725437,-0.13342,0.412867,0,0},
                                                                  new double[] { -5.18159,8.289834,1.968848,-0.10149,-0.01405,4.016209,1.086912,-1.94212,0,0,2.376878,0.033111,0.37697,-0.13068,0,0.329624,-0.33196},
                                                                  new double[] { -3.05849,6.948973,1.578386,-0.12217,-0.05705,0,-11.7217,4.351505,1.739716,0,1.754625,0.064347,0,-0.3046,0,0.473859,-0.1528}};
        static private readonly double[][] myr = new double[][]{ new double[] { -5.29729,8.680138,1.261605,-0.06197,-0.06167,2.648051,0.844691,-0.50822,0,0.344454,0.057438,0.04723,0.554151,0,0.17931,0.385642,0 },
                                                                 new double[] { -2.29144,7.401335,1.708335,-0.09053,-0.02969,-1.28026,0.755562,0.675348,0.331226,0,-5.47289,0.048583,1.126917,-0.06741,0.910244,0.388437,0 },
                                                                 new double[] { -3.20686,7.650099,1.384393,-0.11269,-0.09445,-4.51267,0.80844,-0.66113,1.146388,0,-2.89319,0.058571,0.422501,0,0.570545,0.246271,0 }};
        static private readonly double[][] berg = new double[][]{new double[] { -8.92383,9.300155,1.217319,-0.03437,-0.05376,-1.17905,0.970348,-0.97923,0.610316,0,-8.43075,0.03069,0.534106,-0.37391,1.64863,0,0 },
                                                                 new double[] { -3.73346,9.830835,1.254523,-0.05769,-0.04408,-8.96516,0.946981,0,1.447385,0,-11.6663,0.043038,0.35484,-0.36405,2.101282,0,0 },
                                                                 new double[] { -9.1548,9.864697,1.264667,-0.08085,-0.08058,-7.69611,0.606513,1.555863,1.212922,0,-11.384,0.041469,1.176739,-0.13473,1.870065,0,0 }};
        #endregion

        #region Fixed Functions
        /// <summary>
        /// Runs once before the first static access, so GetCoefficients never sees an unbuilt
        /// table; cell [land use, species] is built from the species row of the matching array.
        /// </summary>
        static NystromCoefficients()
		{
			_coefficients = new NystromCoefficients[3,3];
			for(int i=0;i<3;i++)
			{
				_coefficients[0,i] = new NystromCoefficients(fjall[i]);
				_coefficients[1,i] = new NystromCoefficients(myr[i]);
				_coefficients[2,i] = new NystromCoefficients(berg[i]);
			}
		}
        /// <summary>
        /// Tree height function
        /// </summary>
        /// <param name="dbh">diameter of tree in cm (breast height)</param>
        /// <param name="hgv">site index (hgv)</param>
        /// <param name="age">age of stand (Period 3 of huvklass)</param>
        /// <returns></returns>
        public double H1(double dbh, double hgv, double age)
		{
            // When dbh is 0 and B3 is positive, dbh^B3 is 0 and the bracket is 1 − e^0 = 0, so the
            // height is exactly 1.3. Every table row has a negative B2, so as dbh grows the
            // bracket approaches 1 and the height approaches 1.3 + B1.
            return (1.3 + B1(hgv) * (1 - Math.Exp(B2 * Math.Pow(dbh,B3(age)))));
		}
        /// <summary>
        /// Calculation of b3
        /// </summary>
        /// <param name="age">age of stand</param>
        /// <returns></returns>
        public double B3(double age)
        {
            // Exponent on dbh that shifts with the logarithm of age; age must be positive, and at
            // age 1 the result is just A2, which is 1.26222 for the fjall pine row.
            return A2 + A3 * Math.Log(age);
        }
        /// <summary>
        /// Calculation of b1
        /// </summary>
        /// <param name="hgv">site index / hgv</param>
        /// <returns></returns>
        public double B1(double hgv)
        {
            // Height span above 1.3 as a function of log hgv; hgv must be positive, and for the
            // fjall pine row hgv = e gives −7.74276 + 8.971933 = 1.229173.
            return A0 + A1 * Math.Log(hgv);
        }
        #endregion
	}	
}
