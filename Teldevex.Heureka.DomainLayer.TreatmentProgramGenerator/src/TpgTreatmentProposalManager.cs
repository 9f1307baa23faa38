/*
 * Adapts the general treatment proposal manager to the Treatment Program Generator by translating
 * TPG control-table settings into the base constructor's arguments. The minimum final felling age
 * comes from the adjusted minimum for the unit's site-index species, and unit initialization is
 * delegated to a caller-supplied action.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System;
using System.Collections.Generic;
using static Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentProposalManager;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Represents a TreatmentProposalManager for the Treatment Program Generator (TPG)
    /// </summary>
    public class TpgTreatmentProposalManager : TreatmentProposalManager
    {
        private TreatmentModelControlTable _tmct;
        private Action<TreatmentUnit> _initTreatmentUnit;

        /// <summary>
        /// A missing proposal value is treated as no activity only when the control table says
        /// NoActivity; stump extraction is requested only when final-felling fuel extraction is on
        /// and stump utilization in tmct is positive.
        /// </summary>
        public TpgTreatmentProposalManager(TpgControlTable cc, 
            TreatmentModelControlTable tmct, 
            List<double> periodLengths,
            Action<TreatmentUnit> initTreatmentUnit,
            Func<TreatmentUnit, bool> thinningAllowed = default,
            bool performRegenerationAfterLastFinalFelling = true) 
            : base(
                cc.TrmtProposalMissingValue == TreatmentProposalMissingValue.NoActivity, 
                cc.TrmtProposalOverridesMinFinalFellingAge, 
                periodLengths,
                cc.ForestFuelExtractionThinning,
                cc.ForestFuelExtractionSelectionFelling,
                cc.ForestFuelExtractionFinalFelling,
                cc.ForestFuelExtractionFinalFelling && (tmct.Utilization.Stump > 0),
                thinningAllowed,
                performRegenerationAfterLastFinalFelling)
        {
            _tmct = tmct;
            _initTreatmentUnit = initTreatmentUnit;
        }

        protected override double GetMinFinalFellingAge(TreatmentUnit treatmentUnit)
        {
            return MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(treatmentUnit,
                                                        _tmct,
                                                        treatmentUnit.SiteData.SiteIndexSpecies);
        }

        /// <summary>
        /// Both control categories are ignored and only the supplied action runs, so a null
        /// initTreatmentUnit fails here when invoked rather than at construction.
        /// </summary>
        protected override void InitializeTreatmentUnit(TreatmentUnit treatmentUnit, IControlCategory ccGen1, IControlCategory domainCategory)
        {
            _initTreatmentUnit(treatmentUnit);
        }
    }
}
