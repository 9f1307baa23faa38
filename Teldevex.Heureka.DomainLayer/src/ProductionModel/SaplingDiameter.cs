using System;
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	/// <summary>
	/// Base class for sapling diameter estimation models.
	/// </summary>
	/// <remarks>
	/// GOTCHA: We should have some method to determine
	/// when assignsaplingposition is called. If it is
	/// called before we have a appropriate value of
	/// mean height, consequences may be irratating ...
	/// </remarks>
	internal interface ISaplingDiameter
	{
		void AssignSaplingDiameter(PredictionUnit p);

		void AssignSaplingDiameter(PredictionUnit p, Teldevex.Heureka.DomainLayer.Forest.Tree sapling);
	}

	/// <summary>
	/// SaplingDiameter
	/// </summary>
	internal class SaplingDiameterElfving : ISaplingDiameter
	{
		/// <summary>
		/// AssignSaplingDiameter
		/// </summary>
		/// <param name="p"></param>
		public void AssignSaplingDiameter(PredictionUnit p)
		{
			assignSaplingDiameter(p, p.Trees.SaplingsOnly);
		}

		public void AssignSaplingDiameter(PredictionUnit p, Teldevex.Heureka.DomainLayer.Forest.Tree sapling)
		{
			assignSaplingDiameter(p, new Teldevex.Heureka.DomainLayer.Forest.Tree[] { sapling });
		}

		private void assignSaplingDiameter(PredictionUnit p, IList<Teldevex.Heureka.DomainLayer.Forest.Tree> saplingsToAssignDiameterTo)
		{
			Teldevex.Heureka.DomainLayer.Forest.TreeCollection.InnerTreeCollection saplings = p.Trees.SaplingsOnly;
			
			if (saplings.Count > 0)
			{            
                SaplingHeightCalculator heights = new SaplingHeightCalculator(saplings);
			    // The competition term uses before-state stems, because the
			    // SaplingHeightCalculator constructor defaults to before=true.
			    double totHeightSqr = heights.TotalHeightSqr;

				foreach (Teldevex.Heureka.DomainLayer.Forest.Tree s in saplingsToAssignDiameterTo)
				{
					double diameter;

					//
					// Below breast height
					//
					if (s.Height < 13)
					    diameter = 0;
					else
					{
						switch (s.SpeciesGroup)
						{
							case SpeciesGroupCode.Pine:    diameter = getSaplingDiameter(s.Height, totHeightSqr, ref pineCoeff); break;
							case SpeciesGroupCode.Spruce:  diameter = getSaplingDiameter(s.Height, totHeightSqr, ref spruceCoeff); break;
							case SpeciesGroupCode.Birch:   diameter = getSaplingDiameter(s.Height, totHeightSqr, ref birchCoeff); break;
							// Contorta shares the pine coefficients.
							case SpeciesGroupCode.Contorta:diameter = getSaplingDiameter(s.Height, totHeightSqr, ref pineCoeff); break;
							default: diameter = getSaplingDiameter(s.Height, totHeightSqr, ref otherCoeff); break;
						}
					}

					if ((diameter < 0) || (Double.IsNaN(diameter)))
						throw new Teldevex.Heureka.DomainLayer.HeurekaModelErrorException(
							"Invalid sapling diameter, must be >= 0");
						
					s.Diameter = (float)diameter;
				}
			}
			else if (saplingsToAssignDiameterTo.Count > 0)
			{
				//state inconsistency, we assign saplings to an empty sapling collection!
				throw new System.ArgumentOutOfRangeException(
					"Cannot assign diameter to saplings if prediction unit has no saplings");
			}
		}
		

		private static double[] pineCoeff = { 96, 1.1, -0.5 };
		private static double[] spruceCoeff = { 18, 0.9, -0.3 };

		private static double[] birchCoeff = { 50, 1.3, -0.5 };
		private static double[] otherCoeff = { 75, 1.2, -0.5 };

		private static double getSaplingDiameter(double height, double totHeightSqr,
													ref double[] c)
		{
			// D = c0*(h*0.1 - c1)^2 * (totHeightSqr+200)^c2. A negative c2 makes denser sapling
			// cover shrink the diameter. Example for pine with h=20, totHeightSqr=0:
			// 96*0.81*200^-0.5, about 5.5, so the diameter is about 2.35.
			double D = c[0] *
				Math.Pow((double)(height * 0.1 - c[1]), 2)
				* Math.Pow(totHeightSqr + 200, c[2]);
			
			return Math.Sqrt(D);
		}
	}

    /// <summary>
    /// Calculates total height squared and mean height for saplings
    /// </summary>
    public class SaplingHeightCalculator
    {
        #region Methods
        
        private double _TotalHeightSqr;
        private double _MeanHeight;

        private SaplingHeightCalculator()
        {
        }
		/// <summary>
		/// Retrieves the heights of all saplings in the prediction unit
		/// </summary>
		/// <param name="saplings">The saplings of the prediction unit</param>
		/// <param name="before">true if the before heights should be calculated, otherwise false</param>
        public SaplingHeightCalculator(Teldevex.Heureka.DomainLayer.Forest.TreeCollection.InnerTreeCollection saplings, bool before = true)
        {
		    double totalHeightSum = 0.0;
			_TotalHeightSqr = 0.0;
			_MeanHeight = 0.0;
		
            foreach (Teldevex.Heureka.DomainLayer.Forest.Tree t in saplings)
            {
                // Each tree's height is weighted by its stem count. The mean height is the
                // stem-weighted sum of height squared divided by the sum of height, so taller
                // trees count for more.
                double tmp = t.GetStems(before) * t.Height;
				totalHeightSum += tmp;
                _TotalHeightSqr += tmp * t.Height;
            }
			
            // Both sums are scaled by the unit's tree expansion factor, using different factors
            // (0.001 and 0.0001). As a result, MeanHeight is 0.1 times the plain ratio of height
            // squared to height.
            totalHeightSum *= saplings.PredictionUnit.TreeExpansionFactor * 0.001;
            _TotalHeightSqr *= saplings.PredictionUnit.TreeExpansionFactor * 0.0001;

            // If there are no stems, or the total height is zero, the mean height stays 0 instead
            // of dividing by zero.
            if (totalHeightSum > 0)
                _MeanHeight = _TotalHeightSqr/totalHeightSum;

            if ((_MeanHeight < 0) || (Double.IsNaN(_MeanHeight)))
                throw new Teldevex.Heureka.DomainLayer.HeurekaModelErrorException(
                    "Invalid mean height value, must be >= 0");
        }

        public double TotalHeightSqr
        {
            get { return _TotalHeightSqr; }
        }

        public double MeanHeight
        {
            get { return _MeanHeight; }
        }
        

        #endregion
    }
}
