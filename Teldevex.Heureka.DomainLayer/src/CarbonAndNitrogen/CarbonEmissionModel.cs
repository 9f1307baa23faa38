using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Utilities;



namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    /// <summary>
    /// A <see cref="HelpPageAttribute"/> that have added to it's calls because it implements a specific algorithm
    /// </summary>
    [HelpPage("Carbon_Emission_Model", HelpPageType.Help)]
    public static class CarbonEmissionModel
    {
        #region Methods

        /// <summary>
        /// Method to calculate the amount of CO2 carbon that is released from
        /// the organic soil, in this case peatland, see
        /// Collapsed URL: h t t p: //www.ipccnggip.iges.or.jp/public/kpsg/pdf/KP_Supplement_Wetlands.pdf.
        /// </summary>
        /// <param name="treatmentUnit">The stand that should be updated.</param>
        /// <param name="setting">Carbon Emission Model settings.</param>
        /// <param name="period">The current simulation period.</param>
        /// <param name="initialSoilCarbonStock">The initial soil carbon stock.</param>
        /// <returns></returns>
        public static double CalculateSoilCarbonEmissionInPeat(TreatmentUnit treatmentUnit, SoilModelControlTable setting, int period,
                                                               double initialSoilCarbonStock)
        {
            // Stays 0 only when the chosen rate or the elapsed years are 0, since every branch
            // below assigns it.
            double soilCarbonEmission = 0;
            //number of years
            double years = period * treatmentUnit.PeriodLength;
            // Ditched and unditched peat read separate coefficient tables. The zone test relies on
            // the declared order of CountyCode: every value from BDLappmark (Norrbotten) through N (Halland) counts as
            // boreal and the rest as temperate, so reordering that enum moves stands between
            // zones.
            if (treatmentUnit.SiteData.Ditch)
            {

                //boreal
                if (treatmentUnit.SiteData.County >= CountyCode.BDLappmark && treatmentUnit.SiteData.County <= CountyCode.N)
                {

                    if (treatmentUnit.SiteData.IsRich)
                    {
                        soilCarbonEmission = setting.DitchedPeatCO2CperHaSettings.BorealClimateZoneCoefficients.RichSoil * years;
                    }
                    else
                    {
                        soilCarbonEmission = setting.DitchedPeatCO2CperHaSettings.BorealClimateZoneCoefficients.PoorSoil * years;
                    }
                }
                else  //nemo-boreal
                {

                    if (treatmentUnit.SiteData.IsRich)
                    {
                        soilCarbonEmission = setting.DitchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients.RichSoil * years;
                    }
                    else
                    {
                        soilCarbonEmission = setting.DitchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients.PoorSoil * years;
                    }
                }
            }
            else
            {
                //boreal
                if (treatmentUnit.SiteData.County >= CountyCode.BDLappmark && treatmentUnit.SiteData.County <= CountyCode.N)
                {

                    if (treatmentUnit.SiteData.IsRich)
                    {
                        soilCarbonEmission = setting.UnditchedPeatCO2CperHaSettings.BorealClimateZoneCoefficients.RichSoil * years;
                    }
                    else
                    {
                        soilCarbonEmission = setting.UnditchedPeatCO2CperHaSettings.BorealClimateZoneCoefficients.PoorSoil * years;
                    }
                }
                else  //nemo-boreal
                {

                    if (treatmentUnit.SiteData.IsRich)
                    {
                        soilCarbonEmission = setting.UnditchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients.RichSoil * years;
                    }
                    else
                    {
                        soilCarbonEmission = setting.UnditchedPeatCO2CperHaSettings.TemperateClimateZoneCoefficients.PoorSoil * years;
                    }
                }
            }
            // Cap: the emission never exceeds the initial soil stock. For example, a rate of 1.2
            // over 10 years gives 12, which becomes 8 when the stock is 8.
            if (soilCarbonEmission > initialSoilCarbonStock)
            {
                soilCarbonEmission = initialSoilCarbonStock;
            }
            return soilCarbonEmission;
        }

        #endregion Methods
    }
}
