/*
 * Predicts each tree's relative crown length with a linear regression on the tree's diameter and
 * breast-height age plus site and stand variables, and caps the result at 0.95. The site and stand
 * variables are read by initCommonVariables into fields, and the coefficient set is then chosen
 * from region and species group. The array method reloads those fields on every call. The
 * single-tree method reloads them only when the cached prediction unit or period differs from the
 * requested one.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	/// <summary>
	/// Summary description for TreeCrownLength.
	/// </summary>
	public class TreeCrownLength
	{
        /// <summary>
        /// Each set holds 15 coefficients in the order getTreeRelativeCrownLength uses them, so
        /// every array must keep exactly 15 entries. A zero entry drops that term for the set.
        /// </summary>
        static private readonly double[] 
            pineNorthCoeff = {    -0.558,     -12.400, 2162.000,  -0.004168,    0.00001565,  0.0,  0.019024,    0.0, 0.22720,    0.0,  -0.034600,     0.0,  0.048000,     0.0,  -0.006400},
            pineMiddleCoeff = {    2.974,     -29.570, 4319.000,  -0.005376,    0.00002093,  -0.000289,  -0.039109, -0.010615, 0.38330, 0.00017792,  -0.088100,     0.0,  0.030000,     0.0, 0.060000},
            pineSouthCoeff = {     0.892,     -53.000, 5222.000,  -0.005926,    0.00002342,  -0.000420,        0.0,       0.0,   0.15540,    0.0,         0.0,        0.0196,      0.0519,  -0.0772,   0.0667},
            spruceNorthCoeff = {   0.799,     -38.290, 1289.000,  -0.004510,    0.00001838,  -0.000604800,  0.008257,    0.0,   0.05840,    0.0,  -0.016800,     0.0,  0.009800,  -0.067900, -0.015700},
            spruceSouthCoeff = {   1.153,     -37.040, 2420.000,  -0.004108,    0.00001980,  -0.000281,        0.0,       0.0,   0.16200,    0.0,   0.041000, 0.019500, 0.025000,  -0.154000,     0.0};
		
		PartOfSweden _partOfSweden;
		double _siteIndex;
		double _latitude;
		double _altitude;
		double _maxDiameter;
		double _spruceProp;
		int _county;
		int _split;
		int _zon;

		// caching stuff
		Teldevex.Heureka.DomainLayer.Forest.PredictionUnit _predictionUnit;
		/// <summary>
		/// Together with _predictionUnit this is the cache key; it is compared against the
		/// requested period before the fields are reused.
		/// </summary>
		int _period;
		
		public double [] GetRelativeTreeCrownLength(PredictionUnit pUnit, int period)
		{
			// Results line up with this collection's enumeration order, and ingrown trees are
			// included.
			TreeCollection.InnerTreeCollection trees = pUnit.Trees.TreesAndIngrownTrees;
			double [] rv = new double[trees.Count];
			
			// An empty collection returns a zero-length array without reading any site data.
			if (trees.Count > 0)
			{
                // This has to run before getCoefficientArray, because that method reads
                // _partOfSweden.
                initCommonVariables(pUnit, period);

                int i = 0;
                foreach (Tree tree in trees)
                {
                    double[] coeff = getCoefficientArray(tree);
                    rv[i++] = getTreeRelativeCrownLength(tree, period, coeff);
                }
			}

			return rv;
		}

        public double GetRelativeTreeCrownLength(Tree aTree, int period)
        {
            // The fields are reloaded when nothing is cached yet, when the period differs, or when
            // the tree belongs to another prediction unit. A run of trees from the same unit and
            // period therefore reads the site data only once.
            if ((_predictionUnit == null) || (_period != period) || !_predictionUnit.Equals(aTree.PredictionUnit))
            {
                initCommonVariables(aTree.PredictionUnit, period);
            }
            return getTreeRelativeCrownLength(aTree, period, getCoefficientArray(aTree));
        }

        private double[] getCoefficientArray(Tree aTree)
        {
            // Middle-region spruce shares the north spruce set. Any species group other than pine
            // or spruce, or any region value not matched here, falls through to the north pine
            // set.
            if ((_partOfSweden == PartOfSweden.North) && (aTree.SpeciesGroup == SpeciesGroupCode.Pine))
            {
                return pineNorthCoeff;
            }
            else if ((_partOfSweden == PartOfSweden.Middle) && (aTree.SpeciesGroup == SpeciesGroupCode.Pine))
            {
                return pineMiddleCoeff;
            }
            else if ((_partOfSweden == PartOfSweden.South) && (aTree.SpeciesGroup == SpeciesGroupCode.Pine))
            {
                return pineSouthCoeff;
            }
            else if ((_partOfSweden == PartOfSweden.North || _partOfSweden == PartOfSweden.Middle) && (aTree.SpeciesGroup == SpeciesGroupCode.Spruce))
            {
                return spruceNorthCoeff;
            }
            else if ((_partOfSweden == PartOfSweden.South) && (aTree.SpeciesGroup == SpeciesGroupCode.Spruce))
            {
                return spruceSouthCoeff;
            }
            return pineNorthCoeff;
        }

		
		double getTreeRelativeCrownLength(Tree aTree, int period, double[] coeff)
		{
			double rv = 0;

            // The diameter is scaled by 10 before entering the 1/(d+50) terms; for example, 25
            // becomes 250, giving 1/300 and 1/90000.
            double d = aTree.DiameterArray[period] * 10f;
            double agebh = aTree.AgeBHArray[period];

			// The unscaled diameter is divided by the largest diameter in the before-state of the
			// period, so the largest tree gets 1.
			double derel = aTree.DiameterArray[period] / _maxDiameter;

			rv =  coeff[0] + 
				(1.0  / (d + 50.0)) * coeff[1] + 
				(1.0 / Math.Pow(d + 50.0, 2)) * coeff[2] +
				agebh * coeff[3] + 
				(Math.Pow(agebh, 2)) * coeff[4] + 
				_siteIndex * coeff[5] + 
				_latitude * coeff[6] + 
				_altitude * coeff[7] + 
				derel * coeff[8] +  
				_latitude * _altitude * coeff[9] + 
				Math.Pow(derel, 2) * coeff[10]+ 
				_county * coeff[11] + 
				_split * coeff[12] + 
				_spruceProp * coeff[13] + 
				_zon * coeff[14];

			// Only the upper end is bounded here; there is no lower limit.
			if (rv > 0.95)
				rv  = 0.95;

			return rv;
		}

        void initCommonVariables(PredictionUnit pUnit, int period)
        {
            // caching
            _predictionUnit = pUnit;
            _period = period;
            
            _partOfSweden = pUnit.SiteData.PartOfSweden;
            _siteIndex = pUnit.BeforeArray[period].SiteIndex;
            _latitude = pUnit.SiteData.Latitude;
            _altitude = pUnit.SiteData.Altitude;
            _maxDiameter = pUnit.Trees.GetBefore(period).MaxDiameter;
            // This indicator is 1 when the county is one of the six listed codes and 0 otherwise.
            _county = (pUnit.SiteData.County == CountyCode.U) || 
                (pUnit.SiteData.County == CountyCode.AB) || 
                (pUnit.SiteData.County == CountyCode.H) || 
                (pUnit.SiteData.County == CountyCode.E) || 
                (pUnit.SiteData.County == CountyCode.C) || 
                (pUnit.SiteData.County == CountyCode.D) ? 1 : 0;

            _split = pUnit.SiteData.Split ? 1 : 0;
            _zon = ((pUnit.SiteData.DistanceToCoast < 50) && ((pUnit.SiteData.County == CountyCode.I) || (_partOfSweden == PartOfSweden.North))) ? 1 : 0;

            // The spruce share comes from the period's before-state and counts the overstorey.
            _spruceProp = pUnit.Trees.GetBefore(period).SpeciesDistributionInclOverstorey[SpeciesGroupCode.Spruce];
        }
	}
}
