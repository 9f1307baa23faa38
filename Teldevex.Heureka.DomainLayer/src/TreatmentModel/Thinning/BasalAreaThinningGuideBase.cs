/*
 * Shared part of the thinning guides that work on basal area (Hugin, polynomial, logarithmic,
 * Ingvar and SKS). SetThinningGuide reads the stand's site indexes and species shares of basal
 * area, lets the subclass pick the calculator, and takes the upper curve as the value the stand
 * must reach before thinning and the lower curve as the value a thinning leaves. The calculator is
 * chosen by the stand type: a species group holding at least 70 % of the basal area uses its own
 * coefficients, a conifer stand (conifers at least 70 %) the conifer mix, any other stand the
 * default mix. The reduction factors of the control table (pine, spruce, other; default 1) scale
 * the two curves; ThinningIntensityUncorrected is the grade from the unscaled curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public abstract class BasalAreaThinningGuideBase : ThinningGuideBase
    {
        /// <summary>
        /// Share of the basal area from which a species group, or the conifers together, give the
        /// stand its type.
        /// </summary>
        private const double StandTypeProportion = 0.7;

        private IBasalAreaCalculator _calculator;
        private double _upperFactor = 1.0;
        private double _lowerFactor = 1.0;

        protected BasalAreaThinningGuideBase(double minThinningDiameter, TreatmentModelControlTable settings)
            : base(minThinningDiameter, settings)
        {
            ThinningVariable = ThinningSimulatorBase.ThinningVariable.BasalArea;
        }

        protected BasalAreaThinningGuideBase(TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter, TreatmentModelControlTable settings)
            : base(treatmentUnit, domHeight, minThinningDiameter, settings)
        {
            ThinningVariable = ThinningSimulatorBase.ThinningVariable.BasalArea;
            SetThinningGuide(treatmentUnit, domHeight);
            SetThinningGrade(treatmentUnit);
        }

        protected double SiteIndexPine { get; private set; }
        protected double SiteIndexSpruce { get; private set; }
        protected double ProportionPine { get; private set; }
        protected double ProportionSpruce { get; private set; }
        protected double ProportionContorta { get; private set; }
        protected double ProportionDeciduous { get; private set; }
        protected double ProportionConifer { get; private set; }

        protected abstract IBasalAreaCalculator GetBasalAreaCalculator(SpeciesGroupCode speciesGroup);

        protected abstract IBasalAreaCalculator GetConiferBasalAreaCalculator();

        protected abstract IBasalAreaCalculator GetDefaultBasalAreaCalculator();

        public override void SetThinningGuide(TreatmentUnit treatmentUnit, double domHeight)
        {
            TreatmentUnit = treatmentUnit;
            DomHeight = domHeight;
            StripRoadAreaProportion = GetStripRoadAreaProportion(treatmentUnit);
            SiteIndexPine = treatmentUnit.Before.SiteIndexPine;
            SiteIndexSpruce = treatmentUnit.Before.SiteIndexSpruce;

            var speciesBasalArea = treatmentUnit.Before.SpeciesBasalAreaExclOverstorey;
            double total = Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>().Sum(sp => speciesBasalArea[sp]);
            Func<SpeciesGroupCode, double> share = sp => total > 0 ? speciesBasalArea[sp] / total : 0.0;
            ProportionPine = share(SpeciesGroupCode.Pine) + share(SpeciesGroupCode.Larch);
            ProportionSpruce = share(SpeciesGroupCode.Spruce);
            ProportionContorta = share(SpeciesGroupCode.Contorta);
            ProportionConifer = ProportionPine + ProportionSpruce + ProportionContorta;
            ProportionDeciduous = total > 0 ? 1.0 - ProportionConifer : 0.0;

            _calculator = chooseCalculator(speciesBasalArea, total);
            setReductionFactors();
            MinValueBeforeThinning = _calculator.BasalAreaBefore * _upperFactor;
            TargetValueAfterThinning = _calculator.BasalAreaAfter * _lowerFactor;
        }

        private IBasalAreaCalculator chooseCalculator(SpeciesCollection speciesBasalArea, double total)
        {
            if (total > 0)
            {
                var dominating = Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>()
                    .Where(sp => sp != SpeciesGroupCode.Unknown)
                    .FirstOrDefault(sp => speciesBasalArea[sp] / total >= StandTypeProportion);
                if (dominating != SpeciesGroupCode.Unknown && hasOwnCalculator(dominating))
                {
                    return GetBasalAreaCalculator(dominating);
                }
                if (ProportionConifer >= StandTypeProportion)
                {
                    return GetConiferBasalAreaCalculator();
                }
                return GetDefaultBasalAreaCalculator();
            }
            // A stand without basal area has no mix; it is treated as a stand of its site index
            // species.
            return GetBasalAreaCalculator(TreatmentUnit.SiteData.SiteIndexSpecies == SpeciesGroupCode.Spruce
                ? SpeciesGroupCode.Spruce : SpeciesGroupCode.Pine);
        }

        /// <summary>
        /// The groups the guides name a coefficient set or a site index for.
        /// </summary>
        private static bool hasOwnCalculator(SpeciesGroupCode species)
        {
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                case SpeciesGroupCode.Spruce:
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.OtherBroadleaf:
                    return true;
                default:
                    return false;
            }
        }

        private void setReductionFactors()
        {
            var factors = Settings.ThinningGuideReductionFactors;
            if (factors == null)
            {
                _upperFactor = _lowerFactor = 1.0;
                return;
            }
            if (ProportionPine + ProportionContorta >= StandTypeProportion)
            {
                _upperFactor = factors.PineUpper;
                _lowerFactor = factors.PineLower;
            }
            else if (ProportionSpruce >= StandTypeProportion)
            {
                _upperFactor = factors.SpruceUpper;
                _lowerFactor = factors.SpruceLower;
            }
            else
            {
                _upperFactor = factors.OtherUpper;
                _lowerFactor = factors.OtherLower;
            }
        }

        /// <summary>
        /// The grade is the share of the basal area that takes the stand (or each thinnable plot,
        /// with plot-level decisions) down to the guide's lower curve; 0 when too few plots are
        /// thinnable or the stand is below the curve.
        /// </summary>
        public override void SetThinningGrade(TreatmentUnit treatmentUnit)
        {
            if (_calculator == null || TreatmentUnit != treatmentUnit)
            {
                SetThinningGuide(treatmentUnit, DomHeight);
            }

            PlotThinningGrade = null;
            if (!EnoughPlots())
            {
                ThinningIntensity = ThinningIntensityUncorrected = 0.0;
                return;
            }

            double before = 0.0, after = 0.0, afterUncorrected = 0.0;
            if (Settings.ThinningDecisionLevel == ThinningDecisionType.PlotLevel)
            {
                PlotThinningGrade = new List<double>();
                foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
                {
                    PlotThinningGrade.Add(0.0);
                    double plotBefore = pu.Trees.Before.BasalAreaExclOverstorey;
                    if (PlotShouldBeThinned(pu) && plotBefore > TargetValueAfterThinning)
                    {
                        PlotThinningGrade[PlotThinningGrade.Count - 1] = 1.0 - TargetValueAfterThinning / plotBefore;
                        before += pu.Weight * plotBefore;
                        after += pu.Weight * TargetValueAfterThinning;
                        afterUncorrected += pu.Weight * Math.Min(plotBefore, _calculator.BasalAreaAfter);
                    }
                }
            }
            else
            {
                before = treatmentUnit.Before.BasalAreaExclOverstorey;
                after = Math.Min(before, TargetValueAfterThinning);
                afterUncorrected = Math.Min(before, _calculator.BasalAreaAfter);
            }

            ThinningIntensity = before > 0 ? Math.Max(0.0, 1.0 - after / before) : 0.0;
            ThinningIntensityUncorrected = before > 0 ? Math.Max(0.0, 1.0 - afterUncorrected / before) : 0.0;
        }

        protected override double PredictionUnitValue(PredictionUnit predictionUnit)
        {
            return predictionUnit.Trees.Before.BasalAreaExclOverstorey;
        }
    }
}
