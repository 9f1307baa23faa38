/*
 * Fills SiteData.AgeToBH by first computing Elfving values for all species. It then rescales every
 * species by one factor so that the site-index species matches the age at breast height derived
 * from the site index equation. With no usable site index the Elfving values are left as they are.
 * GetYears is not supported and always throws.
 */
using System;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class AgeToBreasthHeightFromSiteIndexEquation : IAgeToBreastHeight, IPlugin
    {
        private TreatmentModelControlTable _tmct;
        private PredictionUnit _pUnit;

        public AgeToBreasthHeightFromSiteIndexEquation()
        {
            
        }
        public AgeToBreasthHeightFromSiteIndexEquation(TreatmentModelControlTable table)
        {
            _tmct = table;
        }

        public static double TreeAgeAtBreastHeight(float h100m, SpeciesGroupCode speciesGroup)
        {
            return CommonForestModelCalculator.TreeAgeAtBreastHeight(h100m, speciesGroup);
        }

        public void SetupForPredictionUnit(PredictionUnit pUnit)
        {
            _pUnit = pUnit;
        }

        public void AssignYears(SiteData siteData)
        {
            // A new Elfving instance is used without SetupForPredictionUnit, which is enough
            // because its AssignYears reads only the SiteData passed in.
            AgeToBreastHeightElfving aabh = new AgeToBreastHeightElfving();
            aabh.AssignYears(siteData);
            SpeciesGroupCode speciesGroup = siteData.SiteIndexSpecies;
            // SiteIndexH is preferred, then SiteIndexManagement. If neither is set, the value is 0
            // and the scaling below is skipped.
            double siteIndex = siteData.SiteIndexH.HasValue ? siteData.SiteIndexH.Value : siteData.SiteIndexManagement.HasValue ? siteData.SiteIndexManagement.Value : 0.0;
            if (siteIndex > 0.0)
            {
                // If the equation gives 10 years and Elfving gives 8 for the site-index species,
                // the factor is 1.25 and every species' value is multiplied by it.
                double calibFactor = TreeAgeAtBreastHeight((float)siteIndex, speciesGroup) / siteData.AgeToBH[speciesGroup];
                foreach (SpeciesGroupCode grp in SpeciesCollectionBase<double>.Keys)
                {
                    siteData.AgeToBH[grp] *= calibFactor;
                }
            }
        }

        public double GetYears(double siteIndex, SpeciesGroupCode speciesGroupCode)
        {
            throw new NotSupportedException();
        }

        public string Name
        {
            get
            {
                return "Site Index Equation";
            }
        }
    }
}
