namespace Teldevex.Heureka.DomainLayer.Import.FMPP.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form the StronglyTypedResourceBuilder generates, for Resource.resx beside it;
    // it holds the members that its callers use.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teldevex.Heureka.DomainLayer.Import.FMPP.Properties.Resource", typeof(Resource).Assembly);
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
        ///   Looks up a localized string similar to A description must be set..
        /// </summary>
        internal static string ImportFromFMPPDialog_Description_must_be_set {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Description_must_be_set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred.
        /// </summary>
        internal static string ImportFromFMPPDialog_ErrorOccured {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_ErrorOccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to continue?.
        /// </summary>
        internal static string ImportFromFMPPDialog_ErrorOccured_Continue {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_ErrorOccured_Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import FMPP data.
        /// </summary>
        internal static string ImportFromFMPPDialog_helpButtonUrl {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_helpButtonUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The import was cancelled..
        /// </summary>
        internal static string ImportFromFMPPDialog_Import_cancelled {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Import_cancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import FMPP data.
        /// </summary>
        internal static string ImportFromFMPPDialog_Import_FMPP_data {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Import_FMPP_data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import FMPP data for {0}?{1}.
        /// </summary>
        internal static string ImportFromFMPPDialog_ImportConfirm1 {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_ImportConfirm1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following files will be imported:{0}{1}.
        /// </summary>
        internal static string ImportFromFMPPDialog_ImportConfirm2 {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_ImportConfirm2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A path must be set..
        /// </summary>
        internal static string ImportFromFMPPDialog_Path_must_be_set {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Path_must_be_set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path was not found.{0}Check the path and try again..
        /// </summary>
        internal static string ImportFromFMPPDialog_Path_not_found {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Path_not_found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A root area must be selected..
        /// </summary>
        internal static string ImportFromFMPPDialog_Root_area {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Root_area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file Ytor.dat was not found..
        /// </summary>
        internal static string ImportFromFMPPDialog_Ytor_dat_not_found {
            get {
                return ResourceManager.GetString("ImportFromFMPPDialog_Ytor_dat_not_found", resourceCulture);
            }
        }
    }
}
