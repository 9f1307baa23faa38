using System;
using Teldevex.Heureka.ApplicationLayer.Common;

namespace Teldevex.Heureka.ApplicationLayer.ExtendedStart
{
    /// <summary>
    /// The start of the common application layer's ExtendedMainForm (PlanStart's menus and the Data management menu): PlanStart's
    /// start (the PlanStart part's Program) with that window in place of PlanStart's.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args) => PlanStart.Program.Run(args, () =>
        {
            PlanStart.Program.StartServices();
            return new ExtendedMainForm();
        });
    }
}
