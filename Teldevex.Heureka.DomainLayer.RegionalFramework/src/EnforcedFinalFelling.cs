/*
 * Forces part of the period's final felling onto randomly drawn stands, spread over relative-age
 * classes. ApplyFinalFelling keeps only untreated, regular, circular-plot units without wind
 * throw. initialize then gives each age class an area quota: the summed AdjustedAreaFactor of its
 * candidates times that class's share in the configured distribution. Candidates are drawn at
 * random and felled through FinalFellingPlanner.ExecuteFinalFelling while their class has quota
 * left and the volume stays within budget, with the harvest added to the caller's ref total.
 * initialize fills the age-class lookup, so it runs before the drawing loop.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class EnforcedFinalFelling
    {
        private readonly EnforcedFinalFellingDistribution _ageClassDistribution;
        /// <summary>
        /// Age-class index of each candidate, written by initialize and read in the drawing loop; a
        /// candidate whose relative age is not below any upper limit gets no entry.
        /// </summary>
        private readonly Dictionary<TreatmentClass, int> _ageClassDictionary = new Dictionary<TreatmentClass, int>();
        private readonly Random _random;
        private readonly SimulationControlTable _simControlTable;
        private readonly RegVisTreatmentModelControlTable _treatmentConfiguration;
        private readonly TreatmentUnitEngine _treatmentUnitEngine;
        /// <summary>
        /// Remaining area quota per age class, indexed like AgeClassBoundary; initialize replaces
        /// it and the loop draws it down, so a class can end below zero.
        /// </summary>
        private double[] _areaArray = new double[Enum.GetValues(typeof(EnforcedFinalFellingDistribution.AgeClassBoundary)).Length];
        private readonly IntensiveFertilizorManager _fertManager;

        public EnforcedFinalFelling(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, RegVisTreatmentModelControlTable treatmentConfiguration, Random random, IntensiveFertilizorManager fertManager)
        {
            _simControlTable = configuration;
            _ageClassDistribution = configuration.EnforcedFinalFellingShare.Distribution;
            _treatmentConfiguration = treatmentConfiguration;
            _treatmentUnitEngine = treatmentUnitEngine;
            _random = random;
            _fertManager = fertManager;
        }
        /// <summary>
        /// Returns the classes felled by force. totalVolume comes in holding the volume already
        /// felled and goes out including the enforced harvest. The budget is maxVolume times
        /// MaxProportion, e.g. 10 000 m3 and 0.3 give 3 000. With workOnClones set, clones are
        /// felled and returned instead of the drawn classes.
        /// </summary>
        public List<TreatmentClass> ApplyFinalFelling(TreatmentClassCollection treatmentClassCollection, double maxVolume, ref double totalVolume, bool verboseOutput, StringBuilder sbTreated, bool workOnClones)
        {
            double finalFellingVolumeTarget = maxVolume * _simControlTable.EnforcedFinalFellingShare.MaxProportion;
            List<TreatmentClass> ffTreatmentClasses = new List<TreatmentClass>();

            List<TreatmentClass> availableTreatmentClasses = getAvailableTreatmentClasses(treatmentClassCollection);

            initialize(availableTreatmentClasses);

            while (true)
            {
                // Stops once the budget is reached or every candidate has been drawn.
                if (totalVolume >= finalFellingVolumeTarget || availableTreatmentClasses.Count == 0)
                {
                    break;
                }
                int index = _random.Next(availableTreatmentClasses.Count);
                TreatmentClass selectedTC = availableTreatmentClasses[index];

                // Estimate from standing volume before treatment; the harvest that
                // ExecuteFinalFelling adds to totalVolume may differ from it.
                double cutVolume = selectedTC.TreatmentUnit.AdjustedAreaFactor * selectedTC.TreatmentUnit.Before.Volume;
                // A unit that would overshoot is dropped without felling, but drawing goes on so
                // smaller units can still fit.
                if (totalVolume + cutVolume > finalFellingVolumeTarget)
                {
                    availableTreatmentClasses.Remove(selectedTC);
                    continue;
                }
                int ageClassIndex = _ageClassDictionary[selectedTC];
                // Felling is allowed while the class has quota left and the area is subtracted
                // afterwards, so the last unit may overdraw it: a quota of 10 with units of 4
                // fells three (10, 6, 2, then -2).
                if (_areaArray[ageClassIndex] > Double.Epsilon)
                {
                    if (workOnClones)
                    {
                        selectedTC = selectedTC.Clone();
                    }
                    FinalFellingPlanner.ExecuteFinalFelling(this, selectedTC, _treatmentUnitEngine, _treatmentConfiguration, _simControlTable, ref totalVolume, _fertManager, _random, verboseOutput, sbTreated, true);
                    ffTreatmentClasses.Add(selectedTC);
                    _areaArray[ageClassIndex] -= selectedTC.TreatmentUnit.AdjustedAreaFactor;
                }

                // The candidate is removed whether it was felled or skipped for lack of quota, so
                // each one is drawn only once.
                availableTreatmentClasses.RemoveAt(index);
            }

            return ffTreatmentClasses;
        }

        private List<TreatmentClass> getAvailableTreatmentClasses(TreatmentClassCollection treatmentClassCollection)
        {
            return treatmentClassCollection.Cast<TreatmentClass>()
                        .Where(tc =>
                            tc.TreatmentUnit.Before.PlotTypes == PlotTypes.CircularPlot &&
                            tc.TreatmentUnit.TreatmentUnitType == TreatmentUnitType.Regular &&
                            tc.WindThrownTreatment == WindThrowTreatment.NoWindThrow &&
                            tc.ExecutedTreatment == TreatmentType.None
                            ).ToList();
        }

        /// <summary>
        /// Puts each candidate into the first age class, in list order, whose upper limit exceeds
        /// its RelativeAge and sums the areas. It then scales each sum by the distribution share,
        /// e.g. 50 ha in a class with share 0.2 gives a quota of 10 ha.
        /// </summary>
        private void initialize(List<TreatmentClass> treatmentClasses)
        {
            _areaArray = new double[Enum.GetValues(typeof(
                    EnforcedFinalFellingDistribution.AgeClassBoundary)).Length];
            List<double> periodBoundaries = EnforcedFinalFellingDistribution.AgeClassUpperLimits;
            foreach (TreatmentClass tc in treatmentClasses)
            {

                for (int i = 0; i < periodBoundaries.Count; i++)
                {
                    if (tc.RelativeAge < periodBoundaries[i])
                    {
                        _areaArray[i] += tc.TreatmentUnit.AdjustedAreaFactor;
                        _ageClassDictionary.Add(tc, i);
                        break;
                    }
                }
            }

            for (int i = 0; i < _areaArray.Length; i++)
            {
                _areaArray[i] *= _ageClassDistribution.Distribution[(EnforcedFinalFellingDistribution.AgeClassBoundary)i];
            }
        }
    }
}
