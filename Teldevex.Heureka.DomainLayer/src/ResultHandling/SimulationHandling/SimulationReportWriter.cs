/*
 * Builds a plain-text report for one simulation in a project by running a fixed sequence of
 * section writers over one shared StringBuilder. GetReportData calls each writer in array order
 * and puts a blank line between sections. Each writer reads the simulation and project and appends
 * a dashed title followed by "label: value" lines through the shared helpers. Sections with no
 * matching project items are left out. Control table output lists only property values that report
 * as resettable, plus any price list references.
 */
using System.ComponentModel;
using System.Text;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling {
    public static class SimulationReportWriter {

        static readonly Action<StringBuilder, Simulation, IProject>[] reportDelegates = new Action<StringBuilder, Simulation, IProject>[] {
            writeCommonData,
            writeDbData,
            writeSimulationData,
            writeAnalysisAreaData,
            writeForestDomains,
            writePricelists,
            writeNonDefaultControlTableSettings,
        };

        public static string GetReportData(Simulation sim, IProject project) {
            var sb = new StringBuilder();
            bool first = true;
            foreach (var method in reportDelegates) {
                // A blank line comes before every section after the first, even when the previous
                // section wrote nothing, so an empty price list section still leaves a blank line
                // before the control table section.
                if (!first) {
                    sb.AppendLine();
                }
                method(sb, sim, project);
                first = false;
            }
            return sb.ToString();
        }

        static void writeTitle(string title, StringBuilder sb) {
            sb.AppendLine($"----- {title} -----");
        }

        /// <summary>
        /// A null object prints as the literal text "null"; any other object goes through ToString
        /// before the string overload formats it.
        /// </summary>
        static void writeData(string label, object obj, StringBuilder sb) {
            writeData(label, obj == null ? "null" : obj.ToString(), sb);
        }

        static void writeData(string label, string str, StringBuilder sb) {
            var value = str;
            sb.Append(label).Append(": ");
            // A value that contains a newline starts on its own line, so a two-line description
            // prints "Description: " and then both lines beneath it, instead of the first line
            // trailing the label.
            if (str?.Contains('\n') == true) {
                sb.AppendLine();
            }
            sb.AppendLine(value);
        }

        static void writeCommonData(StringBuilder sb, Simulation sim, IProject project) {
            writeTitle("General info", sb);
            writeData("Project Name", project.Name, sb);
            writeData("Project Path", project.FileName, sb);
            // This is the date the report is generated, not the date the simulation ran.
            writeData("Date", DateTime.Now.ToLongDateString(), sb);
            writeData("Application", $"{Application.ProductName} v.{Application.ProductVersion}", sb);
        }

        static void writeDbData(StringBuilder sb, Simulation sim, IProject project) {
            writeTitle("Database info", sb);
            var analysisArea = project.GetItem<AnalysisArea>();
            // Each database line is left out when the project has no analysis area or result
            // configuration item.
            if (analysisArea != null) {
                writeData("Forest Database", analysisArea.ForestDb.ToString(), sb);
            }
            var resultConfig = project.GetItem<ResultConfiguration>();
            if (resultConfig != null) {
                writeData("Result Database", resultConfig.TargetDb.ToString(), sb);
            }
        }

        static void writeSimulationData(StringBuilder sb, Simulation sim, IProject project) {
            var analysisArea = project.GetItem<AnalysisArea>();
            writeTitle("Simulation info", sb);
            writeData("Name", sim.DisplayName, sb);
            if (!string.IsNullOrWhiteSpace(sim.Description)) {
                writeData("Description", sim.Description, sb);
            }
            // Monte Carlo details appear only for the header simulation, and the simulation count
            // comes from the project's analysis area rather than from the simulation.
            if (sim.MonteCarloType == MonteCarloType.MonteCarloHeader) {
                writeData("Simulation type", "Monte Carlo", sb);
                writeData("Number of Monte Carlo simulations", analysisArea.NumMonteCarloSimulations, sb);
            }
            writeData("Planning periods", sim.NoOfPlanningPeriods, sb);
            // "P" formats a fraction as a percentage, so 0.03 prints as 3.00 %, with spacing and
            // separators taken from the current culture.
            writeData("Discount rate", sim.DiscountRate.ToString("P"), sb);
            writeData("Period Midth", sim.PeriodMidPoint.ToYesNoString(), sb);
            writeData("Number of Treatment Programs", sim.ResultsCount, sb);
            writeData("Random Seed Used", sim.RandomSeed, sb);
            // The assignment seed line is added only when the running product's name contains one
            // of these two names.
            if (Application.ProductName.Contains("RegWise") || Application.ProductName.Contains("RegVis")) {
                writeData("Random Seed Control Category Assignment (RegWise)", sim.AssignmentRandomSeed, sb);
            }
        }

        static void writeAnalysisAreaData(StringBuilder sb, Simulation sim, IProject project) {
            writeTitle("Analysis Area", sb);
            var tuCount = sim.AnalysisArea.SelectedTreatmentUnitCount;
            writeData("No. of treatment units", tuCount, sb);
            // Sums the adjusted area factor of every selected treatment unit across all areas;
            // units of 1.5 and 2.25 in two areas give "3.75 ha", and N2 rounds the total to two
            // decimals.
            var totalArea = sim.AnalysisArea.Areas.Sum(a => a.SelectedTreatmentUnits.Sum(t => t.AdjustedAreaFactor));
            writeData("Total area", $"{totalArea:N2} ha", sb);
        }

        static void writeForestDomains(StringBuilder sb, Simulation sim, IProject project) {
            // Only the first active template is reported; when none is active, the whole section,
            // including its title, is left out.
            var fdt = project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>()
                .FirstOrDefault(fdt => fdt.Active);
            if (fdt != null) {
                writeTitle("Forest Domains", sb);
                var firstFd = true;
                foreach (var fd in fdt.ForestDomains) {
                    if (!firstFd) {
                        sb.AppendLine();
                    }
                    sb.AppendLine(fd.NameNo);
                    var firstGroup = true;
                    // Each condition group lists its conditions one per line as a property name
                    // and an expression, and an "OR" line separates consecutive groups, so groups
                    // A and B print A's lines, "OR", then B's lines.
                    foreach (var ccl in fd.Conditions) {
                        if (!firstGroup) {
                            sb.AppendLine("OR");
                        }
                        foreach (var c in ccl) {
                            sb.Append(c.Property.Name).Append(" ").AppendLine(c.Expression.ToString());
                        }
                        firstGroup = false;
                    }
                    sb.AppendLine(fd.DomainSettingsCategory.Name);
                    foreach (var ccc in fd.ControlCategoryConnections) {
                        sb.AppendLine(ccc.ToString());
                    }
                    sb.AppendLine($"Treatment units: {fd.TreatmentUnitCount}");
                    if (!fd.Active) {
                        sb.AppendLine("Deactivated");
                    }
                    firstFd = false;
                }
            }
        }

        static void writePricelists(StringBuilder sb, Simulation sim, IProject project) {
            var pricelists = project.GetItems(typeof(Pricelist)).Cast<Pricelist>().ToList();
            if (!pricelists.Any()) {
                return;
            }
            writeTitle("Pricelists", sb);
            foreach (var pl in pricelists) {
                sb.AppendLine(pl.Name);
            }
        }

        static void writeNonDefaultControlTableSettings(StringBuilder sb, Simulation sim, IProject project) {
            var ccs = project.GetItems(typeof(ControlCategory)).Cast<ControlCategory>().ToList();
            if (!ccs.Any()) {
                return;
            }
            writeTitle("Control Table settings", sb);
            var first = true;
            foreach (var cc in ccs) {
                if (!first) {
                    sb.AppendLine();
                }
                // Every control category gets a bracketed heading, even when none of its tables
                // has anything to write.
                sb.AppendLine($"[{cc.Name}]");
                var firstCt = true;
                var prevTableChanged = false;
                foreach (var ct in cc.ControlTables) {
                    // A blank line is written before a table only when the previous table produced
                    // output, so tables with nothing to show don't add empty lines between them.
                    if (!firstCt && prevTableChanged) {
                        sb.AppendLine();
                    }
                    prevTableChanged = writeControlTable(sb, ct);
                    firstCt = false;
                }
                first = false;
            }
        }

        /// <summary>
        /// Returns true only when at least one property line was written, because the table heading
        /// is printed just before the first qualifying property.
        /// </summary>
        static bool writeControlTable(StringBuilder sb, object table) {
            var ccAtts = table.GetType().GetCustomAttributes(typeof(ControlTableAttribute), true);
            var descAtts = table.GetType().GetCustomAttributes(typeof(DescriptionAttribute), true);
            // An object that lacks either the control table attribute or a description writes
            // nothing, and so does a table described as "Species Classes".
            if (ccAtts.Length == 0 || descAtts.Length == 0) {
                return false;
            }
            var desc = (DescriptionAttribute)descAtts[0];
            if (desc.Description == "Species Classes") {
                return false;
            }
            var hasTitle = false;
            if (table is UndoablePropertyChangedBase upc) {
                foreach (PropertyDescriptor pd in upc.GetProperties()) {
                    if (pd.IsBrowsable) {
                        var value = pd.GetValue(table);
                        // A browsable property is written when it has a value that its descriptor
                        // reports as resettable, taken here as differing from its default; a
                        // Pricelist value is always written, so the selected list shows even at
                        // its default.
                        if ((value != null && pd.CanResetValue(table)) || value is Pricelist) {
                            if (!hasTitle) {
                                sb.AppendLine($"-{desc.Description}-");
                                hasTitle = true;
                            }
                            writeData(pd.Name, value, sb);
                        }
                    }
                }
            }
            return hasTitle;
        }
    }
}
