/*
 * Decides how many stems to leave by comparing stem counts with a height-dependent upper curve,
 * 10000/(Delta²·H²), built from per-species coefficients. StemDensityCalculator turns a stem count
 * into a count after thinning, and its StemsBefore serves both as MinValueBeforeThinning and as
 * the per-plot threshold in PlotShouldBeThinned. GetThinningIntensity turns the stem reduction
 * into a proportion, either from weighted plots or for the whole unit, depending on
 * ThinningDecisionLevel. The cached _calc is rebuilt by SetThinningGuide and created lazily in
 * PlotShouldBeThinned if still null.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using static Teldevex.Heureka.BaseLayer.HeurekaMath.HMath;

    internal class StemDensityThinningGuide : ThinningGuideBase
    {
        private class StemDensityCalculator
        {
            private readonly StemDensityThinningGuideSpeciesConfiguration _settings;
            private readonly double _domHeight;

            internal StemDensityCalculator(double domHeight, StemDensityThinningGuideSpeciesConfiguration settings)
            {
                _domHeight = domHeight;
                _settings = settings;
            }

            /// <summary>
            /// A count below the adjusted upper curve is returned unchanged, giving zero intensity;
            /// otherwise the result is the larger of the lower curve and the medium count, capped
            /// at noOfStems so thinning never adds stems.
            /// </summary>
            public double CalculateStemsAfter(double noOfStems)
            {
                if (noOfStems < upperCurveAdjusted())
                {
                    // do not thin
                    return noOfStems;
                }

                var coeffs = _settings.Coefficients;

                // The lower curve is LowerCurveCoeff times the raw upper curve, passed through
                // MinMax with MinStemsLowerCurve and MaxStemsUpperCurve.
                var lowerCurve = MinMax(coeffs.MinStemsLowerCurve, coeffs.LowerCurveCoeff * upperCurve(),
                    coeffs.MaxStemsUpperCurve);

                // Half the stems, raised by epsilon once height exceeds Beta; e.g. 2000 stems with
                // epsilon 0.1 give 0.5*2000*1.1 = 1100.
                var mediumStems = 0.5 * noOfStems * (1.0 + getEpsilon(_domHeight));

                var stemsAfter = Math.Min(Math.Max(lowerCurve, mediumStems), noOfStems);

                return stemsAfter;
            }

            /// <summary>
            /// Example: Delta 0.25 and height 16 give 0.0625*256 = 16, so the curve is 10000/16 =
            /// 625 stems.
            /// </summary>
            private double upperCurve()
            {
                var deltaSquare = Math.Pow(_settings.Coefficients.Delta, 2.0);
                var domHeightSquare = Math.Pow(_domHeight, 2.0);

                double val;
                // A zero Delta or zero height would divide by zero, so the curve becomes
                // double.MaxValue instead.
                if (domHeightSquare * deltaSquare > 0.0)
                {
                    val = 10000.0 / (deltaSquare * domHeightSquare);
                }
                else
                {
                    val = double.MaxValue;
                }

                return val;
            }

            /// <summary>
            /// Scales the raw curve by (1 - epsilon) above the Beta height, then passes it through
            /// MinMax with MinStemsUpperCurve and MaxStemsUpperCurve; e.g. 625 with epsilon 0.1
            /// becomes 562.5 before that step.
            /// </summary>
            private double upperCurveAdjusted()
            {
                var coeffs = _settings.Coefficients;
                var upperCurveRaw = coeffs.MinStemsUpperCurve;
                var upperCrActual = upperCurve() * (1.0 - getEpsilon(_domHeight)); // adjustment

                var retvar = MinMax(upperCurveRaw, upperCrActual, coeffs.MaxStemsUpperCurve);
                return retvar;
            }

            /// <summary>
            /// Epsilon applies only strictly above Beta; at or below Beta both adjustments vanish.
            /// </summary>
            private double getEpsilon(double domHeight)
            {
                return domHeight > _settings.Coefficients.Beta ? _settings.Coefficients.Epsilon : 0;
            }

            public double StemsBefore => upperCurveAdjusted();
        }

        /// <summary>
        /// May stay null after the two-argument constructor until SetThinningGuide or
        /// PlotShouldBeThinned creates it.
        /// </summary>
        private StemDensityCalculator _calc;

        /// <summary>
        /// TreatmentUnit and _calc stay unset here, so SetThinningGuide must run before methods
        /// that read the treatment unit.
        /// </summary>
        public StemDensityThinningGuide(double minDiameter, TreatmentModelControlTable settings) : base(minDiameter, settings)
        {
            ThinningVariable = ThinningSimulatorBase.ThinningVariable.Stems;
        }

        public StemDensityThinningGuide(TreatmentUnit tu, double domHeight, double minDiameter, TreatmentModelControlTable settings)
            : base(tu, domHeight, minDiameter, settings)
        {
            ThinningVariable = ThinningSimulatorBase.ThinningVariable.Stems;
            // The grade is computed before _calc and MinValueBeforeThinning are set; EnoughPlots
            // calls the overridden PlotShouldBeThinned, which creates _calc when it is still null.
            SetThinningGrade(TreatmentUnit);
            _calc = GetStemDensityCalculator(tu.Before.DominantSpecies, tu.Before.DominantHeight);
            MinValueBeforeThinning = _calc.StemsBefore;
        }

        public override void SetThinningGuide(TreatmentUnit tu, double domHeight)
        {
            TreatmentUnit = tu;
            DomHeight = domHeight;
            // GetStemDensityCalculator overwrites DomHeight with tu.Before.DominantHeight, so the
            // domHeight assigned just above does not survive this call.
            _calc = GetStemDensityCalculator(tu.Before.DominantSpecies, tu.Before.DominantHeight);
            MinValueBeforeThinning = _calc.StemsBefore;
        }

        /// <summary>
        /// Any species group not listed falls back to the Deciduous coefficients instead of
        /// throwing.
        /// </summary>
        private StemDensityCalculator GetStemDensityCalculator(SpeciesGroupCode speciesGroup, double domHeight)
        {
            DomHeight = domHeight;
            switch (speciesGroup)
            {
                case SpeciesGroupCode.Larch:
                case SpeciesGroupCode.Pine:
                    return new StemDensityCalculator(DomHeight, Settings.ThinningGuideCoefficientsStemDensity.Pine);
                case SpeciesGroupCode.Spruce:
                    return new StemDensityCalculator(DomHeight, Settings.ThinningGuideCoefficientsStemDensity.Spruce);
                case SpeciesGroupCode.Contorta:
                    return new StemDensityCalculator(DomHeight, Settings.ThinningGuideCoefficientsStemDensity.Contorta);
                case SpeciesGroupCode.Oak:
                    return new StemDensityCalculator(DomHeight, Settings.ThinningGuideCoefficientsStemDensity.Oak);
                case SpeciesGroupCode.Beech:
                    return new StemDensityCalculator(DomHeight, Settings.ThinningGuideCoefficientsStemDensity.Beech);
                default:
                    return new StemDensityCalculator(DomHeight, Settings.ThinningGuideCoefficientsStemDensity.Deciduous);
            }
        }

        public override EnforcedThinningCriteria EnforcedThinningCriteria => EnforcedThinningCriteria.Stems;

        public sealed override void SetThinningGrade(TreatmentUnit treatmentUnit)
        {
            ThinningIntensity = GetThinningIntensity(treatmentUnit);
        }

        /// <summary>
        /// This function calculates the proposed thinning intensity based upon the stem density
        /// </summary>
        /// <param name="tu">TreatmentUnit</param>
        public double GetThinningIntensity(TreatmentUnit tu)
        {
            if (!EnoughPlots())
            {
                return 0.0;
            }

            double stemsAfter = 0;
            double stemsBefore = 0;

            PlotThinningGrade = null;

            bool thinLocal = (Settings.ThinningDecisionLevel == ThinningDecisionType.PlotLevel);
            // A fresh list is made only for plot-level decisions, null otherwise; the early return
            // above leaves any earlier value in place.
            PlotThinningGrade = (thinLocal) ? new List<double>() : null;
            var calc = GetStemDensityCalculator(tu.Before.DominantSpecies, tu.Before.DominantHeight);

            if (thinLocal)
            {
                for (int i = 0; i < tu.PredictionUnits.Count; i++)
                {
                    PredictionUnit pu = tu.PredictionUnits[i];
                    var stemsBeforePlot = pu.Trees.Before.NoOfStems;
                    var stemsAfterPlot = calc.CalculateStemsAfter(stemsBeforePlot);
                    
                    if (thinLocal)
                    {
                        // One entry is added per prediction unit, so PlotThinningGrade[i] stays
                        // aligned with PredictionUnits[i]; units without trees or without a
                        // reduction keep 0.
                        PlotThinningGrade.Add(0.0);

                        if (pu.After.PlotType.HasFlag(PlotTypes.Trees) && stemsBeforePlot - stemsAfterPlot > 0)
                        {
                            PlotThinningGrade[i] = 1.0 - stemsAfterPlot / stemsBeforePlot;
                            // Only plots that are actually thinned add to the weighted sums, so
                            // unthinned plots do not dilute the unit-level intensity.
                            stemsAfter += pu.Weight * stemsAfterPlot;
                            stemsBefore += pu.Weight * stemsBeforePlot;
                        }
                    }
                }
            }
            else
            {
                stemsBefore = tu.Before.NoOfStemsExclOverstorey;
                stemsAfter = calc.CalculateStemsAfter(tu.Before.NoOfStemsExclOverstorey);
            }
            
            // Example: 2000 stems before and 1200 after give 1 - 1200/2000 = 0.4; no stems or no
            // reduction gives 0.
            return stemsBefore > 0 && stemsBefore > stemsAfter ? (1.0 - stemsAfter / stemsBefore) : 0.0;
        }

        /// <summary>
        /// Tests relative age first, then the height limits, the first-thinning height and the plot
        /// count; unlike the base version it does not test basal area, species proportion or
        /// ThinningIntensity.
        /// </summary>
        public override ThinningGuideStatus IsThinningApplicable(bool checkThinningGuide, double? minFinalFellingAge,
            double? relativeAge)
        {
            if (TooOldForThinning(minFinalFellingAge, ref relativeAge))
            {
                return ThinningGuideStatus.RelativeAgeTooHigh;
            }

            if (DomHeight < Settings.MinHeightThinning)
            {
                return ThinningGuideStatus.DominantHeightTooLow;
            }

            if (DomHeight >= Settings.MaxHeightAnyThinning)
            {
                return ThinningGuideStatus.DominantHeightTooHigh;
            }

            if (GetNumberOfThinnings(TreatmentUnit, Settings.FirstThinningThresholds, TreatmentUnit.CurrentPeriod) == 0 &&
                DomHeight >= Settings.MaxHeightFirstThinning) // check on "first" thinning
            {
                return ThinningGuideStatus.DominantHeightTooHighFirstThinning;
            }

            if (checkThinningGuide && !EnoughPlots())
            {
                return ThinningGuideStatus.TooFewThinnablePlots;
            }

            return ThinningGuideStatus.OK;
        }

        /// <summary>
        /// Unlike the base version this tests neither plot type nor maximum diameter, and the
        /// plot's stems must be strictly above StemsBefore rather than reach 90 % of
        /// MinValueBeforeThinning.
        /// </summary>
        public override bool PlotShouldBeThinned(PredictionUnit pu)
        {
            if (DomHeight > Settings.MaxHeightAnyThinning || pu.Trees.Before.MeanHeightExclOverstorey > Settings.MaxHeightAnyThinning - 1.0)
            {
                return false;
            }

            if (DomHeight < Settings.MinHeightThinning)
            {
                return false;
            }

            if (_calc == null)
            {
                _calc = GetStemDensityCalculator(pu.TreatmentUnit.Before.DominantSpecies, pu.TreatmentUnit.Before.DominantHeight);
            }
            return PredictionUnitValue(pu) > _calc.StemsBefore;
        }

        protected override double PredictionUnitValue(PredictionUnit predictionUnit)
        {
            return predictionUnit.Trees.Before.NoOfStems;
        }
    }
}
