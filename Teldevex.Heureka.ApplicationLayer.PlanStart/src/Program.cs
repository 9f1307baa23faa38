using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.ApplicationLayer.PlanStart
{
    /// <summary>
    /// PlanStart's start: services, control tables and culture, then the main window until it
    /// closes, then the services and culture are unloaded.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args) => Run(args, Start);

        /// <summary>
        /// Runs the main window that start makes as PlanStart runs its own (ExtendedStart runs the
        /// window of the common application layer (Teldevex.Heureka.ApplicationLayer.Common)
        /// through it).
        /// </summary>
        public static void Run(string[] args, Func<Form> start)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.AddMessageFilter(new CommaMessageFilter());
            // Mono ends the run loop on an exception that a handler lets through; .NET shows it and
            // goes on. PlanStart shows it in its own error dialog and goes on.
            Application.ThreadException += (sender, e) => new ErrorDialog(e.Exception).ShowDialog();
            ProgramBase.PrimeProjectToLoadAfterApplicationStartup(args);
            ProgramBase.PreparePlatformDependentLibraries();
            Application.Run(start());
            Stop();
        }

        public static MainForm Start()
        {
            StartServices();
            return new MainForm();
        }

        /// <summary>
        /// Everything the main window expects before it is made: the service locator with every
        /// [Service] of the program (the project service among them) activated, the control tables
        /// and the culture.
        /// </summary>
        public static void StartServices()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ServiceManager>();
            ServiceLocator.ConfigureRootProvider(services.BuildServiceProvider(), desktopMode: true);
            ServiceManager serviceManager = ServiceLocator.GetServiceManager();
            serviceManager.LoadServices(Assembly.GetExecutingAssembly());
            serviceManager.ActivateServices();
            // PlanStart's projects hold a forest and its results: the new project page offers
            // both databases and each new project gets its analysis area and result configuration.
            Service<IForestService>.Get().IncludeInNewProjects = true;
            Service<IResultService>.Get().IncludeInNewProjects = true;
            ControlTableManager.LoadControlTables();
            ProgramBase.LoadCulture();
        }

        public static void Stop()
        {
            ServiceLocator.GetServiceManager().DeactivateServices();
            ProgramBase.UnloadCulture();
            // The changed configuration stores (recent projects among them) are written at the end.
            Configuration.Instance.Save();
        }
    }
}
