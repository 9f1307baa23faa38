/*
 * Computes per-species basal-area levels before and after thinning from a sixth-degree polynomial
 * in dominant height plus a linear site-index term, and hands them to the base guide through
 * IBasalAreaCalculator. GetBasalAreaCalculator picks the coefficient set by species group, while
 * the conifer and default calculators use the pine set. Each calculator captures the dominant
 * height and site index current when it is created, so later changes to DomHeight do not reach a
 * calculator that already exists.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    using System;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;

    public class PolynomialThinningGuide : BasalAreaThinningGuideBase
    {
        /// <summary>
        /// Both properties are recomputed on every read from the captured height, site index and
        /// coefficient set; nothing is cached.
        /// </summary>
        private class BasalAreaCalculator : IBasalAreaCalculator
        {
            private readonly PolynomialThinningGuideSpeciesConfiguration _basalAreaSettings;
            private readonly double _domHeight;
            private readonly double _siteIndex;

            internal BasalAreaCalculator(double domHeight, double siteIndex, PolynomialThinningGuideSpeciesConfiguration settings)
            {
                _domHeight = domHeight;
                _siteIndex = siteIndex;
                _basalAreaSettings = settings;
            }

            private double calculateBasalArea(PolynomialThinningGuideCoefficients setting)
            {
                return calculateBasalArea(setting.CSiteIndex, setting.CDominantHeight, setting.Constant,
                    setting.DominantHeightPowerCoefficients);
            }

            /// <summary>
            /// Evaluates cSiteIndex*SI + cDomHeight*H + p[0]*H^2 + p[1]*H^3 + p[2]*H^4 + p[3]*H^5 +
            /// p[4]*H^6 + constant; for example H=10, SI=24, cSiteIndex=0.5, cDomHeight=1,
            /// p=[0.01,0,0,0,0] and constant=2 give 12+10+1+2 = 25.
            /// </summary>
            private double calculateBasalArea(double cSiteIndex, double cDomHeight, double constant,
                double[] polynomialCoeffs)
            {
                // The array must hold exactly five values, one for each power from 2 to 6; any
                // other length throws before anything is evaluated.
                if (polynomialCoeffs.Length != 5)
                {
                    throw new IndexOutOfRangeException("Invalid number of polynomial coefficients");
                }

                var hd = _domHeight;
                return cSiteIndex * _siteIndex + cDomHeight * hd + polynomialCoeffs[0] * Math.Pow(hd, 2.0) +
                       polynomialCoeffs[1] * Math.Pow(hd, 3.0) + polynomialCoeffs[2] * Math.Pow(hd, 4.0) + polynomialCoeffs[3] *
                       Math.Pow(hd, 5.0) + polynomialCoeffs[4] * Math.Pow(hd, 6.0) + constant;
            }
            public double BasalAreaBefore => calculateBasalArea(_basalAreaSettings.CoefficientsBefore);

            public double BasalAreaAfter => calculateBasalArea(_basalAreaSettings.CoefficientsAfter);
        }


        public PolynomialThinningGuide(double minThinningDiameter, TreatmentModelControlTable settings)
            : base(minThinningDiameter, settings)
        {
        }

        public PolynomialThinningGuide(TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter, TreatmentModelControlTable settings)
            : base(treatmentUnit, domHeight, minThinningDiameter, settings)
        {
        }

        /// <summary>
        /// Larch shares the pine coefficients and OtherBroadleaf uses the Deciduous set; only
        /// Spruce passes SiteIndexSpruce, the other listed groups pass SiteIndexPine, and any
        /// unlisted group throws ArgumentOutOfRangeException.
        /// </summary>
        protected override IBasalAreaCalculator GetBasalAreaCalculator(SpeciesGroupCode speciesGroup)
        {
            switch (speciesGroup)
            {
                case SpeciesGroupCode.Larch:
                case SpeciesGroupCode.Pine:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Pine);
                case SpeciesGroupCode.Spruce:
                    return new BasalAreaCalculator(DomHeight, SiteIndexSpruce, Settings.ThinningGuideCoefficientsPolynomial.Spruce);
                case SpeciesGroupCode.Oak:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Oak);
                case SpeciesGroupCode.Beech:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Beech);
                case SpeciesGroupCode.Contorta:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Contorta);
                case SpeciesGroupCode.OtherBroadleaf:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Deciduous);
                default:
                    throw new ArgumentOutOfRangeException(nameof(speciesGroup));
            }
        }

        /// <summary>
        /// Builds the same pine-coefficient, pine-site-index calculator as
        /// GetDefaultBasalAreaCalculator.
        /// </summary>
        protected override IBasalAreaCalculator GetConiferBasalAreaCalculator()
        {
            return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Pine);
        }

        protected override IBasalAreaCalculator GetDefaultBasalAreaCalculator()
        {
            return new BasalAreaCalculator(DomHeight, SiteIndexPine, Settings.ThinningGuideCoefficientsPolynomial.Pine);
        }
    }
}
