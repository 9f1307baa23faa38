using System;
using System.Windows.Forms;
using Teldevex.Heureka.ApplicationLayer.Common;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Applications;

namespace Teldevex.Heureka.ApplicationLayer.ExtendedStart
{
    /// <summary>
    /// The start of 003's ExtendedMainForm (PlanStart's menus and the Data management menu): PlanStart's
    /// start (014 Program) with that window in place of PlanStart's.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.AddMessageFilter(new CommaMessageFilter());
            Application.ThreadException += (sender, e) => new ErrorDialog(e.Exception).ShowDialog();
            ProgramBase.PrimeProjectToLoadAfterApplicationStartup(args);
            ProgramBase.PreparePlatformDependentLibraries();
            PlanStart.Program.StartServices();
            Application.Run(new ExtendedMainForm());
            PlanStart.Program.Stop();
        }
    }
}
