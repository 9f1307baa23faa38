/*
 * Looks up localized strings by numeric ID from the MultiLang resources of this assembly. The
 * culture used is the current thread's UI culture, which ml_UseCulture sets.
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
        public static string[] SupportedCultures;

        static ml()
        {
            RootNamespace = "Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement";
            SupportedCultures = new string[] { "en", "sv" };

            if (RootNamespace.Length > 0)
            {
                // The resource base name becomes
                // "Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.MultiLang".
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
                return;
            }
            ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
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
            // Keys are the ID with a leading underscore, so ID 42 reads "_42". GetString returns
            // null when no such key exists.
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
