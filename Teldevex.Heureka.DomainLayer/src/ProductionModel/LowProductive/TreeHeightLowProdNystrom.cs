/*
 * Predicts tree height on low-productive land, working in metres internally while the tree's
 * height array and the returned value are in decimetres. GetTreeHeight starts from the previous
 * period's height. If that height is zero, it first estimates a starting height: it uses the
 * site-index curve in NystromCoefficients when the unit has an external mean height, and the
 * nested alternative curve otherwise. After period 0 it applies the C-coefficient height model and
 * keeps the larger of the old and new heights. SetupForPredictionUnit must run first to set the
 * treatment unit and land-use class.
 */
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    public class TreeHeightLowProdNystrom : LowProdNystromBase, ITreeHeight, IPlugin
    { 

		#region Private Declarations
		private NFILandUse _nfiLandUse;
        #endregion

        /// <summary>
        /// Fallback starting-height curve with one coefficient set per species group; land use
        /// enters only through the Fjallbarrskog dummy in B1.
        /// </summary>
        private class NystromAlternativeHeightCoefficients
        {
            private static NystromAlternativeHeightCoefficients[] _coefficients;
            private static readonly double[][] coefficients = new double[][]{
                    new double[]{ 23.96614,-1.64366,24.61115,1.961117,3.791471,1.280213 },
                    new double[]{ 31.92088,-5.25316,26.36175,1.620458,2.594798,1.265063 },
                    new double[]{ 21.52356,-4.63223,17.86956,0.588577,3.029114,1.026696 }
                };


            /// <summary>
            /// Fills the three species slots in the order pine, spruce, deciduous, matching
            /// GetCoefficients below.
            /// </summary>
            static NystromAlternativeHeightCoefficients()
            {
                _coefficients = new NystromAlternativeHeightCoefficients[3];
                for (int i = 0; i < 3; i++)
                {
                    _coefficients[i] = new NystromAlternativeHeightCoefficients(coefficients[i]);
                    _coefficients[i] = new NystromAlternativeHeightCoefficients(coefficients[i]);
                    _coefficients[i] = new NystromAlternativeHeightCoefficients(coefficients[i]);
                }
            }

            #region Constructors
            private NystromAlternativeHeightCoefficients(double[] coefficients)
            {
                A0 = coefficients[0];
                A1 = coefficients[1];
                A2 = coefficients[2];
                A3 = coefficients[3];
                A4 = coefficients[4];
                A5 = coefficients[5];
            }
            #endregion

            #region Fixed Methods
            /// <summary>
            /// Same species mapping as NystromCoefficients: anything that is not pine, spruce or
            /// deciduous falls back to the pine slot 0.
            /// </summary>
            public static NystromAlternativeHeightCoefficients GetCoefficients(SpeciesGroupCode species)
            {
                int indexSpecies = 0;
                if (species == SpeciesGroupCode.Pine)
                { indexSpecies = 0; }
                else if (species == SpeciesGroupCode.Spruce)
                {
                    indexSpecies = 1;
                }
                else if (SpeciesCodeConverter.Deciduous.Contains(species))
                {
                    indexSpecies = 2;
                }
                return _coefficients[indexSpecies];
            }

            #endregion

            #region Instance Members
            public readonly double A0;
            public readonly double A1;
            public readonly double A2;
            public readonly double A3;
            public readonly double A4;
            public readonly double A5;
            /// <summary>
            /// Height is 1.3 plus B1 scaled by exp(−B2/(dbh + B3)); as dbh grows the exponent tends
            /// to 0 and the height tends to 1.3 + B1.
            /// </summary>
            public double H1(NFILandUse nfiLandUse, double reld, double dbh1, double ba)
            {
                return (1.3 + B1(nfiLandUse) * Math.Exp(-B2(reld) / (dbh1 + B3(ba))));
            }
            public double B1(NFILandUse nfiLandUse)
            {
                // A 0/1 dummy on Fjallbarrskog: for pine this gives 23.96614 − 1.64366 = 22.32248
                // there and 23.96614 on any other class.
                return A0 + A1 * (nfiLandUse == NFILandUse.Fjallbarrskog ? 1.0D : 0.0D);
            }
            public double B2(double reld)
            {
                // reld must be positive for the logarithm.
                return A2 + A3 * Math.Log(reld);
            }
            public double B3(double ba)
            {
                // ba must be positive for a finite logarithm.
                return A4 + A5 * Math.Log(ba);
            }
            #endregion
        }

        #region IPlugin Members
        public string Name
        {
            get
            {
                return "Low Production Nyström";
            }
        }

        #endregion

        #region ITreeHeight Members

        public void SetupForPredictionUnit(PredictionUnit p)
		{
            this.TreatmentUnit = p.TreatmentUnit;
			_nfiLandUse = GetAgoslag();
		}

        public double GetTreeHeight(Tree t, double periodLength = 5.0)
		{
			// currentPeriod indexes both the height and diameter arrays; at period 0 there is no
			// earlier entry, so the first stored height is used.
			int currentPeriod = TreatmentUnit.CurrentPeriod;
			//previous tree height
			double tHeight = (currentPeriod <= 0 ? t.HeightArray[0] : t.HeightArray[currentPeriod-1]);

			// The early return below comes before the conversion to metres, so it hands back the
			// height still in decimetres.
			NystromCoefficients coeffs = NystromCoefficients.GetCoefficients(_nfiLandUse,t.SpeciesGroup);
			//cannot find coefficients then return same height as currently set
			if(coeffs == null)
				return tHeight;
			//decimeters to meters
			tHeight *= 0.1;


			//calculate height if the hegith is zero
			if(tHeight<double.Epsilon)
			{
				// The unit's external mean height goes in as the hgv argument of the site-index
				// curve; the tree's mean age must be positive for that curve's logarithm.
				if( TreatmentUnit.TreatmentUnitExternalData?.MeanHeight != null)
					tHeight = coeffs.H1(t.DiameterArray[currentPeriod],TreatmentUnit.TreatmentUnitExternalData.MeanHeight.Value,MeanAge(t,currentPeriod));
				else
					tHeight = NystromAlternativeHeightCoefficients.GetCoefficients(t.SpeciesGroup).H1(_nfiLandUse,RelativeDiameter(t,t.DiameterArray[currentPeriod]),t.DiameterArray[currentPeriod],GetBasalAreaPerHa(t.PredictionUnit));

			}
			//calculate new height if not the first period
			if(currentPeriod>0)
			{
				// tHeight must be above zero here for Math.Log. At period 0 this step is skipped,
				// so a nonzero stored height comes back unchanged after the round trip through
				// metres.
				double nheight = coeffs.C0 + coeffs.C1 * tHeight + coeffs.C2 * Math.Log(tHeight) + 
												  coeffs.C3 * Math.Log(TemperatureSum(t.PredictionUnit)) + coeffs.C4 * IsRich(t.PredictionUnit);
				// A smaller prediction is discarded, so the height never falls below the previous
				// period's value.
				if( nheight > tHeight )
					tHeight = nheight;
			}
			//Convert to decimeters
			return tHeight * 10;
		}
		#endregion
	}    
}
