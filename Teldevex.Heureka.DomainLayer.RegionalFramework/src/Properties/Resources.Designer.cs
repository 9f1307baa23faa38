namespace Teldevex.Heureka.DomainLayer.RegionalFramework.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form the StronglyTypedResourceBuilder generates, for Resources.resx beside it;
    // it holds the members that its callers use.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teldevex.Heureka.DomainLayer.RegionalFramework.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to edit.
        /// </summary>
        internal static string ControlTableNestedPropertyText_Click_to_Edit {
            get {
                return ResourceManager.GetString("ControlTableNestedPropertyText_Click_to_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand the node to edit.
        /// </summary>
        internal static string ControlTableNestedPropertyText_Expand_node_to_edit {
            get {
                return ResourceManager.GetString("ControlTableNestedPropertyText_Expand_node_to_edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No valid price list is selected..
        /// </summary>
        internal static string RegionalSimulationCommand_PricelistValid_Text {
            get {
                return ResourceManager.GetString("RegionalSimulationCommand_PricelistValid_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Price list.
        /// </summary>
        internal static string RegionalSimulationCommand_PricelistValid_Title {
            get {
                return ResourceManager.GetString("RegionalSimulationCommand_PricelistValid_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regional simulation.
        /// </summary>
        internal static string RegionalSimulationTitle {
            get {
                return ResourceManager.GetString("RegionalSimulationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap regwise_start {
            get {
                object obj = ResourceManager.GetObject("regwise_start", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analyse forests at the regional level..
        /// </summary>
        internal static string RegwiseStart_Description {
            get {
                return ResourceManager.GetString("RegwiseStart_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regional analysis.
        /// </summary>
        internal static string RegwiseStart_Name {
            get {
                return ResourceManager.GetString("RegwiseStart_Name", resourceCulture);
            }
        }
    }
}
