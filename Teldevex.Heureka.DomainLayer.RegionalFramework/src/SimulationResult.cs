/*
 * Holds the figures of one simulation step for a TreatmentUnit as plain settable properties, and
 * can copy and order them. A new instance has ExecutedTreatment set to TreatmentType.None and
 * every numeric property at zero, and callers fill in the rest. Sorting a list of them goes
 * through CompareTo, which ranks by PrioritizingFactor alone.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class SimulationResult : IComparable
    {
        #region Public properties

        public int AmountFertilizer { set; get; }
        public double ArithmeticMeanHeight { set; get; }
        public double BAMeanHeight { get; set; }
        public int FinalFellingPeriod { set; get; }
        public double FinalFellingVolume { get; set; }
        public int CurrentPeriod { set; get; }
        public TreatmentType ExecutedTreatment { get; set; }
        public double FertilizationTotalEffect { set; get; }
        public double AgeMaxMAI { set; get; }
        public double GrowthEffect1 { set; get; }
        public double GrowthEffect2 { set; get; }
        public double NaturalMortaliyVolume { set; get; }
        public int NewPlantPeriod { set; get; }
        public double NormalProduction { set; get; }
        public double NormStorage { set; get; }
        public double PrioritizingFactor { get; set; }
        public double RelativeAge { set; get; }
        public double ThinningGrade { set; get; }
        public double TotalAnnualGrowth { set; get; }
        public TreatmentUnit TreatmentUnit { set; get; }
        #endregion

        #region Constructor

        public SimulationResult(TreatmentUnit tUnit)
        {
            this.TreatmentUnit = tUnit;
            this.ExecutedTreatment = TreatmentType.None;
        }

        #endregion

        public SimulationResult Clone(TreatmentUnit tUnit=null)
        {
            // MemberwiseClone makes a shallow copy, so the clone shares this TreatmentUnit
            // reference unless a non-null tUnit is passed to replace it.
            SimulationResult simResClone = (SimulationResult)this.MemberwiseClone();
            if (tUnit != null)
                simResClone.TreatmentUnit = tUnit;
            return simResClone;
        }

        //Objektet blir större än standard 
        public int CompareTo(object obj)
        {
            // A null argument ranks below this instance. An object of another runtime type, a
            // subclass included, throws. Otherwise the instance with the higher PrioritizingFactor
            // sorts later.
            if (obj == null) return 1;
 
            if (obj.GetType() != this.GetType())
                throw new ArgumentException("Invalid comparison");
 
            SimulationResult otherSimRes = (SimulationResult)obj;

            return
                this.PrioritizingFactor.CompareTo(otherSimRes.PrioritizingFactor);
        }
    }
}
