/*
 * Turns a list of stand treatments into treatment proposals and applies them to the treatment
 * manager's unit in one command. executeCommand resets the manager and reads the control tables of
 * the active project's default control category. It then builds the proposals and, in the same
 * pass, derives period lengths from the treatment years. Both go to a TreatmentProposalManager.
 * Afterwards the command steps the manager back until the current period fits the derived periods,
 * and only then calls TriggerChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class ApplyTreatmentProgramCommand : TreatmentCommandBase
    {
        /// <summary>
        /// Treatments in the order given; each entry's global year is compared with the last
        /// recorded one, so the list order defines the periods.
        /// </summary>
        List<TreatmentData> _treatments;
        TreatmentManager _manager;

        public ApplyTreatmentProgramCommand(List<TreatmentData> treatments, TreatmentManager treatmentManager,
            Control control)
            : base(treatmentManager, control)
        {
            _treatments = treatments;
            _manager = treatmentManager;
        }

        protected override void executeCommand()
        {
            _manager.Reset()
                    ;

            IProject project = Service<IProjectService>.Get().ActiveProject;

            // First throws InvalidOperationException when the project holds no default category of
            // this type; the second lookup takes the first category of the type, default or not.
            ControlCategory defaultConfiguration = project.GetItems(typeof(ControlCategory)).Cast<ControlCategory>().First(cc => cc.CategoryType == BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory && cc.Default);
            ControlCategory treatmentProgramGeneratorCategory = project.GetItems(typeof(ControlCategory)).Cast<ControlCategory>().First(cc => cc.CategoryType == Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory);

            TpgControlTable tpg = defaultConfiguration.GetControlTable<TpgControlTable>();
            PlanVisTreatmentControlTable pvtconfig = defaultConfiguration.GetControlTable<PlanVisTreatmentControlTable>();

            TreatmentProposalCollection proposals = new TreatmentProposalCollection(TreatmentProposalSource.StandVis); // proposals will be the same in all prediction units
            List<double> periodLengths = new List<double>();
            double previousYear = 0.0; // Global year
            foreach (TreatmentData tr in _treatments)
            {
                // Global year is Year minus YearOffset, and a new period is recorded each time it
                // moves by more than 0.001. Example: global years 5, 5, 10 give periodLengths [5,
                // 5], with the second treatment sharing the first period.
                double periodLength = (tr.Year - tr.YearOffset) - previousYear;
                if (Math.Abs(periodLength - 0.0) > 0.001)
                {
                    periodLengths.Add(periodLength);
                    previousYear = tr.Year - tr.YearOffset;
                }
                // The proposal keeps the unadjusted Year, and the thinning intensity is turned
                // from a percent into a fraction, so 30 becomes 0.3.
                proposals.Add(new TreatmentProposal(
                    tr.Treatment, 
                    tr.Year, 
                    (SpecialSpecies)SpeciesCodeConverter.GetSpeciesCode(tr.RegenerationSpeciesGroup), 
                    null, 
                    tr.ThinningIntensity * 0.01 // In percent
                ));
            }

            // Proposals are registered on the unit under the StandVis source, the same source the
            // apply call below is given.
            _manager.TreatmentUnit.AddTreatmentProposal(TreatmentProposalSource.StandVis, proposals);

            // Create the treatment proposals manager
            TreatmentProposalManager manager = new TreatmentProposalManager(
                applyTreatmentNoneForMissingValues: true,
                overrideMinFinalFellingAge: true, // not a prognosis: the program's fellings are applied as given
                periodLengths: periodLengths,
                resThin: tpg.ForestFuelExtractionThinning,
                resSel: tpg.ForestFuelExtractionSelectionFelling,
                resFF: tpg.ForestFuelExtractionFinalFelling,
                resStump: tpg.ForestFuelExtractionFinalFelling && pvtconfig.Utilization.Stump > 0, // Final fellings are cleaned when stumps are extracted
                thinningAllowedDelegate: null
                );

            // Apply the proposals
            manager.ApplyTreatmentProposals(
                    this._manager.TreatmentUnit,
                    defaultConfiguration,
                    defaultConfiguration,
                    treatmentProgramGeneratorCategory,
                    TreatmentProposalSource.StandVis,
                    false);

            // Steps back until the unit's current period is no later than the number of derived
            // periods; with an empty treatment list that means back to period 0.
            while (_manager.TreatmentUnit.CurrentPeriod > periodLengths.Count)
                _treatmentManager.Back();

            _treatmentManager.TriggerChange();
        }
    }
}
