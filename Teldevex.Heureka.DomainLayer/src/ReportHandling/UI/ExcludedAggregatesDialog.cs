/*
 * Shows an informational OK message box listing excluded period aggregates, one per line, between
 * two resource texts.
 */
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
   public class ExcludedAggregatesDialog
   {
       public static DialogResult Show(IList<PeriodAggregate> excludedAggregates)
       {
             // Each aggregate shows its user-defined column alias, or its ToString text when the
             // alias is null or empty.
             return MessageBox.Show(
                 string.Format("{0}:\r\n\r\n{1}\r\n\r\n{2}.",
                               Resources.ExcludedAggregatesDialog_Text,
                               string.Join("\r\n", excludedAggregates.Select(x => string.IsNullOrEmpty(x.UserDefinedColumnAlias) ? x.ToString() : x.UserDefinedColumnAlias)),
                               Resources.ExcludedAggregatesDialog_Text2),
                  Application.ProductName,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Information);
       }
   }
}
