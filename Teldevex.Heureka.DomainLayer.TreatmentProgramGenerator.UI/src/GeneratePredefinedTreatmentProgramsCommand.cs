/*
 * Configures predefined treatment program generation on top of GenerateProgramsCommandBase. The
 * constructor hides the period midpoint and max period options and shows the log option. The
 * overrides take the mandatory and excluded result types from PredefinedTreatmentProgramGenerator,
 * accept any climate scenario and forest domain template, and supply no pricelist. The manager
 * gets the stored log periods and species only while logging to file is on.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    public class GeneratePredefinedTreatmentProgramsCommand : GenerateProgramsCommandBase
    {
        public GeneratePredefinedTreatmentProgramsCommand(
            SetText updateStatus,
            EventHandler showOutputWindow,
            string settingsKey)
            : base(updateStatus, showOutputWindow, settingsKey)
        {
            ShowPeriodMidthOption = false;
            ShowMaxPeriodOption = false;
            ShowLogOption = true;
        }

        protected override ILongRunningOperation GetTreatmentProgramManager(IProject project, AnalysisArea analysisArea,
            Simulation simulation)
        {
            // With LogToFile off, empty collections replace the stored lists, so nothing is logged
            // even if periods or species are still saved in the analysis area.
            var logPeriods = analysisArea.LogToFile ? analysisArea.LogPeriods : new List<int>();
            var logTypes = analysisArea.LogToFile ? analysisArea.LogSpecies : new HashSet<SpeciesGroupCode>();
            return new PredefinedTreatmentProgramManager(project, analysisArea, simulation, logPeriods, logTypes);
        }

        protected override Type[] GetMandatoryResultTypes()
        {
            return PredefinedTreatmentProgramGenerator.MandatoryResultTypes;
        }

        protected override Type[] GetExcludedResultTypes()
        {
            return PredefinedTreatmentProgramGenerator.ExcludedResultTypes;
        }

        /// <summary>
        /// Both validity checks return true unconditionally, so neither setting can block this
        /// command.
        /// </summary>
        protected override bool ClimateScenarioIsValid()
        {
            return true;
        }

        protected override bool ForestDomainTemplateIsValid()
        {
            return true;
        }

        protected override Pricelist GetPricelist()
        {
            return null;
        }
    }
}
