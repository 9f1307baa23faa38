using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework {
    ///Class responsible for calculating the allowed current yield. 
    public class TotalHarvestLevel {
        //For automatic calculation
        private double _availableArea10;//3.2 Not yet regenareted Landareal i RF med skogsmark som klarat slutavverkningsdiameter och nettoväxt
        private double _availableArea09;//3.3 Kvarvarande oåterväxt areal utöver arealer som växer in i RF (Landareal i RF med skogsmark som ej klarat slutavverkningsdiameter och nettoväxt men klarar till närmsta RF-klass)
        private double _availableArea07;//3.4 Kvarvarande arealer som kommer att växa in i RF de närmaste 20 åren (Landareal i RF med skogsmark som ej klarat slutavverkningsdiameter och som klarar det innnan 20 år)
        private double _R07;
        private double _R09;
        private double _R10;
        private TreatmentClassCollection _aTCCollection;
        private SimulationControlTable _configuration;

        public TotalHarvestLevel(SimulationControlTable configuration) {
            if (configuration == null) {
                throw new ArgumentNullException();
            }
            _configuration = configuration;
        }

        //Return Allowed quantity - Only calculated for primary productive class type
        public double GetTotalAnnualProduction(TreatmentClassCollection aTCCollection, int currentPeriod, bool adjustToNormalProduction) {
            _aTCCollection = getProductiveTreatmentClasses(aTCCollection);
            double totalAnnualGrowthCurrentPeriod = getTotalAnnualGrowthCurrentPeriod(currentPeriod);
            // In period 0 there is no previous period, so the growth ratio is 1 before the
            // first-period factor is applied.
            double totalAnnualGrowthPreviousPeriod = currentPeriod == 0 ? totalAnnualGrowthCurrentPeriod : getTotalAnnualGrowthPreviousPeriod(currentPeriod);
            double quotientGrowthAlfa;
            // Zero growth in either period leaves the ratio at 1 instead of dividing by zero.
            if (totalAnnualGrowthPreviousPeriod > double.Epsilon && totalAnnualGrowthCurrentPeriod > double.Epsilon) {
                quotientGrowthAlfa = Math.Pow(totalAnnualGrowthCurrentPeriod / totalAnnualGrowthPreviousPeriod, _configuration.HarvestLevelAutomatic.Alfa);
            } else {
                quotientGrowthAlfa = 1.0;
            }
            if (currentPeriod == 0) {
                quotientGrowthAlfa *= _configuration.HarvestLevelAutomatic.FirstPeriodGrowthAdjustFactor;
            }

            double harvestLevelFactor = _configuration.HarvestLevelAutomatic.HarvestLevelFactor;

            //3) Can be set to automatic or a percentage
            if (adjustToNormalProduction) {
                //3.2 Area in RF not yet regenareted with forest land and mature enough for clearcutting
                //3.3 Remaining area not yet regenareted exept areas growing into RF (will be available in next 5yr period)
                //3.4 Remaining area growing into RF the coming 20 years
                //Calculate areas
                double currentVolume = GetCurrentVolume(_aTCCollection);
                double goalVolume = getGoalVolume(currentPeriod);
                calculateAvailableArea(currentPeriod);

                if (goalVolume > double.Epsilon) {
                    double currVolumeDivGoalVolumeBeta = Math.Pow(currentVolume / goalVolume, _configuration.HarvestLevelAutomatic.Beta);
                    // Each ratio is applied only when its reference is positive and the powered
                    // result is not about zero, so a zero area never sets the factor to 0.
                    if (currVolumeDivGoalVolumeBeta > double.Epsilon) {
                        harvestLevelFactor *= currVolumeDivGoalVolumeBeta;
                    }
                }

                if (_R10 > double.Epsilon) {
                    double areaDivR10Gamma = Math.Pow(_availableArea10 / _R10, _configuration.HarvestLevelAutomatic.Gamma);
                    if (areaDivR10Gamma > double.Epsilon) {
                        harvestLevelFactor *= areaDivR10Gamma;
                    }
                }
                if (_R09 > double.Epsilon) {
                    double areaDivR09Delta = Math.Pow(_availableArea09 / _R09, _configuration.HarvestLevelAutomatic.Delta);
                    if (areaDivR09Delta > double.Epsilon) {
                        harvestLevelFactor *= areaDivR09Delta;
                    }
                }
                if (_R07 > double.Epsilon) { 
                    double areaDivR07Epsilon = Math.Pow(_availableArea07 / _R07, _configuration.HarvestLevelAutomatic.Epsilon);
                    if (areaDivR07Epsilon > double.Epsilon) {
                        harvestLevelFactor *= areaDivR07Epsilon;
                    }
                }
            }
            var volume = totalAnnualGrowthCurrentPeriod * quotientGrowthAlfa * harvestLevelFactor;
            //Quick check for invalid data
            if (double.IsNaN(volume) || double.IsInfinity(volume)) {
                throw new HeurekaModelErrorException("Invalid max volume, must be a valid number");
            }

            return volume;
        }

        //1) Filters out productive treatmentUnit - Only treatmentunits that are primary productive
        private TreatmentClassCollection getProductiveTreatmentClasses(TreatmentClassCollection treatmentClasses) {
            var productiveTreatmentClassCollection = new TreatmentClassCollection();

            //Get Productive TreatmentUnits
            foreach (var treatmentClass in treatmentClasses) {
                if (NystromCoefficients.IsLowProductive(treatmentClass.TreatmentUnit))
                    continue;
                productiveTreatmentClassCollection.Add(treatmentClass);
            }
            return productiveTreatmentClassCollection;
        }

        /// <summary>
        /// Sorts productive area into relative-age bands (above 1.0, 0.9–1.0, 0.7–0.9) and sets the
        /// reference areas as configured shares of the total. The fields written here are read by
        /// GetTotalAnnualProduction, which must call this first.
        /// </summary>
        private double[] calculateAvailableArea(int period) {
            _availableArea10 = 0;
            _availableArea09 = 0;
            _availableArea07 = 0;

            foreach (TreatmentClass treatmentClass in _aTCCollection) {
                TreatmentUnit tUnit = treatmentClass.TreatmentUnit;
                double relAge = treatmentClass.SRCollection[period].RelativeAge;

                if (relAge > 1.0) {
                    _availableArea10 += tUnit.AdjustedAreaFactor;
                }
                if (relAge > 0.9 && relAge <= 1.0) {
                    _availableArea09 += tUnit.AdjustedAreaFactor;
                }
                if (relAge > 0.7 && relAge <= 0.9) {
                    _availableArea07 += tUnit.AdjustedAreaFactor;
                }
            }

            _R07 = _configuration.HarvestLevelAutomatic.R07Percentage * _aTCCollection.TotalArea;
            _R09 = _configuration.HarvestLevelAutomatic.R09Percentage * _aTCCollection.TotalArea;
            _R10 = _configuration.HarvestLevelAutomatic.R10Percentage * _aTCCollection.TotalArea;
            return new double[] { _R07, _R09, _R10 };
        }
        //3.1 Only for productive units - Get the growing stock weighted with the AreaConstant
        public static double GetCurrentVolume(TreatmentClassCollection aTCCollection) {
            double storageTotal = 0;

            foreach (TreatmentClass treatmentClass in aTCCollection) {
                storageTotal += treatmentClass.TreatmentUnit.AdjustedAreaFactor * treatmentClass.TreatmentUnit.Before.Volume;
            }
            return storageTotal;
        }
        //3.1 Only for productive areas - Get the current normal storage weighted 
        private double getGoalVolume(int period) {
            double totalNormStorage = 0.0;

            foreach (TreatmentClass treatmentClass in _aTCCollection) {
                totalNormStorage += treatmentClass.TreatmentUnit.AdjustedAreaFactor * treatmentClass.SRCollection[period].NormStorage;
            }
            return totalNormStorage;
        }
        //4 Get the total growth of productive areas on the next step
        private double getTotalAnnualGrowthCurrentPeriod(int currentPeriod) {
            double totalGrowth = 0;

            // As a side effect, this writes each unit's TotalAnnualGrowth for the period, which
            // the fertilization priority and constraints read later.
            foreach (TreatmentClass treatmentClass in _aTCCollection.Where(tc => tc.TreatmentUnit.IsProductive())) {
                //Get the growth current
                var growth = treatmentClass.GetAnnualVolumeGrowth();
                //Set the total growth current step
                treatmentClass.SRCollection[currentPeriod].TotalAnnualGrowth = growth;
                //Quick check for invalid data
                if (double.IsNaN(growth) || double.IsInfinity(growth)) {
                    throw new HeurekaModelErrorException("Invalid total growth, must be a valid number");
                }
                totalGrowth += treatmentClass.TreatmentUnit.AdjustedAreaFactor * growth;
            }
            return totalGrowth;
        }
        //4 Get the total growth of productive areas on the previous step
        private double getTotalAnnualGrowthPreviousPeriod(int currentPeriod) {
            //Do we have a previous step
            var previousPeriod = currentPeriod == 0 ? 1 : currentPeriod;
            double totalGrowth = 0;

            // Only units with no land-use code in the previous period count; the set can differ
            // from the units summed for the current period.
            foreach (TreatmentClass treatmentClass in _aTCCollection.Where(tc => tc.TreatmentUnit.GetLandUseCode(previousPeriod - 1) == LandUseCode.ForestProductive)) {
                totalGrowth += treatmentClass.TreatmentUnit.AdjustedAreaFactor * treatmentClass.SRCollection[previousPeriod - 1].TotalAnnualGrowth;
            }
            //Quick check for invalid data
            if (double.IsNaN(totalGrowth) || double.IsInfinity(totalGrowth)) {
                throw new HeurekaModelErrorException("Invalid total growth period p-1, must be a valid number");
            }
            return totalGrowth;
        }
    }
}
