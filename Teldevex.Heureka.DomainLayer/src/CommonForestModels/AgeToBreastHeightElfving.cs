/*
 * Computes years to breast height from continuous functions of site index and latitude rather than
 * from lookup tables. Pine and larch use the conifer formula without the spruce term, and contorta
 * does the same with site index raised by 3. Birch, aspen and other broadleaves use 150 divided by
 * site index, and every other species uses the conifer formula with the spruce term. The instance
 * members are virtual so that subclasses can change how site data is read. GetYears needs
 * SetupForPredictionUnit to have been called first.
 */
using System;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

// ReSharper disable once CheckNamespace

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class AgeToBreastHeightElfving : IAgeToBreastHeight, IPlugin
    {
        protected PredictionUnit _pUnit;
        /// <summary>
        /// The altitude parameter is accepted and passed along but takes no part in the result.
        /// </summary>
        public static double GetAge(double siteIndex, SpeciesGroupCode species, double latitude, double altitude)
        {
            double ageToBH;
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    ageToBH = getAgeConiferous(siteIndex, latitude, false);
                    break;

                case SpeciesGroupCode.Contorta:
                    ageToBH = getAgeConiferous(siteIndex + 3, latitude, false);
                    break;

                case SpeciesGroupCode.Birch:
                case SpeciesGroupCode.Aspen:
                case SpeciesGroupCode.OtherBroadleaf:
                    ageToBH = getAgeBroadleaves(siteIndex);
                    break;

                default:
                    ageToBH = getAgeConiferous(siteIndex, latitude, true);
                    break;
            }

            return ageToBH;
        }

        public virtual double GetAge(SiteData siteData, SpeciesGroupCode species)
        {
            return GetAge(siteData.SiteIndex, species, siteData.Latitude, siteData.Altitude);
        }



        protected static double getAgeBroadleaves(double siteIndex)
        {
            // Site index 25 gives 6 years. Because this is double division, a site index of 0
            // gives positive infinity rather than an exception.
            return 150 / siteIndex;
        }

        protected static double getAgeConiferous(double siteIndex, double latitude, bool isSpruce)
        {
            double[] p = { 37, 0.605, 1121, 21.92, 29.5 };
            int spruce = isSpruce ? 1 : 0;
            // Worked case, pine with site index 25 and latitude 60: 37 - 36.3 - 44.84 + 52.608 =
            // 8.468 years. With the spruce term, 29.5/25 = 1.18 is added, giving 9.648.
            return p[0] - p[1] * latitude - p[2] / siteIndex + p[3] * latitude / siteIndex + p[4] * spruce / siteIndex;
        }

        public void SetupForPredictionUnit(PredictionUnit pUnit)
        {
            _pUnit = pUnit;
        }

        public void AssignYears(SiteData siteData)
        {
            foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollectionBase<double>.Keys)
            {
                siteData.AgeToBH[speciesGroupCode] = GetAge(siteData, speciesGroupCode);
            }
        }

        public virtual double GetYears(double siteIndex, SpeciesGroupCode speciesGroupCode)
        {
            // Throws instead of dereferencing null when SetupForPredictionUnit has not been
            // called.
            if (_pUnit == null)
            {
                throw new ApplicationException($"{GetType()} is not initialized (Prediction unit is null)");
            }
            return GetAge(siteIndex, speciesGroupCode, _pUnit.SiteData.Latitude, _pUnit.SiteData.Altitude);
        }

        public virtual string Name
        {
            get
            {
                return "Elfving";
            }
        }
    }
}
