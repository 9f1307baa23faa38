/*
 * Hands out intensive fertilization to treatment units under a cap on total area. Each call to
 * ReserveForIntensiveFertilization checks that the unit's adjusted area factor fits in the
 * remaining area and that IntensiveFertilizer accepts the unit with the stored limits. It then
 * marks the unit and adds its area to the running total that ReservedArea exposes.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using static Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization
{
    public class IntensiveFertilizorManager
    {
        private double _maxArea;
        private double _accArea;
        private double _minSpruce;
        private double _minNoOfStems;
        private MinMax _meanHeight;
        private IntensiveFertilizationSiteIndexSettings _siRestrictions;

        public IntensiveFertilizorManager(double maxArea, double minSpruce, MinMax meanHeight, double minNoOfStems, IntensiveFertilizationSiteIndexSettings siRestrictions)
        {
            _maxArea = maxArea;
            _accArea = 0;
            _minSpruce = minSpruce;
            _meanHeight = meanHeight;
            _minNoOfStems = minNoOfStems;
            _siRestrictions = siRestrictions;
        }
        /// <summary>
        /// Returns false only when the accumulated area already exceeds the maximum; otherwise it
        /// returns true whether or not the unit was reserved. For example, with a maximum of 100
        /// and 95 reserved, a unit with factor 5 is reserved but one with factor 6 is not.
        /// </summary>
        public bool ReserveForIntensiveFertilization(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit, bool checkStandRestrictions, bool checkTreatments = true)
        {
            if (_accArea > _maxArea)
                return false;
                if (treatmentUnit.AdjustedAreaFactor <= _maxArea - _accArea && IntensiveFertilizer.IsIntensiveFertilizationApplicable(treatmentUnit, _minSpruce, _meanHeight, _siRestrictions, _minNoOfStems, checkStandRestrictions, checkTreatments))
                {
                    treatmentUnit.ReserveForIntensiveFertilization();
                    _accArea += treatmentUnit.AdjustedAreaFactor;
                }

            return true;
        }
        public double ReservedArea
        {
            get { return _accArea; }
        }
    }
}
