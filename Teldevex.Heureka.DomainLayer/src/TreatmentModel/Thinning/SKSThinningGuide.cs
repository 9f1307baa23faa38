/*
 * Supplies SKS basal-area curve points by building, per species group, a calculator that evaluates
 * a linear formula in site index, dominant height and the logarithm of dominant height. When the
 * treatment unit lies in southern Sweden, the formula adds two site-index terms. The outer class
 * picks the coefficient configuration and site index from the species group and reads the region
 * from the treatment unit's site data on every call. The calculator then applies the
 * before-thinning coefficients for BasalAreaBefore and the after-thinning ones for BasalAreaAfter
 * to the same captured inputs.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>Class for calculating thinning guides according to SKS R17-2011</summary>
    /// <remarks>Calculates a Min Max interval for the upper and lower curves in the thinning diagram
    /// according to the document SKS R17-2011 Calculations for thinning with regard to penetrability.
    /// The curves are defined by using a data material from forest inventory with 10.000 sampleplots
    /// and a function predicting basal area with domheight as the main parameter.</remarks>
    public class SKSThinningGuide : BasalAreaThinningGuideBase
    {
        public SKSThinningGuide(double minThinningDiameter, TreatmentModelControlTable settings)
            : base(minThinningDiameter, settings)
        {
        }

        public SKSThinningGuide(Forest.TreatmentUnit treatmentUnit, double domHeight, double minThinningDiameter, TreatmentModelControlTable settings)
            : base(treatmentUnit, domHeight, minThinningDiameter, settings)
        {
        }

        protected override IBasalAreaCalculator GetBasalAreaCalculator(SpeciesGroupCode speciesGroup)
        {
            // The region is read from the treatment unit on each call, so TreatmentUnit and its
            // SiteData must be set before a calculator is requested.
            var southernSweden = TreatmentUnit.SiteData.PartOfSweden == PartOfSweden.South;
            // Larch borrows the pine coefficients, and only spruce uses the spruce site index;
            // every other listed group, broadleaves included, uses the pine site index. Unlisted
            // groups throw ArgumentOutOfRangeException.
            switch (speciesGroup)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Pine);
                case SpeciesGroupCode.Spruce:
                    return new BasalAreaCalculator(DomHeight, SiteIndexSpruce, southernSweden, Settings.ThinningGuideCoefficientsSKS.Spruce);
                case SpeciesGroupCode.Oak:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Oak);
                case SpeciesGroupCode.Beech:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Beech);
                case SpeciesGroupCode.Contorta:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Contorta);
                case SpeciesGroupCode.OtherBroadleaf:
                    return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Deciduous);
                default:
                    throw new ArgumentOutOfRangeException("speciesGroup");
            }
        }

        protected override IBasalAreaCalculator GetConiferBasalAreaCalculator()
        {
            var southernSweden = TreatmentUnit.SiteData.PartOfSweden == PartOfSweden.South;
            // The conifer and default calculators both use the pine configuration with the pine
            // site index.
            return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Pine);
        }

        protected override IBasalAreaCalculator GetDefaultBasalAreaCalculator()
        {
            var southernSweden = TreatmentUnit.SiteData.PartOfSweden == PartOfSweden.South;
            return new BasalAreaCalculator(DomHeight, SiteIndexPine, southernSweden, Settings.ThinningGuideCoefficientsSKS.Pine);
        }

        /// <summary>Class for calculating basal area for different species according to SKS</summary>
        /// <remarks>SKS provides different coefficients for deciduous, pine spruce and contortapine.
        /// The exponent in the formula differs for pine/spruce and other species types, therefore
        /// one calculator per species instance is used.</remarks>
        private class BasalAreaCalculator : IBasalAreaCalculator
        {
            /// <summary>
            /// The configuration is held by reference, so edits to the settings' coefficient
            /// objects after construction change later results.
            /// </summary>
            private readonly SKSThinningGuideSpeciesConfiguration _basalAreaSettings;
            private readonly double _domHeight;
            private readonly double _siteIndex;
            private readonly double _domHeight2;
            private bool _southernSweden;

            internal BasalAreaCalculator(double domHeight, double siteIndex, bool southernSweden, SKSThinningGuideSpeciesConfiguration settings)
            {
                _domHeight = domHeight;
                _siteIndex = siteIndex;
                _southernSweden = southernSweden;
                _basalAreaSettings = settings;
            }

            private double calculateBasalArea(SKSThinningGuideCoefficients setting)
            {
                // CDominantHeight goes into the logarithm slot and CDominantHeight2 into the
                // linear one; the arguments follow the parameter order of the overload below, not
                // the order of the properties.
                return calculateBasalArea(setting.CSiteIndex, setting.CDominantHeight, setting.Constant, setting.CDominantHeight2,
                                          setting.CSouthernSwedenSi, setting.CSouthernSwedenSiOh);
            }

            private double calculateBasalArea(double cSiteIndex, double cLnDomHeight, double constant,
                                              double cDomHeight2, double cSoutherSwedenSi, double cSoutherSwedenSiOh)
            {
                var domHeight = _domHeight;
                // Example with site index 24, height 20 and coefficients constant -25, site index
                // 0.5, log 15, linear -0.1: -25 + 12 + 15 × 3.00 - 2 ≈ 29.9 before any southern
                // terms. Math.Log gives negative infinity at height 0.
                double basalArea = constant
                                   + cSiteIndex*_siteIndex
                                   + cLnDomHeight*Math.Log(domHeight)
                                   + cDomHeight2*domHeight;
                // The second southern term is scaled by both site index and height, so its effect
                // grows on better sites and in taller stands; outside the south both coefficients
                // are ignored.
                if (_southernSweden)
                {
                    basalArea += cSoutherSwedenSi*_siteIndex
                                 + cSoutherSwedenSiOh*_siteIndex*domHeight;
                }

                return basalArea;
            }

            public double BasalAreaBefore
            {
                // Each read recomputes the value; before and after share inputs and differ only in
                // coefficient set, and nothing here forces the after value below the before value.
                get { return calculateBasalArea(_basalAreaSettings.CoefficientsBefore); }
            }

            public double BasalAreaAfter
            {
                get { return calculateBasalArea(_basalAreaSettings.CoefficientsAfter); }
            }
        }
    }
}
