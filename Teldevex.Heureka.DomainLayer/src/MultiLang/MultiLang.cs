using System;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace MultiLang
{
    class ml
    {
        #region Override with own variables
        /// <summary>
        /// Non-empty here, so resources are looked up under
        /// "Teldevex.Heureka.DomainLayer.MultiLang"; an empty value falls back to the bare
        /// "MultiLang" base name.
        /// </summary>
        private static string RootNamespace; //Set RootNamespace to enable ml_string and use LocalizableStrings
        private static ResourceManager ResMgr;
        public static string[] SupportedCultures;
        /// <summary>
        /// The other parts that call this class now that they stand in one assembly with it. Each
        /// keeps its own table, "&lt;root namespace&gt;.MultiLang", as its own copy of this class
        /// opened; their ids overlap.
        /// </summary>
        private static string[] PartRootNamespaces;
        private static ResourceManager[] ResMgrs;
        #endregion

        #region Static constructor
        // This is called before first access of this class
        static ml()
        {
            RootNamespace = "Teldevex.Heureka.DomainLayer";
            // Cultures listed here are "en" and "sv".
            SupportedCultures =  new string[]{ "en", "sv" };
            if( RootNamespace.Length > 0 )
                ml.ResMgr = new ResourceManager(ml.RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ml.ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            PartRootNamespaces = new string[] { "Teldevex.Heureka.BaseLayer", "Teldevex.Heureka.DomainLayer.Import.ClimateScenario",
                "Teldevex.Heureka.DomainLayer.Import.StandRegister", "Teldevex.Heureka.DomainLayer.Inventory",
                "Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement", "Teldevex.Heureka.DomainLayer.StandVis" };
            ml.ResMgrs = new ResourceManager[PartRootNamespaces.Length + 1];
            ml.ResMgrs[0] = ml.ResMgr;
            for (int i = 0; i < PartRootNamespaces.Length; i++)
                ml.ResMgrs[i + 1] = new ResourceManager(PartRootNamespaces[i] + ".MultiLang", Assembly.GetExecutingAssembly());
        }
        #endregion
        #region Described
        /// <summary>
        /// To enable localization of constants. This function should be used for constants only! Usage 
        /// example: ml_String(0, "Explanation") where 0 is the ID that should be present in the created 
        /// MultiLang.xml, and the "Explanation" is the text the will be saved in MultiLang.xml as description.
        /// </summary>
        /// <param name="StringID">String id is the ID that should be present in the created MultiLang.xml.</param>
        /// <param name="Text">The text will be saved in MultiLang.xml as description and that later 
        /// could be translated.</param>
        /// <returns>The string with an ID that later could be translated through the MultiLang.xml.</returns>
        public static string ml_string(int StringID, string Text)
        {
            // Text only picks the caller's table, as the parts' ids overlap: the one whose neutral
            // text for the id is Text. The string returned is that table's, in the current UI
            // culture; with no such table only StringID decides.
            string key = "_" + StringID.ToString();
            foreach (ResourceManager resMgr in ml.ResMgrs)
                if (Text != null && Text == resMgr.GetString(key, CultureInfo.InvariantCulture))
                    return resMgr.GetString(key);
            return ml_resource(StringID);
        }
        
        /// <summary>
        /// To enable localization of non-constants. This function should be used for non-constants only! Usage 
        /// example: ml_Resource(0) where 0 is the ID that is appended to for example the 0.Description atribute
        /// of a static property. The string that are placed in the Description atribute of the static property
        /// will be saved in MultiLang.xml as description and that later could be translated.
        /// </summary>
        /// <param name="StringID">String id is the ID that should be present in the created MultiLang.xml.</param>
        /// <returns>The string with an ID that later could be translated through the MultiLang.xml.</returns>
        public static string ml_resource(int StringID)
        {
            // Resource keys are the ID with a leading underscore, so ID 42 reads key "_42". The
            // lookup follows the current thread's UI culture; an id this part's table lacks is
            // looked up in the other parts' tables.
            string text = null;
            for (int i = 0; text == null && i < ml.ResMgrs.Length; i++)
                text = ml.ResMgrs[i].GetString("_" + StringID.ToString());
            return text;
        }


        /// <summary>
        /// ml_UseCulture - this function sets culture for current thread (usually this is the
        /// only application thread). Culture info for the application itself is never
        /// changed.
        /// </summary>
        /// <param name="ci">ci - Culture info to use.</param>
        public static void ml_UseCulture(CultureInfo ci)
        {
            // Only the UI culture of the calling thread changes; CurrentCulture and other threads
            // keep their settings.
            Thread.CurrentThread.CurrentUICulture = ci;
        }
        #endregion
    }

    /// <summary>
    /// The description is resolved once, when the attribute instance is built, using the UI culture
    /// current at that moment.
    /// </summary>
    public class ml_DescriptionAttribute : DescriptionAttribute
    {
        public ml_DescriptionAttribute(int StringID, string Text)
            : base(ml.ml_string(StringID, Text))
        {
        }
    }

    /// <summary>
    /// Same as the description attribute: the unit text comes from the resource ID, not from Text.
    /// </summary>
    public class ml_UnitAttribute : UnitAttribute
    {
        public ml_UnitAttribute(int StringID, string Text)
            : base(ml.ml_string(StringID, Text)) {}
    }

}
