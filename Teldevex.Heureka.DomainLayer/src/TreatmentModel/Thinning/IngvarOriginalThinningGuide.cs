/*
 * Supplies basal-area curve points for a thinning guide by choosing, per species group, a nested
 * calculator that evaluates intercept + slope × ln(dominant height) with coefficients looked up
 * from fixed tables. The outer class only decides which tables, site index and version setting
 * apply: pine, contorta and larch get the pine tables with the pine site index, and every other
 * group gets the spruce tables with the spruce site index. The calculator picks a table row from a
 * site-index class and a column from the integer value of the configured version. It then takes
 * the after-thinning level as 60 percent of the before level.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>Calculates thinning guide.</summary>
    public class IngvarOriginalThinningGuide
        : BasalAreaThinningGuideBase
    {
        /// <summary>
        /// Both constructors only forward to the base class; the dominant height, site indices and
        /// settings read by the factory methods below are inherited members, not declared in this
        /// class.
        /// </summary>
        public IngvarOriginalThinningGuide(double minThinningDiameter, TreatmentModelControlTable settings)
            : base(minThinningDiameter, settings)
        {
        }

        public IngvarOriginalThinningGuide(Forest.TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter, TreatmentModelControlTable settings)
            : base(treatmentUnit, domHeight, minThinningDiameter, settings)
        {
        }

        /// <summary>
        /// Any group other than pine, contorta and larch, broadleaves included, falls through the
        /// switch to the spruce calculator, so no species group throws here; each call builds a new
        /// calculator from the current height and site index.
        /// </summary>
        protected override IBasalAreaCalculator GetBasalAreaCalculator(SpeciesGroupCode speciesGroup)
        {
            switch (speciesGroup)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    return new BasalAreaCalculator(SpeciesGroupCode.Pine,
                                                   this.DomHeight,
                                                   this.SiteIndexPine,
                                                   Settings.IngvarThinningGuideVersionPine);
            }
            return new BasalAreaCalculator(SpeciesGroupCode.Spruce,
                                           this.DomHeight,
                                           this.SiteIndexSpruce,
                                           Settings.IngvarThinningGuideVersionSpruce);
        }

        /// <summary>
        /// Returns the same pine-table calculator as the pine branch above, with the pine site
        /// index and pine version setting.
        /// </summary>
        protected override IBasalAreaCalculator GetConiferBasalAreaCalculator()
        {
            return new IngvarOriginalThinningGuide.BasalAreaCalculator(SpeciesGroupCode.Pine,
                                                                       this.DomHeight,
                                                                       this.SiteIndexPine,
                                                                       Settings.IngvarThinningGuideVersionPine);
        }

        /// <summary>
        /// Identical to the conifer calculator: the default case also uses the pine tables.
        /// </summary>
        protected override IBasalAreaCalculator GetDefaultBasalAreaCalculator()
        {
            return new IngvarOriginalThinningGuide.BasalAreaCalculator(SpeciesGroupCode.Pine,
                                                                       this.DomHeight,
                                                                       this.SiteIndexPine,
                                                                       Settings.IngvarThinningGuideVersionPine);
        }

        /// <summary>Class that handles species specific basal area calculations. Only one species requires a special basal area calculation, the original thinning guide differs between Picea abies and all other species.</summary>
        private class BasalAreaCalculator : IBasalAreaCalculator
        {
            /// <summary>
            /// Height and site index are copied in at construction, so a calculator reflects the
            /// stand values at the moment the factory method ran, not later changes.
            /// </summary>
            private readonly double _domHeight;
            private readonly double _siteIndex;


            /// <summary>
            /// Only Spruce selects the spruce tables; any other value takes the pine tables in
            /// getBasalAreaCurvePoint.
            /// </summary>
            private readonly SpeciesGroupCode _speciesGroup;

            /// <summary>
            /// Its integer value is the column index into every coefficient row, and each row has
            /// five entries, so only values 0 to 4 avoid an IndexOutOfRangeException.
            /// </summary>
            private readonly IngvarThinningGuideVersion _ingvarVersion;

            internal BasalAreaCalculator(SpeciesGroupCode species, double domHeight, double siteIndex, IngvarThinningGuideVersion ingvarVersion)
            {
                _domHeight = domHeight;
                _siteIndex = siteIndex;
                _ingvarVersion = ingvarVersion;
                _speciesGroup = species;
            }

            /// <summary>
            /// Math.Log returns negative infinity for a height of 0 and NaN for a negative height,
            /// so only positive heights give a finite basal area. Example: height 20 (ln ≈ 3.00)
            /// with pine class 0 and column 0 gives -22.642 + 17.621 × 3.00 ≈ 30.1.
            /// </summary>
            private double calculateBasalArea(double intercept, double cLnDomHeight)
            {
                var domHeight = _domHeight;
                return intercept + cLnDomHeight * Math.Log(domHeight);
            }

            public double BasalAreaBefore
            {
                get { return getBasalAreaCurvePoint(); }
            }

            public double BasalAreaAfter
            {
                // No table holds separate after-thinning coefficients; the height-20 example
                // giving about 30.1 before yields about 18.1 after.
                get { return 0.6*getBasalAreaCurvePoint(); }
            }

            /// <summary>
            /// Recomputed on every property read: species picks the table pair, site-index class
            /// picks the row and version picks the column, and intercept and slope are always read
            /// from the same row and column.
            /// </summary>
            private double getBasalAreaCurvePoint()
            {
                int siteIndexClass;
                double intercept, cLnDomHeight;

                if (_speciesGroup == SpeciesGroupCode.Spruce)
                {
                    siteIndexClass = getSiteIndexClassSpruce();
                    intercept = SpruceCoeffIntercept[siteIndexClass][(int)_ingvarVersion];
                    cLnDomHeight = SpruceCoeffLnDomHeight[siteIndexClass][(int)_ingvarVersion];
                }
                else // (speciesGroup == SpeciesGroupCode.Pine)
                {
                    siteIndexClass = getSiteIndexClassPine();
                    intercept = PineCoeffIntercept[siteIndexClass][(int)_ingvarVersion];
                    cLnDomHeight = PineCoeffLnDomHeight[siteIndexClass][(int)_ingvarVersion];
                }
                return calculateBasalArea(intercept, cLnDomHeight);
            }

            /// <summary>
            /// Boundaries are inclusive: up to 17 is class 0, above 17 to 21 is class 1, above 21
            /// to 25 is class 2, higher is 3. So exactly 21 is class 1 and 24 is class 2, and NaN
            /// fails every test and lands in class 3.
            /// </summary>
            private int getSiteIndexClassPine()
            {
                if (_siteIndex <= 17)
                {
                    return 0;
                }
                if (_siteIndex <= 21)
                {
                    return 1;
                }
                if (_siteIndex <= 25)
                {
                    return 2;
                }
                return 3;
            }

            /// <summary>
            /// Same scheme for spruce with limits 22, 28 and 34, so site index 30 falls in class 2;
            /// the four classes match the four rows of each spruce table.
            /// </summary>
            private int getSiteIndexClassSpruce()
            {
                if (_siteIndex <= 22)
                {
                    return 0;
                }
                if (_siteIndex <= 28)
                {
                    return 1;
                }
                if (_siteIndex <= 34)
                {
                    return 2;
                }
                return 3;
            }
            // coefficient For Pinus silvestris
            static double[][] PineCoeffIntercept = new double[][]{ 
                                                          new double[]{ -22.642, -32.433, -27.835, -17.45, -12.852},     // INDEX >0.00, NUMEY(2)= 2.30, AUGPO= 0.887, Rv^2= 0.520
                                                          new double[]{ -8.4582, -17.148, -13.051,  -3.8656,   0.2313},     // INDEX >17.01 NUMEY(3)= 8.27, AUGPO= 2.098, Rv^2= 0.212
                                                          new double[]{ -10.823, -20.206, -15.72,  -5.9258,   -1.4399},      // INDEX >21.01 NUMEY(4)=52.69,  AUGPO= 1.237, Rv^2= 0.298
                                                          new double[]{ -10.523, -20.204, -15.54,  -5.505,  -0.8415}       // INDEX >25.01 NUMEY(5)=96.65,  AUGPO= 1.324, Rv^2= 0.371
                                                      };

            /// <summary>
            /// Rows and columns line up with the intercept table, so adding a class or version
            /// means extending all four tables together.
            /// </summary>
            static double[][] PineCoeffLnDomHeight = new double[][]{
                                                             new double[] { 17.621, 21.875, 19.858, 15.384, 13.367},    // INDEX >0.00, NUMEY(2)= 2.30, AUGPO= 0.887, Rv^2= 0.520
                                                             new double[] {12.905, 16.667, 14.874, 10.936, 9.144},    // INDEX >17.01 NUMEY(3)= 8.27, AUGPO= 2.098, Rv^2= 0.212                                                                 
                                                             new double[] {14.434, 18.453, 16.515, 12.353, 10.415},    // INDEX >21.01 NUMEY(4)=52.69,  AUGPO= 1.237, Rv^2= 0.298
                                                             new double[] {14.941, 19.064, 17.063, 12.82, 10.818}    // INDEX >25.01 NUMEY(5)=96.65,  AUGPO= 1.324, Rv^2= 0.371
                                                         };
            
            // coefficient For Picea abies
            static double[][] SpruceCoeffIntercept = new double[][]{
                                                           new double[]{ -21.11, -31.384, -26.495, -15.725, -10.836},    // INDEX >0.00, NUMEY(2)= 3.30, AUGPO= 0.821, Rv^2= 0.233
                                                           new double[]{-19.007, -30.055, -24.755, -13.258, -7.9582},    // INDEX >22.01, NUMEY(3)=27.29, AUGPO= 1.143, Rv^2= 0.261
                                                           new double[]{-18.812, -30.201, -24.712, -12.912, -7.4226},    // INDEX >28.01, NUMEY(4)=29.93, AUGPO= 1.446, Rv^2= 0.367
                                                           new double[]{-19.581, -31.561, -25.856, -13.687, -7.9822}     // INDEX >34.01, NUMEY(5)=31.36, AUGPO= 1.331, Rv^2= 0.481
                                                       };
            // coefficient For Picea abies
            static double[][] SpruceCoeffLnDomHeight = new double[][] {
                                                            new double[]{ 18.747, 23.168, 21.046, 16.449, 14.327},    // INDEX >0.00, NUMEY(2)= 3.30, AUGPO= 0.821, Rv^2= 0.233
                                                            new double[]{ 18.706, 23.429, 21.147, 16.266, 13.983},    // INDEX >22.01, NUMEY(3)=27.29, AUGPO= 1.143, Rv^2= 0.261
                                                            new double[]{ 19.041, 23.89, 21.537, 16.545, 14.192},    // INDEX >28.01, NUMEY(4)=29.93, AUGPO= 1.446, Rv^2= 0.367
                                                            new double[]{ 19.844, 24.926, 22.49, 17.358, 14.922}     // INDEX >34.01, NUMEY(5)=31.36, AUGPO= 1.331, Rv^2= 0.481
                                                        };
        }
    }
}
