/*
 * Looks up localized strings from the assembly's embedded MultiLang resources, keyed by an
 * underscore plus the numeric string ID, so ID 12 reads "_12". The static constructor builds one
 * ResourceManager. ml_UseCulture sets the current thread's UI culture, which that manager uses for
 * later lookups on the thread.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace MultiLang
{
    internal class ml
    {
        private static string RootNamespace;
        private static ResourceManager ResMgr;
        public static string[] SupportedCultures = new string[] { "en", "sv" };

        static ml()
        {
            RootNamespace = "Teldevex.Heureka.DomainLayer.Inventory";
            if (RootNamespace.Length > 0)
            {
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            }
            else
            {
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            }
        }

        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }
        public static string ml_string(int StringID, string Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
} 
