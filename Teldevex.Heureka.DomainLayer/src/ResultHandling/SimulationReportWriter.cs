/*
 * Builds a plain-text report of a simulation and its project. It runs a fixed array of section
 * writers in order over one shared StringBuilder, with a blank line between sections. Sections use
 * writeTitle for a "----- title -----" header and writeData for "label: value" lines. The forest
 * domain, pricelist and control table sections are left out entirely when the project has no
 * matching items. The control table section reflects over each table's attributes and browsable
 * properties and prints only values whose descriptor reports CanResetValue, plus Pricelist values.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;


namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public static class SimulationReportWriter
    {
        /// <summary>
        /// The array order is the order of the sections in the report. Each delegate appends to the
        /// same builder.
        /// </summary>
        private static readonly Action<StringBuilder, Simulation, IProject>[] reportDelegates = 
        {
            writeCommonData,
            writeDbData,
            writeSimulationData,
            writeAnalysisAreaData,
            writeForestDomains,
            writePricelists,
            writeNonDefaultControlTableSettings
        };

        public static string GetReportData(Simulation sim, IProject project)
        {
            StringBuilder sb = new StringBuilder();
            // Puts a blank line between sections, but not before the first one or after the last
            // one.
            bool first = true;

            foreach (var reportDelegate in reportDelegates)
            {
                if (!first)
                    sb.AppendLine();
                reportDelegate(sb, sim, project);
                first = false;
            }
            return sb.ToString();
        }


        #region ReportWriterDelegates
        private static void writeTitle(string title, StringBuilder sb)
        {
            sb.AppendLine(String.Format("----- {0} -----", title));
        }
        /// <summary>
        /// A null object is written as the literal text "null".
        /// </summary>
        private static void writeData(string label, object obj, StringBuilder sb)
        {
            writeData(label, obj == null ? "null" : obj.ToString(), sb);
        }
        /// <summary>
        /// A value containing a newline starts on its own line after "label: ", so its first line
        /// does not run on after the label. A null string ends with just a line break.
        /// </summary>
        private static void writeData(string label, string str, StringBuilder sb)
        {
            string whatToAppend = str;
            sb.Append (label).Append (": ");
            if (str != null && str.Contains('\n'))
                sb.AppendLine();
            sb.AppendLine(whatToAppend);
        }

        /// <summary>
        /// The date is when the report is built, not when the simulation ran.
        /// </summary>
        private static void writeCommonData(StringBuilder sb, Simulation sim, IProject project)
        {
            writeTitle("General info", sb);
            writeData("Project Name", project.Name, sb);
            writeData("Project Path", project.FileName, sb);
            writeData("Date", DateTime.Now.ToLongDateString(), sb);
            writeData("Application", String.Format("{0} v.{1}", Application.ProductName, Application.ProductVersion), sb);

        }
        /// <summary>
        /// The title is always written; each database line appears only when the project holds that
        /// item.
        /// </summary>
        private static void writeDbData(StringBuilder sb, Simulation sim, IProject project)
        {
            writeTitle("Database info", sb);
            AnalysisArea area = project.GetItem<AnalysisArea>();
            if (area != null)
                writeData("Forest Database", area.ForestDb.ToString(), sb);
            ResultConfiguration resultConfig = project.GetItem<ResultConfiguration>();
            if (resultConfig != null)
                writeData("Result Database", resultConfig.TargetDb.ToString(), sb);
        }
        /// <summary>
        /// The AnalysisArea from the project is used only for the Monte Carlo count, so it must be
        /// present when MonteCarloType is MonteCarloHeader.
        /// </summary>
        private static void writeSimulationData(StringBuilder sb, Simulation sim, IProject project)
        {
            AnalysisArea analysisArea = project.GetItem<AnalysisArea>();
            writeTitle("Simulation info", sb);
            writeData("Name", sim.DisplayName, sb);
            if (!string.IsNullOrWhiteSpace(sim.Description))
                writeData("Description", sim.Description, sb);
            if (sim.MonteCarloType == MonteCarloType.MonteCarloHeader)
            {
                writeData("Simulation type", "Monte Carlo", sb);
                writeData("Number of Monte Carlo simulations", analysisArea.NumMonteCarloSimulations, sb);
            }
            writeData("Planning periods", sim.NoOfPlanningPeriods, sb);
            // The "P" format multiplies by 100 and adds the culture's percent sign, e.g. 0.03
            // prints about as 3.00%.
            writeData("Discount rate", sim.DiscountRate.ToString("P"), sb);
            writeData("Period Midth", sim.PeriodMidPoint.ToYesNoString(), sb);
            writeData("Number of Treatment Programs", sim.ResultsCount, sb);
            writeData("Random Seed Used", sim.RandomSeed, sb);
            // The assignment seed is printed only when the product name contains one of these two
            // substrings.
            if (Application.ProductName.Contains("RegWise") || Application.ProductName.Contains("RegVis"))
                writeData("Random Seed Control Category Assignment (RegWise)", sim.AssignmentRandomSeed, sb);
        }
        
        /// <summary>
        /// Reads the simulation's own AnalysisArea, not the project item.
        /// </summary>
        private static void writeAnalysisAreaData(StringBuilder sb, Simulation sim, IProject project)
        {
            writeTitle("Analysis Area", sb);
            int count = sim.AnalysisArea.SelectedTreatmentUnitCount;
            writeData("No. of treatment units", count, sb);
            // Sums AdjustedAreaFactor over the selected units of every area; e.g. 1.5 and 2.25
            // give "3.75 ha".
            double totalArea = sim.AnalysisArea.Areas.Sum(a => a.SelectedTreatmentUnits.Sum(t => t.AdjustedAreaFactor));
            writeData("Total area", string.Format("{0:N2} ha", totalArea), sb);
        }
        private static void writeForestDomains(StringBuilder sb, Simulation sim, IProject project)
        {
            // Only the first active template is reported; with none active, the section and its
            // title are omitted.
            ForestDomainTemplate forestDomains = project.GetItems(typeof (ForestDomainTemplate)).
                Cast<ForestDomainTemplate>().FirstOrDefault(fdt => fdt.Active);
            if (forestDomains != null)
            {
                writeTitle("Forest Domains", sb);
                bool first = true;
                foreach (ForestDomain fd in forestDomains.ForestDomains)
                {
                    if (!first)
                        sb.AppendLine();
                    sb.AppendLine(fd.NameNo);

                    bool firstAndCondition = true;
                    // Each inner list is one group of conditions written one per line, and a line
                    // reading "OR" separates consecutive groups.
                    foreach (IList<Condition> conditionList in fd.Conditions)
                    {
                        if (!firstAndCondition)
                            sb.AppendLine("OR");
                        foreach (Condition condition in conditionList)
                            sb.Append(condition.Property.Name).Append(" ").AppendLine(condition.Expression.ToString());
                        firstAndCondition = false;
                    }
                    sb.AppendLine(fd.DomainSettingsCategory.Name);
                    foreach (ControlCategoryConnection connx in fd.ControlCategoryConnections)
                        sb.AppendLine(connx.ToString());

                    sb.AppendLine(String.Format("Treatment units: {0}", fd.TreatmentUnitCount));
                    if (!fd.Active)
                        sb.AppendLine("Deactivated");

                    first = false;
                }
            }
        }
        private static void writePricelists(StringBuilder sb, Simulation sim, IProject project)
        {
            // With no pricelists the section, title included, is skipped.
            List<Pricelist> pricelists = project.GetItems(typeof (Pricelist)).Cast<Pricelist>().ToList();
            if (!pricelists.Any())
                return;
            writeTitle("Pricelists", sb);
            foreach (Pricelist pricelist in pricelists)
                sb.AppendLine(pricelist.Name);
        }
        private static void writeNonDefaultControlTableSettings(StringBuilder sb, Simulation sim, IProject project)
        {
            List<ControlCategory> controlCategories = project.GetItems(typeof (ControlCategory)).Cast<ControlCategory>().ToList();
            if (!controlCategories.Any())
                return;
            writeTitle("Control Table settings", sb);
            bool first = true;
            foreach (ControlCategory cc in controlCategories)
            {
                if (!first)
                    sb.AppendLine();

                sb.AppendLine(String.Format("[{0}]", cc.Name));

                // A blank line is written before a table whenever the previous table wrote
                // something. Example: A writes, B writes nothing, C writes gives one blank line
                // before B and none before C, so A and C stay separated.
                bool firstTable = true;
                bool appended = false;
                foreach (ControlTable controlTable in cc.ControlTables)
                {
                    if (!firstTable && appended)
                        sb.AppendLine();
                    appended = writeControlTable(sb, controlTable);
                    firstTable = false;
                }
                first = false;
            }
        }

        /// <summary>
        /// Returns true only when it wrote the table's header. Tables missing ControlTableAttribute
        /// or DescriptionAttribute, or described as "Species Classes", write nothing.
        /// </summary>
        private static bool writeControlTable(StringBuilder sb, object table)
        {
            var attributes = table.GetType().GetCustomAttributes(typeof (ControlTableAttribute), true);
            var descAttr = table.GetType().GetCustomAttributes(typeof (DescriptionAttribute), true);
            if (attributes.Length == 0 || descAttr.Length == 0)
                return false;

            DescriptionAttribute descAttribute = (DescriptionAttribute)descAttr[0];
            if (descAttribute.Description == "Species Classes")
                return false;
            bool appended = false;
            // Tables that are not UndoablePropertyChangedBase produce no output.
            UndoablePropertyChangedBase ucc = table as UndoablePropertyChangedBase;
            if (ucc != null)
            {
                foreach (PropertyDescriptor descriptor in ucc.GetProperties())
                {
                    if (descriptor.IsBrowsable)
                    {
                        object value = descriptor.GetValue(table);
                        // A Pricelist value is always printed. Other values need to be non-null
                        // and resettable.
                        if ((value != null && descriptor.CanResetValue(table)) || value is Pricelist) 
                        {
                            // The "-Description-" header is written once, just before the first
                            // qualifying property, so a table with no such property leaves no
                            // trace.
                            if (!appended)
                            {
                                sb.AppendLine(String.Format("-{0}-", descAttribute.Description));
                                appended = true;
                            }
                            writeData(descriptor.Name, value, sb);
                        }
                    }
                }
            }
            return appended;
        }
        #endregion
    }
}
