/*
 * Computes target basal areas before and after thinning, per species group, for a basal-area
 * thinning guide. Each target is a linear model in site index and the natural log of dominant
 * height: constant + cSiteIndex·siteIndex + cDomHeight·ln(domHeight). The overridden factory
 * methods map a species group to one coefficient configuration from the settings' Ingvar table and
 * choose which site index to feed it. Each call builds a new calculator that holds only the
 * dominant height, site index and configuration passed in.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public class IngvarThinningGuide : BasalAreaThinningGuideBase
    {
        public IngvarThinningGuide(double minThinningDiameter, TreatmentModelControlTable settings) : base(
            minThinningDiameter, settings)
        {
        }

        public IngvarThinningGuide(TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter,
                                   TreatmentModelControlTable settings) : base(
            treatmentUnit, domHeight, minThinningDiameter, settings)
        {
        }

        /// <summary>
        /// Holds one species configuration and evaluates its before and after coefficient sets
        /// against a fixed dominant height and site index.
        /// </summary>
        private class BasalAreaCalculator : IBasalAreaCalculator
        {
            private readonly IngvarThinningGuideSpeciesConfiguration _basalAreaSettings;
            private readonly double _domHeight;
            private readonly double _siteIndex;

            internal BasalAreaCalculator(double domHeight, double siteIndex,
                                         IngvarThinningGuideSpeciesConfiguration settings)
            {
                _domHeight = domHeight;
                _siteIndex = siteIndex;
                _basalAreaSettings = settings;
            }

            private double calculateBasalArea(IngvarThinningGuideCoefficients setting)
            {
                return calculateBasalArea(setting.CSiteIndex, setting.CDominantHeight, setting.Constant);
            }

            /// <summary>
            /// The dominant height must be positive, because Math.Log returns negative infinity for
            /// zero and NaN for negative input. For example, a constant of -19.4, a site-index
            /// coefficient of 0.42, a height coefficient of 14.188, site index 24 and height 15 (ln
            /// ≈ 2.708) give -19.4 + 10.08 + 38.42 ≈ 29.10.
            /// </summary>
            private double calculateBasalArea(double cSiteIndex, double cDomHeight, double constant)
            {
                var result = constant +
                             cSiteIndex * _siteIndex +
                             cDomHeight * Math.Log(_domHeight);
                return result;
            }

            /// <summary>
            /// The before and after properties differ only in which coefficient set they evaluate,
            /// so each property read recomputes its value.
            /// </summary>
            public double BasalAreaBefore
            {
                get { return calculateBasalArea(_basalAreaSettings.CoefficientsBefore); }
            }

            public double BasalAreaAfter
            {
                get { return calculateBasalArea(_basalAreaSettings.CoefficientsAfter); }
            }
        }

        /// <summary>
        /// Larch reuses the pine coefficients, and spruce is the only group fed the spruce site
        /// index. Every other mapped group uses the pine site index with its own coefficient set.
        /// </summary>
        protected override IBasalAreaCalculator GetBasalAreaCalculator(SpeciesGroupCode speciesGroup)
        {
            switch (speciesGroup)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Pine);
                case SpeciesGroupCode.Spruce:
                    return new BasalAreaCalculator(DomHeight, SiteIndexSpruce, Settings.ThinningGuideCoefficientsIngvar.Spruce);
                case SpeciesGroupCode.Oak:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Oak);
                case SpeciesGroupCode.Beech:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Beech);
                case SpeciesGroupCode.Contorta:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Contorta);
                case SpeciesGroupCode.OtherBroadleaf:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Deciduous);
                // Any species group not listed above, such as one added to the enum later, throws
                // instead of falling back to a default.
                default:
                    throw new ArgumentOutOfRangeException(nameof(speciesGroup));
            }
        }

        /// <summary>
        /// Both the conifer and the default calculators use pine coefficients with the pine site
        /// index, which matches what GetBasalAreaCalculator returns for Pine.
        /// </summary>
        protected override IBasalAreaCalculator GetConiferBasalAreaCalculator()
        {
            return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Pine);
        }

        protected override IBasalAreaCalculator GetDefaultBasalAreaCalculator()
        {
            return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsIngvar.Pine);
        }
    }
}
