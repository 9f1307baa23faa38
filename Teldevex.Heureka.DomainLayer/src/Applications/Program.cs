using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.GenericComponents;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Utilities;

using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Applications
{
    public static class ProgramBase
    {
        /// <summary>
        /// If user starts application by double clicking a project file (*.heu) windows passes in the path to the project file as a parameter to application 
        /// main function. 
        /// </summary>
        public static string ProjectToLoadOnStartup { get; private set; }

        /// <summary>
        /// Stores in the application static variable "ProjectToLoadOnStartup" full path to project file that is supplied at command line when application is started.
        /// </summary>
        /// <param name="args">Arguments to application. If not zero will try to interpret first argument as project file to load after application has started, otherwise do nothing</param>
        public static void PrimeProjectToLoadAfterApplicationStartup(string[] args)
        {
            // With no arguments ProjectToLoadOnStartup keeps its previous value, null at startup.
            if (args.Length == 0)
            {
                return;
            }

            // The arguments are joined with single spaces because an unquoted path containing
            // spaces arrives split. For example "C:\My" and "Forest.heu" become "C:\My
            // Forest.heu".
            StringBuilder builder = new StringBuilder();
            string projectDirectory = "";
            foreach (string s in args)
            {
                builder.Append(s);
                builder.Append(' ');
            }
            // Only the trailing space added after the last argument is removed. Runs of spaces
            // inside the original path collapse to one.
            projectDirectory = builder.ToString().TrimEnd(' ');

            try
            {
                // The path is stored only if the file exists. A missing file leaves
                // ProjectToLoadOnStartup unchanged and shows no message.
                if (System.IO.File.Exists(projectDirectory))
                {
                    ProjectToLoadOnStartup = projectDirectory;
                }
            }
            catch (Exception e)
            {
                // The dialog is modal, so startup waits until the user closes it.
                _ = new BaseLayer.HeurekaForms.ErrorDialog(e, true).ShowDialog();
            }
        }

        /// <summary>
        /// Applies the culture from the environment service to the UI thread and the domain
        /// resources. It also localises the Yes, No and Cancel captions on message boxes.
        /// </summary>
        public static void LoadCulture()
        {
            IEnvironmentService environmentService = Service<IEnvironmentService>.Get();
            // Nothing changes when LoadCulture returns false. Message box captions then keep their
            // defaults and are not registered.
            if (environmentService.LoadCulture())
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = environmentService.CurrentUICulture;
                Teldevex.Heureka.DomainLayer.Properties.Resources.Culture = environmentService.CurrentUICulture;
                // The captions must be set before Register so the registered message boxes use the
                // localised texts.
                MessageBoxManager.Yes = Teldevex.Heureka.DomainLayer.Properties.Resources.Yes;
                MessageBoxManager.No = Teldevex.Heureka.DomainLayer.Properties.Resources.No;
                MessageBoxManager.Cancel = Teldevex.Heureka.DomainLayer.Properties.Resources.Cancel;

                MessageBoxManager.Register();
            }
        }

        /// <summary>
        /// Pairs with Register in LoadCulture and is called even if LoadCulture registered nothing.
        /// </summary>
        public static void UnloadCulture()
        {
            MessageBoxManager.Unregister();
        }

        /// <summary>
        /// Native libraries checked under the "UnmanagedCode" folder at startup.
        /// </summary>
        private static readonly string[] PlatformDependentLibraries = new string[] { "SqlServerSpatial" };
            
        public static void PreparePlatformDependentLibraries()
        {
            // Startup continues whether or not the files are found.
            PlatformDependencyHandler.VerifyFilesAvailable("UnmanagedCode", PlatformDependentLibraries, string.Empty);
        }

        public static bool IsRegionalApplication()
        {
            try
            {
                // Only the exact string "1" enables the flag. A missing key throws
                // InvalidOperationException and so counts as false.
                return (string)new System.Configuration.AppSettingsReader().GetValue("IsRegionalApplication", typeof(string)) == "1";
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static bool IsStandWise()
        {
            try
            {
                // The same rule as IsRegionalApplication applies: only "1" is true, and a missing
                // key is false.
                return (string)new System.Configuration.AppSettingsReader().GetValue("IsStandWise", typeof(string)) == "1";
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Message filter that turns the numeric keypad decimal key into the decimal separator of the
    /// current culture.
    /// </summary>
    class CommaMessageFilter : IMessageFilter
    {
        /// <summary>
        /// Win32 WM_KEYDOWN message id.
        /// </summary>
        const int WmKeydown = 0x100;

        public bool PreFilterMessage(ref Message m)
        {
            //Check for key combo (Dot.NET BUG!!)
            if (m.Msg == WmKeydown)
            {
                int keyCode = Convert.ToInt32(m.WParam.ToInt32());
                // 110 is the virtual key code of the numpad decimal key. Other keys pass through
                // untouched.
                if (keyCode == 110)//Check for numpad comma
                {
                    // The current culture's separator is typed, so a culture using ',' receives a
                    // comma instead of a dot. Returning true stops the original keystroke from
                    // also arriving.
                    SendKeys.Send(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    //           Eat message
                    return true;
                }
            }

            //            Pass message on
            return false;
        }
    }
}
