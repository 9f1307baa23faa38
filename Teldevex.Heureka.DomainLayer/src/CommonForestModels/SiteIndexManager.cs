/*
 * The site index of a site as given (species, SIS in m and optionally SIH, the H100 index) and the
 * indexes derived from it: the pine and spruce indexes by the conversion functions of
 * SiteIndexConversion (a second given index is taken as the other species' own), the index of any
 * species (contorta from pine, broadleaves from spruce), a climate-adjusted pair once a climate
 * model has set one, and a bred index once a breeding effect has been applied.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    [Serializable]
    public class SiteIndexManager : ICloneable
    {
        private readonly SpeciesGroupCode _species;
        private readonly double _siteIndex;
        private readonly double? _siteIndexH;
        private readonly double _altitude;
        private readonly double _latitude;
        private readonly bool _continentalClimate;
        private readonly bool _herb;
        private readonly SoilMoistureType _soilMoisture;
        private readonly double? _siteIndex2;
        private double? _climatePine;
        private double? _climateSpruce;
        private SpeciesGroupCode? _bredSpecies;
        private double? _bredSiteIndex;

        public SiteIndexManager(SpeciesGroupCode siteIndexSpecies, double siteIndex, double? siteIndexH, double altitude, double latitude,
            bool isContinentalClimate, bool isHerb, SoilMoistureType soilMoisture, double? siteIndex2 = null)
        {
            _species = siteIndexSpecies;
            _siteIndex = siteIndex;
            _siteIndexH = siteIndexH;
            _altitude = altitude;
            _latitude = latitude;
            _continentalClimate = isContinentalClimate;
            _herb = isHerb;
            _soilMoisture = soilMoisture;
            _siteIndex2 = siteIndex2 > 0 ? siteIndex2 : null;
        }

        public SpeciesGroupCode GetOriginalSiteIndexSpecies() => _species;

        public double GetOriginalSiteIndexSis() => _siteIndex;

        public double? GetOriginalSiteIndexSih() => _siteIndexH;

        /// <summary>
        /// The given H100 index when it was given for this species.
        /// </summary>
        public double? GetSih(SpeciesGroupCode species) => species == _species ? _siteIndexH : null;

        public double GetSiteIndexPine()
        {
            if (_species == SpeciesGroupCode.Pine)
                return _siteIndex;
            if (_species == SpeciesGroupCode.Spruce && _siteIndex2.HasValue)
                return _siteIndex2.Value;
            return SiteIndexConversion.ConvertSiteIndexToPineFromSpruce(GetSiteIndexSpruce(), _latitude, _altitude, _continentalClimate, _soilMoisture, _herb);
        }

        public double GetSiteIndexSpruce()
        {
            if (_species == SpeciesGroupCode.Spruce)
                return _siteIndex;
            if (_species == SpeciesGroupCode.Pine)
            {
                return _siteIndex2 ?? SiteIndexConversion.ConvertSiteIndexToSpruceFromPine(_siteIndex, _latitude, _altitude, _continentalClimate, _soilMoisture, _herb);
            }
            // Any other species' index is first turned into a pine or spruce index.
            var species = _species;
            double converted = SiteIndexConversion.ConvertToPineOrSpruceFromOther(ref species, _siteIndex, true);
            return species == SpeciesGroupCode.Pine
                ? SiteIndexConversion.ConvertSiteIndexToSpruceFromPine(converted, _latitude, _altitude, _continentalClimate, _soilMoisture, _herb)
                : converted;
        }

        public double GetSiteIndexForSpecies(SpeciesGroupCode species)
        {
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    return GetSiteIndexPine();
                case SpeciesGroupCode.Contorta:
                    return SiteIndexConversion.ConvertSiteIndexToContortaFromPine(GetSiteIndexPine());
                default:
                    return GetSiteIndexSpruce();
            }
        }

        public bool ClimateChangeActivated => _climatePine.HasValue || _climateSpruce.HasValue;

        public void SetClimateAdjustedSiteIndex(double siteIndexPine, double siteIndexSpruce)
        {
            _climatePine = siteIndexPine;
            _climateSpruce = siteIndexSpruce;
        }

        public double GetClimateModifiedSiteIndex(SpeciesGroupCode species)
        {
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    return _climatePine ?? GetSiteIndexPine();
                case SpeciesGroupCode.Contorta:
                    return SiteIndexConversion.ConvertSiteIndexToContortaFromPine(_climatePine ?? GetSiteIndexPine());
                default:
                    return _climateSpruce ?? GetSiteIndexSpruce();
            }
        }

        public SpeciesGroupCode? GetBredSpecies() => _bredSpecies;

        public double GetBredSiteIndex() => _bredSiteIndex ?? GetSiteIndexForSpecies(_species);

        /// <summary>
        /// Sets the bred species and its site index raised by the production increase.
        /// </summary>
        public void CalculateBredSiteIndex(double increasedProduction, SpeciesGroupCode species, CountyCode county)
        {
            _bredSpecies = species;
            _bredSiteIndex = BreedingEffectCalculator.AdjustSiteIndex(species, GetSiteIndexForSpecies(species), county, increasedProduction);
        }

        public void IncreaseBredSiteIndexWithClimateEffect(double siteIndex)
        {
            if (_bredSpecies.HasValue)
            {
                _bredSiteIndex = siteIndex;
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
