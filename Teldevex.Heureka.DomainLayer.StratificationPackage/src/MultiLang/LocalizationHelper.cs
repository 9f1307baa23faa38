/*
 * Looks up localized strings by numeric id from the resource set named after the root namespace
 * plus ".MultiLang" in the executing assembly. Each id maps to the key "_" followed by the number,
 * for example 12 gives "_12". The language follows the current thread's UI culture, which
 * ml_UseCulture sets. Only that thread is affected.
 */
using System;
using System.Text;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;

namespace MultiLang
{
    class LocalizationHelper
    {
        private static string RootNamespace;
        private static ResourceManager ResMgr;
        public static String[] SupportedCultures;

        static LocalizationHelper()
        {
            RootNamespace = "Teldevex.Heureka.DomainLayer.StratificationPackage";
            SupportedCultures = new String[] { "en", "sv" };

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

        public static string ml_string(Int32 StringID, string Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(Int32 StringID)
        {

            // ResourceManager.GetString uses the current UI culture and returns null when the key
            // is not found.
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
