using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// A treatment unit as the regional planners see it: the unit, one SimulationResult for each
    /// period (SRCollection) and the period being planned. The per-period values (priority,
    /// executed treatment, relative age, thinning grade, heights) are read and written on the
    /// result of CurrentPeriod; the rest belongs to the unit for the whole simulation.
    /// </summary>
    public class TreatmentClass
    {
        /// <summary>
        /// Priorities that a regional cutting prioritizer computed once for the final felling, the
        /// thinning and the other fellings of the unit.
        /// </summary>
        public class TreatmentPriorities
        {
            public TreatmentPriorities(double finalFelling, double thinning, double otherFelling)
            {
                FinalFelling = finalFelling;
                Thinning = thinning;
                OtherFelling = otherFelling;
            }

            public double FinalFelling { get; private set; }
            public double Thinning { get; private set; }
            public double OtherFelling { get; private set; }
        }

        public TreatmentClass(TreatmentUnit treatmentUnit)
        {
            TreatmentUnit = treatmentUnit ?? throw new ArgumentNullException("treatmentUnit");
            SRCollection = new SimulationResultCollection(treatmentUnit, 1);
        }

        public TreatmentUnit TreatmentUnit { get; private set; }

        /// <summary>One result per period, period 0 first.</summary>
        public SimulationResultCollection SRCollection { get; set; }

        /// <summary>The period being planned; the per-period values below refer to it.</summary>
        public int CurrentPeriod { get; set; }

        private SimulationResult current
        {
            get
            {
                // A period past the end gets its result when it is first reached.
                if (CurrentPeriod >= SRCollection.Count || SRCollection[CurrentPeriod] == null)
                {
                    SRCollection[CurrentPeriod] = new SimulationResult(TreatmentUnit);
                }
                return SRCollection[CurrentPeriod];
            }
        }

        public TreatmentType ExecutedTreatment
        {
            get { return current.ExecutedTreatment; }
            set { current.ExecutedTreatment = value; }
        }

        public double PrioritizingFactor
        {
            get { return current.PrioritizingFactor; }
            set { current.PrioritizingFactor = value; }
        }

        public double RelativeAge
        {
            get { return current.RelativeAge; }
            set { current.RelativeAge = value; }
        }

        public double ThinningGrade
        {
            get { return current.ThinningGrade; }
            set { current.ThinningGrade = value; }
        }

        public double AgeMaxMAI
        {
            get { return current.AgeMaxMAI; }
            set { current.AgeMaxMAI = value; }
        }

        public int NewPlantPeriod
        {
            get { return current.NewPlantPeriod; }
            set { current.NewPlantPeriod = value; }
        }

        /// <summary>Arithmetic mean height of the unit before treatment in the current period.</summary>
        public double ArithmeticMeanHeight
        {
            get { return TreatmentUnit.GetBefore(CurrentPeriod).ArithmeticMeanHeightTotal; }
        }

        /// <summary>Basal-area weighted mean height, overstorey excluded, before treatment.</summary>
        public double BAMeanHeight
        {
            get { return TreatmentUnit.GetBefore(CurrentPeriod).MeanHeightExclOverstorey; }
        }

        public WindThrowTreatment WindThrownTreatment { get; set; }

        public double WindThrowProportion { get; set; }

        public CleaningGuideStatus CleaningApplicabilityStatus { get; set; }

        public TreatmentPriorities PrecalculatedPriorities { get; set; }

        /// <summary>How the unit is regenerated after a final felling, chosen by the planners.</summary>
        public RegenerationSpecification RegenerationSpecification { get; set; }

        public double SiteFertility { get; set; }

        /// <summary>Share of the normal production taken out by the thinnings of the unit.</summary>
        public double ThinningProportionOfTotalProduction { get; set; }

        /// <summary>Thinning volume of the normal production in the current period, per hectare.</summary>
        public double ThinningVolumeNormalProduction { get; set; }

        /// <summary>
        /// A copy on a clone of the treatment unit, with a copy of each period's result, so a
        /// felling tried on it leaves the original stand and its results as they were.
        /// </summary>
        public TreatmentClass Clone()
        {
            var clone = (TreatmentClass)MemberwiseClone();
            clone.TreatmentUnit = TreatmentUnit.Clone();
            clone.SRCollection = new SimulationResultCollection(clone.TreatmentUnit, 0);
            for (int i = 0; i < SRCollection.Count; i++)
            {
                clone.SRCollection[i] = SRCollection[i]?.Clone(clone.TreatmentUnit);
            }
            return clone;
        }

        /// <summary>
        /// The last period, up to the current one, in which a treatment of the given types was
        /// executed; -1 when there was none.
        /// </summary>
        public int GetLastPeriod(TreatmentType treatmentType)
        {
            for (int period = Math.Min(CurrentPeriod, SRCollection.Count - 1); period >= 0; period--)
            {
                var result = SRCollection[period];
                if (result != null && (result.ExecutedTreatment & treatmentType) != TreatmentType.None)
                {
                    return period;
                }
            }
            return -1;
        }

        /// <summary>Share of the volume, overstorey excluded, held by conifers.</summary>
        public double GetConiferProportion()
        {
            return getProportion(SpeciesCodeConverter.IsConiferous);
        }

        /// <summary>Share of the volume, overstorey excluded, held by broadleaves.</summary>
        public double GetDeciduousProportionExclOverstorey()
        {
            return getProportion(SpeciesCodeConverter.IsBroadLeaf);
        }

        /// <summary>
        /// Volume growth per hectare and year over the last period: the volume before treatment now
        /// less the volume after treatment one period back.
        /// </summary>
        public double GetAnnualVolumeGrowth()
        {
            if (CurrentPeriod == 0)
            {
                return 0.0;
            }
            double growth = TreatmentUnit.GetBefore(CurrentPeriod).Volume - TreatmentUnit.GetAfter(CurrentPeriod - 1).Volume;
            return growth / TreatmentUnit.GetPeriodLength(CurrentPeriod);
        }

        /// <summary>Annual volume growth as a share of the volume before treatment.</summary>
        public double GetRelativeVolumeGrowth()
        {
            double volume = TreatmentUnit.GetBefore(CurrentPeriod).Volume;
            return volume > 0.0 ? GetAnnualVolumeGrowth() / volume : 0.0;
        }

        private double getProportion(Func<SpeciesGroupCode, bool> isOfKind)
        {
            var before = TreatmentUnit.GetBefore(CurrentPeriod);
            if (before.VolumeExclOverstorey <= 0.0)
            {
                return 0.0;
            }
            double volume = 0.0;
            foreach (SpeciesGroupCode species in Enum.GetValues(typeof(SpeciesGroupCode)))
            {
                if (isOfKind(species))
                {
                    volume += before.SpeciesVolumeExclOverstorey[species];
                }
            }
            return volume / before.VolumeExclOverstorey;
        }
    }
}
