/*
 * Builds the starting state of a regeneration layer from a total stem count, a species share
 * distribution, a mean height and a regeneration type. At construction it flags plantation and
 * sown stands, records every species with a positive share and its stems per hectare, sorts the
 * stand into a forest type, predicts a height variation from a log-scale regression picked by that
 * type, and derives one Weibull scale and shape pair shared by all included species. The order is
 * fixed: the type classification fills the spruce and broadleaf shares, and the plant flag must be
 * set before the height variation reads them. The height variation in turn must exist before the
 * Weibull parameters can be computed. Randomness enters only through the height variation, and
 * only when the model is not deterministic.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    /// <summary>
    /// Implements the regeneration layer model
    /// </summary>
    public class ModelRegenerationLayer : ModelRegenerationBase
    {
        #region Properties
        /// <summary>
        /// Accessor for the forest type
        /// </summary>
        public LayerForestType ForestType { get; private set; }
        /// <summary>
        /// Accessor for the height variation
        /// </summary>
        public double HeightVariation { get; private set; }
        #endregion

        #region Construction and Initialization
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deterministic">run in deterministic mode, i.e. without randomness</param>
        /// <param name="stemsTotal">total stems</param>
        /// <param name="distribution">distribution</param>
        /// <param name="totalMeanHeight">total mean height</param>
        /// <param name="regenerationType">the regeneration type</param>
        public ModelRegenerationLayer(bool deterministic, double stemsTotal, SpeciesCollection distribution, double totalMeanHeight, CommonForestModels.RegenerationType regenerationType)
            : base(deterministic)
        {
            // All setup happens in this one call, and the properties have private setters, so
            // ForestType and HeightVariation stay fixed after construction.
            initialize(stemsTotal, distribution, totalMeanHeight, regenerationType);
        }

        /// <summary>
        /// Runs the setup in dependency order: plant flag, included species, stems, forest type
        /// with the spruce and broadleaf shares, height variation, then scale and shape. Moving a
        /// step earlier would make it read fields that are not yet filled.
        /// </summary>
        private void initialize(double stemsTotal, SpeciesCollection distribution, double totalMeanHeight, CommonForestModels.RegenerationType regenerationType)
        {
            // The species argument is always Pine here, whatever the distribution holds; the plant
            // flag set just below is independent of this call.
            Initialize(totalMeanHeight, SpeciesGroupCode.Pine, regenerationType);

            // for various formulae . . .
            _plant = (regenerationType == CommonForestModels.RegenerationType.PinePlantation ||
                    regenerationType == CommonForestModels.RegenerationType.SprucePlantation ||
                    regenerationType == CommonForestModels.RegenerationType.ContortaPlantation ||
                    regenerationType == CommonForestModels.RegenerationType.DeciduousPlantation ||
                    regenerationType == CommonForestModels.RegenerationType.Sown) ? 1 : 0;

            // Inclusions of included species
            foreach (SpeciesGroupCode sp in SpeciesCollectionBase<double>.Keys)
            {
                // Only a share strictly above zero includes a species, so a zero or negative share
                // gets no stems, scale or shape entry in the per-species collections.
                if (distribution[sp] > 0.0)
                {
                    // The later loops over SpeciesIncluded, for stems and for Weibull parameters,
                    // touch only the species added here.
                    SpeciesIncluded.Add(sp);
                }
            }

            // Stems/ha for each species
            setStemsPerSpeciesForIncludedSpecies(stemsTotal, distribution);

            #region Deciding forest type and height variation
            // Must come before the height variation, because getForestType also stores _pSpruce
            // and _pLeaf, which the height formula reads.
            ForestType = getForestType(distribution);
            // The result is already clamped to the base class limits, and in stochastic mode it
            // carries a random draw, so two stands with equal inputs can differ.
            HeightVariation = calculateHeightVariation(ForestType, totalMeanHeight);
            #endregion

            #region Initializing weibullparameters
            // Get parameters
            double[] coefArrayBetaValue = getBetaCoefficientArray(ForestType);
            // The scale value is computed once for the whole layer from the height variation, the
            // mean height and the coefficient array of the chosen forest type.
            double beta = ModelRegenerationBase.CalculateBetaParameter(HeightVariation, totalMeanHeight, coefArrayBetaValue);
            double[] coefArrayLambdaValue = getLambdaCoefficientArray(ForestType);
            // The shape value uses a separate coefficient array of six entries, against five for
            // the scale array, chosen by the same forest type.
            double lambda = ModelRegenerationBase.CalculateLambdaParameter(HeightVariation, totalMeanHeight, coefArrayLambdaValue);
            // Every included species gets the identical scale and shape pair, so the per-species
            // collections differ only in which keys are present.
            foreach (SpeciesGroupCode sp in SpeciesIncluded)
            {
                // ScaleParameters receives beta and ShapeParameters receives lambda.
                ScaleParameters[sp] = beta;
                ShapeParameters[sp] = lambda;
            }
            #endregion
        }

        /// <summary>
        /// Splits the total by each included species' share. For example, 2000 stems with a spruce
        /// share of 0.3 gives 600 spruce stems. Shares are not normalised first, so if they do not
        /// sum to one the per-species stems will not sum to the total.
        /// </summary>
        private void setStemsPerSpeciesForIncludedSpecies(double totalStems, SpeciesCollection distribution)
        {
            foreach (SpeciesGroupCode sp in SpeciesIncluded)
            {
                StemsPerSpecies[sp] = totalStems * distribution[sp];
            }
        }

        /// <summary>
        /// Classifies the stand by testing rules in a fixed order and returning at the first match:
        /// pure Pine, Contorta or Spruce at a share of 0.7 or more, then Conifer when pine,
        /// contorta and spruce together reach 0.65, then Leaf or Deciduous when broadleaf exceeds
        /// 0.7, otherwise Mixed. As a side effect it stores the spruce and broadleaf shares for the
        /// height formula.
        /// </summary>
        private LayerForestType getForestType(SpeciesCollection distribution)
        {
            // Every share is rounded to two decimals before comparison, so a pine share of 0.698
            // counts as 0.70 and passes this limit.
            const double CutOffLimitDominant = 0.7;
            // This limit applies to the summed conifer share, not to any single species.
            const double CutOffLimitConifer = 0.65;
            const double CutOffLimitDeciduous = 0.5;
            double proportionDeciduousOfLeaf;

            // Both shares are kept in fields rather than locals because calculateHeightVariation
            // uses them afterwards. _pLeaf also counts the Unknown group together with the
            // broadleaf groups.
            _pSpruce = distribution[SpeciesGroupCode.Spruce];
            _pLeaf = distribution[SpeciesGroupCode.SouthernBroadleaf] + distribution[SpeciesGroupCode.Oak] + distribution[SpeciesGroupCode.Aspen] +
                     distribution[SpeciesGroupCode.Beech] + distribution[SpeciesGroupCode.Birch] + distribution[SpeciesGroupCode.OtherBroadleaf] + distribution[SpeciesGroupCode.Unknown];

            // first determine forest type
            if (System.Math.Round(distribution[SpeciesGroupCode.Pine], 2) >= CutOffLimitDominant)
            {
                // Pine is tested first, so a distribution that would pass several single-species
                // tests is labelled Pine.
                return LayerForestType.Pine;
            }

            // Contorta is reached only when Pine fell short of the limit.
            if (System.Math.Round(distribution[SpeciesGroupCode.Contorta], 2) >= CutOffLimitDominant)
            {
                return LayerForestType.Contorta;
            }
            // The stored _pSpruce is the same value as the spruce entry of the distribution.
            if (System.Math.Round(_pSpruce, 2) >= CutOffLimitDominant)
            {
                return LayerForestType.Spruce;
            }
            // Example: pine 0.4 and spruce 0.3 give a conifer sum of 0.7, which reaches 0.65 and
            // yields Conifer even though no single species dominates.
            double conifer = distribution[SpeciesGroupCode.Pine] + distribution[SpeciesGroupCode.Contorta] + distribution[SpeciesGroupCode.Spruce];
            if (System.Math.Round(conifer, 2) >= CutOffLimitConifer)
            {
                return LayerForestType.Conifer;
            }
            // This comparison is strict, unlike the 0.7 tests above, so a broadleaf share of
            // exactly 0.70 falls through to Mixed. A share above 0.7 also keeps the divisor in the
            // next line above zero.
            if (System.Math.Round(_pLeaf, 2) > CutOffLimitDominant)
            {
                // Example: birch 0.6, oak 0.2 and pine 0.2 give a broadleaf share of 0.8 and a
                // proportion of 0.2 / 0.8 = 0.25, which yields Leaf.
                proportionDeciduousOfLeaf = (distribution[SpeciesGroupCode.SouthernBroadleaf] + distribution[SpeciesGroupCode.Oak] + distribution[SpeciesGroupCode.Aspen]) / _pLeaf;
                // Within a broadleaf-dominated stand, a southern broadleaf, oak and aspen share
                // below 0.5 gives Leaf, and 0.5 or more gives Deciduous. The sum is taken as a
                // share of the broadleaf part, not of the whole stand.
                if (System.Math.Round(proportionDeciduousOfLeaf, 2) < CutOffLimitDeciduous)
                {
                    return LayerForestType.Leaf;
                }

                return LayerForestType.Deciduous;
            }

            // Reached when no rule matched. For example, pine 0.4, spruce 0.2 and birch 0.4 give a
            // conifer sum of 0.6 and a broadleaf share of 0.4, so the stand is Mixed.
            return LayerForestType.Mixed;
        }

        /// <summary>
        /// Calculates height variation depending on forest type and total mean height
        /// </summary>
        /// <param name="forestType">the forest type</param>
        /// <param name="totalMeanHeight">the total mean height</param>
        /// <returns>the height variation</returns>
        private double calculateHeightVariation(LayerForestType forestType, double totalMeanHeight)
        {
            // Receives either the plain model prediction or the randomised one before clamping.
            double height;
            // The forest type picks one of seven ten-entry arrays, and the index constants below
            // address each term in it.
            double[] indCoefArray = getCoefficientArrayStep1a(forestType);
            // Builds the log-scale prediction as intercept, plus terms in height, ln height, ln(1
            // + broadleaf share) and ln(1 + spruce share), plus terms for the plant flag and
            // SelfRejuvenated, plus the bias entry. totalMeanHeight must be positive for the
            // logarithm to be finite. Example for Pine, height 2, both shares 0 and plant 1:
            // -0.2391 - 0.3324 - 0.0260 - 0.0932 + 0.048 = -0.6427. The SelfRejuvenated term is
            // zero for Pine because its coefficient is zero.
            double hMd = indCoefArray[_step1aInterceptIndex] + indCoefArray[_step1aHIndex] * totalMeanHeight +
                         indCoefArray[_step1alnHIndex] * System.Math.Log(totalMeanHeight) +
                         indCoefArray[_step1alnPDecIndex] * System.Math.Log(1.0 + _pLeaf) + indCoefArray[_step1alnPSpIndex] * System.Math.Log(1.0 + _pSpruce) +
                         indCoefArray[_step1aPlIndex] * _plant + indCoefArray[_step1aNatIndex] * SelfRejuvenated + indCoefArray[_step1aBiasIndex];
            // Back-transforms to the height scale. The Pine example becomes exp(-0.6427), about
            // 0.526.
            hMd = System.Math.Exp(hMd);

            // In deterministic mode the back-transformed prediction is used directly, including
            // the bias entry added on the log scale.
            if (Deterministic)
            {
                height = hMd;
            }
            else
            {
                // The noise is added on the log scale, with standard deviation sqrt(coefficient 8),
                // and the bias correction is left out. For Pine that is sqrt(0.0962) = 0.310.
                double h = hMd * System.Math.Exp(getGaussRandomNumber() * System.Math.Sqrt(indCoefArray[_step1aS2EIndex]) - indCoefArray[_step1aBiasIndex]);
                // Subtracting the bias entry inside the exponent cancels the bias that was added
                // in the linear predictor, so only the random term remains on top of the plain
                // regression.
                height = h;
            }

            // Clamps the result to the base class limits in both modes, so a large random draw or
            // an extreme height cannot produce a value outside that range.
            return HMath.MinMax(MinHeightVariation, height, MaxHeightVariation);
        }

        /// <summary>
        /// Maps each forest type to its step-1a array. A value outside the seven named members, for
        /// example one produced by a cast, reaches the default branch and throws.
        /// </summary>
        private double[] getCoefficientArrayStep1a(LayerForestType forestType)
        {
            switch (forestType)
            {
                case LayerForestType.Pine:
                    return _step1aCoeffPine;
                case LayerForestType.Contorta:
                    return _step1aCoeffContorta;
                case LayerForestType.Spruce:
                    return _step1aCoeffSpruce;
                case LayerForestType.Conifer:
                    return _step1aCoeffConifer;
                case LayerForestType.Mixed:
                    return _step1aCoeffMixed;
                case LayerForestType.Leaf:
                    return _step1aCoeffLeaf;
                case LayerForestType.Deciduous:
                    return _step1aCoeffDeciduous;
                default: throw new HeurekaModelErrorException("Unexpected forest type");
            }
        }

        /// <summary>
        /// Selects the five-entry array used for the scale value. It follows the same mapping and
        /// the same exception rule as the step-1a lookup.
        /// </summary>
        private double[] getBetaCoefficientArray(LayerForestType forestType)
        {
            switch (forestType)
            {
                case LayerForestType.Pine:
                    return _step2aCoeffPineB;
                case LayerForestType.Contorta:
                    return _step2aCoeffContortaB;
                case LayerForestType.Spruce:
                    return _step2aCoeffSpruceB;
                case LayerForestType.Conifer:
                    return _step2aCoeffConiferB;
                case LayerForestType.Mixed:
                    return _step2aCoeffMixedB;
                case LayerForestType.Leaf:
                    return _step2aCoeffLeafB;
                case LayerForestType.Deciduous:
                    return _step2aCoeffDeciduousB;

                default:
                    throw new HeurekaModelErrorException("Unexpected forest type");
            }
        }

        /// <summary>
        /// Selects the six-entry array used for the shape value. It follows the same mapping and
        /// the same exception rule as the other two lookups.
        /// </summary>
        private double[] getLambdaCoefficientArray(LayerForestType forestType)
        {
            switch (forestType)
            {
                case LayerForestType.Pine:
                    return _step2aCoeffPineC;
                case LayerForestType.Contorta:
                    return _step2aCoeffContortaC;
                case LayerForestType.Spruce:
                    return _step2aCoeffSpruceC;
                case LayerForestType.Conifer:
                    return _step2aCoeffConiferC;
                case LayerForestType.Mixed:
                    return _step2aCoeffMixedC;
                case LayerForestType.Leaf:
                    return _step2aCoeffLeafC;
                case LayerForestType.Deciduous:
                    return _step2aCoeffDeciduousC;
                default:
                    throw new HeurekaModelErrorException("Unexpected forest type");
            }
        }

        #endregion

        #region Constants
        /// <summary>
        /// Positions inside each ten-entry step-1a array. Index 8 feeds the random term's variance
        /// and index 9 the bias, which is both added to the predictor and, in stochastic mode,
        /// subtracted again.
        /// </summary>
        private const int _step1aInterceptIndex = 0;
        private const int _step1aHIndex = 1;
        private const int _step1alnHIndex = 2;
        private const int _step1alnPDecIndex = 3;
        private const int _step1alnPSpIndex = 4;
        private const int _step1aPlIndex = 5;
        private const int _step1aNatIndex = 6;
        private const int _step1aS2UIndex = 7;
        /// <summary>
        /// The square root of this entry is used as the standard deviation of the log-scale noise.
        /// </summary>
        private const int _step1aS2EIndex = 8;
        private const int _step1aBiasIndex = 9;
        #endregion

        #region Classes
        /// <summary>
        /// Represents an instance of a layer forest type
        /// </summary>
        public enum LayerForestType
        {
            /// <summary>
            /// Pine
            /// </summary>
            Pine,

            /// <summary>
            /// Contorta
            /// </summary>
            Contorta,

            /// <summary>
            /// Spruce
            /// </summary>
            Spruce,

            /// <summary>
            /// Conifer
            /// </summary>
            Conifer,

            /// <summary>
            /// Mixed
            /// </summary>
            Mixed,

            /// <summary>
            /// Leaf
            /// </summary>
            Leaf,

            /// <summary>
            /// Deciduous
            /// </summary>
            Deciduous
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set by getForestType and read by calculateHeightVariation, so it holds a meaningful
        /// value only after classification has run.
        /// </summary>
        private double _pSpruce;
        /// <summary>
        /// Holds the summed share of the broadleaf groups plus Unknown. It is set and read in the
        /// same order as _pSpruce.
        /// </summary>
        private double _pLeaf;
        /// <summary>
        /// Equals 1 for the three conifer plantation types, deciduous plantation and sown stands,
        /// otherwise 0. It enters the height formula as a plain multiplier of its coefficient.
        /// </summary>
        private int _plant;

        /// <summary>
        /// Pine coefficients for the height variation regression, in the order given by the index
        /// constants. The spruce share and SelfRejuvenated terms are zero.
        /// </summary>
        private readonly double[] _step1aCoeffPine = new double[]
                                                     {
                                                         -0.239100,
                                                         -0.166200,
                                                         -0.037500,
                                                         0.497300,
                                                         0.0000,
                                                         -0.093200,
                                                         0.0000,
                                                         0.092100,
                                                         0.096200,
                                                         0.048000
                                                     };

        /// <summary>
        /// Spruce coefficients. The spruce share and SelfRejuvenated terms are zero here as well.
        /// </summary>
        private readonly double[] _step1aCoeffSpruce = new double[]
                                                       {
                                                           -0.143800,
                                                           -0.124200,
                                                           -0.071800,
                                                           0.516800,
                                                           0.0000,
                                                           -0.135100,
                                                           0.0000,
                                                           0.053300,
                                                           0.070000,
                                                           0.035000
                                                       };

        /// <summary>
        /// Contorta coefficients. There is no linear height term and no plant term.
        /// </summary>
        private readonly double[] _step1aCoeffContorta = new double[]
                                                         {
                                                             -0.8470,
                                                             0.0000,
                                                             -0.4999,
                                                             0.755200,
                                                             0.0000,
                                                             0.0000,
                                                             0.0000,
                                                             0.0000,
                                                             0.062500,
                                                             0.031000
                                                         };

        /// <summary>
        /// Conifer coefficients. This array and the Mixed one are the only step-1a arrays with
        /// nonzero spruce share and SelfRejuvenated terms.
        /// </summary>
        private readonly double[] _step1aCoeffConifer = new double[]
                                                        {
                                                            -0.465100,
                                                            -0.131700,
                                                            -0.039000,
                                                            0.348900,
                                                            0.453400,
                                                            0.0000,
                                                            0.170200,
                                                            0.057700,
                                                            0.060300,
                                                            0.030000
                                                        };

        /// <summary>
        /// Mixed coefficients. The plant term is zero, so plantation status does not shift the
        /// prediction for this type.
        /// </summary>
        private readonly double[] _step1aCoeffMixed = new double[]
                                                      {
                                                          -0.553600,
                                                          -0.099200,
                                                          -0.097900,
                                                          0.451700,
                                                          0.599800,
                                                          0.0000,
                                                          0.111200,
                                                          0.038800,
                                                          0.066800,
                                                          0.034000
                                                      };

        /// <summary>
        /// Leaf coefficients. Only the intercept, the ln height term and the variance and bias
        /// entries are nonzero, so the stand's species shares and plant flag have no effect.
        /// </summary>
        private readonly double[] _step1aCoeffLeaf = new double[]
                                                     {
                                                         -0.311800,
                                                         0.0000,
                                                         -0.317500,
                                                         0.0000,
                                                         0.0000,
                                                         0.0000,
                                                         0.0000,
                                                         0.065400,
                                                         0.123300,
                                                         0.062000
                                                     };

        /// <summary>
        /// Holds the same values as the Leaf array, so Leaf and Deciduous stands get the same
        /// height variation prediction.
        /// </summary>
        private readonly double[] _step1aCoeffDeciduous = new double[]
                                                          {
                                                              -0.311800,
                                                              0.0000,
                                                              -0.317500,
                                                              0.0000,
                                                              0.0000,
                                                              0.0000,
                                                              0.0000,
                                                              0.065400,
                                                              0.123300,
                                                              0.062000
                                                          };


        /// <summary>
        /// Scale coefficients for Pine, passed whole to CalculateBetaParameter. Each scale array
        /// has five entries, and the entries at positions 2 and 4 are zero in all of them.
        /// </summary>
        private readonly double[] _step2aCoeffPineB = new double[]
                                                      {
                                                          0.303691,
                                                          1.058138,
                                                          0.0000,
                                                          -0.425330,
                                                          0.0000
                                                      };

        /// <summary>
        /// Spruce scale coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffSpruceB = new double[]
                                                        {
                                                            0.291740,
                                                            1.072770,
                                                            0.0000,
                                                            -0.356320,
                                                            0.0000
                                                        };

        /// <summary>
        /// Contorta scale coefficients. This is the only scale array with a negative first entry
        /// and a positive fourth entry.
        /// </summary>
        private readonly double[] _step2aCoeffContortaB = new double[]
                                                          {
                                                              -0.082650,
                                                              1.094310,
                                                              0.0000,
                                                              0.285910,
                                                              0.0000
                                                          };

        /// <summary>
        /// Conifer scale coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffConiferB = new double[]
                                                         {
                                                             0.319865,
                                                             1.081967,
                                                             0.0000,
                                                             -0.488080,
                                                             0.0000
                                                         };

        /// <summary>
        /// Mixed scale coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffMixedB = new double[]
                                                       {
                                                           0.259161,
                                                           1.097461,
                                                           0.0000,
                                                           -0.429770,
                                                           0.0000
                                                       };


        /// <summary>
        /// Leaf scale coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffLeafB = new double[]
                                                      {
                                                          0.474260,
                                                          1.057764,
                                                          0.0000,
                                                          -0.695340,
                                                          0.0000
                                                      };

        /// <summary>
        /// Identical to the Leaf scale array, so Leaf and Deciduous stands get the same scale
        /// value.
        /// </summary>
        private readonly double[] _step2aCoeffDeciduousB = new double[]
                                                           {
                                                               0.474260,
                                                               1.057764,
                                                               0.0000,
                                                               -0.695340,
                                                               0.0000
                                                           };


        /// <summary>
        /// Shape coefficients for Pine, passed whole to CalculateLambdaParameter. Each shape array
        /// has six entries, and position 2 is zero in all of them.
        /// </summary>
        private readonly double[] _step2aCoeffPineC = new double[]
                                                      {
                                                          0.143366,
                                                          0.005503,
                                                          0.0000,
                                                          -0.209880,
                                                          -1.026170,
                                                          0.004000
                                                      };

        /// <summary>
        /// Spruce shape coefficients. Only the first and fifth entries are nonzero.
        /// </summary>
        private readonly double[] _step2aCoeffSpruceC = new double[]
                                                        {
                                                            -0.002340,
                                                            0.0000,
                                                            0.0000,
                                                            0.0000,
                                                            -1.112120,
                                                            0.0000
                                                        };

        /// <summary>
        /// Contorta shape coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffContortaC = new double[]
                                                          {
                                                              -0.036720,
                                                              0.0000,
                                                              0.0000,
                                                              0.0000,
                                                              -1.153560,
                                                              0.002000
                                                          };

        /// <summary>
        /// Conifer shape coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffConiferC = new double[]
                                                         {
                                                             0.197323,
                                                             0.0000,
                                                             0.0000,
                                                             -0.244530,
                                                             -1.007210,
                                                             0.004000
                                                         };

        /// <summary>
        /// Mixed shape coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffMixedC = new double[]
                                                       {
                                                           -0.036800,
                                                           0.0000,
                                                           0.0000,
                                                           0.0000,
                                                           -1.153120,
                                                           0.004000
                                                       };


        /// <summary>
        /// Leaf shape coefficients.
        /// </summary>
        private readonly double[] _step2aCoeffLeafC = new double[]
                                                      {
                                                          0.360154,
                                                          0.0000,
                                                          0.0000,
                                                          -0.459260,
                                                          -0.935800,
                                                          0.009000
                                                      };

        /// <summary>
        /// Identical to the Leaf shape array, so Leaf and Deciduous stands end up with the same
        /// scale and shape pair as well as the same height variation.
        /// </summary>
        private readonly double[] _step2aCoeffDeciduousC = new double[]
                                                           {
                                                               0.360154,
                                                               0.0000,
                                                               0.0000,
                                                               -0.459260,
                                                               -0.935800,
                                                               0.009000
                                                           };

        #endregion
    }
}
